/*
 * Lets the host edit this driver's configuration: the stored configuration string is parsed into a
 * config object, the instrument setup dialog is shown with two extra tabs, and on OK the edited
 * setup is written back and the driver side is asked, through serialized request and response
 * strings, to update its property values. The Configuration setter must run before
 * ShowConfigurationDialog, since the dialog works on m_Cfg. m_TabControl and m_ConfigDialog are
 * shared with the button and help handlers and are valid only while the dialog is open.
 * ConnectInfo is the comma-joined list of COM ports in use.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.HelpTopics;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using CmHelpers;
using Norrato.ThermalDesorber.Properties;
using Norrato.TOFDS.TracerUtils;

#endregion

namespace Norrato.ThermalDesorber
{
    [DriverID("Norrato.ThermalDesorber")]
    [CustomIcon("TD-100.bmp")]
    public class ConfigUIPlugin : IConfigurationPlugin, IConfigurationDescriptors
    {
        private readonly HelpManager m_HelpManager = new HelpManager();
        private NorratoTDConfig m_Cfg;
        /// <summary>
        /// Last configuration string assigned by the host; the getter merges the current m_Cfg back
        /// into it.
        /// </summary>
        private string m_Configuration;
        /// <summary>
        /// Comma-joined COM ports, or null when UsedComPorts is null.
        /// </summary>
        private string m_ConnectInfo;

        private TabPage m_ChromeleonOptionsTabPage;
        private ChromeleonOptions m_ChromeleonOptions;

        private TabPage m_StandbySettingsTabPage;
        private StandbySettings m_StandbySettings;

        private readonly ConfigHelper m_CfgHelper = new ConfigHelper();
        private const String TabControlName = "tabOptions";
        /// <summary>
        /// Setup variable names that ExplicitlySetAllParameters skips.
        /// </summary>
        private const string AddToConfigured = "Add to configured";
        private const string RemoveFromConfigured = "Remove from configured";
        /// <summary>
        /// Both are set inside ShowConfigurationDialog and read by the click and help handlers.
        /// </summary>
        private TabControl m_TabControl;
        private Form m_ConfigDialog;

        /// <summary>
        /// A static constructor runs once, before the first use of the type, so the environment
        /// variable and the tracer are set up for the whole process before any plug-in instance
        /// exists.
        /// </summary>
        static ConfigUIPlugin()
        {
            Environment.SetEnvironmentVariable("KMP_DUPLICATE_LIB_OK", "TRUE");

            // initialize tracer for this process
            Tracer.Initialize(
                Preferences.AppSubKeyName,
                Preferences.AppDataPath(""),
                false,
                true,
                Localization.LocalizeMsgBox);
        }

        /// <summary>
        /// The getter serializes the current m_Cfg into the stored string; the setter parses a new
        /// config and refreshes ConnectInfo from it.
        /// </summary>
        public string Configuration
        {
            get
            {
                return m_CfgHelper.SetConfiguration(m_Configuration, m_Cfg);
            }
            set
            {
                m_Configuration = value;
                m_Cfg = m_CfgHelper.ExtractConfiguration(value);
                UpdateConnectInfo(m_Cfg.BonanzaInstrumentConfig);
            }
        }

        public string ConfigurationReport
        {
            get
            {
                // Uses the instrument info the host passes through InstrumentConfiguration.
                return ReportGenerator.GetReport(m_Cfg, m_InstrumentInfo);
            }
        }

        /// <summary>
        /// Returns true only when the user confirmed with OK and the driver's update request
        /// succeeded. Steps: check that the instrument config can be opened, list serial ports,
        /// build the setup control, replace its buttons, add the two tabs, show the dialog, then on
        /// OK store the setup and request updated property values on a worker thread.
        /// </summary>
        public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            SendReceiveRequest response;

            bool isOk = false;

            // Check if instrument config can be opened
            string serializedRequest = SendReceiveHelper.Serialize(new SendReceiveRequest() { RequestType = SendReceiveRequestType.CheckInstrumentConfig });
            string serializedResponse;
            ((IConfigSendReceive)configDriverExchange).SendReceiveEx(serializedRequest, out serializedResponse);

            var sendReceiveResponse = SendReceiveHelper.Deserialize(serializedResponse);
            // When the driver reports that another configuration is already open, nothing is shown
            // and false is returned.
            if (!sendReceiveResponse.Success)
            {
                // Before, a case could open several configs, even while Chromeleon was running or in multiple instances.
                // This lead to so many sporadic bugs, that the DLL is able to prohibt this from happening.
                System.Windows.Forms.MessageBox.Show(Resources.OneInstancePerPC);
                return false;
            }

            serializedRequest = SendReceiveHelper.Serialize(new SendReceiveRequest() { RequestType = SendReceiveRequestType.ListSerialPorts });
            ((IConfigSendReceive)configDriverExchange).SendReceiveEx(serializedRequest, out serializedResponse);
            // Port names offered by the driver side; the setup lists them as choices.
            List<string> configValues = SendReceiveHelper.Deserialize(serializedResponse).ComPorts;
            using (var tdsetup = (NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, m_Cfg.BonanzaInstrumentConfig, configValues))
            {
                tdsetup.Dock = DockStyle.Fill;
                var buttonSetupOk = tdsetup.btnOK;
                var buttonCancel = tdsetup.btnCancel;
                // The setup's own OK button is hidden and disabled; the new OK button below
                // validates the device name before closing.
                buttonSetupOk.Enabled = false;
                buttonSetupOk.Visible = false;

                var buttonOk = new Button();
                // The new OK sits one button spacing to the left of the old OK: with the old OK at
                // X=300 and Cancel at X=390, the spacing is 90, so OK goes to 210. Help then takes
                // Cancel's place (390) and Cancel moves to the old OK's place (300).
                buttonOk.Location = new Point(buttonSetupOk.Location.X - (buttonCancel.Location.X - buttonSetupOk.Location.X), buttonSetupOk.Location.Y);
                buttonOk.Size = buttonSetupOk.Size;
                buttonOk.TabStop = buttonSetupOk.TabStop;
                buttonOk.TabIndex = buttonCancel.TabIndex;
                buttonOk.Text = global::Norrato.ThermalDesorber.Properties.Resources.OK;
                buttonOk.Anchor = buttonSetupOk.Anchor;
                tdsetup.Controls.Add(buttonOk);
                buttonOk.Click += OnButtonOkClick;

                var buttonHelp = new Button();
                buttonHelp.Location = buttonCancel.Location;
                buttonHelp.Size = buttonCancel.Size;
                buttonHelp.TabStop = buttonCancel.TabStop;
                buttonHelp.TabIndex = buttonCancel.TabIndex + 1;
                buttonHelp.Text = global::Norrato.ThermalDesorber.Properties.Resources.Help;
                buttonHelp.Anchor = buttonCancel.Anchor;
                tdsetup.Controls.Add(buttonHelp);
                buttonHelp.Click += OnButtonHelpClick;

                buttonCancel.Location = buttonSetupOk.Location;
                buttonCancel.TabIndex = buttonSetupOk.TabIndex;

                // The setup must contain a TabControl with this name; otherwise the cast yields
                // null and the next line throws.
                m_TabControl = tdsetup.Controls[TabControlName] as TabControl;

                m_ChromeleonOptionsTabPage = new TabPage
                {
                    Text = Resources.ChromeleonOptions,
                    Name = "tabPageAdditional"
                };
                m_TabControl.TabPages.Add(m_ChromeleonOptionsTabPage);
                // Rebinding on every Enter makes the tab show changes made on other tabs since the
                // last visit.
                m_ChromeleonOptionsTabPage.Enter += OnChromeleonOptionsTabPageEnter;
                m_ChromeleonOptions = new ChromeleonOptions(tdsetup, configDriverExchange.DebugMode) { Dock = DockStyle.Fill };
                m_ChromeleonOptions.Bind(m_Cfg);
                m_ChromeleonOptionsTabPage.Controls.Add(m_ChromeleonOptions);

                m_StandbySettingsTabPage = new TabPage
                {
                    Text = Resources.StandbySettings,
                    Name = "tabPageStandby"
                };
                m_TabControl.TabPages.Add(m_StandbySettingsTabPage);
                m_StandbySettingsTabPage.Enter += OnStandbySettingsTabPageEnter;
                m_StandbySettings = new StandbySettings(tdsetup) { Dock = DockStyle.Fill };
                m_StandbySettings.Bind(m_Cfg);
                m_StandbySettingsTabPage.Controls.Add(m_StandbySettings);

                // The dialog hosts the setup control; the handlers reach it through m_ConfigDialog
                // while it is shown.
                using (m_ConfigDialog = new Form())
                {
                    m_ConfigDialog.HelpRequested += OnHelpRequested;
                    m_ConfigDialog.ClientSize = tdsetup.Size;
                    m_ConfigDialog.Text = Resources.InstrumentConfiguration;
                    m_ConfigDialog.ShowIcon = false;
                    m_ConfigDialog.Controls.Add(tdsetup);

                    // OK is only reached through OnButtonOkClick, which sets DialogResult after
                    // the name check passes.
                    if (DialogResult.OK == m_ConfigDialog.ShowDialog())
                    {
                        // All setup variables are pushed through the setter before the setup is
                        // serialized to XML.
                        ExplicitlySetAllParameters(tdsetup);
                        m_Cfg.BonanzaInstrumentConfig = tdsetup.ToXml();
                        // Must run before UpdateConnectInfo, which builds ConnectInfo from
                        // UsedComPorts.
                        m_Cfg.UsedComPorts = GetUsedComPorts(tdsetup);
                        UpdateConnectInfo(m_Cfg.BonanzaInstrumentConfig);
                        // Reset so that a null after Run means the worker never reached its
                        // assignment.
                        response = null;

                        // Run blocks until the worker thread has ended and been joined, so
                        // response, written by the lambda on that thread, is read here only after
                        // it finished.
                        BackgroundThreadWithMessageBox.Run(
                            configDriverExchange.ParentWindow,
                            Resources.WaitForPropertyAnalysis,
                            Resources.Chromeleon,
                            () => {
                                string updateRequest = SendReceiveHelper.Serialize(new SendReceiveRequest() { RequestType = SendReceiveRequestType.UpdateBonanzaPropertyValues, Configuration = m_Cfg });
                                string updateResponse;
                                ((IConfigSendReceive)configDriverExchange).SendReceiveEx(updateRequest, out updateResponse);
                                response = SendReceiveHelper.Deserialize(updateResponse);
                            });

                        if (response == null) // BackgroundThreadWithMessageBox.Run didn't work
                        {
                            MessageBox.Show(configDriverExchange.ParentWindow, Resources.UnknownError, Resources.Chromeleon);
                            return false;
                        }

                        if (response != null && !response.Success)
                        {
                            MessageBox.Show(configDriverExchange.ParentWindow, response.ErrorMessage, Resources.Chromeleon);
                            return false;
                        }

                        // Property entries returned by the driver are kept in the config for the
                        // Configuration getter.
                        m_Cfg.PropertyEntriesXML = response.PropertyEntriesXML;

                        isOk = true;
                    }
                }
            }

            return isOk;
        }

        private void OnButtonHelpClick(object sender, EventArgs e)
        {
            m_HelpManager.CallHelpSystem(m_ConfigDialog.Handle, GetCurrentHelpTopic());
        }

        /// <summary>
        /// Checks m_Cfg.DeviceName, which the Chromeleon options tab binds to its text box, with
        /// the same rule as ValidateDeviceName; only a valid name sets DialogResult, which closes
        /// the modal dialog.
        /// </summary>
        private void OnButtonOkClick(object sender, EventArgs e)
        {
            // Verify: DeviceName must be defined and valid
            var errorMessage = string.Empty;
            var regex = new Regex(@"^[\w]{1,}$");
            if (string.IsNullOrEmpty(m_Cfg.DeviceName))
            {
                errorMessage = Resources.ERR_ModuleMustHaveName;
            }
            else if (!regex.IsMatch(m_Cfg.DeviceName))
            {
                errorMessage = Resources.ERR_NameInvalid;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage);
                return;
            }

            m_ConfigDialog.DialogResult = DialogResult.OK;
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(m_ConfigDialog.Handle, GetCurrentHelpTopic());
        }

        /// <summary>
        /// Maps the selected tab's name to a fixed help topic: three names belong to the setup's
        /// own tabs and two to the tabs added here; any other name falls back to the configuration
        /// tab's topic.
        /// </summary>
        private TopicId GetCurrentHelpTopic()
        {
            switch (m_TabControl.SelectedTab.Name)
            {
                case "tabPageConfiguration": return (TopicId)555;
                case "tabPageGas":           return (TopicId)556;
                case "tabPageGCInterface":   return (TopicId)557;
                case "tabPageAdditional":    return (TopicId)558;
                case "tabPageStandby":       return (TopicId)559;
                default:                     return (TopicId)555;
            }
        }

        private void OnStandbySettingsTabPageEnter(object sender, EventArgs e)
        {
            m_StandbySettings.Bind(m_Cfg);
        }

        private void OnChromeleonOptionsTabPageEnter(object sender, EventArgs e)
        {
            m_ChromeleonOptions.Bind(m_Cfg);
        }

        /// <summary>
        /// Writes each variable back through the ConfigurationVariables setter as a one-entry
        /// dictionary, the same way the temperature handlers do; the two list-editing entries are
        /// skipped.
        /// </summary>
        private void ExplicitlySetAllParameters(NewInstrumentSetup tdsetup)
        {
            foreach (var key in tdsetup.ConfigurationVariables.Keys)
            {
                if(key == AddToConfigured || key == RemoveFromConfigured)
                {
                    continue;
                }
                tdsetup.ConfigurationVariables = new Dictionary<string, string> { { key, tdsetup.ConfigurationVariables[key] } };
            }
        }

        /// <summary>
        /// For example UsedComPorts {"COM3","COM4"} gives "COM3,COM4".
        /// </summary>
        private void UpdateConnectInfo(string bonanzaConfig)
        {
            m_ConnectInfo = m_Cfg.UsedComPorts != null ? string.Join(",", m_Cfg.UsedComPorts) : null;
        }

        /// <summary>
        /// Asks the setup for each variable's type and collects the values of variables typed as
        /// COM ports; the set removes duplicates, so two variables on "COM3" give one entry. If the
        /// only value is "Simulate", null is returned; "Simulate" together with "COM3" returns
        /// both.
        /// </summary>
        private string[] GetUsedComPorts(NewInstrumentSetup tdsetup)
        {
            var comPorts = new HashSet<string>();

            foreach (var configVar in tdsetup.ConfigurationVariables)
            {
                var description = string.Empty;
                var units = string.Empty;
                Type type = null;
                var minimum = Double.MinValue;
                var maximum = Double.MaxValue;
                var values = new List<string> { };
                tdsetup.ConfigurationVariableDescription(configVar.Key, ref description, ref units, ref type, ref minimum, ref maximum, ref values);
                if (type == typeof(NewInstrumentSetup.COMPort))
                {
                    comPorts.Add(configVar.Value);
                }
            }

            if (comPorts.Count == 1 && comPorts.Contains("Simulate"))
            {
                return null;
            }

            return comPorts.ToArray();
        }

        private IInstrumentInfo m_InstrumentInfo;

        public IInstrumentInfo InstrumentConfiguration
        {
            set
            {
                m_InstrumentInfo = value;
            }
        }

        public string ConnectInfo
        {
            get
            {
                return m_ConnectInfo;
            }
        }

        /// <summary>
        /// Gives an empty string for every instrument.
        /// </summary>
        public string InstrumentInfo(InstrumentID instrument)
        {
            return string.Empty;
        }
    }
}
