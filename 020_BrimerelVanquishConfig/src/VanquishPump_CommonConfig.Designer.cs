namespace Brimerel.Vanquish.Config
{
    partial class VanquishPump_CommonConfig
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VanquishPump_CommonConfig));
            this.taCo_ConfigOptions = new System.Windows.Forms.TabControl();
            this.taPa_General = new System.Windows.Forms.TabPage();
            this.downloadFirmwareCtrl = new Brimerel.Vanquish.Utils.Controls.DownloadFirmwareCtrl();
            this.grBo_DeviceType = new System.Windows.Forms.GroupBox();
            this.coBo_DeviceType = new System.Windows.Forms.ComboBox();
            this.grBo_Connection = new System.Windows.Forms.GroupBox();
            this.usbConfigControl = new Brimerel.Vanquish.Utils.Controls.USBConfigControl();
            this.checkBoxVirtualMode = new System.Windows.Forms.CheckBox();
            this.taPa_Pump = new System.Windows.Forms.TabPage();
            this.grBo_Pump1 = new System.Windows.Forms.GroupBox();
            this.labelWPSPort1 = new System.Windows.Forms.Label();
            this.coBo_WPSPurgePort1 = new System.Windows.Forms.ComboBox();
            this.labelTimebase1 = new System.Windows.Forms.Label();
            this.labelPumpName1 = new System.Windows.Forms.Label();
            this.instrumentComboCtrlPump1 = new ConfigHelpers.InstrumentComboCtrl();
            this.teBo_PumpDeviceName1 = new System.Windows.Forms.TextBox();
            this.grBo_Pump2 = new System.Windows.Forms.GroupBox();
            this.labelTimebase2 = new System.Windows.Forms.Label();
            this.labelPumpName2 = new System.Windows.Forms.Label();
            this.labelWPSPort2 = new System.Windows.Forms.Label();
            this.coBo_WPSPurgePort2 = new System.Windows.Forms.ComboBox();
            this.instrumentComboCtrlPump2 = new ConfigHelpers.InstrumentComboCtrl();
            this.teBo_PumpDeviceName2 = new System.Windows.Forms.TextBox();
            this.groupBox_MainDevice = new System.Windows.Forms.GroupBox();
            this.labelDegasserType = new System.Windows.Forms.Label();
            this.coBo_Degasser = new System.Windows.Forms.ComboBox();
            this.label_MainDeviceName = new System.Windows.Forms.Label();
            this.teBo_MainDeviceName = new System.Windows.Forms.TextBox();
            this.taPa_Limits1 = new System.Windows.Forms.TabPage();
            this.flowPressLimitsCtrl1 = new GalleVan.LC200Series.PelvaZa.FlowPressLimitsCtrl();
            this.taPa_Solvents1 = new System.Windows.Forms.TabPage();
            this.pumpConfigSolventsCtrl1 = new GalleVan.LC200Series.PelvaZa.PumpConfigSolventsCtrl();
            this.taPa_Limits2 = new System.Windows.Forms.TabPage();
            this.flowPressLimitsCtrl2 = new GalleVan.LC200Series.PelvaZa.FlowPressLimitsCtrl();
            this.taPa_Solvents2 = new System.Windows.Forms.TabPage();
            this.pumpConfigSolventsCtrl2 = new GalleVan.LC200Series.PelvaZa.PumpConfigSolventsCtrl();
            this.taPa_EluentConsumption = new System.Windows.Forms.TabPage();
            this.grBo_EluentConsumption = new System.Windows.Forms.GroupBox();
            this.chBo_ShareWasteBottle = new System.Windows.Forms.CheckBox();
            this.chBo_ShareEluentBottles = new System.Windows.Forms.CheckBox();
            this.taPa_Oven = new System.Windows.Forms.TabPage();
            this.groupBox_TemperatureChannel = new System.Windows.Forms.GroupBox();
            this.label_OvenChannelName = new System.Windows.Forms.Label();
            this.teBo_TemperatureChannelName = new System.Windows.Forms.TextBox();
            this.checkBox_TemperatureChannel = new System.Windows.Forms.CheckBox();
            this.groupBox_Valves = new System.Windows.Forms.GroupBox();
            this.label_ValveRight = new System.Windows.Forms.Label();
            this.label_ValveLeft = new System.Windows.Forms.Label();
            this.coBo_ValveRight = new System.Windows.Forms.ComboBox();
            this.coBo_ValveLeft = new System.Windows.Forms.ComboBox();
            this.label_ColumnDeviceName = new System.Windows.Forms.Label();
            this.teBo_ColumnDeviceName = new System.Windows.Forms.TextBox();
            this.taPa_Columns = new System.Windows.Forms.TabPage();
            this.daGrVi_Columns = new System.Windows.Forms.DataGridView();
            this.taPa_Signals = new System.Windows.Forms.TabPage();
            this.daGrVi_Signals = new System.Windows.Forms.DataGridView();
            this.taPa_Relays = new System.Windows.Forms.TabPage();
            this.daGrVi_Relays = new System.Windows.Forms.DataGridView();
            this.taPa_Inputs = new System.Windows.Forms.TabPage();
            this.daGrVi_Inputs = new System.Windows.Forms.DataGridView();
            this.taPa_DebugSignals = new System.Windows.Forms.TabPage();
            this.teBo_SyncID = new System.Windows.Forms.TextBox();
            this.laFlowDigits = new System.Windows.Forms.Label();
            this.teBo_FlowDigits = new System.Windows.Forms.TextBox();
            this.debugControls = new Brimerel.Vanquish.Utils.Controls.DebugControls();
            this.bu_OK = new System.Windows.Forms.Button();
            this.bu_Cancel = new System.Windows.Forms.Button();
            this.bu_Help = new System.Windows.Forms.Button();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.taCo_ConfigOptions.SuspendLayout();
            this.taPa_General.SuspendLayout();
            this.grBo_DeviceType.SuspendLayout();
            this.grBo_Connection.SuspendLayout();
            this.taPa_Pump.SuspendLayout();
            this.grBo_Pump1.SuspendLayout();
            this.grBo_Pump2.SuspendLayout();
            this.groupBox_MainDevice.SuspendLayout();
            this.taPa_Limits1.SuspendLayout();
            this.taPa_Solvents1.SuspendLayout();
            this.taPa_Limits2.SuspendLayout();
            this.taPa_Solvents2.SuspendLayout();
            this.taPa_EluentConsumption.SuspendLayout();
            this.grBo_EluentConsumption.SuspendLayout();
            this.taPa_Oven.SuspendLayout();
            this.groupBox_TemperatureChannel.SuspendLayout();
            this.groupBox_Valves.SuspendLayout();
            this.taPa_Columns.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Columns)).BeginInit();
            this.taPa_Signals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Signals)).BeginInit();
            this.taPa_Relays.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Relays)).BeginInit();
            this.taPa_Inputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Inputs)).BeginInit();
            this.taPa_DebugSignals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // taCo_ConfigOptions
            // 
            this.taCo_ConfigOptions.Controls.Add(this.taPa_General);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Pump);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Limits1);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Solvents1);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Limits2);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Solvents2);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_EluentConsumption);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Oven);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Columns);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Signals);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Relays);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_Inputs);
            this.taCo_ConfigOptions.Controls.Add(this.taPa_DebugSignals);
            resources.ApplyResources(this.taCo_ConfigOptions, "taCo_ConfigOptions");
            this.taCo_ConfigOptions.Multiline = true;
            this.taCo_ConfigOptions.Name = "taCo_ConfigOptions";
            this.taCo_ConfigOptions.SelectedIndex = 0;
            // 
            // taPa_General
            // 
            this.taPa_General.Controls.Add(this.downloadFirmwareCtrl);
            this.taPa_General.Controls.Add(this.grBo_DeviceType);
            this.taPa_General.Controls.Add(this.grBo_Connection);
            resources.ApplyResources(this.taPa_General, "taPa_General");
            this.taPa_General.Name = "taPa_General";
            this.taPa_General.UseVisualStyleBackColor = true;
            this.taPa_General.MouseHover += new System.EventHandler(this.taPa_General_MouseHover);
            // 
            // downloadFirmwareCtrl
            // 
            resources.ApplyResources(this.downloadFirmwareCtrl, "downloadFirmwareCtrl");
            this.downloadFirmwareCtrl.Name = "downloadFirmwareCtrl";
            // 
            // grBo_DeviceType
            // 
            this.grBo_DeviceType.Controls.Add(this.coBo_DeviceType);
            resources.ApplyResources(this.grBo_DeviceType, "grBo_DeviceType");
            this.grBo_DeviceType.Name = "grBo_DeviceType";
            this.grBo_DeviceType.TabStop = false;
            // 
            // coBo_DeviceType
            // 
            this.coBo_DeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_DeviceType.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_DeviceType, "coBo_DeviceType");
            this.coBo_DeviceType.Name = "coBo_DeviceType";
            this.coBo_DeviceType.SelectedIndexChanged += new System.EventHandler(this.coBo_DeviceType_SelectedIndexChanged);
            // 
            // grBo_Connection
            // 
            this.grBo_Connection.Controls.Add(this.usbConfigControl);
            this.grBo_Connection.Controls.Add(this.checkBoxVirtualMode);
            resources.ApplyResources(this.grBo_Connection, "grBo_Connection");
            this.grBo_Connection.Name = "grBo_Connection";
            this.grBo_Connection.TabStop = false;
            // 
            // usbConfigControl
            // 
            resources.ApplyResources(this.usbConfigControl, "usbConfigControl");
            this.usbConfigControl.Name = "usbConfigControl";
            // 
            // checkBoxVirtualMode
            // 
            resources.ApplyResources(this.checkBoxVirtualMode, "checkBoxVirtualMode");
            this.checkBoxVirtualMode.Name = "checkBoxVirtualMode";
            this.checkBoxVirtualMode.UseVisualStyleBackColor = true;
            this.checkBoxVirtualMode.CheckedChanged += new System.EventHandler(this.checkBoxVirtualMode_CheckedChanged);
            // 
            // taPa_Pump
            // 
            this.taPa_Pump.Controls.Add(this.grBo_Pump1);
            this.taPa_Pump.Controls.Add(this.grBo_Pump2);
            this.taPa_Pump.Controls.Add(this.groupBox_MainDevice);
            resources.ApplyResources(this.taPa_Pump, "taPa_Pump");
            this.taPa_Pump.Name = "taPa_Pump";
            this.taPa_Pump.UseVisualStyleBackColor = true;
            // 
            // grBo_Pump1
            // 
            this.grBo_Pump1.Controls.Add(this.labelWPSPort1);
            this.grBo_Pump1.Controls.Add(this.coBo_WPSPurgePort1);
            this.grBo_Pump1.Controls.Add(this.labelTimebase1);
            this.grBo_Pump1.Controls.Add(this.labelPumpName1);
            this.grBo_Pump1.Controls.Add(this.instrumentComboCtrlPump1);
            this.grBo_Pump1.Controls.Add(this.teBo_PumpDeviceName1);
            resources.ApplyResources(this.grBo_Pump1, "grBo_Pump1");
            this.grBo_Pump1.Name = "grBo_Pump1";
            this.grBo_Pump1.TabStop = false;
            // 
            // labelWPSPort1
            // 
            resources.ApplyResources(this.labelWPSPort1, "labelWPSPort1");
            this.labelWPSPort1.Name = "labelWPSPort1";
            // 
            // coBo_WPSPurgePort1
            // 
            this.coBo_WPSPurgePort1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_WPSPurgePort1.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_WPSPurgePort1, "coBo_WPSPurgePort1");
            this.coBo_WPSPurgePort1.Name = "coBo_WPSPurgePort1";
            this.coBo_WPSPurgePort1.Validating += new System.ComponentModel.CancelEventHandler(this.coBo_WPSPurgePort_Validating);
            this.coBo_WPSPurgePort1.SelectedIndexChanged += new System.EventHandler(this.coBo_WPSPurgePort_SelectedIndexChanged);
            // 
            // labelTimebase1
            // 
            resources.ApplyResources(this.labelTimebase1, "labelTimebase1");
            this.labelTimebase1.Name = "labelTimebase1";
            // 
            // labelPumpName1
            // 
            resources.ApplyResources(this.labelPumpName1, "labelPumpName1");
            this.labelPumpName1.Name = "labelPumpName1";
            // 
            // instrumentComboCtrlPump1
            // 
            this.instrumentComboCtrlPump1.InstrumentMap = ((long)(0));
            resources.ApplyResources(this.instrumentComboCtrlPump1, "instrumentComboCtrlPump1");
            this.instrumentComboCtrlPump1.Name = "instrumentComboCtrlPump1";
            // 
            // teBo_PumpDeviceName1
            // 
            resources.ApplyResources(this.teBo_PumpDeviceName1, "teBo_PumpDeviceName1");
            this.teBo_PumpDeviceName1.Name = "teBo_PumpDeviceName1";
            this.teBo_PumpDeviceName1.Validated += new System.EventHandler(this.teBo_PumpDeviceName_Validated);
            this.teBo_PumpDeviceName1.Validating += new System.ComponentModel.CancelEventHandler(this.teBo_PumpDeviceName_Validating);
            // 
            // grBo_Pump2
            // 
            this.grBo_Pump2.Controls.Add(this.labelTimebase2);
            this.grBo_Pump2.Controls.Add(this.labelPumpName2);
            this.grBo_Pump2.Controls.Add(this.labelWPSPort2);
            this.grBo_Pump2.Controls.Add(this.coBo_WPSPurgePort2);
            this.grBo_Pump2.Controls.Add(this.instrumentComboCtrlPump2);
            this.grBo_Pump2.Controls.Add(this.teBo_PumpDeviceName2);
            resources.ApplyResources(this.grBo_Pump2, "grBo_Pump2");
            this.grBo_Pump2.Name = "grBo_Pump2";
            this.grBo_Pump2.TabStop = false;
            // 
            // labelTimebase2
            // 
            resources.ApplyResources(this.labelTimebase2, "labelTimebase2");
            this.labelTimebase2.Name = "labelTimebase2";
            // 
            // labelPumpName2
            // 
            resources.ApplyResources(this.labelPumpName2, "labelPumpName2");
            this.labelPumpName2.Name = "labelPumpName2";
            // 
            // labelWPSPort2
            // 
            resources.ApplyResources(this.labelWPSPort2, "labelWPSPort2");
            this.labelWPSPort2.Name = "labelWPSPort2";
            // 
            // coBo_WPSPurgePort2
            // 
            this.coBo_WPSPurgePort2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_WPSPurgePort2.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_WPSPurgePort2, "coBo_WPSPurgePort2");
            this.coBo_WPSPurgePort2.Name = "coBo_WPSPurgePort2";
            this.coBo_WPSPurgePort2.Validating += new System.ComponentModel.CancelEventHandler(this.coBo_WPSPurgePort_Validating);
            this.coBo_WPSPurgePort2.SelectedIndexChanged += new System.EventHandler(this.coBo_WPSPurgePort_SelectedIndexChanged);
            // 
            // instrumentComboCtrlPump2
            // 
            this.instrumentComboCtrlPump2.InstrumentMap = ((long)(0));
            resources.ApplyResources(this.instrumentComboCtrlPump2, "instrumentComboCtrlPump2");
            this.instrumentComboCtrlPump2.Name = "instrumentComboCtrlPump2";
            // 
            // teBo_PumpDeviceName2
            // 
            resources.ApplyResources(this.teBo_PumpDeviceName2, "teBo_PumpDeviceName2");
            this.teBo_PumpDeviceName2.Name = "teBo_PumpDeviceName2";
            this.teBo_PumpDeviceName2.Validated += new System.EventHandler(this.teBo_PumpDeviceName_Validated);
            this.teBo_PumpDeviceName2.Validating += new System.ComponentModel.CancelEventHandler(this.teBo_PumpDeviceName_Validating);
            // 
            // groupBox_MainDevice
            // 
            this.groupBox_MainDevice.Controls.Add(this.labelDegasserType);
            this.groupBox_MainDevice.Controls.Add(this.coBo_Degasser);
            this.groupBox_MainDevice.Controls.Add(this.label_MainDeviceName);
            this.groupBox_MainDevice.Controls.Add(this.teBo_MainDeviceName);
            resources.ApplyResources(this.groupBox_MainDevice, "groupBox_MainDevice");
            this.groupBox_MainDevice.Name = "groupBox_MainDevice";
            this.groupBox_MainDevice.TabStop = false;
            // 
            // labelDegasserType
            // 
            resources.ApplyResources(this.labelDegasserType, "labelDegasserType");
            this.labelDegasserType.Name = "labelDegasserType";
            // 
            // coBo_Degasser
            // 
            this.coBo_Degasser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_Degasser.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_Degasser, "coBo_Degasser");
            this.coBo_Degasser.Name = "coBo_Degasser";
            // 
            // label_MainDeviceName
            // 
            resources.ApplyResources(this.label_MainDeviceName, "label_MainDeviceName");
            this.label_MainDeviceName.Name = "label_MainDeviceName";
            // 
            // teBo_MainDeviceName
            // 
            resources.ApplyResources(this.teBo_MainDeviceName, "teBo_MainDeviceName");
            this.teBo_MainDeviceName.Name = "teBo_MainDeviceName";
            this.teBo_MainDeviceName.Validated += new System.EventHandler(this.teBo_MainDeviceName_Validated);
            this.teBo_MainDeviceName.Validating += new System.ComponentModel.CancelEventHandler(this.teBo_MainDeviceName_Validating);
            // 
            // taPa_Limits1
            // 
            this.taPa_Limits1.Controls.Add(this.flowPressLimitsCtrl1);
            resources.ApplyResources(this.taPa_Limits1, "taPa_Limits1");
            this.taPa_Limits1.Name = "taPa_Limits1";
            this.taPa_Limits1.UseVisualStyleBackColor = true;
            // 
            // flowPressLimitsCtrl1
            // 
            this.flowPressLimitsCtrl1.LimitsNode = null;
            resources.ApplyResources(this.flowPressLimitsCtrl1, "flowPressLimitsCtrl1");
            this.flowPressLimitsCtrl1.MayChangeFlowUnit = false;
            this.flowPressLimitsCtrl1.Name = "flowPressLimitsCtrl1";
            // 
            // taPa_Solvents1
            // 
            this.taPa_Solvents1.Controls.Add(this.pumpConfigSolventsCtrl1);
            resources.ApplyResources(this.taPa_Solvents1, "taPa_Solvents1");
            this.taPa_Solvents1.Name = "taPa_Solvents1";
            this.taPa_Solvents1.UseVisualStyleBackColor = true;
            // 
            // pumpConfigSolventsCtrl1
            // 
            resources.ApplyResources(this.pumpConfigSolventsCtrl1, "pumpConfigSolventsCtrl1");
            this.pumpConfigSolventsCtrl1.MaxNumberOfSolvents = 6;
            this.pumpConfigSolventsCtrl1.Name = "pumpConfigSolventsCtrl1";
            this.pumpConfigSolventsCtrl1.SolventsNode = null;
            // 
            // taPa_Limits2
            // 
            this.taPa_Limits2.Controls.Add(this.flowPressLimitsCtrl2);
            resources.ApplyResources(this.taPa_Limits2, "taPa_Limits2");
            this.taPa_Limits2.Name = "taPa_Limits2";
            this.taPa_Limits2.UseVisualStyleBackColor = true;
            // 
            // flowPressLimitsCtrl2
            // 
            this.flowPressLimitsCtrl2.LimitsNode = null;
            resources.ApplyResources(this.flowPressLimitsCtrl2, "flowPressLimitsCtrl2");
            this.flowPressLimitsCtrl2.MayChangeFlowUnit = false;
            this.flowPressLimitsCtrl2.Name = "flowPressLimitsCtrl2";
            // 
            // taPa_Solvents2
            // 
            this.taPa_Solvents2.Controls.Add(this.pumpConfigSolventsCtrl2);
            resources.ApplyResources(this.taPa_Solvents2, "taPa_Solvents2");
            this.taPa_Solvents2.Name = "taPa_Solvents2";
            this.taPa_Solvents2.UseVisualStyleBackColor = true;
            // 
            // pumpConfigSolventsCtrl2
            // 
            resources.ApplyResources(this.pumpConfigSolventsCtrl2, "pumpConfigSolventsCtrl2");
            this.pumpConfigSolventsCtrl2.MaxNumberOfSolvents = 6;
            this.pumpConfigSolventsCtrl2.Name = "pumpConfigSolventsCtrl2";
            this.pumpConfigSolventsCtrl2.SolventsNode = null;
            // 
            // taPa_EluentConsumption
            // 
            this.taPa_EluentConsumption.Controls.Add(this.grBo_EluentConsumption);
            resources.ApplyResources(this.taPa_EluentConsumption, "taPa_EluentConsumption");
            this.taPa_EluentConsumption.Name = "taPa_EluentConsumption";
            this.taPa_EluentConsumption.UseVisualStyleBackColor = true;
            // 
            // grBo_EluentConsumption
            // 
            this.grBo_EluentConsumption.Controls.Add(this.chBo_ShareWasteBottle);
            this.grBo_EluentConsumption.Controls.Add(this.chBo_ShareEluentBottles);
            resources.ApplyResources(this.grBo_EluentConsumption, "grBo_EluentConsumption");
            this.grBo_EluentConsumption.Name = "grBo_EluentConsumption";
            this.grBo_EluentConsumption.TabStop = false;
            this.m_ToolTip.SetToolTip(this.grBo_EluentConsumption, resources.GetString("grBo_EluentConsumption.ToolTip"));
            // 
            // chBo_ShareWasteBottle
            // 
            resources.ApplyResources(this.chBo_ShareWasteBottle, "chBo_ShareWasteBottle");
            this.chBo_ShareWasteBottle.Name = "chBo_ShareWasteBottle";
            this.chBo_ShareWasteBottle.UseVisualStyleBackColor = true;
            // 
            // chBo_ShareEluentBottles
            // 
            resources.ApplyResources(this.chBo_ShareEluentBottles, "chBo_ShareEluentBottles");
            this.chBo_ShareEluentBottles.Name = "chBo_ShareEluentBottles";
            this.chBo_ShareEluentBottles.UseVisualStyleBackColor = true;
            // 
            // taPa_Oven
            // 
            this.taPa_Oven.Controls.Add(this.groupBox_TemperatureChannel);
            this.taPa_Oven.Controls.Add(this.groupBox_Valves);
            this.taPa_Oven.Controls.Add(this.label_ColumnDeviceName);
            this.taPa_Oven.Controls.Add(this.teBo_ColumnDeviceName);
            resources.ApplyResources(this.taPa_Oven, "taPa_Oven");
            this.taPa_Oven.Name = "taPa_Oven";
            this.taPa_Oven.UseVisualStyleBackColor = true;
            // 
            // groupBox_TemperatureChannel
            // 
            this.groupBox_TemperatureChannel.Controls.Add(this.label_OvenChannelName);
            this.groupBox_TemperatureChannel.Controls.Add(this.teBo_TemperatureChannelName);
            this.groupBox_TemperatureChannel.Controls.Add(this.checkBox_TemperatureChannel);
            resources.ApplyResources(this.groupBox_TemperatureChannel, "groupBox_TemperatureChannel");
            this.groupBox_TemperatureChannel.Name = "groupBox_TemperatureChannel";
            this.groupBox_TemperatureChannel.TabStop = false;
            // 
            // label_OvenChannelName
            // 
            resources.ApplyResources(this.label_OvenChannelName, "label_OvenChannelName");
            this.label_OvenChannelName.Name = "label_OvenChannelName";
            // 
            // teBo_TemperatureChannelName
            // 
            resources.ApplyResources(this.teBo_TemperatureChannelName, "teBo_TemperatureChannelName");
            this.teBo_TemperatureChannelName.Name = "teBo_TemperatureChannelName";
            this.teBo_TemperatureChannelName.Validated += new System.EventHandler(this.teBo_TemperatureChannelName_Validated);
            this.teBo_TemperatureChannelName.Validating += new System.ComponentModel.CancelEventHandler(this.teBo_TemperatureChannelName_Validating);
            // 
            // checkBox_TemperatureChannel
            // 
            resources.ApplyResources(this.checkBox_TemperatureChannel, "checkBox_TemperatureChannel");
            this.checkBox_TemperatureChannel.Name = "checkBox_TemperatureChannel";
            this.checkBox_TemperatureChannel.UseVisualStyleBackColor = true;
            // 
            // groupBox_Valves
            // 
            this.groupBox_Valves.Controls.Add(this.label_ValveRight);
            this.groupBox_Valves.Controls.Add(this.label_ValveLeft);
            this.groupBox_Valves.Controls.Add(this.coBo_ValveRight);
            this.groupBox_Valves.Controls.Add(this.coBo_ValveLeft);
            resources.ApplyResources(this.groupBox_Valves, "groupBox_Valves");
            this.groupBox_Valves.Name = "groupBox_Valves";
            this.groupBox_Valves.TabStop = false;
            // 
            // label_ValveRight
            // 
            resources.ApplyResources(this.label_ValveRight, "label_ValveRight");
            this.label_ValveRight.Name = "label_ValveRight";
            // 
            // label_ValveLeft
            // 
            resources.ApplyResources(this.label_ValveLeft, "label_ValveLeft");
            this.label_ValveLeft.Name = "label_ValveLeft";
            // 
            // coBo_ValveRight
            // 
            this.coBo_ValveRight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_ValveRight.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_ValveRight, "coBo_ValveRight");
            this.coBo_ValveRight.Name = "coBo_ValveRight";
            // 
            // coBo_ValveLeft
            // 
            this.coBo_ValveLeft.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.coBo_ValveLeft.FormattingEnabled = true;
            resources.ApplyResources(this.coBo_ValveLeft, "coBo_ValveLeft");
            this.coBo_ValveLeft.Name = "coBo_ValveLeft";
            // 
            // label_ColumnDeviceName
            // 
            resources.ApplyResources(this.label_ColumnDeviceName, "label_ColumnDeviceName");
            this.label_ColumnDeviceName.Name = "label_ColumnDeviceName";
            // 
            // teBo_ColumnDeviceName
            // 
            resources.ApplyResources(this.teBo_ColumnDeviceName, "teBo_ColumnDeviceName");
            this.teBo_ColumnDeviceName.Name = "teBo_ColumnDeviceName";
            this.teBo_ColumnDeviceName.Validated += new System.EventHandler(this.teBo_ColumnDeviceName_Validated);
            this.teBo_ColumnDeviceName.Validating += new System.ComponentModel.CancelEventHandler(this.teBo_ColumnDeviceName_Validating);
            // 
            // taPa_Columns
            // 
            this.taPa_Columns.Controls.Add(this.daGrVi_Columns);
            resources.ApplyResources(this.taPa_Columns, "taPa_Columns");
            this.taPa_Columns.Name = "taPa_Columns";
            this.taPa_Columns.UseVisualStyleBackColor = true;
            // 
            // daGrVi_Columns
            // 
            this.daGrVi_Columns.AllowUserToAddRows = false;
            this.daGrVi_Columns.AllowUserToDeleteRows = false;
            this.daGrVi_Columns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.daGrVi_Columns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.daGrVi_Columns, "daGrVi_Columns");
            this.daGrVi_Columns.Name = "daGrVi_Columns";
            // 
            // taPa_Signals
            // 
            this.taPa_Signals.Controls.Add(this.daGrVi_Signals);
            resources.ApplyResources(this.taPa_Signals, "taPa_Signals");
            this.taPa_Signals.Name = "taPa_Signals";
            this.taPa_Signals.UseVisualStyleBackColor = true;
            // 
            // daGrVi_Signals
            // 
            this.daGrVi_Signals.AllowUserToAddRows = false;
            this.daGrVi_Signals.AllowUserToDeleteRows = false;
            this.daGrVi_Signals.AllowUserToOrderColumns = true;
            this.daGrVi_Signals.AllowUserToResizeRows = false;
            this.daGrVi_Signals.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.daGrVi_Signals.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.daGrVi_Signals, "daGrVi_Signals");
            this.daGrVi_Signals.Name = "daGrVi_Signals";
            this.daGrVi_Signals.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.daGrVi_Signals.StandardTab = true;
            // 
            // taPa_Relays
            // 
            this.taPa_Relays.Controls.Add(this.daGrVi_Relays);
            resources.ApplyResources(this.taPa_Relays, "taPa_Relays");
            this.taPa_Relays.Name = "taPa_Relays";
            this.taPa_Relays.UseVisualStyleBackColor = true;
            // 
            // daGrVi_Relays
            // 
            this.daGrVi_Relays.AllowUserToAddRows = false;
            this.daGrVi_Relays.AllowUserToDeleteRows = false;
            this.daGrVi_Relays.AllowUserToOrderColumns = true;
            this.daGrVi_Relays.AllowUserToResizeRows = false;
            this.daGrVi_Relays.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.daGrVi_Relays.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.daGrVi_Relays, "daGrVi_Relays");
            this.daGrVi_Relays.Name = "daGrVi_Relays";
            this.daGrVi_Relays.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.daGrVi_Relays.StandardTab = true;
            // 
            // taPa_Inputs
            // 
            this.taPa_Inputs.Controls.Add(this.daGrVi_Inputs);
            resources.ApplyResources(this.taPa_Inputs, "taPa_Inputs");
            this.taPa_Inputs.Name = "taPa_Inputs";
            this.taPa_Inputs.UseVisualStyleBackColor = true;
            // 
            // daGrVi_Inputs
            // 
            this.daGrVi_Inputs.AllowUserToAddRows = false;
            this.daGrVi_Inputs.AllowUserToDeleteRows = false;
            this.daGrVi_Inputs.AllowUserToOrderColumns = true;
            this.daGrVi_Inputs.AllowUserToResizeRows = false;
            this.daGrVi_Inputs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.daGrVi_Inputs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.daGrVi_Inputs, "daGrVi_Inputs");
            this.daGrVi_Inputs.Name = "daGrVi_Inputs";
            this.daGrVi_Inputs.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.daGrVi_Inputs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.daGrVi_Inputs.StandardTab = true;
            this.daGrVi_Inputs.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.daGrVi_Inputs_CellValidating);
            // 
            // taPa_DebugSignals
            // 
            this.taPa_DebugSignals.Controls.Add(this.teBo_SyncID);
            this.taPa_DebugSignals.Controls.Add(this.laFlowDigits);
            this.taPa_DebugSignals.Controls.Add(this.teBo_FlowDigits);
            this.taPa_DebugSignals.Controls.Add(this.debugControls);
            resources.ApplyResources(this.taPa_DebugSignals, "taPa_DebugSignals");
            this.taPa_DebugSignals.Name = "taPa_DebugSignals";
            this.taPa_DebugSignals.UseVisualStyleBackColor = true;
            // 
            // laFlowDigits
            // 
            resources.ApplyResources(this.laFlowDigits, "laFlowDigits");
            this.laFlowDigits.Name = "laFlowDigits";
            // 
            // teBo_FlowDigits
            // 
            this.teBo_FlowDigits.AcceptsReturn = true;
            resources.ApplyResources(this.teBo_FlowDigits, "teBo_FlowDigits");
            this.teBo_FlowDigits.Name = "teBo_FlowDigits";
            // 
            // debugControls
            // 
            resources.ApplyResources(this.debugControls, "debugControls");
            this.debugControls.Name = "debugControls";
            // 
            // bu_OK
            // 
            resources.ApplyResources(this.bu_OK, "bu_OK");
            this.bu_OK.Name = "bu_OK";
            this.bu_OK.Click += new System.EventHandler(this.bu_OK_Click);
            // 
            // bu_Cancel
            // 
            this.bu_Cancel.CausesValidation = false;
            this.bu_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.bu_Cancel, "bu_Cancel");
            this.bu_Cancel.Name = "bu_Cancel";
            this.bu_Cancel.Click += new System.EventHandler(this.bu_Cancel_Click);
            // 
            // bu_Help
            // 
            this.bu_Help.CausesValidation = false;
            resources.ApplyResources(this.bu_Help, "bu_Help");
            this.bu_Help.Name = "bu_Help";
            this.bu_Help.Click += new System.EventHandler(this.bu_Help_Click);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // teBo_SyncID
            // 
            resources.ApplyResources(this.teBo_SyncID, "teBo_SyncID");
            this.teBo_SyncID.Name = "teBo_SyncID";
            // 
            // VanquishPump_CommonConfig
            // 
            this.AcceptButton = this.bu_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bu_Cancel;
            this.Controls.Add(this.bu_Help);
            this.Controls.Add(this.bu_Cancel);
            this.Controls.Add(this.bu_OK);
            this.Controls.Add(this.taCo_ConfigOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VanquishPump_CommonConfig";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VanquishPump_CommonConfig_FormClosed);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.VanquishPump_CommonConfig_HelpRequested);
            this.taCo_ConfigOptions.ResumeLayout(false);
            this.taPa_General.ResumeLayout(false);
            this.grBo_DeviceType.ResumeLayout(false);
            this.grBo_Connection.ResumeLayout(false);
            this.grBo_Connection.PerformLayout();
            this.taPa_Pump.ResumeLayout(false);
            this.grBo_Pump1.ResumeLayout(false);
            this.grBo_Pump1.PerformLayout();
            this.grBo_Pump2.ResumeLayout(false);
            this.grBo_Pump2.PerformLayout();
            this.groupBox_MainDevice.ResumeLayout(false);
            this.groupBox_MainDevice.PerformLayout();
            this.taPa_Limits1.ResumeLayout(false);
            this.taPa_Solvents1.ResumeLayout(false);
            this.taPa_Limits2.ResumeLayout(false);
            this.taPa_Solvents2.ResumeLayout(false);
            this.taPa_EluentConsumption.ResumeLayout(false);
            this.grBo_EluentConsumption.ResumeLayout(false);
            this.grBo_EluentConsumption.PerformLayout();
            this.taPa_Oven.ResumeLayout(false);
            this.taPa_Oven.PerformLayout();
            this.groupBox_TemperatureChannel.ResumeLayout(false);
            this.groupBox_TemperatureChannel.PerformLayout();
            this.groupBox_Valves.ResumeLayout(false);
            this.groupBox_Valves.PerformLayout();
            this.taPa_Columns.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Columns)).EndInit();
            this.taPa_Signals.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Signals)).EndInit();
            this.taPa_Relays.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Relays)).EndInit();
            this.taPa_Inputs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_Inputs)).EndInit();
            this.taPa_DebugSignals.ResumeLayout(false);
            this.taPa_DebugSignals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage taPa_General;
        private System.Windows.Forms.TabPage taPa_Signals;
        private System.Windows.Forms.Button bu_OK;
        private System.Windows.Forms.Button bu_Cancel;
        private System.Windows.Forms.Button bu_Help;
        private System.Windows.Forms.TabPage taPa_Relays;
        private System.Windows.Forms.TabPage taPa_Inputs;
        private System.Windows.Forms.DataGridView daGrVi_Signals;
        private System.Windows.Forms.DataGridView daGrVi_Relays;
        private System.Windows.Forms.DataGridView daGrVi_Inputs;
        private System.Windows.Forms.GroupBox grBo_Connection;
        private System.Windows.Forms.TabPage taPa_Pump;
        private System.Windows.Forms.GroupBox groupBox_MainDevice;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.Windows.Forms.CheckBox checkBoxVirtualMode;
        private System.Windows.Forms.TabPage taPa_DebugSignals;
        private System.Windows.Forms.Label label_MainDeviceName;
        private System.Windows.Forms.TextBox teBo_MainDeviceName;
        private System.Windows.Forms.GroupBox grBo_DeviceType;
        private System.Windows.Forms.ComboBox coBo_DeviceType;
        private System.Windows.Forms.TabPage taPa_Limits1;
        private GalleVan.LC200Series.PelvaZa.FlowPressLimitsCtrl flowPressLimitsCtrl1;
        private System.Windows.Forms.TabPage taPa_Solvents1;
        private GalleVan.LC200Series.PelvaZa.PumpConfigSolventsCtrl pumpConfigSolventsCtrl1;
        private System.Windows.Forms.GroupBox grBo_Pump2;
        private System.Windows.Forms.TabPage taPa_Limits2;
        private System.Windows.Forms.TabPage taPa_Solvents2;
        private GalleVan.LC200Series.PelvaZa.FlowPressLimitsCtrl flowPressLimitsCtrl2;
        private GalleVan.LC200Series.PelvaZa.PumpConfigSolventsCtrl pumpConfigSolventsCtrl2;
        private System.Windows.Forms.TabControl taCo_ConfigOptions;
        private System.Windows.Forms.Label labelDegasserType;
        private System.Windows.Forms.ComboBox coBo_Degasser;
        private System.Windows.Forms.Label labelWPSPort2;
        private System.Windows.Forms.ComboBox coBo_WPSPurgePort2;
        private ConfigHelpers.InstrumentComboCtrl instrumentComboCtrlPump2;
        private System.Windows.Forms.TextBox teBo_PumpDeviceName2;
        private System.Windows.Forms.GroupBox grBo_Pump1;
        private System.Windows.Forms.Label labelWPSPort1;
        private System.Windows.Forms.ComboBox coBo_WPSPurgePort1;
        private System.Windows.Forms.Label labelTimebase1;
        private System.Windows.Forms.Label labelPumpName1;
        private ConfigHelpers.InstrumentComboCtrl instrumentComboCtrlPump1;
        private System.Windows.Forms.TextBox teBo_PumpDeviceName1;
        private System.Windows.Forms.Label labelTimebase2;
        private System.Windows.Forms.Label labelPumpName2;
        private System.Windows.Forms.TabPage taPa_Oven;
        private System.Windows.Forms.Label label_ColumnDeviceName;
        private System.Windows.Forms.TextBox teBo_ColumnDeviceName;
        private System.Windows.Forms.GroupBox groupBox_TemperatureChannel;
        private System.Windows.Forms.Label label_OvenChannelName;
        private System.Windows.Forms.TextBox teBo_TemperatureChannelName;
        private System.Windows.Forms.CheckBox checkBox_TemperatureChannel;
        private System.Windows.Forms.GroupBox groupBox_Valves;
        private System.Windows.Forms.Label label_ValveRight;
        private System.Windows.Forms.Label label_ValveLeft;
        private System.Windows.Forms.ComboBox coBo_ValveRight;
        private System.Windows.Forms.ComboBox coBo_ValveLeft;
        private System.Windows.Forms.TabPage taPa_EluentConsumption;
        private System.Windows.Forms.GroupBox grBo_EluentConsumption;
        private System.Windows.Forms.CheckBox chBo_ShareWasteBottle;
        private System.Windows.Forms.CheckBox chBo_ShareEluentBottles;
        private System.Windows.Forms.TabPage taPa_Columns;
        private System.Windows.Forms.DataGridView daGrVi_Columns;
        private Utils.Controls.DownloadFirmwareCtrl downloadFirmwareCtrl;
        private Utils.Controls.USBConfigControl usbConfigControl;
        private Utils.Controls.DebugControls debugControls;
        private System.Windows.Forms.TextBox teBo_FlowDigits;
        private System.Windows.Forms.Label laFlowDigits;
        private System.Windows.Forms.TextBox teBo_SyncID;
    }
}
