namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    partial class TemperatureControlPage
    {
        private System.ComponentModel.IContainer components = null;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox
            m_CheckBoxUseTemperatureControl;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox
            m_PropertyStepTextBoxNominalTemperature;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel
            m_PropertyRangeLabelNominalTemperature;
        private System.Windows.Forms.Label label1;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine
            separatorLine2;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemperatureControlPage));
            this.m_CheckBoxUseTemperatureControl = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_PropertyStepTextBoxNominalTemperature = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelNominalTemperature = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.separatorLine2 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.SuspendLayout();
            // 
            // m_CheckBoxUseTemperatureControl
            // 
            resources.ApplyResources(this.m_CheckBoxUseTemperatureControl, "m_CheckBoxUseTemperatureControl");
            this.m_CheckBoxUseTemperatureControl.Name = "m_CheckBoxUseTemperatureControl";
            this.m_CheckBoxUseTemperatureControl.SymbolPath = "TempCtrl";
            this.m_CheckBoxUseTemperatureControl.UseVisualStyleBackColor = true;
            // 
            // m_PropertyStepTextBoxNominalTemperature
            // 
            resources.ApplyResources(this.m_PropertyStepTextBoxNominalTemperature, "m_PropertyStepTextBoxNominalTemperature");
            this.m_PropertyStepTextBoxNominalTemperature.Name = "m_PropertyStepTextBoxNominalTemperature";
            this.m_PropertyStepTextBoxNominalTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // m_PropertyRangeLabelNominalTemperature
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelNominalTemperature, "m_PropertyRangeLabelNominalTemperature");
            this.m_PropertyRangeLabelNominalTemperature.Name = "m_PropertyRangeLabelNominalTemperature";
            this.m_PropertyRangeLabelNominalTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // TemperatureControlPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_PropertyRangeLabelNominalTemperature);
            this.Controls.Add(this.m_CheckBoxUseTemperatureControl);
            this.Controls.Add(this.m_PropertyStepTextBoxNominalTemperature);
            this.Controls.Add(this.separatorLine2);
            this.Name = "TemperatureControlPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
