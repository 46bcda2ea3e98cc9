using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    partial class ChannelPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        System.ComponentModel.IContainer components = null;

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
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
            this.m_LabelRecommendedResponseTime = new System.Windows.Forms.Label();
            this.m_LabelRecommendedDCR = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.laPeakWidth = new System.Windows.Forms.Label();
            this.m_RangePeakWidth = new System.Windows.Forms.Label();
            this.m_TextBoxPeakwidth = new System.Windows.Forms.TextBox();
            this.m_CheckBoxUseRecommendedValues = new System.Windows.Forms.CheckBox();
            this.m_LabelRiseTime = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.picBu_HelpFormPeak = new System.Windows.Forms.PictureBox();
            this.laLampMode = new System.Windows.Forms.Label();
            this.m_PanelDataCollection = new System.Windows.Forms.Panel();
            this.m_DataCollectionRateCobo = new System.Windows.Forms.ComboBox();
            this.laRecommendedLampMode = new System.Windows.Forms.Label();
            this.m_ResponseTimeCobo = new System.Windows.Forms.ComboBox();
            this.m_RangeLabelResponseTime = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDCR = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.separatorLine1 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_LampModeController = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_PanelMultiChannel = new System.Windows.Forms.Panel();
            this.laMultiChanPerform = new System.Windows.Forms.Label();
            this.coboMultiChanPerfrom = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.separatorLine4 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_channelGridControl = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.m_AcquisitionTimesVisible = new System.Windows.Forms.CheckBox();
            this.m_WarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            System.Windows.Forms.Label m_LabelStartSettings;
            System.Windows.Forms.Label m_LabelDCR;
            m_LabelStartSettings = new System.Windows.Forms.Label();
            m_LabelDCR = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBu_HelpFormPeak)).BeginInit();
            this.m_PanelDataCollection.SuspendLayout();
            this.m_PanelMultiChannel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).BeginInit();
            this.m_FlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
            m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_LabelDCR
            // 
            resources.ApplyResources(m_LabelDCR, "m_LabelDCR");
            m_LabelDCR.Name = "m_LabelDCR";
            // 
            // m_LabelRecommendedResponseTime
            // 
            resources.ApplyResources(this.m_LabelRecommendedResponseTime, "m_LabelRecommendedResponseTime");
            this.m_LabelRecommendedResponseTime.Name = "m_LabelRecommendedResponseTime";
            // 
            // m_LabelRecommendedDCR
            // 
            resources.ApplyResources(this.m_LabelRecommendedDCR, "m_LabelRecommendedDCR");
            this.m_LabelRecommendedDCR.Name = "m_LabelRecommendedDCR";
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.TabStop = false;
            // 
            // laPeakWidth
            // 
            resources.ApplyResources(this.laPeakWidth, "laPeakWidth");
            this.laPeakWidth.Name = "laPeakWidth";
            // 
            // m_RangePeakWidth
            // 
            resources.ApplyResources(this.m_RangePeakWidth, "m_RangePeakWidth");
            this.m_RangePeakWidth.Name = "m_RangePeakWidth";
            // 
            // m_TextBoxPeakwidth
            // 
            resources.ApplyResources(this.m_TextBoxPeakwidth, "m_TextBoxPeakwidth");
            this.m_TextBoxPeakwidth.Name = "m_TextBoxPeakwidth";
            this.m_TextBoxPeakwidth.TextChanged += new System.EventHandler(this.TextBoxPeakwidth_TextChanged);
            // 
            // m_CheckBoxUseRecommendedValues
            // 
            resources.ApplyResources(this.m_CheckBoxUseRecommendedValues, "m_CheckBoxUseRecommendedValues");
            this.m_CheckBoxUseRecommendedValues.Name = "m_CheckBoxUseRecommendedValues";
            this.m_CheckBoxUseRecommendedValues.UseVisualStyleBackColor = true;
            this.m_CheckBoxUseRecommendedValues.CheckedChanged += new System.EventHandler(this.CheckBoxUseRecommendedValues_CheckedChanged);
            // 
            // m_LabelRiseTime
            // 
            resources.ApplyResources(this.m_LabelRiseTime, "m_LabelRiseTime");
            this.m_LabelRiseTime.Name = "m_LabelRiseTime";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // picBu_HelpFormPeak
            // 
            this.picBu_HelpFormPeak.BackColor = System.Drawing.Color.Transparent;
            this.picBu_HelpFormPeak.Image = global::Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties.Resources.Help_16x16;
            resources.ApplyResources(this.picBu_HelpFormPeak, "picBu_HelpFormPeak");
            this.picBu_HelpFormPeak.Name = "picBu_HelpFormPeak";
            this.picBu_HelpFormPeak.TabStop = false;
            this.picBu_HelpFormPeak.Click += new System.EventHandler(this.picBu_HelpFormPeak_Click);
            // 
            // laLampMode
            // 
            resources.ApplyResources(this.laLampMode, "laLampMode");
            this.laLampMode.Name = "laLampMode";
            // 
            // m_PanelDataCollection
            // 
            this.m_PanelDataCollection.Controls.Add(this.m_DataCollectionRateCobo);
            this.m_PanelDataCollection.Controls.Add(this.laRecommendedLampMode);
            this.m_PanelDataCollection.Controls.Add(this.m_ResponseTimeCobo);
            this.m_PanelDataCollection.Controls.Add(this.textBox1);
            this.m_PanelDataCollection.Controls.Add(this.m_LabelRiseTime);
            this.m_PanelDataCollection.Controls.Add(m_LabelDCR);
            this.m_PanelDataCollection.Controls.Add(this.m_RangeLabelResponseTime);
            this.m_PanelDataCollection.Controls.Add(this.m_RangeLabelDCR);
            this.m_PanelDataCollection.Controls.Add(this.separatorLine1);
            this.m_PanelDataCollection.Controls.Add(this.m_CheckBoxUseRecommendedValues);
            this.m_PanelDataCollection.Controls.Add(this.picBu_HelpFormPeak);
            this.m_PanelDataCollection.Controls.Add(this.m_TextBoxPeakwidth);
            this.m_PanelDataCollection.Controls.Add(this.m_LampModeController);
            this.m_PanelDataCollection.Controls.Add(this.laLampMode);
            this.m_PanelDataCollection.Controls.Add(this.m_RangePeakWidth);
            this.m_PanelDataCollection.Controls.Add(this.laPeakWidth);
            this.m_PanelDataCollection.Controls.Add(this.m_LabelRecommendedResponseTime);
            this.m_PanelDataCollection.Controls.Add(this.m_LabelRecommendedDCR);
            resources.ApplyResources(this.m_PanelDataCollection, "m_PanelDataCollection");
            this.m_PanelDataCollection.Name = "m_PanelDataCollection";
            // 
            // m_DataCollectionRateCobo
            // 
            this.m_DataCollectionRateCobo.FormattingEnabled = true;
            resources.ApplyResources(this.m_DataCollectionRateCobo, "m_DataCollectionRateCobo");
            this.m_DataCollectionRateCobo.Name = "m_DataCollectionRateCobo";
            this.m_DataCollectionRateCobo.SelectedValueChanged += new System.EventHandler(this.m_DataCollectionRateController_SelectedValueChanged);
            this.m_DataCollectionRateCobo.TextChanged += new System.EventHandler(this.m_DataCollectionRateController_TextChanged);
            // 
            // laRecommendedLampMode
            // 
            resources.ApplyResources(this.laRecommendedLampMode, "laRecommendedLampMode");
            this.laRecommendedLampMode.Name = "laRecommendedLampMode";
            // 
            // m_ResponseTimeCobo
            // 
            this.m_ResponseTimeCobo.FormattingEnabled = true;
            resources.ApplyResources(this.m_ResponseTimeCobo, "m_ResponseTimeCobo");
            this.m_ResponseTimeCobo.Name = "m_ResponseTimeCobo";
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
            this.m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate.Nominal";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_LampModeController
            // 
            this.m_LampModeController.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_LampModeController.FormattingEnabled = true;
            resources.ApplyResources(this.m_LampModeController, "m_LampModeController");
            this.m_LampModeController.Name = "m_LampModeController";
            this.m_LampModeController.SymbolPath = "LampMode";
            this.m_LampModeController.SelectedValueChanged += new System.EventHandler(this.LampModesSelectedValueChanged);
            // 
            // m_PanelMultiChannel
            // 
            this.m_PanelMultiChannel.Controls.Add(this.laMultiChanPerform);
            this.m_PanelMultiChannel.Controls.Add(this.coboMultiChanPerfrom);
            this.m_PanelMultiChannel.Controls.Add(this.separatorLine4);
            resources.ApplyResources(this.m_PanelMultiChannel, "m_PanelMultiChannel");
            this.m_PanelMultiChannel.Name = "m_PanelMultiChannel";
            // 
            // laMultiChanPerform
            // 
            resources.ApplyResources(this.laMultiChanPerform, "laMultiChanPerform");
            this.laMultiChanPerform.Name = "laMultiChanPerform";
            // 
            // coboMultiChanPerfrom
            // 
            resources.ApplyResources(this.coboMultiChanPerfrom, "coboMultiChanPerfrom");
            this.coboMultiChanPerfrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coboMultiChanPerfrom.FormattingEnabled = true;
            this.coboMultiChanPerfrom.Name = "coboMultiChanPerfrom";
            this.coboMultiChanPerfrom.SymbolPath = "MultiChannelPerformance";
            // 
            // separatorLine4
            // 
            this.separatorLine4.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine4.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine4.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine4, "separatorLine4");
            this.separatorLine4.Name = "separatorLine4";
            this.separatorLine4.TabStop = false;
            // 
            // m_channelGridControl
            // 
            resources.ApplyResources(this.m_channelGridControl, "m_channelGridControl");
            this.m_channelGridControl.MaximumSize = new System.Drawing.Size(800, 200);
            this.m_channelGridControl.MinimumSize = new System.Drawing.Size(200, 100);
            this.m_channelGridControl.Name = "m_channelGridControl";
            // 
            // m_AcquisitionTimesVisible
            // 
            resources.ApplyResources(this.m_AcquisitionTimesVisible, "m_AcquisitionTimesVisible");
            this.m_AcquisitionTimesVisible.Name = "m_AcquisitionTimesVisible";
            this.m_AcquisitionTimesVisible.UseVisualStyleBackColor = true;
            this.m_AcquisitionTimesVisible.CheckedChanged += new System.EventHandler(this.AcquisitionTimesVisible_CheckedChanged);
            // 
            // m_WarningProvider
            // 
            this.m_WarningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_WarningProvider.ContainerControl = this;
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
            this.m_FlowLayoutPanel.Controls.Add(this.m_channelGridControl);
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelDataCollection);
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelMultiChannel);
            this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // ChannelPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FlowLayoutPanel);
            this.Controls.Add(this.m_AcquisitionTimesVisible);
            this.Controls.Add(m_LabelStartSettings);
            this.Name = "ChannelPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBu_HelpFormPeak)).EndInit();
            this.m_PanelDataCollection.ResumeLayout(false);
            this.m_PanelDataCollection.PerformLayout();
            this.m_PanelMultiChannel.ResumeLayout(false);
            this.m_PanelMultiChannel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).EndInit();
            this.m_FlowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label m_LabelRecommendedResponseTime;
        private System.Windows.Forms.Label m_LabelRecommendedDCR;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label laPeakWidth;
        private System.Windows.Forms.Label m_RangePeakWidth;
        private System.Windows.Forms.TextBox m_TextBoxPeakwidth;
        private System.Windows.Forms.CheckBox m_CheckBoxUseRecommendedValues;
        private System.Windows.Forms.Label m_LabelRiseTime;
        private PropertyRangeLabel m_RangeLabelResponseTime;
        private PropertyRangeLabel m_RangeLabelDCR;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.PictureBox picBu_HelpFormPeak;
        private PropertyStepComboBox m_LampModeController;
        private System.Windows.Forms.Label laLampMode;
        private SeparatorLine separatorLine1;
        private ChannelGridControl m_channelGridControl;
        private System.Windows.Forms.Panel m_PanelDataCollection;
        private System.Windows.Forms.CheckBox m_AcquisitionTimesVisible;
        private System.Windows.Forms.Panel m_PanelMultiChannel;
        private SeparatorLine separatorLine4;
        private System.Windows.Forms.ErrorProvider m_WarningProvider;
        private System.Windows.Forms.Label laRecommendedLampMode;
        private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
        private System.Windows.Forms.Label laMultiChanPerform;
        private PropertyStepComboBox coboMultiChanPerfrom;
        private System.Windows.Forms.ComboBox m_ResponseTimeCobo;
        private System.Windows.Forms.ComboBox m_DataCollectionRateCobo;
    }
}
