namespace Mivotor.DDK.V2.QD4000.EditorPlugIn
{
    partial class QDOptionsPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QDOptionsPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.collectionRate = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.autozero = new System.Windows.Forms.ComboBox();
            this.m_Groupbox = new System.Windows.Forms.GroupBox();
            this.m_LabelTemp = new System.Windows.Forms.Label();
            this.m_PropertyRangeLabelTemp = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyTextBoxTemp = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelVoltage = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelVoltage = new System.Windows.Forms.Label();
            this.m_PropertyTextBoxVoltage = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RadioButtonOff = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonOn = new System.Windows.Forms.RadioButton();
            this.m_ChannelControl = new Mivotor.DDK.V2.CommonPages.Channels.ChannelControl();
            this.m_Groupbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // collectionRate
            // 
            this.collectionRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.collectionRate.FormattingEnabled = true;
            this.collectionRate.Items.AddRange(new object[] {
            resources.GetString("collectionRate.Items")});
            resources.ApplyResources(this.collectionRate, "collectionRate");
            this.collectionRate.Name = "collectionRate";
            this.collectionRate.SymbolPath = "Data_Collection_Rate";
            // 
            // autozero
            // 
            this.autozero.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.autozero.FormattingEnabled = true;
            resources.ApplyResources(this.autozero, "autozero");
            this.autozero.Name = "autozero";
            // 
            // m_Groupbox
            // 
            this.m_Groupbox.Controls.Add(this.m_LabelTemp);
            this.m_Groupbox.Controls.Add(this.m_PropertyRangeLabelTemp);
            this.m_Groupbox.Controls.Add(this.m_PropertyTextBoxTemp);
            this.m_Groupbox.Controls.Add(this.m_PropertyRangeLabelVoltage);
            this.m_Groupbox.Controls.Add(this.m_LabelVoltage);
            this.m_Groupbox.Controls.Add(this.m_PropertyTextBoxVoltage);
            this.m_Groupbox.Controls.Add(this.m_RadioButtonOff);
            this.m_Groupbox.Controls.Add(this.m_RadioButtonOn);
            resources.ApplyResources(this.m_Groupbox, "m_Groupbox");
            this.m_Groupbox.Name = "m_Groupbox";
            this.m_Groupbox.TabStop = false;
            // 
            // m_LabelTemp
            // 
            resources.ApplyResources(this.m_LabelTemp, "m_LabelTemp");
            this.m_LabelTemp.Name = "m_LabelTemp";
            // 
            // m_PropertyRangeLabelTemp
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelTemp, "m_PropertyRangeLabelTemp");
            this.m_PropertyRangeLabelTemp.Name = "m_PropertyRangeLabelTemp";
            this.m_PropertyRangeLabelTemp.SymbolPath = "Temperature_Compensation";
            // 
            // m_PropertyTextBoxTemp
            // 
            resources.ApplyResources(this.m_PropertyTextBoxTemp, "m_PropertyTextBoxTemp");
            this.m_PropertyTextBoxTemp.Name = "m_PropertyTextBoxTemp";
            this.m_PropertyTextBoxTemp.SymbolPath = "Temperature_Compensation";
            // 
            // m_PropertyRangeLabelVoltage
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelVoltage, "m_PropertyRangeLabelVoltage");
            this.m_PropertyRangeLabelVoltage.Name = "m_PropertyRangeLabelVoltage";
            this.m_PropertyRangeLabelVoltage.SymbolPath = "Voltage";
            // 
            // m_LabelVoltage
            // 
            resources.ApplyResources(this.m_LabelVoltage, "m_LabelVoltage");
            this.m_LabelVoltage.Name = "m_LabelVoltage";
            // 
            // m_PropertyTextBoxVoltage
            // 
            resources.ApplyResources(this.m_PropertyTextBoxVoltage, "m_PropertyTextBoxVoltage");
            this.m_PropertyTextBoxVoltage.Name = "m_PropertyTextBoxVoltage";
            this.m_PropertyTextBoxVoltage.SymbolPath = "Voltage";
            // 
            // m_RadioButtonOff
            // 
            resources.ApplyResources(this.m_RadioButtonOff, "m_RadioButtonOff");
            this.m_RadioButtonOff.Name = "m_RadioButtonOff";
            this.m_RadioButtonOff.UseVisualStyleBackColor = true;
            // 
            // m_RadioButtonOn
            // 
            resources.ApplyResources(this.m_RadioButtonOn, "m_RadioButtonOn");
            this.m_RadioButtonOn.Checked = true;
            this.m_RadioButtonOn.Name = "m_RadioButtonOn";
            this.m_RadioButtonOn.TabStop = true;
            this.m_RadioButtonOn.UseVisualStyleBackColor = true;
            this.m_RadioButtonOn.CheckedChanged += new System.EventHandler(this.OnCellSelectionChanged);
            // 
            // m_ChannelControl
            // 
            resources.ApplyResources(this.m_ChannelControl, "m_ChannelControl");
            this.m_ChannelControl.Name = "m_ChannelControl";
            this.m_ChannelControl.NoDetector = false;
            // 
            // QDOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelControl);
            this.Controls.Add(this.m_Groupbox);
            this.Controls.Add(this.autozero);
            this.Controls.Add(this.collectionRate);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "QDOptionsPage";
            this.m_Groupbox.ResumeLayout(false);
            this.m_Groupbox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox collectionRate;
        private System.Windows.Forms.ComboBox autozero;
        private System.Windows.Forms.GroupBox m_Groupbox;
        private System.Windows.Forms.RadioButton m_RadioButtonOff;
        private System.Windows.Forms.RadioButton m_RadioButtonOn;
        private Mivotor.DDK.V2.CommonPages.Channels.ChannelControl m_ChannelControl;
        private System.Windows.Forms.Label m_LabelVoltage;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyTextBoxVoltage;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelVoltage;
        private System.Windows.Forms.Label m_LabelTemp;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelTemp;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyTextBoxTemp;
    }
}
