namespace Brimerel.GCMS.Chromeleon.Hermes.Config
{
	partial class HermesDriverConfigDlg
	{
		#region Windows Form Designer generated code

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
			if ( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{ 
	        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HermesDriverConfigDlg));
	        this.btnGet = new System.Windows.Forms.Button();
	        this.btnOK = new System.Windows.Forms.Button();
	        this.ctnCancel = new System.Windows.Forms.Button();
	        this.panel1 = new System.Windows.Forms.Panel();
	        this.tab = new System.Windows.Forms.TabControl();
	        this.pageGeneral = new System.Windows.Forms.TabPage();
	        this.ctrlGeneralConfig = new Brimerel.GCMS.Hermes.Controls.Config.GeneralConfigCmControl();
	        this.pageHandshake = new System.Windows.Forms.TabPage();
	        this.ctrlHandshakeConfig = new Brimerel.GCMS.Hermes.Controls.Config.HandshakeConfigControl();
	        this.pageInlets = new System.Windows.Forms.TabPage();
	        this.ctrlInletConfig = new Brimerel.GCMS.Hermes.Controls.Config.InletConfigControl();
	        this.pageDetectors = new System.Windows.Forms.TabPage();
	        this.ctrlDetectorConfig = new Brimerel.GCMS.Hermes.Controls.Config.DetectorConfigControl();
	        this.pageValveOven = new System.Windows.Forms.TabPage();
	        this.ctrlValveOvenConfig = new Brimerel.GCMS.Hermes.Controls.Config.ValveOvenConfigControl();
	        this.pageAuxTemperature = new System.Windows.Forms.TabPage();
	        this.ctrlAuxTempConfig = new Brimerel.GCMS.Hermes.Controls.Config.AuxTempConfigControl();
	        this.pageAuxCarrier = new System.Windows.Forms.TabPage();
	        this.ctrlAuxCarrierConfig = new Brimerel.GCMS.Hermes.Controls.Config.AuxCarrierConfigControl();
	        this.panel1.SuspendLayout();
	        this.tab.SuspendLayout();
	        this.pageGeneral.SuspendLayout();
	        this.pageHandshake.SuspendLayout();
	        this.pageInlets.SuspendLayout();
	        this.pageDetectors.SuspendLayout();
	        this.pageValveOven.SuspendLayout();
	        this.pageAuxTemperature.SuspendLayout();
	        this.pageAuxCarrier.SuspendLayout();
	        this.SuspendLayout();
	        // 
	        // btnGet
	        // 
	        resources.ApplyResources(this.btnGet, "btnGet");
	        this.btnGet.Name = "btnGet";
	        this.btnGet.Click += new System.EventHandler(this.btnGet_Click);
	        // 
	        // btnOK
	        // 
	        resources.ApplyResources(this.btnOK, "btnOK");
	        this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
	        this.btnOK.Name = "btnOK";
	        // 
	        // ctnCancel
	        // 
	        resources.ApplyResources(this.ctnCancel, "ctnCancel");
	        this.ctnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	        this.ctnCancel.Name = "ctnCancel";
	        // 
	        // panel1
	        // 
	        this.panel1.Controls.Add(this.btnOK);
	        this.panel1.Controls.Add(this.btnGet);
	        this.panel1.Controls.Add(this.ctnCancel);
	        resources.ApplyResources(this.panel1, "panel1");
	        this.panel1.Name = "panel1";
	        // 
	        // tab
	        // 
	        this.tab.Controls.Add(this.pageGeneral);
	        this.tab.Controls.Add(this.pageHandshake);
	        this.tab.Controls.Add(this.pageInlets);
	        this.tab.Controls.Add(this.pageDetectors);
	        this.tab.Controls.Add(this.pageValveOven);
	        this.tab.Controls.Add(this.pageAuxTemperature);
	        this.tab.Controls.Add(this.pageAuxCarrier);
	        resources.ApplyResources(this.tab, "tab");
	        this.tab.Name = "tab";
	        this.tab.SelectedIndex = 0;
	        this.tab.Deselected += new System.Windows.Forms.TabControlEventHandler(this.tab_Deselected);
	        // 
	        // pageGeneral
	        // 
	        this.pageGeneral.BackColor = System.Drawing.SystemColors.Control;
	        this.pageGeneral.Controls.Add( this.ctrlGeneralConfig );
	        resources.ApplyResources(this.pageGeneral, "pageGeneral");
	        this.pageGeneral.Name = "pageGeneral";
	        // 
	        // ctrlGeneralConfig
	        // 
	        resources.ApplyResources(this.ctrlGeneralConfig, "ctrlGeneralConfig");
	        this.ctrlGeneralConfig.Name = "ctrlGeneralConfig";
	        // 
	        // pageHandshake
	        // 
	        this.pageHandshake.BackColor = System.Drawing.SystemColors.Control;
	        this.pageHandshake.Controls.Add( this.ctrlHandshakeConfig );
	        resources.ApplyResources(this.pageHandshake, "pageHandshake");
	        this.pageHandshake.Name = "pageHandshake";
	        // 
	        // ctrlHandshakeConfig
	        // 
	        resources.ApplyResources(this.ctrlHandshakeConfig, "ctrlHandshakeConfig");
	        this.ctrlHandshakeConfig.Name = "ctrlHandshakeConfig";
	        // 
	        // pageInlets
	        // 
	        this.pageInlets.BackColor = System.Drawing.SystemColors.Control;
	        this.pageInlets.Controls.Add(this.ctrlInletConfig);
	        resources.ApplyResources(this.pageInlets, "pageInlets");
	        this.pageInlets.Name = "pageInlets";
	        // 
	        // ctrlInletConfig
	        // 
	        resources.ApplyResources(this.ctrlInletConfig, "ctrlInletConfig");
	        this.ctrlInletConfig.Name = "ctrlInletConfig";
	        this.ctrlInletConfig.ShowInletNames = true;
	        // 
	        // pageDetectors
	        // 
	        this.pageDetectors.BackColor = System.Drawing.SystemColors.Control;
	        this.pageDetectors.Controls.Add( this.ctrlDetectorConfig );
	        resources.ApplyResources(this.pageDetectors, "pageDetectors");
	        this.pageDetectors.Name = "pageDetectors";
	        // 
	        // ctrlDetectorConfig
	        // 
	        resources.ApplyResources(this.ctrlDetectorConfig, "ctrlDetectorConfig");
	        this.ctrlDetectorConfig.Name = "ctrlDetectorConfig";
	        // 
	        // pageValveOven
	        // 
	        this.pageValveOven.BackColor = System.Drawing.SystemColors.Control;
	        this.pageValveOven.Controls.Add( this.ctrlValveOvenConfig );
	        resources.ApplyResources(this.pageValveOven, "pageValveOven");
	        this.pageValveOven.Name = "pageValveOven";
	        // 
	        // ctrlValveOvenConfig
	        // 
	        resources.ApplyResources(this.ctrlValveOvenConfig, "ctrlValveOvenConfig");
	        this.ctrlValveOvenConfig.Name = "ctrlValveOvenConfig";
	        // 
	        // pageAuxTemperature
	        // 
	        this.pageAuxTemperature.Controls.Add(this.ctrlAuxTempConfig);
	        resources.ApplyResources(this.pageAuxTemperature, "pageAuxTemperature");
	        this.pageAuxTemperature.Name = "pageAuxTemperature";
	        // 
	        // ctrlAuxTempConfig
	        // 
	        resources.ApplyResources(this.ctrlAuxTempConfig, "ctrlAuxTempConfig");
	        this.ctrlAuxTempConfig.Name = "ctrlAuxTempConfig";
	        // 
	        // pageAuxCarrier
	        // 
	        this.pageAuxCarrier.Controls.Add(this.ctrlAuxCarrierConfig);
	        resources.ApplyResources(this.pageAuxCarrier, "pageAuxCarrier");
	        this.pageAuxCarrier.Name = "pageAuxCarrier";
	        // 
	        // ctrlAuxCarrierConfig
	        // 
	        resources.ApplyResources(this.ctrlAuxCarrierConfig, "ctrlAuxCarrierConfig");
	        this.ctrlAuxCarrierConfig.Name = "ctrlAuxCarrierConfig";
	        // 
	        // HermesDriverConfigDlg
	        // 
	        this.AcceptButton = this.btnOK;
	        resources.ApplyResources(this, "$this");
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.CancelButton = this.ctnCancel;
	        this.Controls.Add(this.tab);
	        this.Controls.Add(this.panel1);
	        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
	        this.HelpButton = true;
	        this.MaximizeBox = false;
	        this.MinimizeBox = false;
	        this.Name = "HermesDriverConfigDlg";
	        this.ShowInTaskbar = false;
	        this.panel1.ResumeLayout(false);
	        this.tab.ResumeLayout(false);
	        this.pageGeneral.ResumeLayout(false);
	        this.pageHandshake.ResumeLayout(false);
	        this.pageInlets.ResumeLayout(false);
	        this.pageDetectors.ResumeLayout(false);
	        this.pageValveOven.ResumeLayout(false);
	        this.pageAuxTemperature.ResumeLayout(false);
	        this.pageAuxCarrier.ResumeLayout(false);
	        this.ResumeLayout(false);
        }

