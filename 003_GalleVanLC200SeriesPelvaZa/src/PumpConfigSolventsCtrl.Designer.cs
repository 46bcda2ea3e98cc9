using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalleVan.LC200Series.PelvaZa
{
    partial class PumpConfigSolventsCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PumpConfigSolventsCtrl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtSolvent4 = new System.Windows.Forms.TextBox();
            this.txtSolvent3 = new System.Windows.Forms.TextBox();
            this.txtSolvent2 = new System.Windows.Forms.TextBox();
            this.txtSolvent1 = new System.Windows.Forms.TextBox();
            this.labelSolvent4 = new System.Windows.Forms.Label();
            this.labelSolvent3 = new System.Windows.Forms.Label();
            this.labelSolvent2 = new System.Windows.Forms.Label();
            this.labelSolvent1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.nudNofSolvents = new System.Windows.Forms.NumericUpDown();
            this.lblNofSolvents = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNofSolvents)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtSolvent4);
            this.groupBox1.Controls.Add(this.txtSolvent3);
            this.groupBox1.Controls.Add(this.txtSolvent2);
            this.groupBox1.Controls.Add(this.txtSolvent1);
            this.groupBox1.Controls.Add(this.labelSolvent4);
            this.groupBox1.Controls.Add(this.labelSolvent3);
            this.groupBox1.Controls.Add(this.labelSolvent2);
            this.groupBox1.Controls.Add(this.labelSolvent1);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // txtSolvent4
            // 
            resources.ApplyResources(this.txtSolvent4, "txtSolvent4");
            this.txtSolvent4.Name = "txtSolvent4";
            // 
            // txtSolvent3
            // 
            resources.ApplyResources(this.txtSolvent3, "txtSolvent3");
            this.txtSolvent3.Name = "txtSolvent3";
            // 
            // txtSolvent2
            // 
            resources.ApplyResources(this.txtSolvent2, "txtSolvent2");
            this.txtSolvent2.Name = "txtSolvent2";
            // 
            // txtSolvent1
            // 
            resources.ApplyResources(this.txtSolvent1, "txtSolvent1");
            this.txtSolvent1.Name = "txtSolvent1";
            // 
            // labelSolvent4
            // 
            resources.ApplyResources(this.labelSolvent4, "labelSolvent4");
            this.labelSolvent4.Name = "labelSolvent4";
            // 
            // labelSolvent3
            // 
            resources.ApplyResources(this.labelSolvent3, "labelSolvent3");
            this.labelSolvent3.Name = "labelSolvent3";
            // 
            // labelSolvent2
            // 
            resources.ApplyResources(this.labelSolvent2, "labelSolvent2");
            this.labelSolvent2.Name = "labelSolvent2";
            // 
            // labelSolvent1
            // 
            resources.ApplyResources(this.labelSolvent1, "labelSolvent1");
            this.labelSolvent1.Name = "labelSolvent1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // nudNofSolvents
            // 
            resources.ApplyResources(this.nudNofSolvents, "nudNofSolvents");
            this.nudNofSolvents.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.nudNofSolvents.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNofSolvents.Name = "nudNofSolvents";
            this.nudNofSolvents.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNofSolvents.ValueChanged += new System.EventHandler(this.nudNofSolvents_ValueChanged);
            // 
            // lblNofSolvents
            // 
            resources.ApplyResources(this.lblNofSolvents, "lblNofSolvents");
            this.lblNofSolvents.Name = "lblNofSolvents";
            // 
            // PumpConfigSolventsCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.nudNofSolvents);
            this.Controls.Add(this.lblNofSolvents);
            this.Name = "PumpConfigSolventsCtrl";
            this.Load += new System.EventHandler(this.PumpConfigSolventsCtrl_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNofSolvents)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private GroupBox groupBox1;
        private TextBox txtSolvent4;
        private TextBox txtSolvent3;
        private TextBox txtSolvent2;
        private TextBox txtSolvent1;
        private Label labelSolvent4;
        private Label labelSolvent3;
        private Label labelSolvent2;
        private Label labelSolvent1;
        private Label label2;
        private NumericUpDown nudNofSolvents;
        private Label lblNofSolvents;
    }
}
