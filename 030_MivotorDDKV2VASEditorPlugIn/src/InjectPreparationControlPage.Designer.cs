using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    partial class InjectPreparationControlPage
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectPreparationControlPage));
            this.m_LabelDescription = new System.Windows.Forms.Label();
            this.separatorLine = new SeparatorLine();
            this.m_RadioNone = new System.Windows.Forms.RadioButton();
            this.m_RadioNonOverlapped = new System.Windows.Forms.RadioButton();
            this.m_RadioOverlapped = new System.Windows.Forms.RadioButton();
            this.m_TextBoxPreparationTime = new System.Windows.Forms.TextBox();
            this.m_UnitLabelPreparationTime = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelDescription
            // 
            resources.ApplyResources(this.m_LabelDescription, "m_LabelDescription");
            this.m_LabelDescription.Name = "m_LabelDescription";
            // 
            // separatorLine
            // 
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // m_RadioNone
            // 
            resources.ApplyResources(this.m_RadioNone, "m_RadioNone");
            this.m_RadioNone.Name = "m_RadioNone";
            this.m_RadioNone.TabStop = true;
            this.m_RadioNone.UseVisualStyleBackColor = true;
            this.m_RadioNone.CheckedChanged += new System.EventHandler(this.PreparationMode_CheckedChanged);
            // 
            // m_RadioNonOverlapped
            // 
            resources.ApplyResources(this.m_RadioNonOverlapped, "m_RadioNonOverlapped");
            this.m_RadioNonOverlapped.Name = "m_RadioNonOverlapped";
            this.m_RadioNonOverlapped.TabStop = true;
            this.m_RadioNonOverlapped.UseVisualStyleBackColor = true;
            this.m_RadioNonOverlapped.CheckedChanged += new System.EventHandler(this.PreparationMode_CheckedChanged);
            // 
            // m_RadioOverlapped
            // 
            resources.ApplyResources(this.m_RadioOverlapped, "m_RadioOverlapped");
            this.m_RadioOverlapped.Name = "m_RadioOverlapped";
            this.m_RadioOverlapped.TabStop = true;
            this.m_RadioOverlapped.UseVisualStyleBackColor = true;
            this.m_RadioOverlapped.CheckedChanged += new System.EventHandler(this.PreparationMode_CheckedChanged);
            // 
            // m_TextBoxPreparationTime
            // 
            resources.ApplyResources(this.m_TextBoxPreparationTime, "m_TextBoxPreparationTime");
            this.m_TextBoxPreparationTime.Name = "m_TextBoxPreparationTime";
            this.m_TextBoxPreparationTime.TextChanged += new System.EventHandler(this.PreparationTimeTextChanged);
            // 
            // m_UnitLabelPreparationTime
            // 
            resources.ApplyResources(this.m_UnitLabelPreparationTime, "m_UnitLabelPreparationTime");
            this.m_UnitLabelPreparationTime.Name = "m_UnitLabelPreparationTime";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // InjectPreparationControlPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_UnitLabelPreparationTime);
            this.Controls.Add(this.m_TextBoxPreparationTime);
            this.Controls.Add(this.m_RadioOverlapped);
            this.Controls.Add(this.m_RadioNonOverlapped);
            this.Controls.Add(this.m_RadioNone);
            this.Controls.Add(this.m_LabelDescription);
            this.Controls.Add(this.separatorLine);
            this.Name = "InjectPreparationControlPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_LabelDescription;
        private SeparatorLine separatorLine;
        private System.Windows.Forms.RadioButton m_RadioNone;
        private System.Windows.Forms.RadioButton m_RadioNonOverlapped;
        private System.Windows.Forms.RadioButton m_RadioOverlapped;
        private System.Windows.Forms.TextBox m_TextBoxPreparationTime;
        private System.Windows.Forms.Label m_UnitLabelPreparationTime;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;                

    }
}
