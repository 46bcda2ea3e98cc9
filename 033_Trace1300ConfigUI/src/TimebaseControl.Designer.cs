namespace Trace1300.ConfigUI
{
    public partial class TimebaseControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox comboBoxBackTimebase;
        private System.Windows.Forms.ComboBox comboBoxFrontTimebase;
        private System.Windows.Forms.Label labelFrontTimebase;
        private System.Windows.Forms.Label labelBackTimebase;
        private System.Windows.Forms.Label labelRangeDualTimeout;
        private System.Windows.Forms.Label labelDualTimeout;
        private System.Windows.Forms.NumericUpDown numericUpDownDualTimeout;
        private System.Windows.Forms.CheckBox checkBoxFlexibleDualControl;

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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimebaseControl));
            this.comboBoxBackTimebase = new System.Windows.Forms.ComboBox();
            this.comboBoxFrontTimebase = new System.Windows.Forms.ComboBox();
            this.labelFrontTimebase = new System.Windows.Forms.Label();
            this.labelBackTimebase = new System.Windows.Forms.Label();
            this.labelRangeDualTimeout = new System.Windows.Forms.Label();
            this.labelDualTimeout = new System.Windows.Forms.Label();
            this.numericUpDownDualTimeout = new System.Windows.Forms.NumericUpDown();
            this.checkBoxFlexibleDualControl = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDualTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxBackTimebase
            // 
            this.comboBoxBackTimebase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBackTimebase.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxBackTimebase, "comboBoxBackTimebase");
            this.comboBoxBackTimebase.Name = "comboBoxBackTimebase";
            // 
            // comboBoxFrontTimebase
            // 
            this.comboBoxFrontTimebase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFrontTimebase.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFrontTimebase, "comboBoxFrontTimebase");
            this.comboBoxFrontTimebase.Name = "comboBoxFrontTimebase";
            // 
            // labelFrontTimebase
            // 
            resources.ApplyResources(this.labelFrontTimebase, "labelFrontTimebase");
            this.labelFrontTimebase.Name = "labelFrontTimebase";
            // 
            // labelBackTimebase
            // 
            resources.ApplyResources(this.labelBackTimebase, "labelBackTimebase");
            this.labelBackTimebase.Name = "labelBackTimebase";
            // 
            // labelRangeDualTimeout
            // 
            resources.ApplyResources(this.labelRangeDualTimeout, "labelRangeDualTimeout");
            this.labelRangeDualTimeout.Name = "labelRangeDualTimeout";
            // 
            // labelDualTimeout
            // 
            resources.ApplyResources(this.labelDualTimeout, "labelDualTimeout");
            this.labelDualTimeout.Name = "labelDualTimeout";
            // 
            // numericUpDownDualTimeout
            // 
            resources.ApplyResources(this.numericUpDownDualTimeout, "numericUpDownDualTimeout");
            this.numericUpDownDualTimeout.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownDualTimeout.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numericUpDownDualTimeout.Name = "numericUpDownDualTimeout";
            // 
            // checkBoxFlexibleDualControl
            // 
            resources.ApplyResources(this.checkBoxFlexibleDualControl, "checkBoxFlexibleDualControl");
            this.checkBoxFlexibleDualControl.Name = "checkBoxFlexibleDualControl";
            this.checkBoxFlexibleDualControl.UseVisualStyleBackColor = true;
            // 
            // TimebaseControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxFlexibleDualControl);
            this.Controls.Add(this.labelRangeDualTimeout);
            this.Controls.Add(this.labelDualTimeout);
            this.Controls.Add(this.numericUpDownDualTimeout);
            this.Controls.Add(this.labelBackTimebase);
            this.Controls.Add(this.labelFrontTimebase);
            this.Controls.Add(this.comboBoxBackTimebase);
            this.Controls.Add(this.comboBoxFrontTimebase);
            this.Name = "TimebaseControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDualTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