		#endregion
	    private System.Windows.Forms.Button btnGet;
	    private System.Windows.Forms.Button btnOK;
	    private System.Windows.Forms.Button ctnCancel;
	    private System.Windows.Forms.Panel panel1;
	    private System.Windows.Forms.TabControl tab;
	    private System.Windows.Forms.TabPage pageGeneral;
	    private System.Windows.Forms.TabPage pageInlets;
	    private Brimerel.GCMS.Hermes.Controls.Config.InletConfigControl ctrlInletConfig;
	    private System.Windows.Forms.TabPage pageDetectors;
	    private Brimerel.GCMS.Hermes.Controls.Config.DetectorConfigControl ctrlDetectorConfig;
	    private System.Windows.Forms.TabPage pageValveOven;
	    private System.Windows.Forms.TabPage pageHandshake;
	    private Brimerel.GCMS.Hermes.Controls.Config.HandshakeConfigControl ctrlHandshakeConfig;
	    private Brimerel.GCMS.Hermes.Controls.Config.GeneralConfigCmControl ctrlGeneralConfig;
	    private Brimerel.GCMS.Hermes.Controls.Config.ValveOvenConfigControl ctrlValveOvenConfig;
	    private System.Windows.Forms.TabPage pageAuxTemperature;
	    private System.Windows.Forms.TabPage pageAuxCarrier;
	    private Brimerel.GCMS.Hermes.Controls.Config.AuxTempConfigControl ctrlAuxTempConfig;
	    private Brimerel.GCMS.Hermes.Controls.Config.AuxCarrierConfigControl ctrlAuxCarrierConfig;
	}
}
