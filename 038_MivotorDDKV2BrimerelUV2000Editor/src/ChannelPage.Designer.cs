namespace Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn {
    partial class ChannelPage {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
            this.m_labelResponse = new System.Windows.Forms.Label();
            this.m_rangeResponse = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_SeparatorResponse = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_LabelStartSettings = new System.Windows.Forms.Label();
            this.m_ChannelGridControl = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.m_SeparatorLineSettings = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_cboxResponse = new System.Windows.Forms.ComboBox();
            this.labelDetectionMode = new System.Windows.Forms.Label();
            this.m_ComboBoxDetectionMode = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.SuspendLayout();
            // 
            // m_labelResponse
            // 
            resources.ApplyResources(this.m_labelResponse, "m_labelResponse");
            this.m_labelResponse.Name = "m_labelResponse";
            // 
            // m_rangeResponse
            // 
            resources.ApplyResources(this.m_rangeResponse, "m_rangeResponse");
            this.m_rangeResponse.Name = "m_rangeResponse";
            this.m_rangeResponse.SymbolPath = "Response";
            // 
            // m_SeparatorResponse
            // 
            resources.ApplyResources(this.m_SeparatorResponse, "m_SeparatorResponse");
            this.m_SeparatorResponse.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorResponse.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_SeparatorResponse.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorResponse.Name = "m_SeparatorResponse";
            this.m_SeparatorResponse.TabStop = false;
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(this.m_LabelStartSettings, "m_LabelStartSettings");
            this.m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_ChannelGridControl
            // 
            this.m_ChannelGridControl.AcquisitionOnEnabled = true;
            this.m_ChannelGridControl.AcquisitionTimesVisible = true;
            resources.ApplyResources(this.m_ChannelGridControl, "m_ChannelGridControl");
            this.m_ChannelGridControl.MinimumSize = new System.Drawing.Size(450, 100);
            this.m_ChannelGridControl.Name = "m_ChannelGridControl";
            // 
            // m_SeparatorLineSettings
            // 
            resources.ApplyResources(this.m_SeparatorLineSettings, "m_SeparatorLineSettings");
            this.m_SeparatorLineSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_SeparatorLineSettings.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineSettings.Name = "m_SeparatorLineSettings";
            this.m_SeparatorLineSettings.TabStop = false;
            // 
            // m_cboxResponse
            // 
            this.m_cboxResponse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboxResponse.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboxResponse, "m_cboxResponse");
            this.m_cboxResponse.Name = "m_cboxResponse";
            // 
            // labelDetectionMode
            // 
            resources.ApplyResources(this.labelDetectionMode, "labelDetectionMode");
            this.labelDetectionMode.Name = "labelDetectionMode";
            // 
            // m_ComboBoxDetectionMode
            // 
            this.m_ComboBoxDetectionMode.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxDetectionMode, "m_ComboBoxDetectionMode");
            this.m_ComboBoxDetectionMode.Name = "m_ComboBoxDetectionMode";
            this.m_ComboBoxDetectionMode.SymbolPath = "DetectionMode";
            // 
            // ChannelPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ComboBoxDetectionMode);
            this.Controls.Add(this.labelDetectionMode);
            this.Controls.Add(this.m_cboxResponse);
            this.Controls.Add(this.m_LabelStartSettings);
            this.Controls.Add(this.m_ChannelGridControl);
            this.Controls.Add(this.m_SeparatorLineSettings);
            this.Controls.Add(this.m_SeparatorResponse);
            this.Controls.Add(this.m_rangeResponse);
            this.Controls.Add(this.m_labelResponse);
            this.Name = "ChannelPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_labelResponse;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rangeResponse;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorResponse;
        private System.Windows.Forms.Label m_LabelStartSettings;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelGridControl;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineSettings;
        private System.Windows.Forms.ComboBox m_cboxResponse;
        private System.Windows.Forms.Label labelDetectionMode;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxDetectionMode;
    }
}
