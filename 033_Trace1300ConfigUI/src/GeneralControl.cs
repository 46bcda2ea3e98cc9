/*
 * A WinForms user control that edits the general settings of the configuration held by a ConfigUi:
 * device name, IP address, TCP port, timeout, pressure unit, cryo type, line frequency, operation
 * (demo) mode, demo file and several feature flags. Bind must run first. It drops old data
 * bindings, wraps ConfigUi.Config in a BindingSource and asks the service for the list of demo
 * file names. It then binds the controls and attaches the checkbox handlers. Change handlers write
 * user edits into Config, and most of them skip work while m_Binding is set. ValidateControls
 * marks errors and EnableDisableControls switches controls on or off by OperationMode and ConfigUi
 * flags; ConfigUi is notified of pressure unit, cryo type and model changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CmHelpManager;
using CmHelpers;
using CmHelpers.ControlsAddOn;
using GcUtils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Trace1300.ConfigUI.Properties;
using Trace1300Utils;

namespace Trace1300.ConfigUI
{
   public partial class GeneralControl : ControlBase
   {
       #region Private member variables

       /// <summary>
       /// Set only in Bind; the handlers, EnableDisableControls and ValidateControls read it
       /// directly, so Bind has to run before the user can interact with the control.
       /// </summary>
       private ConfigUi m_ConfigUi;
       /// <summary>
       /// Holds the single Config object added by the last Bind; property paths such as
       /// "OvenConfig.ModuleName" resolve against it, and ResetCurrentItem pushes code-made changes
       /// back into the bound controls.
       /// </summary>
       private readonly BindingSource m_BindingSource = new BindingSource();
       /// <summary>
       /// True only while Bind runs, and reset in its finally block even if Bind throws; handlers
       /// check it so that change events raised by setting control values in code are not written
       /// back to Config.
       /// </summary>
       private bool m_Binding;
       /// <summary>
       /// Turns SendReceiveRequest objects into the raw string passed to ConfigSendReceive and
       /// parses the raw reply back.
       /// </summary>
       private readonly SendReceiveHelper m_SendReceiveHelper = new SendReceiveHelper();
       /// <summary>
       /// Demo file names from the service with an empty entry at index 0; OnDemoModeChanged checks
       /// the stored simulation file name against it.
       /// </summary>
       private List<string> m_DemoFiles = new List<string>();

       #endregion

       #region Constructor

       public GeneralControl()
       {
           // Must come first, because the subscriptions below need the controls it creates; the
           // checkbox handlers are attached later in Bind, after their initial values are set.
           InitializeComponent();

           // All three buttons share one handler; switching raises CheckedChanged on both the old
           // and the new button, and the handler acts only on the one that became checked.
           radioButtonDemoOff.CheckedChanged += OnDemoModeChanged;
           radioButtonDemoRead.CheckedChanged += OnDemoModeChanged;
           radioButtonDemoWrite.CheckedChanged += OnDemoModeChanged;

           textBoxIPAddress.LostFocus += OnIpAddressLostFocus;
           comboBoxPressureUnit.SelectedIndexChanged += OnComboBoxPressureUnitSelectedIndexChanged;

           comboBoxDemoFile.Leave += OnComboBoxDemoFileLeave;
           comboBoxDemoFile.SelectedValueChanged += OnComboBoxDemoFileSelectedValueChanged;

           textBoxDeviceName.Leave += OnTextBoxDeviceNameLeave;
           numericUpDownTCPPort.Leave += OnNumericUpDownLeavePreventEmpty;
           numericUpDownTimeout.Leave += OnNumericUpDownLeavePreventEmpty;
       }

       #endregion

       #region Public methods & Properties

       /// <summary>
       /// Rebinds every control to configUi.Config; safe to call more than once because existing
       /// bindings and handler subscriptions are removed before they are added again.
       /// </summary>
       public void Bind(ConfigUi configUi)
       {
           try
           {
               m_Binding = true;
               // Clearing first matters on repeated calls, since WinForms throws when a second
               // binding is added for a property that is already bound.
               textBoxDeviceName.DataBindings.Clear();
               textBoxIPAddress.DataBindings.Clear();
               comboBoxPressureUnit.DataBindings.Clear();
               textBoxSerialNumber.DataBindings.Clear();
               textBoxFirmwareVersion.DataBindings.Clear();

               comboBoxCryoType.DataBindings.Clear();
               numericUpDownTCPPort.DataBindings.Clear();
               numericUpDownTimeout.DataBindings.Clear();

               m_BindingSource.Clear();
               m_ConfigUi = configUi;
               m_BindingSource.Add(m_ConfigUi.Config);

               // Request file names from service
               SendReceiveRequest request = new SendReceiveRequest
                                                {RequestType = SendReceiveRequestType.RequestFileNames};
               string rawMessage;
               // Synchronous round trip to the service; the reply's DemoFileNames list becomes
               // m_DemoFiles.
               m_ConfigUi.ConfigSendReceive.SendReceiveEx(m_SendReceiveHelper.Serialize(request), out rawMessage);
               SendReceiveRequest response = m_SendReceiveHelper.Deserialize(rawMessage);
               m_DemoFiles = response.DemoFileNames;
               // The empty first entry lets "no file" be chosen; for example a reply of ["a", "b"]
               // becomes ["", "a", "b"].
               m_DemoFiles.Insert(0, string.Empty);
               BindComboBox(comboBoxDemoFile, "Text",
                            m_BindingSource, "SelectedSimulationFileName",
                            m_DemoFiles,
                            item => item);

               textBoxDeviceName.DataBindings.Add("Text", m_BindingSource, "OvenConfig.ModuleName");
               // OnPropertyChanged pushes every keystroke into Config, so validation on lost focus
               // sees the text as typed.
               textBoxIPAddress.DataBindings.Add("Text", m_BindingSource, "IPAddress", false,
                                                 DataSourceUpdateMode.OnPropertyChanged);


               BindComboBox(comboBoxPressureUnit,
                            m_BindingSource, "SelectedPressureUnit",
                            m_ConfigUi.Config.SupportPressureUnits,
                            UnitConversionEx.PhysUnitName);

               textBoxSerialNumber.DataBindings.Add("Text", m_BindingSource, "OvenConfig.SerialNumber");
               textBoxFirmwareVersion.DataBindings.Add("Text", m_BindingSource, "MainFirmwareVersion");

               BindComboBox(comboBoxCryoType, m_BindingSource, "UsedCryoType", m_ConfigUi.SupportedCryoTypes,
                            cryo => cryo.ToString());

               // Formatting is enabled and updates are immediate, so a changed value reaches
               // Config without waiting for validation.
               numericUpDownTimeout.DataBindings.Add("Value",
                                                     m_BindingSource, "TimeoutInSec", true,
                                                     DataSourceUpdateMode.OnPropertyChanged);
               numericUpDownTCPPort.DataBindings.Add("Value",
                                                     m_BindingSource, "TCPPort", true,
                                                     DataSourceUpdateMode.OnPropertyChanged);

               BindComboBox(comboBoxLineFrequency, m_BindingSource,
                            "PowerlineFrequency", m_ConfigUi.Config.SupportedPowerLineFrequencies,
                            item => item.ToString(CultureInfo.InvariantCulture));


               // Runs while m_Binding is still true, so setting the radio buttons here raises
               // OnDemoModeChanged but it returns at once.
               EnableDisableControls();

               if (m_ConfigUi != null && m_ConfigUi.Config != null)
               {
                   m_CheckBoxFirmwareVersionChecks.Checked = m_ConfigUi.Config.ActivateFirmwareVersionCheck;
                   // Removing before adding keeps exactly one subscription across repeated Bind
                   // calls, and attaching after setting Checked keeps the initial value out of the
                   // handler.
                   m_CheckBoxFirmwareVersionChecks.CheckedChanged -= OnCheckBoxFirmwareVersionChecksCheckedChanged;
                   m_CheckBoxFirmwareVersionChecks.CheckedChanged += OnCheckBoxFirmwareVersionChecksCheckedChanged;

                   // On an initial configuration the logging default follows debug mode before the
                   // checkbox shows it.
                   if (m_ConfigUi.Config.InitialConfiguration)
                   {
                       m_ConfigUi.Config.EnableLogging = m_ConfigUi.IsDebugModeActive;
                   }
                   m_CheckboxEnableLogging.Checked = m_ConfigUi.Config.EnableLogging;
                   m_CheckboxEnableLogging.CheckedChanged -= OnCheckboxEnableLoggingCheckedChanged;
                   m_CheckboxEnableLogging.CheckedChanged += OnCheckboxEnableLoggingCheckedChanged;

                   m_CheckboxH2Sensor.Checked = m_ConfigUi.Config.HydrogenSensorInstalled;
                   m_CheckboxH2Sensor.CheckedChanged -= OnCheckboxH2SensorCheckedChanged;
                   m_CheckboxH2Sensor.CheckedChanged += OnCheckboxH2SensorCheckedChanged;

                   // The high resolution option is shown only in debug mode or when the
                   // configuration was converted to version three.
                   m_HighResolutionFeature.Visible = m_ConfigUi.IsDebugModeActive || m_ConfigUi.WasConfigurationConvertedToVersionThree;
                   m_HighResolutionFeature.Checked = m_ConfigUi.Config.UseInt64DataInterface;
                   m_HighResolutionFeature.CheckedChanged -= OnHighResolutionFeatureCheckedChanged;
                   m_HighResolutionFeature.CheckedChanged += OnHighResolutionFeatureCheckedChanged;

                   m_CheckBoxAutoStart.Checked = m_ConfigUi.Config.EnableAutoStart;
                    m_CheckBoxAutoStart.CheckedChanged -= OnCheckboxAutoStartCheckedChanged;
                    m_CheckBoxAutoStart.CheckedChanged += OnCheckboxAutoStartCheckedChanged;

                   m_CheckBoxLockPanel.Checked = m_ConfigUi.Config.LockPanel;
                   m_CheckBoxLockPanel.CheckedChanged -= OnCheckboxLockPanelCheckedChanged;
                   m_CheckBoxLockPanel.CheckedChanged += OnCheckboxLockPanelCheckedChanged;

                   // Index 0 means IsEntryLevelGc is false and index 1 means true, matching the
                   // SelectedIndex != 0 test in comboBoxDeviceModel_SelectedIndexChanged.
                   comboBoxDeviceModel.SelectedIndex = m_ConfigUi.Config.IsEntryLevelGc ? 1 : 0;
               }
           }
           finally
           {
               m_Binding = false;
           }
       }

       /// <summary>
       /// Copies the text on leave so the name checks in ValidateControls see the typed value even
       /// if the binding has not pushed it yet.
       /// </summary>
       private void OnTextBoxDeviceNameLeave(object sender, EventArgs e)
       {
           m_ConfigUi.Config.OvenConfig.ModuleName = textBoxDeviceName.Text;
           ValidateControls();
       }

       /// <summary>
       /// Copies Text because in OfflineWrite the combo box is editable, and a typed file name is
       /// not a list selection.
       /// </summary>
       private void OnComboBoxDemoFileLeave(object sender, EventArgs e)
       {
           m_ConfigUi.Config.SelectedSimulationFileName = comboBoxDemoFile.Text;
           ValidateControls();
       }

       private void OnComboBoxDemoFileSelectedValueChanged(object sender, EventArgs e)
       {
           if (!m_Binding)
           {
               m_ConfigUi.Config.SelectedSimulationFileName = (string) comboBoxDemoFile.SelectedValue;
               ValidateControls();
           }
       }

       /// <summary>
       /// Maps the newly checked radio button to an OperationMode, then revalidates and refreshes
       /// enable states.
       /// </summary>
       private void OnDemoModeChanged(object sender, EventArgs e)
       {
           if (!m_Binding)
           {
               var radioButton = sender as RadioButton;
               if (radioButton != null && radioButton.Checked)
               {
                   if (radioButton == radioButtonDemoOff)
                   {
                       m_ConfigUi.Config.OperationMode = OperationMode.Online;
                   }
                   else if (radioButton == radioButtonDemoRead)
                   {
                       m_ConfigUi.Config.OperationMode = OperationMode.OfflineRead;
                       // A stored name missing from the service list is set to null, so
                       // ValidateControls flags the demo file as required; for example "old"
                       // against ["", "x"] becomes null, while an empty name stays because index 0
                       // is empty.
                       if (!m_DemoFiles.Contains(m_ConfigUi.Config.SelectedSimulationFileName))
                       {
                           m_ConfigUi.Config.SelectedSimulationFileName = null;
                       }

                       // Clear module serial number and fw version they have no meaning in offline read and write mode
                       m_ConfigUi.AllModules.ForEach(delegate(ModuleConfig mod)
                                                         {
                                                             mod.SerialNumber = string.Empty;
                                                             mod.FirmwareVersion = string.Empty;
                                                         });
                   }

                   else if (radioButton == radioButtonDemoWrite)
                   {
                       m_ConfigUi.Config.OperationMode = OperationMode.OfflineWrite;
                   }

                   // Validation runs before the refresh; the refresh sets the radio buttons again,
                   // which raises events only where a value actually changes.
                   ValidateControls();
                   EnableDisableControls();
               }
           }
       }

       private void OnIpAddressLostFocus(object sender, EventArgs e)
       {
           ValidateControls();
       }

       private void OnComboBoxPressureUnitSelectedIndexChanged(object sender, EventArgs e)
       {
           if (!m_Binding)
           {
               // ConfigUi carries the new pressure unit over to the other parts of the
               // configuration.
               m_ConfigUi.SynchronisePressureUnits();
           }
       }

       private void OnCheckBoxFirmwareVersionChecksCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.ActivateFirmwareVersionCheck = m_CheckBoxFirmwareVersionChecks.Checked;
           }
       }

       private void OnCheckboxEnableLoggingCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.EnableLogging = m_CheckboxEnableLogging.Checked;
           }
       }

       private void OnCheckboxH2SensorCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.HydrogenSensorInstalled = m_CheckboxH2Sensor.Checked;
           }
       }

       private void OnHighResolutionFeatureCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.UseInt64DataInterface = m_HighResolutionFeature.Checked;

               // The warning is shown only when the feature is switched on, not when it is
               // switched off.
               if (m_HighResolutionFeature.Checked)
               {
                   MessageBox.Show(Resources.WARN_UseHighRes);
               }
           }
       }

       private void OnCheckboxAutoStartCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.EnableAutoStart = m_CheckBoxAutoStart.Checked;
           }
       }

       private void OnCheckboxLockPanelCheckedChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               m_ConfigUi.Config.LockPanel = m_CheckBoxLockPanel.Checked;
           }
       }

       private void comboBoxDeviceModel_SelectedIndexChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null && m_ConfigUi.Config != null)
           {
               // Any index other than 0 counts as entry level; this control's states are refreshed
               // before ConfigUi is told the model changed.
               m_ConfigUi.Config.IsEntryLevelGc = comboBoxDeviceModel.SelectedIndex != 0;
               EnableDisableControls();
               m_ConfigUi.GcModelChanged();
           }
       }

       private void comboBoxCryoType_SelectedIndexChanged(object sender, EventArgs e)
       {
           if (!m_Binding && m_ConfigUi != null)
           {
               // inform the parent to check the needed modules
               m_ConfigUi.CryoGasTypeChanged();
           }
       }


       #endregion

       #region Overrides

       /// <summary>
       /// Derives control states from OperationMode: Online enables IP, port and timeout;
       /// OfflineRead enables the demo file list, H2 sensor, line frequency and, if
       /// SupportsGcModel, the device model; OfflineWrite enables IP, port and timeout plus an
       /// editable demo file box.
       /// </summary>
       protected override void EnableDisableControls()
       {
           base.EnableDisableControls();
           // When OperationMode is one of the three values, exactly one button ends up checked.
           radioButtonDemoOff.Checked = m_ConfigUi.Config.OperationMode == OperationMode.Online;
           radioButtonDemoRead.Checked = m_ConfigUi.Config.OperationMode == OperationMode.OfflineRead;
           radioButtonDemoWrite.Checked = m_ConfigUi.Config.OperationMode == OperationMode.OfflineWrite;

           numericUpDownTimeout.Enabled =
               numericUpDownTCPPort.Enabled = textBoxIPAddress.Enabled = (m_ConfigUi.Config.OperationMode == OperationMode.Online) ||
                                   (m_ConfigUi.Config.OperationMode == OperationMode.OfflineWrite);

           comboBoxDemoFile.Enabled = m_ConfigUi.Config.OperationMode != OperationMode.Online;
           // Only OfflineWrite allows typing a new file name; the other modes restrict the choice
           // to listed names.
           comboBoxDemoFile.DropDownStyle = m_ConfigUi.Config.OperationMode == OperationMode.OfflineWrite
                                                ? ComboBoxStyle.DropDown
                                                : ComboBoxStyle.DropDownList;

           comboBoxCryoType.Enabled = m_ConfigUi.CryoInstalled;
           // Cryo type is shown only when cryogenics are allowed and is editable only when cryo is
           // installed.
           labelCryo.Visible = comboBoxCryoType.Visible = m_ConfigUi.CryogenicsAllowed;

           m_CheckBoxFirmwareVersionChecks.Visible = m_ConfigUi.IsDebugModeActive;
           m_CheckboxEnableLogging.Visible = m_ConfigUi.IsDebugModeActive;
           m_CheckBoxAutoStart.Visible = m_ConfigUi.IsDebugModeActive;

           m_CheckboxH2Sensor.Enabled =
               comboBoxLineFrequency.Enabled = (m_ConfigUi.Config.OperationMode == OperationMode.OfflineRead);

            comboBoxDeviceModel.Enabled =  m_ConfigUi.Config.OperationMode == OperationMode.OfflineRead && m_ConfigUi.SupportsGcModel;
       }

       /// <summary>
       /// Recomputes all error marks from Config and updates IpAddressValid; errors are cleared
       /// first so fixed fields lose their marks.
       /// </summary>
       internal override void ValidateControls()
       {
           ClearErrors();

           string message;
           // The prior value lets the parent refresh below run only when the flag actually flips.
           bool ipAddressValidValuePrior = IpAddressValid;
           IpAddressValid = true;

           // Short-circuit order: uniqueness is checked only for a valid name, and message holds
           // the text of whichever check failed.
           if (!m_ConfigUi.CheckModuleNameIsValid(m_ConfigUi.Config.OvenConfig, out message)
               || !m_ConfigUi.CheckModuleNameUnique(m_ConfigUi.Config.OvenConfig, out message))
           {
               SetError(textBoxDeviceName, message);
           }

           // An IP address is required only in the modes that talk to a device, Online and
           // OfflineWrite.
           if ((m_ConfigUi.Config.OperationMode == OperationMode.Online) ||
                    (m_ConfigUi.Config.OperationMode == OperationMode.OfflineWrite))
           {
               if (string.IsNullOrEmpty(m_ConfigUi.Config.IpAddress))
               {
                   SetError(textBoxIPAddress, Resources.ERR_IPAddressRequired);
                   IpAddressValid = false;
               }
               else
               {
                   IPAddress ipAddress;
                   if (!IPAddress.TryParse(m_ConfigUi.Config.IpAddress, out ipAddress))
                   {
                       SetError(textBoxIPAddress, Resources.ERR_PleaseEnterIPAddress);
                       IpAddressValid = false;
                   }
                   else if (ipAddress.ToString() != m_ConfigUi.Config.IpAddress)
                   {
                       m_ConfigUi.Config.IpAddress = ipAddress.ToString();
                       m_BindingSource.ResetCurrentItem();
                   }
               }
           }
           if ((m_ConfigUi.Config.OperationMode == OperationMode.OfflineRead) ||
                    (m_ConfigUi.Config.OperationMode == OperationMode.OfflineWrite))
           {
               // Both offline modes need a demo file, whether it is read or written.
               if (string.IsNullOrEmpty(m_ConfigUi.Config.SelectedSimulationFileName))
               {
                   SetError(comboBoxDemoFile, Resources.ERR_DemoFileRequired);
               }
           }

           // Asks ConfigUi to refresh its enable states only on a change of IP validity, not on
           // every validation pass.
           if (IpAddressValid != ipAddressValidValuePrior)
           {
               m_ConfigUi.EnableDisableControls();
           }
       }

       #endregion
    }

}
