namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    partial class FlFieldPage
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::Mivotor.DDK.V2.FLD3000.EditorPlugIn.FlFieldPage));
            this.laComputedDcr = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_PanelComputedDcr = new System.Windows.Forms.Panel();
            this.m_coboScanSignalType = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.laScanSignal = new System.Windows.Forms.Label();
            this.m_WarningPictureBox = new System.Windows.Forms.PictureBox();
            this.laExpectedNumberOfScan = new System.Windows.Forms.Label();
            this.laNumberOfScans = new System.Windows.Forms.Label();
            this.laCalculatedScanDuration = new System.Windows.Forms.Label();
            this.laScanDuration = new System.Windows.Forms.Label();
            this.laCalculatedDcr = new System.Windows.Forms.Label();
            this.m_PanelResponseTime = new System.Windows.Forms.Panel();
            this.m_LableResponseTimeInfo = new System.Windows.Forms.Label();
            this.propRangeLaRt = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelRiseTime = new System.Windows.Forms.Label();
            this.propComboResponseTime = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_FlowPanelFlFieldProps = new System.Windows.Forms.FlowLayoutPanel();
            this.m_WarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.m_PanelComputedDcr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningPictureBox)).BeginInit();
            this.m_PanelResponseTime.SuspendLayout();
            this.m_TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // laComputedDcr
            // 
            resources.ApplyResources(this.laComputedDcr, "laComputedDcr");
            this.laComputedDcr.Name = "laComputedDcr";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_PanelComputedDcr
            // 
            this.m_PanelComputedDcr.Controls.Add(this.m_coboScanSignalType);
            this.m_PanelComputedDcr.Controls.Add(this.laScanSignal);
            this.m_PanelComputedDcr.Controls.Add(this.m_WarningPictureBox);
            this.m_PanelComputedDcr.Controls.Add(this.laExpectedNumberOfScan);
            this.m_PanelComputedDcr.Controls.Add(this.laNumberOfScans);
            this.m_PanelComputedDcr.Controls.Add(this.laCalculatedScanDuration);
            this.m_PanelComputedDcr.Controls.Add(this.laScanDuration);
            this.m_PanelComputedDcr.Controls.Add(this.laCalculatedDcr);
            this.m_PanelComputedDcr.Controls.Add(this.laComputedDcr);
            resources.ApplyResources(this.m_PanelComputedDcr, "m_PanelComputedDcr");
            this.m_PanelComputedDcr.Name = "m_PanelComputedDcr";
            // 
            // m_coboScanSignalType
            // 
            this.m_coboScanSignalType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_coboScanSignalType.FormattingEnabled = true;
            resources.ApplyResources(this.m_coboScanSignalType, "m_coboScanSignalType");
            this.m_coboScanSignalType.Name = "m_coboScanSignalType";
            this.m_coboScanSignalType.SymbolPath = "ScanSignalType";
            // 
            // laScanSignal
            // 
            resources.ApplyResources(this.laScanSignal, "laScanSignal");
            this.laScanSignal.Name = "laScanSignal";
            // 
            // m_WarningPictureBox
            // 
            resources.ApplyResources(this.m_WarningPictureBox, "m_WarningPictureBox");
            this.m_WarningPictureBox.MaximumSize = new System.Drawing.Size(16, 16);
            this.m_WarningPictureBox.Name = "m_WarningPictureBox";
            this.m_WarningPictureBox.TabStop = false;
            // 
            // laExpectedNumberOfScan
            // 
            resources.ApplyResources(this.laExpectedNumberOfScan, "laExpectedNumberOfScan");
            this.laExpectedNumberOfScan.Name = "laExpectedNumberOfScan";
            // 
            // laNumberOfScans
            // 
            resources.ApplyResources(this.laNumberOfScans, "laNumberOfScans");
            this.laNumberOfScans.Name = "laNumberOfScans";
            // 
            // laCalculatedScanDuration
            // 
            resources.ApplyResources(this.laCalculatedScanDuration, "laCalculatedScanDuration");
            this.laCalculatedScanDuration.Name = "laCalculatedScanDuration";
            // 
            // laScanDuration
            // 
            resources.ApplyResources(this.laScanDuration, "laScanDuration");
            this.laScanDuration.Name = "laScanDuration";
            // 
            // laCalculatedDcr
            // 
            resources.ApplyResources(this.laCalculatedDcr, "laCalculatedDcr");
            this.laCalculatedDcr.Name = "laCalculatedDcr";
            // 
            // m_PanelResponseTime
            // 
            this.m_PanelResponseTime.Controls.Add(this.m_LableResponseTimeInfo);
            this.m_PanelResponseTime.Controls.Add(this.propRangeLaRt);
            this.m_PanelResponseTime.Controls.Add(this.m_LabelRiseTime);
            this.m_PanelResponseTime.Controls.Add(this.propComboResponseTime);
            resources.ApplyResources(this.m_PanelResponseTime, "m_PanelResponseTime");
            this.m_PanelResponseTime.Name = "m_PanelResponseTime";
            // 
            // m_LableResponseTimeInfo
            // 
            resources.ApplyResources(this.m_LableResponseTimeInfo, "m_LableResponseTimeInfo");
            this.m_LableResponseTimeInfo.Name = "m_LableResponseTimeInfo";
            // 
            // propRangeLaRt
            // 
            resources.ApplyResources(this.propRangeLaRt, "propRangeLaRt");
            this.propRangeLaRt.Name = "propRangeLaRt";
            this.propRangeLaRt.SymbolPath = "ResponseTime3D";
            // 
            // m_LabelRiseTime
            // 
            resources.ApplyResources(this.m_LabelRiseTime, "m_LabelRiseTime");
            this.m_LabelRiseTime.Name = "m_LabelRiseTime";
            // 
            // propComboResponseTime
            // 
            this.propComboResponseTime.FormattingEnabled = true;
            resources.ApplyResources(this.propComboResponseTime, "propComboResponseTime");
            this.propComboResponseTime.Name = "propComboResponseTime";
            this.propComboResponseTime.SymbolPath = "ResponseTime3D";
            // 
            // m_TableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelResponseTime, 0, 2);
            this.m_TableLayoutPanel.Controls.Add(this.m_FlowPanelFlFieldProps, 0, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelComputedDcr, 0, 1);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_FlowPanelFlFieldProps
            // 
            resources.ApplyResources(this.m_FlowPanelFlFieldProps, "m_FlowPanelFlFieldProps");
            this.m_FlowPanelFlFieldProps.Name = "m_FlowPanelFlFieldProps";
            // 
            // m_WarningProvider
            // 
            this.m_WarningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_WarningProvider.ContainerControl = this;
            // 
            // FlFieldPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TableLayoutPanel);
            this.Name = "FlFieldPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.m_PanelComputedDcr.ResumeLayout(false);
            this.m_PanelComputedDcr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningPictureBox)).EndInit();
            this.m_PanelResponseTime.ResumeLayout(false);
            this.m_PanelResponseTime.PerformLayout();
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label laComputedDcr;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Panel m_PanelResponseTime;
        private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propRangeLaRt;
        private System.Windows.Forms.Label m_LabelRiseTime;
        private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox propComboResponseTime;
        private System.Windows.Forms.Panel m_PanelComputedDcr;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel m_FlowPanelFlFieldProps;
        private System.Windows.Forms.Label laScanSignal;
        private System.Windows.Forms.Label laCalculatedDcr;
        private System.Windows.Forms.Label laCalculatedScanDuration;
        private System.Windows.Forms.Label laScanDuration;
        private System.Windows.Forms.Label laExpectedNumberOfScan;
        private System.Windows.Forms.Label laNumberOfScans;
        private System.Windows.Forms.PictureBox m_WarningPictureBox;
        private System.Windows.Forms.ErrorProvider m_WarningProvider;
        private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_coboScanSignalType;
        private System.Windows.Forms.Label m_LableResponseTimeInfo;
    }
}
