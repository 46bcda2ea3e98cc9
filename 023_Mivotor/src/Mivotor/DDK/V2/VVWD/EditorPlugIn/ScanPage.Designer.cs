using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    partial class ScanPage
    {
        #region Used Components

        private SeparatorLine m_separatorScanSettings;
        #endregion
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

        private System.Windows.Forms.CheckBox m_CheckBoxActivateScan;
        private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanelScanSettings;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanPage));
            this.m_separatorScanSettings = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_CheckBoxActivateScan = new System.Windows.Forms.CheckBox();
            this.m_FlowLayoutPanelScanSettings = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_separatorScanSettings
            // 
            this.m_separatorScanSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_separatorScanSettings.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_separatorScanSettings.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_separatorScanSettings, "m_separatorScanSettings");
            this.m_separatorScanSettings.Name = "m_separatorScanSettings";
            this.m_separatorScanSettings.TabStop = false;
            // 
            // m_CheckBoxActivateScan
            // 
            resources.ApplyResources(this.m_CheckBoxActivateScan, "m_CheckBoxActivateScan");
            this.m_CheckBoxActivateScan.Name = "m_CheckBoxActivateScan";
            this.m_CheckBoxActivateScan.UseVisualStyleBackColor = true;
            this.m_CheckBoxActivateScan.CheckedChanged += new System.EventHandler(this.m_CheckBoxActivateScan_CheckedChanged);
            // 
            // m_FlowLayoutPanelScanSettings
            // 
            resources.ApplyResources(this.m_FlowLayoutPanelScanSettings, "m_FlowLayoutPanelScanSettings");
            this.m_FlowLayoutPanelScanSettings.Name = "m_FlowLayoutPanelScanSettings";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.m_separatorScanSettings);
            this.flowLayoutPanel1.Controls.Add(this.m_CheckBoxActivateScan);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.m_FlowLayoutPanelScanSettings);
            this.Name = "ScanPage";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
