using System.ComponentModel;
using System.Windows.Forms;

namespace Trace1300.ConfigUI
{
    partial class GeneralControl
    {
       /// <summary>
       /// Required designer variable.
       /// </summary>
       private IContainer components = null;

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
           var resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralControl));
           labelPressureUnit = new Label();
           comboBoxPressureUnit = new ComboBox();
           labelIPAddress = new Label();
           textBoxIPAddress = new TextBox();
           labelDeviceName = new Label();
           textBoxDeviceName = new TextBox();
           labelSerialNumber = new Label();
           textBoxSerialNumber = new TextBox();
           labelFirmwareVersion = new Label();
           textBoxFirmwareVersion = new TextBox();
           labelCryo = new Label();
           comboBoxCryoType = new ComboBox();
           labelLineFreq = new Label();
           radioButtonDemoOff = new RadioButton();
           radioButtonDemoRead = new RadioButton();
           radioButtonDemoWrite = new RadioButton();
           labelDemoMode = new Label();
           comboBoxDemoFile = new ComboBox();
           labelDemoFile = new Label();
           labelTCPPort = new Label();
           numericUpDownTCPPort = new NumericUpDown();
           labelTimeout = new Label();
           numericUpDownTimeout = new NumericUpDown();
           labelUnitTimeout = new Label();
           m_CheckBoxFirmwareVersionChecks = new CheckBox();
           m_CheckboxEnableLogging = new CheckBox();
           comboBoxLineFrequency = new ComboBox();
           labelLineFreqUnits = new Label();
           m_CheckboxH2Sensor = new CheckBox();
           m_HighResolutionFeature = new CheckBox();
           m_CheckBoxAutoStart = new CheckBox();
           m_CheckBoxLockPanel = new CheckBox();
           comboBoxDeviceModel = new ComboBox();
           label1 = new Label();
           ((ISupportInitialize)(numericUpDownTCPPort)).BeginInit();
           ((ISupportInitialize)(numericUpDownTimeout)).BeginInit();
           SuspendLayout();
           // 
           // labelPressureUnit
           // 
           resources.ApplyResources(labelPressureUnit, "labelPressureUnit");
           labelPressureUnit.Name = "labelPressureUnit";
           // 
           // comboBoxPressureUnit
           // 
           comboBoxPressureUnit.DropDownStyle = ComboBoxStyle.DropDownList;
           comboBoxPressureUnit.FormattingEnabled = true;
           resources.ApplyResources(comboBoxPressureUnit, "comboBoxPressureUnit");
           comboBoxPressureUnit.Name = "comboBoxPressureUnit";
           // 
           // labelIPAddress
           // 
           resources.ApplyResources(labelIPAddress, "labelIPAddress");
           labelIPAddress.Name = "labelIPAddress";
           // 
           // textBoxIPAddress
           // 
           resources.ApplyResources(textBoxIPAddress, "textBoxIPAddress");
           textBoxIPAddress.Name = "textBoxIPAddress";
           // 
           // labelDeviceName
           // 
           resources.ApplyResources(labelDeviceName, "labelDeviceName");
           labelDeviceName.Name = "labelDeviceName";
           // 
           // textBoxDeviceName
           // 
           resources.ApplyResources(textBoxDeviceName, "textBoxDeviceName");
           textBoxDeviceName.Name = "textBoxDeviceName";
           //
           // labelSerialNumber
           // 
           resources.ApplyResources(labelSerialNumber, "labelSerialNumber");
           labelSerialNumber.Name = "labelSerialNumber";
           // 
           // textBoxSerialNumber
           // 
           resources.ApplyResources(textBoxSerialNumber, "textBoxSerialNumber");
           textBoxSerialNumber.Name = "textBoxSerialNumber";
           textBoxSerialNumber.ReadOnly = true;
           // 
           // labelFirmwareVersion
           // 
           resources.ApplyResources(labelFirmwareVersion, "labelFirmwareVersion");
           labelFirmwareVersion.Name = "labelFirmwareVersion";
           // 
           // textBoxFirmwareVersion
           // 
           resources.ApplyResources(textBoxFirmwareVersion, "textBoxFirmwareVersion");
           textBoxFirmwareVersion.Name = "textBoxFirmwareVersion";
           textBoxFirmwareVersion.ReadOnly = true;
           // 
           // labelCryo
           // 
           resources.ApplyResources(labelCryo, "labelCryo");
           labelCryo.Name = "labelCryo";
           // 
           // comboBoxCryoType
           // 
           comboBoxCryoType.DropDownStyle = ComboBoxStyle.DropDownList;
           comboBoxCryoType.FormattingEnabled = true;
           resources.ApplyResources(comboBoxCryoType, "comboBoxCryoType");
           comboBoxCryoType.Name = "comboBoxCryoType";
           comboBoxCryoType.SelectedIndexChanged += new System.EventHandler(this.comboBoxCryoType_SelectedIndexChanged);
           // 
           // labelLineFreq
           // 
           resources.ApplyResources(labelLineFreq, "labelLineFreq");
           labelLineFreq.Name = "labelLineFreq";
           // 
           // radioButtonDemoOff
           // 
           resources.ApplyResources(radioButtonDemoOff, "radioButtonDemoOff");
           radioButtonDemoOff.Name = "radioButtonDemoOff";
           radioButtonDemoOff.TabStop = true;
           radioButtonDemoOff.UseVisualStyleBackColor = true;
           // 
           // radioButtonDemoRead
           // 
           resources.ApplyResources(radioButtonDemoRead, "radioButtonDemoRead");
           radioButtonDemoRead.Name = "radioButtonDemoRead";
           radioButtonDemoRead.TabStop = true;
           radioButtonDemoRead.UseVisualStyleBackColor = true;
           // 
           // radioButtonDemoWrite
           // 
           resources.ApplyResources(radioButtonDemoWrite, "radioButtonDemoWrite");
           radioButtonDemoWrite.Name = "radioButtonDemoWrite";
           radioButtonDemoWrite.TabStop = true;
           radioButtonDemoWrite.UseVisualStyleBackColor = true;
           // 
           // labelDemoMode
           // 
           resources.ApplyResources(labelDemoMode, "labelDemoMode");
           labelDemoMode.Name = "labelDemoMode";
           // 
           // comboBoxDemoFile
           // 
           comboBoxDemoFile.FormattingEnabled = true;
           resources.ApplyResources(comboBoxDemoFile, "comboBoxDemoFile");
           comboBoxDemoFile.Name = "comboBoxDemoFile";
           // 
           // labelDemoFile
           // 
           resources.ApplyResources(labelDemoFile, "labelDemoFile");
           labelDemoFile.Name = "labelDemoFile";
           // 
           // labelTCPPort
           // 
           resources.ApplyResources(labelTCPPort, "labelTCPPort");
           labelTCPPort.Name = "labelTCPPort";
           // 
           // numericUpDownTCPPort
           // 
           resources.ApplyResources(numericUpDownTCPPort, "numericUpDownTCPPort");
           numericUpDownTCPPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
           numericUpDownTCPPort.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
           numericUpDownTCPPort.Name = "numericUpDownTCPPort";
           numericUpDownTCPPort.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
           // 
           // labelTimeout
           // 
           resources.ApplyResources(labelTimeout, "labelTimeout");
           labelTimeout.Name = "labelTimeout";
           // 
           // numericUpDownTimeout
           // 
           resources.ApplyResources(numericUpDownTimeout, "numericUpDownTimeout");
           numericUpDownTimeout.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
           numericUpDownTimeout.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
           numericUpDownTimeout.Name = "numericUpDownTimeout";
           numericUpDownTimeout.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
           // 
           // labelUnitTimeout
           // 
           resources.ApplyResources(labelUnitTimeout, "labelUnitTimeout");
           labelUnitTimeout.Name = "labelUnitTimeout";
           // 
           // m_CheckBoxFirmwareVersionChecks
           // 
           resources.ApplyResources(m_CheckBoxFirmwareVersionChecks, "m_CheckBoxFirmwareVersionChecks");
           m_CheckBoxFirmwareVersionChecks.Name = "m_CheckBoxFirmwareVersionChecks";
           m_CheckBoxFirmwareVersionChecks.UseVisualStyleBackColor = true;
           // 
           // m_CheckboxEnableLogging
           // 
           resources.ApplyResources(m_CheckboxEnableLogging, "m_CheckboxEnableLogging");
           m_CheckboxEnableLogging.Name = "m_CheckboxEnableLogging";
           m_CheckboxEnableLogging.UseVisualStyleBackColor = true;
           // 
           // comboBoxLineFrequency
           // 
           comboBoxLineFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
           comboBoxLineFrequency.FormattingEnabled = true;
           resources.ApplyResources(comboBoxLineFrequency, "comboBoxLineFrequency");
           comboBoxLineFrequency.Name = "comboBoxLineFrequency";
           // 
           // labelLineFreqUnits
           // 
           resources.ApplyResources(labelLineFreqUnits, "labelLineFreqUnits");
           labelLineFreqUnits.Name = "labelLineFreqUnits";
           // 
           // m_CheckboxH2Sensor
           // 
           resources.ApplyResources(m_CheckboxH2Sensor, "m_CheckboxH2Sensor");
           m_CheckboxH2Sensor.Name = "m_CheckboxH2Sensor";
           m_CheckboxH2Sensor.UseVisualStyleBackColor = true;
           // 
           // m_HighResolutionFeature
           // 
           resources.ApplyResources(m_HighResolutionFeature, "m_HighResolutionFeature");
           m_HighResolutionFeature.Name = "m_HighResolutionFeature";
           m_HighResolutionFeature.UseVisualStyleBackColor = true;
           // 
           // m_CheckBoxAutoStart
           // 
           resources.ApplyResources(m_CheckBoxAutoStart, "m_CheckBoxAutoStart");
           m_CheckBoxAutoStart.Name = "m_CheckBoxAutoStart";
           m_CheckBoxAutoStart.UseVisualStyleBackColor = true;
           // 
           // m_CheckBoxLockPanel
           // 
           resources.ApplyResources(m_CheckBoxLockPanel, "m_CheckBoxLockPanel");
           m_CheckBoxLockPanel.Name = "m_CheckBoxLockPanel";
           m_CheckBoxLockPanel.UseVisualStyleBackColor = true;
           // 
           // comboBoxDeviceModel
           // 
           comboBoxDeviceModel.DropDownStyle = ComboBoxStyle.DropDownList;
           comboBoxDeviceModel.FormattingEnabled = true;
           comboBoxDeviceModel.Items.AddRange(new object[] {
            resources.GetString("comboBoxDeviceModel.Items"),
            resources.GetString("comboBoxDeviceModel.Items1")});
           resources.ApplyResources(comboBoxDeviceModel, "comboBoxDeviceModel");
           comboBoxDeviceModel.Name = "comboBoxDeviceModel";
            comboBoxDeviceModel.SelectedIndexChanged += comboBoxDeviceModel_SelectedIndexChanged;
           // 
           // label1
           // 
           resources.ApplyResources(label1, "label1");
           label1.Name = "label1";
           // 
           // GeneralControl
           // 
           resources.ApplyResources(this, "$this");
           AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
           Controls.Add(comboBoxDeviceModel);
           Controls.Add(m_HighResolutionFeature);
           Controls.Add(m_CheckBoxAutoStart);
           Controls.Add(m_CheckBoxLockPanel);
           Controls.Add(m_CheckboxH2Sensor);
           Controls.Add(labelLineFreqUnits);
           Controls.Add(comboBoxLineFrequency);
           Controls.Add(m_CheckboxEnableLogging);
           Controls.Add(m_CheckBoxFirmwareVersionChecks);
           Controls.Add(labelUnitTimeout);
           Controls.Add(labelTimeout);
           Controls.Add(numericUpDownTimeout);
           Controls.Add(labelTCPPort);
           Controls.Add(numericUpDownTCPPort);
           Controls.Add(labelDemoFile);
           Controls.Add(comboBoxDemoFile);
           Controls.Add(labelDemoMode);
           Controls.Add(radioButtonDemoWrite);
           Controls.Add(radioButtonDemoRead);
           Controls.Add(radioButtonDemoOff);
           Controls.Add(labelLineFreq);
           Controls.Add(labelCryo);
           Controls.Add(comboBoxCryoType);
           Controls.Add(labelFirmwareVersion);
           Controls.Add(textBoxFirmwareVersion);
           Controls.Add(labelSerialNumber);
           Controls.Add(textBoxSerialNumber);
           Controls.Add(labelPressureUnit);
           Controls.Add(comboBoxPressureUnit);
           Controls.Add(labelIPAddress);
           Controls.Add(textBoxIPAddress);
           Controls.Add(labelDeviceName);
           Controls.Add(textBoxDeviceName);
           Name = "GeneralControl";
           ((ISupportInitialize)(numericUpDownTCPPort)).EndInit();
           ((ISupportInitialize)(numericUpDownTimeout)).EndInit();
           ResumeLayout(false);
           PerformLayout();

       }

       #endregion

       private Label labelPressureUnit;
       private ComboBox comboBoxPressureUnit;
       private Label labelIPAddress;
       private TextBox textBoxIPAddress;
       private Label labelDeviceName;
       private TextBox textBoxDeviceName;
       private Label labelSerialNumber;
       private TextBox textBoxSerialNumber;
       private Label labelFirmwareVersion;
       private TextBox textBoxFirmwareVersion;
       private Label labelCryo;
       private ComboBox comboBoxCryoType;
       private Label labelLineFreq;
       private RadioButton radioButtonDemoOff;
       private RadioButton radioButtonDemoRead;
       private RadioButton radioButtonDemoWrite;
       private Label labelDemoMode;
       private ComboBox comboBoxDemoFile;
       private Label labelDemoFile;
       private Label labelTCPPort;
       private NumericUpDown numericUpDownTCPPort;
       private Label labelTimeout;
       private NumericUpDown numericUpDownTimeout;
       private Label labelUnitTimeout;
       private CheckBox m_CheckBoxFirmwareVersionChecks;
       private CheckBox m_CheckboxEnableLogging;
       private ComboBox comboBoxLineFrequency;
       private Label labelLineFreqUnits;
       private CheckBox m_CheckboxH2Sensor;
       private CheckBox m_HighResolutionFeature;

       public bool IpAddressValid { get; set; }
       private CheckBox m_CheckBoxAutoStart;
       private CheckBox m_CheckBoxLockPanel;
       private ComboBox comboBoxDeviceModel;

       private Label label1;
   }
}
