namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    partial class ChannelsPage
    {
        private System.ComponentModel.IContainer components = null;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDCR;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelResponseTime;
        private System.Windows.Forms.Label m_LabelResponseTime;
        private System.Windows.Forms.Label m_lblNarrowestPeakWidth;
        private System.Windows.Forms.TextBox m_TextBoxPeakWidth;
        private System.Windows.Forms.ComboBox m_ComboBoxDcr;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.CheckBox m_CheckBoxLinkAllParameters;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_separatorDataCollection;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelsGrid;
        private System.Windows.Forms.Label m_LabelDisabledLink;
        private System.Windows.Forms.LinkLabel m_linkLabelLearnMore;
        private System.Windows.Forms.RadioButton m_rabuAdvanced;
        private System.Windows.Forms.RadioButton m_rabuEasy;
        private System.Windows.Forms.Button m_btnApplyDefaults;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelPeakWidth;
        private System.Windows.Forms.TextBox m_TextBoxResponseTime;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelsPage));
            System.Windows.Forms.Label m_LabelDCR;
            System.Windows.Forms.Label m_LabelStartSettings;
            this.m_lblNarrowestPeakWidth = new System.Windows.Forms.Label();
            this.m_TextBoxPeakWidth = new System.Windows.Forms.TextBox();
            this.m_LabelResponseTime = new System.Windows.Forms.Label();
            this.m_RangeLabelResponseTime = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDCR = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_ComboBoxDcr = new System.Windows.Forms.ComboBox();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_CheckBoxLinkAllParameters = new System.Windows.Forms.CheckBox();
            this.m_separatorDataCollection = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_ChannelsGrid = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.m_linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
            this.m_LabelDisabledLink = new System.Windows.Forms.Label();
            this.m_rabuEasy = new System.Windows.Forms.RadioButton();
            this.m_rabuAdvanced = new System.Windows.Forms.RadioButton();
            this.m_btnApplyDefaults = new System.Windows.Forms.Button();
            this.m_RangeLabelPeakWidth = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TextBoxResponseTime = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            m_LabelDCR = new System.Windows.Forms.Label();
            m_LabelStartSettings = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelDCR
            // 
            resources.ApplyResources(m_LabelDCR, "m_LabelDCR");
            m_LabelDCR.Name = "m_LabelDCR";
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
            m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_lblNarrowestPeakWidth
            // 
            resources.ApplyResources(this.m_lblNarrowestPeakWidth, "m_lblNarrowestPeakWidth");
            this.m_lblNarrowestPeakWidth.Name = "m_lblNarrowestPeakWidth";
            // 
            // m_TextBoxPeakWidth
            // 
            resources.ApplyResources(this.m_TextBoxPeakWidth, "m_TextBoxPeakWidth");
            this.m_TextBoxPeakWidth.Name = "m_TextBoxPeakWidth";
            this.m_TextBoxPeakWidth.TextChanged += new System.EventHandler(this.TextBoxPeakwidth_TextChanged);
            // 
            // m_LabelResponseTime
            // 
            resources.ApplyResources(this.m_LabelResponseTime, "m_LabelResponseTime");
            this.m_LabelResponseTime.Name = "m_LabelResponseTime";
            // 
            // m_RangeLabelResponseTime
            // 
            resources.ApplyResources(this.m_RangeLabelResponseTime, "m_RangeLabelResponseTime");
            this.m_RangeLabelResponseTime.Name = "m_RangeLabelResponseTime";
            this.m_RangeLabelResponseTime.SymbolPath = "ResponseTime";
            // 
            // m_RangeLabelDCR
            // 
            resources.ApplyResources(this.m_RangeLabelDCR, "m_RangeLabelDCR");
            this.m_RangeLabelDCR.Name = "m_RangeLabelDCR";
            this.m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate";
            // 
            // m_ComboBoxDcr
            // 
            resources.ApplyResources(this.m_ComboBoxDcr, "m_ComboBoxDcr");
            this.m_ComboBoxDcr.FormattingEnabled = true;
            this.m_ComboBoxDcr.Name = "m_ComboBoxDcr";
            this.m_ComboBoxDcr.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxDcr_SelectedIndexChanged);
            this.m_ComboBoxDcr.SelectedValueChanged += new System.EventHandler(this.m_ComboBoxDcr_SelectedValueChanged);
            this.m_ComboBoxDcr.TextChanged += new System.EventHandler(this.m_ComboBoxDcr_TextChanged);
            this.m_ComboBoxDcr.Validating += new System.ComponentModel.CancelEventHandler(this.m_ComboBoxDcr_Validating);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_CheckBoxLinkAllParameters
            // 
            resources.ApplyResources(this.m_CheckBoxLinkAllParameters, "m_CheckBoxLinkAllParameters");
            this.m_CheckBoxLinkAllParameters.Checked = true;
            this.m_CheckBoxLinkAllParameters.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxLinkAllParameters.Name = "m_CheckBoxLinkAllParameters";
            this.m_CheckBoxLinkAllParameters.UseVisualStyleBackColor = true;
            this.m_CheckBoxLinkAllParameters.CheckedChanged += new System.EventHandler(this.CheckBoxLinkAllParameters_CheckedChanged);
            // 
            // m_separatorDataCollection
            // 
            this.m_separatorDataCollection.BackColor = System.Drawing.Color.Transparent;
            this.m_separatorDataCollection.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_separatorDataCollection.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_separatorDataCollection, "m_separatorDataCollection");
            this.m_separatorDataCollection.Name = "m_separatorDataCollection";
            this.m_separatorDataCollection.TabStop = false;
            // 
            // m_ChannelsGrid
            // 
            resources.ApplyResources(this.m_ChannelsGrid, "m_ChannelsGrid");
            this.m_ChannelsGrid.Name = "m_ChannelsGrid";
            // 
            // m_linkLabelLearnMore
            // 
            resources.ApplyResources(this.m_linkLabelLearnMore, "m_linkLabelLearnMore");
            this.m_linkLabelLearnMore.Name = "m_linkLabelLearnMore";
            this.m_linkLabelLearnMore.TabStop = true;
            this.m_linkLabelLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // m_LabelDisabledLink
            // 
            resources.ApplyResources(this.m_LabelDisabledLink, "m_LabelDisabledLink");
            this.m_LabelDisabledLink.Name = "m_LabelDisabledLink";
            // 
            // m_rabuEasy
            // 
            resources.ApplyResources(this.m_rabuEasy, "m_rabuEasy");
            this.m_rabuEasy.Name = "m_rabuEasy";
            this.m_rabuEasy.TabStop = true;
            this.m_rabuEasy.UseVisualStyleBackColor = true;
            this.m_rabuEasy.CheckedChanged += new System.EventHandler(this.rabu_CheckedChanged);
            // 
            // m_rabuAdvanced
            // 
            resources.ApplyResources(this.m_rabuAdvanced, "m_rabuAdvanced");
            this.m_rabuAdvanced.Name = "m_rabuAdvanced";
            this.m_rabuAdvanced.TabStop = true;
            this.m_rabuAdvanced.UseVisualStyleBackColor = true;
            this.m_rabuAdvanced.CheckedChanged += new System.EventHandler(this.rabu_CheckedChanged);
            // 
            // m_btnApplyDefaults
            // 
            resources.ApplyResources(this.m_btnApplyDefaults, "m_btnApplyDefaults");
            this.m_btnApplyDefaults.Name = "m_btnApplyDefaults";
            this.m_btnApplyDefaults.UseVisualStyleBackColor = true;
            this.m_btnApplyDefaults.Click += new System.EventHandler(this.m_btnApplyDefaults_Click);
            // 
            // m_RangeLabelPeakWidth
            // 
            resources.ApplyResources(this.m_RangeLabelPeakWidth, "m_RangeLabelPeakWidth");
            this.m_RangeLabelPeakWidth.Name = "m_RangeLabelPeakWidth";
            this.m_RangeLabelPeakWidth.SymbolPath = "PeakWidth";
            // 
            // m_TextBoxResponseTime
            // 
            resources.ApplyResources(this.m_TextBoxResponseTime, "m_TextBoxResponseTime");
            this.m_TextBoxResponseTime.Name = "m_TextBoxResponseTime";
            this.m_TextBoxResponseTime.TextChanged += new System.EventHandler(this.TextBoxResponseTime_TextChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_separatorDataCollection);
            this.panel1.Controls.Add(this.m_ComboBoxDcr);
            this.panel1.Controls.Add(this.m_RangeLabelDCR);
            this.panel1.Controls.Add(this.m_RangeLabelPeakWidth);
            this.panel1.Controls.Add(this.m_RangeLabelResponseTime);
            this.panel1.Controls.Add(this.m_btnApplyDefaults);
            this.panel1.Controls.Add(m_LabelDCR);
            this.panel1.Controls.Add(this.m_LabelResponseTime);
            this.panel1.Controls.Add(this.m_CheckBoxLinkAllParameters);
            this.panel1.Controls.Add(this.m_LabelDisabledLink);
            this.panel1.Controls.Add(this.m_TextBoxPeakWidth);
            this.panel1.Controls.Add(this.m_linkLabelLearnMore);
            this.panel1.Controls.Add(this.m_TextBoxResponseTime);
            this.panel1.Controls.Add(this.m_lblNarrowestPeakWidth);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(m_LabelStartSettings);
            this.panel2.Controls.Add(this.m_rabuAdvanced);
            this.panel2.Controls.Add(this.m_ChannelsGrid);
            this.panel2.Controls.Add(this.m_rabuEasy);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // ChannelsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ChannelsPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
