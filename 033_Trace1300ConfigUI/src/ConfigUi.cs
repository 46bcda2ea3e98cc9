/*
 * Hosts the GC configuration dialog: it receives a configuration string, turns it into a working
 * config object, lets tab controls edit it and writes it back as a string. ShowConfigurationDialog
 * runs in a fixed order: optional version-three upgrade, device templates, pressure units, tab
 * bindings, then the modal dialog. The Get button asks the instrument for its configuration and
 * merges it into the working config. Merging matches modules by location or index, swaps in cloned
 * templates when a device type changed, and marks anything unmatched as unused. Closing with OK
 * validates names, operation mode settings and inlet page errors, then sends the config back
 * through the same send/receive channel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CmHelpers;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.HelpTopics;
using Trace1300.ConfigUI.Properties;
using Trace1300Utils;
using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;

namespace Trace1300.ConfigUI
{
    /// <summary>
    /// Registered as the configuration plugin for the driver ID in the attribute. The tab controls
    /// receive this instance in their Bind calls, which is how they reach its config and templates.
    /// </summary>
    [DriverID("TRACE1300Series")]
    [CustomIcon("GC.BMP")]
    public class ConfigUi : Form, IConfigurationPluginSharedInstruments
    {
        /// <summary>
        /// Opens help for the topic of the selected tab, from both the Help button and the F1 help
        /// request.
        /// </summary>
        private readonly HelpManager m_HelpManager = new HelpManager();

        /// <summary>
        /// Converts between the configuration string and the config object, and lists a config's
        /// modules for the name checks.
        /// </summary>
        private readonly ConfigHelper m_CfgHelper;

        /// <summary>
        /// Working configuration that every tab edits. It stays null until the Configuration setter
        /// runs, so that setter must be called before ShowConfigurationDialog.
        /// </summary>
        private Trace1300Config m_GcCfg;

        /// <summary>
        /// Raw string last given to the Configuration setter; the getter passes it back to the
        /// helper together with the edited object.
        /// </summary>
        private string m_CfgString;

        /// <summary>
        /// Channel to the driver for Get and Set requests. It is assigned only in
        /// ShowConfigurationDialog, so no request can be made before the dialog is shown.
        /// </summary>
        private IConfigSendReceive m_SendReceive;

        /// <summary>
        /// One cloned template per detector type, taken from the supported detector configs. When a
        /// reported detector type differs from the configured one, a clone of the matching template
        /// replaces it.
        /// </summary>
        private readonly Dictionary<DetectorType, Trace1300DetectorConfig> m_DetectorTemplates = new Dictionary<DetectorType, Trace1300DetectorConfig>();

        /// <summary>
        /// Inlet templates by type, used the same way as the detector templates.
        /// SynchronisePressureUnits also converts these templates, so a later swap starts in the
        /// current pressure unit.
        /// </summary>
        private readonly Dictionary<InletType, InletConfig> m_InletTemplates = new Dictionary<InletType, InletConfig>();

        /// <summary>
        /// Aux heater templates by heater type; entries from the valve oven's supported list
        /// overwrite main entries of the same type.
        /// </summary>
        private readonly Dictionary<AuxHeater, Trace1300AuxTemperatureConfig> m_AuxHeaterTemplates = new Dictionary<AuxHeater, Trace1300AuxTemperatureConfig>();

        /// <summary>
        /// Lowest config version that can carry the Int64 signal data; older configs are upgraded
        /// before the dialog opens.
        /// </summary>
        internal const int MinimumCfgVersionForInt64Data = 3;

        /// <summary>
        /// Set only after UpdateConfigurationToVersionThree has merged Int64 signal configs; it is
        /// never reset.
        /// </summary>
        private bool m_WasConfigUpdatedToVersionThree;

        /// <summary>
        /// Lowest config version whose IsEntryLevelGc flag is honoured; below it, the entry level
        /// restrictions in this class never apply.
        /// </summary>
        internal const int MinimumCfgVersionForEntryLevelGc = 4;

        /// <summary>
        /// Set through InstrumentConfiguration; used by the report and by the timebase tab.
        /// </summary>
        private IInstrumentInfo m_InstrumentInfo;

        /// <summary>
        /// Designer-created controls. Tab page Name values matter: GetCurrentHelpTopic maps them to
        /// help topics by string.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button buttonOk;
        private Button buttonCancel;
        private TabControl tabControl1;
        private TabPage tabPageTimebase;
        private TimebaseControl timebaseControl1;
        private TabPage tabPageGeneral;
        private GeneralControl generalControl1;
        private TabPage tabPageOven;
        private OvenControl ovenControl1;
        private TabPage tabPageFrontInlet;
        private TabPage tabPageBackInlet;
        private TabPage tabPageFrontDetector;
        private TabPage tabPageBackDetector;
        private TabPage tabPageAuxiliaryCarriers;
        private TabPage tabPageRelays;
        private InletControl inletControl1;
        private InletControl inletControl2;
        private DetectorControl detectorControl1;
        private DetectorControl detectorControl2;
        private AuxiliaryCarriersControl auxiliaryCarriersControl1;
        private RelaysControl relaysControl1;
        private TabPage tabPageSignals;
        private SignalsControl signalsControl1;
        private Button buttonHelp;
        private Button buttonGet;
        private TabPage tabPageAuxiliaryHeaters;
        private AuxiliaryHeatersControl auxiliaryHeatersControl1;
        /// <summary>
        /// These two aux detector pages are built with the form but inserted or removed at run time
        /// by AddRemoveAuxDetectorPages.
        /// </summary>
        private TabPage tabPageAuxLeftDetector;
        private TabPage tabPageAuxRightDetector;
        private DetectorControl detectorControl3;
        private DetectorControl detectorControl4;

        /// <summary>
        /// InitializeComponent must run before the event subscriptions, because tabControl1 only
        /// exists after it.
        /// </summary>
        public ConfigUi() : base()
        {
            this.m_CfgHelper = new ConfigHelper();
            this.InitializeComponent();

            this.HelpRequested += this.OnHelpRequested;
            this.Closing += this.OnFormClosing;
            this.tabControl1.Selected += this.OnTabControl1Selected;
        }

        /// <summary>
        /// Same object as m_GcCfg, exposed so tab controls can read and edit it.
        /// </summary>
        public Trace1300Config Config
        {
            get { return this.m_GcCfg; }
        }

        public IConfigSendReceive ConfigSendReceive
        {
            get { return this.m_SendReceive; }
        }

        /// <summary>
        /// Every module in the config; InUseModules below keeps only the used ones.
        /// </summary>
        public List<ModuleConfig> AllModules
        {
            get { return this.GetModules(false); }
        }

        /// <summary>
        /// Used by the name checks, so modules marked unused never cause name conflicts.
        /// </summary>
        private List<ModuleConfig> InUseModules
        {
            get { return this.GetModules(true); }
        }

        internal bool IsDebugModeActive { get; private set; }

        /// <summary>
        /// True from config version 4 on. Every entry level restriction below checks this first, so
        /// an older config keeps the full device lists even if IsEntryLevelGc is set.
        /// </summary>
        internal bool SupportsGcModel
        {
            get { return this.Config.ConfigVersion >= MinimumCfgVersionForEntryLevelGc; }
        }

        public List<DetectorType> SupportedDetectorTypes
        {
            get
            {
                // Configs older than version 2 drop SID_1C. From version 2 on, the config's own
                // list is returned rather than a copy, so a caller that adds to the result changes
                // the configuration.
                var supportedDetectors = this.Config.ConfigVersion >= 2 ? this.Config.SupportedDetectorTypes : this.Config.SupportedDetectorTypes.FindAll(det => det != DetectorType.SID_1C);
                if (!this.SupportsGcModel || !this.Config.IsEntryLevelGc)
                {
                    return supportedDetectors;
                }

                // Entry level GCs lose FID and HCD_RDD; FindAll returns a new filtered list.
                return supportedDetectors.FindAll(det => det != DetectorType.FID && det != DetectorType.HCD_RDD);
            }
        }

        public List<InletType> SupportedInletTypes
        {
            get
            {
                if (!this.SupportsGcModel || !this.Config.IsEntryLevelGc)
                {
                    return this.Config.SupportedInletTypes;
                }

                return this.Config.SupportedInletTypes.FindAll(inl => inl != InletType.MultimodeInjector);
            }
        }

        public List<CryoGasType> SupportedCryoTypes
        {
            get
            {
                // Always a new list, so callers cannot change the config's supported types through
                // it.
                var availableCryoGases = new List<CryoGasType>(Config.SupportedCryoTypes);

                // All CryoGas types are only supported if they are allowed.
                if (this.CryogenicsAllowed)
                {
                    return availableCryoGases;
                }
                else
                {
                    // Keeps only Disabled entries. If the config lists no Disabled entry, the
                    // result is empty.
                    return availableCryoGases.FindAll(cry => cry == CryoGasType.Disabled);
                }
            }
        }

        public String Configuration
        {
            get
            {
                // The helper builds the output string from the stored input string and the edited
                // object.
                var cfg = this.m_CfgHelper.SetConfiguration(this.m_CfgString, this.m_GcCfg);
                return cfg;
            }

            set
            {
                // The raw string is kept for the getter, then parsed into the working config that
                // replaces any earlier one.
                this.m_CfgString = value;
                var gcCfg = this.m_CfgHelper.ExtractConfiguration(value);
                this.m_GcCfg = gcCfg;
            }
        }

        public String ConfigurationReport
        {
            // The report is built from the working config and the instrument info supplied through
            // InstrumentConfiguration.
            get { return ReportGenerator.GetReport(this.m_GcCfg, this.m_InstrumentInfo); }
        }

        public bool ValveOvenAllowed
        {
            get
            {
                // Valve Oven is not allowed on Entry Level GC.
                return !this.SupportsGcModel || !this.m_GcCfg.IsEntryLevelGc;
            }
        }

        public bool CryogenicsAllowed
        {
            get
            {
                // Cryogenics is not allowed on Entry Level GC.
                return !this.SupportsGcModel || !this.m_GcCfg.IsEntryLevelGc;
            }
        }

        internal bool EnableDeviceTypeControls
        {
            // Device type controls are enabled only in OfflineRead mode.
            get { return this.Config.OperationMode == OperationMode.OfflineRead; }
        }

        internal bool CryoInstalled
        {
            get
            {
                // Checks the oven first, then walks the installed inlets. The loop condition stops
                // at the first inlet with cryogenics; with no inlets the oven alone decides.
                bool cryoFound = this.Config.OvenConfig.HasCryogenics;
                var inletEnumerator = this.Config.InstalledInletConfigs.GetEnumerator();
                while (inletEnumerator.MoveNext() && !cryoFound)
                {
                    cryoFound = inletEnumerator.Current.HasCryogenics;
                }

                return cryoFound;
            }
        }

        /// <summary>
        /// Entry point called by the host. The cast fails with an InvalidCastException if the
        /// exchange object does not also implement IConfigSendReceive.
        /// </summary>
        public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            this.IsDebugModeActive = configDriverExchange.DebugMode;
            this.m_SendReceive = (IConfigSendReceive)configDriverExchange;

            // Older configs first ask the instrument for Int64 signal data, while m_SendReceive is
            // already set.
            if (this.m_GcCfg.ConfigVersion < MinimumCfgVersionForInt64Data)
            {
                this.UpdateConfigurationToVersionThree();
            }

            // Templates must exist before SynchronisePressureUnits, which converts the inlet
            // templates, and before binding, which lets controls read them.
            this.SetupDeviceTemplates();
            this.SynchronisePressureUnits();
            this.SetupDataBindings();
            this.AddRemoveAuxDetectorPages();

            try
            {
                // OnFormClosing cancels an OK close that fails validation, so reaching OK here
                // means the config passed validation and its IsUsed flags were updated.
                if (ShowDialog(configDriverExchange.ParentWindow) == DialogResult.OK)
                {
                    if (this.m_GcCfg != null)
                    {
                        this.m_GcCfg.InitialConfiguration = false;
                        // Only configs using the Int64 interface are raised to version 3. A config
                        // upgraded by UpdateConfigurationToVersionThree but not using Int64 keeps
                        // its old version.
                        if (this.m_GcCfg.UseInt64DataInterface)
                        {
                            // Set the configuration version to 3 if we are using int64 data, because int64 datainterface was only introduced in version 3.
                            // The client might have smaller config version if it was loaded from a file.
                            if (this.m_GcCfg.ConfigVersion < MinimumCfgVersionForInt64Data)
                            {
                                this.m_GcCfg.ConfigVersion = MinimumCfgVersionForInt64Data;
                            }
                        }
                    }

                    // Sent only on OK; Cancel leaves the instrument untouched, though m_GcCfg may
                    // still hold edits.
                    this.SendConfiguration();
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Result for the host: true only when the dialog closed with OK.
            return (DialogResult == DialogResult.OK);
        }

        public string ConnectInfo
        {
            get
            {
                // Shows the IP address in Online and OfflineWrite modes and the demo text in
                // OfflineRead.
                return this.Config.OperationMode != OperationMode.OfflineRead ? this.m_GcCfg.IpAddress : Resources.DemoMode;
            }
        }

        /// <summary>
        /// Maps a timebase instrument to Front, Back or both. For example, with front vector 1 and
        /// back vector 2, instrument 2 gives Back; if both vectors are 1, instrument 1 gives
        /// FrontBack. A front vector of 0 always gives an empty string, even when the back vector
        /// matches.
        /// </summary>
        public string InstrumentInfo(InstrumentID instrument)
        {
            var result = string.Empty;
            var fvec = this.m_GcCfg.FrontTimebaseVector;
            var bvec = this.m_GcCfg.BackTimebaseVector;
            if (fvec > 0)
            {
                if (((int)instrument == fvec) && (fvec == bvec))
                {
                    result = Resources.FrontBack;
                }
                else if ((int)instrument == fvec)
                {
                    result = Resources.Front;
                }
                else if ((int)instrument == bvec)
                {
                    result = Resources.Back;
                }
            }

            return (result);
        }

        public long AttachedTo
        {
            // The attached value is the bitwise OR of the front and back vectors.
            get { return this.m_GcCfg.FrontTimebaseVector | this.m_GcCfg.BackTimebaseVector; }

            set
            {
                var fvec = this.m_GcCfg.FrontTimebaseVector;
                var bvec = this.m_GcCfg.BackTimebaseVector;
                // Nothing changes when the OR already equals the new value.
                if ((fvec | bvec) != value)
                {
                    // With no front vector yet, both sides take the new value, so front and back
                    // share one timebase.
                    if (fvec == 0)
                    {
                        this.m_GcCfg.FrontTimebaseVector = value;
                        this.m_GcCfg.BackTimebaseVector = value;
                    }
                    else
                    {
                        // A log2 of the XOR that is a whole number means the side differs from the
                        // value in at most one bit (XOR zero counts as 0). A fractional result
                        // means several bits differ, which is marked as excess below.
                        var fe = ((fvec ^ value) == 0L) ? 0 : Math.Log(fvec ^ value, 2);
                        var be = ((bvec ^ value) == 0L) ? 0 : Math.Log(bvec ^ value, 2);

                        var fExcess = (fe - Math.Floor(fe)) != 0;
                        var bExcess = (be - Math.Floor(be)) != 0;

                        long new_value=0;
                        // Only the side with excess is changed, and only if the other side has
                        // none. Example: front 1, back 2, value 6: front XOR gives 7 (excess),
                        // back XOR gives 4 (log 2, no excess), so front becomes 6 - 2 = 4. With
                        // value 2, front becomes 2 because 2 - 2 is 0. If both or neither side
                        // have excess, nothing changes.
                        if (fExcess &&!bExcess)
                        {
                            new_value = (value - bvec) == 0 ? value : (value - bvec);
                            this.m_GcCfg.FrontTimebaseVector = new_value;
                        }
                        else if (bExcess && !fExcess)
                        {
                            new_value = (value - fvec) == 0 ? value : (value - fvec);
                            this.m_GcCfg.BackTimebaseVector = new_value;
                        }
                    }
                }
            }
        }

        public IInstrumentInfo InstrumentConfiguration
        {
            set { this.m_InstrumentInfo = value; }
        }

        /// <summary>
        /// Rebinds every tab to the current config; it runs again after Get, because the merge can
        /// replace objects the tabs hold.
        /// </summary>
        private void SetupDataBindings()
        {
            this.BindGeneralTab();
            this.BindTimebaseTab();
            this.BindInletTabs();
            this.BindDetectorTabs();
            this.BindRelaysTab();
            this.BindOvenTab();
            this.BindSignalsTab();
            this.BindAuxiliaryCarriersTab();
            this.BindAuxiliaryHeatersTab();
        }

        private void BindInletTabs()
        {
            // The number passed is the position each control edits: 0 for the front inlet, 1 for
            // the back inlet.
            this.inletControl1.Bind(this, 0);
            this.inletControl2.Bind(this, 1);
        }

        private void BindGeneralTab()
        {
            this.generalControl1.Bind(this);
        }

        private void BindTimebaseTab()
        {
            // The timebase tab gets the config and instrument info directly, plus a back reference
            // to this form.
            this.timebaseControl1.Bind(this.m_GcCfg, this.m_InstrumentInfo);
            this.timebaseControl1.MainConfigUi = this;
        }

        private void BindDetectorTabs()
        {
            // Indexes 0 to 3 cover front, back, aux left and aux right detectors, matching the
            // four detector tab pages.
            this.detectorControl1.Bind(this, 0);
            this.detectorControl2.Bind(this, 1);
            this.detectorControl3.Bind(this, 2);
            this.detectorControl4.Bind(this, 3);
        }

        private void BindRelaysTab()
        {
            this.relaysControl1.Bind(this);
        }

        private void BindOvenTab()
        {
            this.ovenControl1.Bind(this);
        }

        private void BindSignalsTab()
        {
            // The signals tab only sees the signal settings object, not this form.
            this.signalsControl1.Bind(this.m_GcCfg.SignalSettings);
        }

        private void BindAuxiliaryCarriersTab()
        {
            this.auxiliaryCarriersControl1.Bind(this);
        }

        private void BindAuxiliaryHeatersTab()
        {
            this.auxiliaryHeatersControl1.Bind(this);
        }

        private void OnButtonHelpClick(object sender, EventArgs e)
        {
            this.m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
        }

        private void OnTabControl1Selected(object sender, TabControlEventArgs e)
        {
            // Each ControlBase on the newly selected page is told through Selected, so it can
            // refresh on display.
            if (e.Action == TabControlAction.Selected)
            {
                foreach (var control in e.TabPage.Controls)
                {
                    var page = control as ControlBase;
                    if (page != null)
                        page.Selected();
                }
            }
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
        }

        private void OnButtonGetClick(object sender, EventArgs e)
        {
            this.GetConfiguration();
        }

        private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Validation runs only for an OK close; Cancel closes without checks.
            if (DialogResult == DialogResult.OK)
            {
                if (!(this.ValidateConfiguration()))
                {
                    // Cancelling the close keeps the dialog open so the user can fix the error
                    // shown by the failed check.
                    e.Cancel = true;
                }
                else
                {
                    // Runs only after validation passes, so columns, aux carriers, heaters and
                    // valve oven parts follow their parent modules in what gets sent.
                    this.UpdateIsUsedForDependentModules();
                }
            }
        }

        private void GetConfiguration()
        {
            // The request carries the current config; the response text comes back through the out
            // parameter and is parsed into a result with Success, Config and ErrorMessage.
            var reqConfig = new SendReceiveRequest
            {
                RequestType = SendReceiveRequestType.GetConfiguration,
                Config = this.m_GcCfg
            };
            var helper = new SendReceiveHelper();
            var request = helper.Serialize(reqConfig);

            string historyLog;
            this.m_SendReceive.SendReceiveEx(request, out historyLog);
            var resConfig = helper.Deserialize(historyLog);
            if (resConfig.Success)
            {
                // Templates are rebuilt from the reported config first, because the merge that
                // follows clones them when a device type changed.
                this.UpdateDeviceTemplatesAfterSendReceive(resConfig.Config);
                this.UpdateConfigAfterSendReceive(this.m_GcCfg, resConfig.Config);
                // The reported pressure unit was just copied in, so every pressure value is
                // converted before the tabs are rebound.
                this.SynchronisePressureUnits();
                this.UpdateIsUsedForDependentModules();
                // Bindings and aux pages are refreshed last, so the tabs show the merged objects
                // and the new valve oven state.
                this.SetupDataBindings();
                this.AddRemoveAuxDetectorPages();
                MessageBox.Show(this, Resources.GetConfigurationSuccess);
            }
            else
            {
                MessageBox.Show(this, resConfig.ErrorMessage);
            }
        }

        private void SendConfiguration()
        {
            var reqConfig = new SendReceiveRequest
            {
                RequestType = SendReceiveRequestType.SetConfiguration,
                Config = this.m_GcCfg
            };
            var helper = new SendReceiveHelper();
            var request = helper.Serialize(reqConfig);

            string historyLog;
            this.m_SendReceive.SendReceiveEx(request, out historyLog);
            var resConfig = helper.Deserialize(historyLog);
            if (!resConfig.Success)
            {
                // The error box has no owner window, since the dialog is already closed when this
                // runs.
                MessageBox.Show(resConfig.ErrorMessage);
            }
        }

        private void UpdateConfigurationToVersionThree()
        {
            //this is executed if the current configuration version is below 3, so we need to update our own m_GcCfg, because we will need to send it back to the client later
            var reqConfig = new SendReceiveRequest { RequestType = SendReceiveRequestType.GetConfiguration, Config = this.m_GcCfg };
            var helper = new SendReceiveHelper();
            var request = helper.Serialize(reqConfig);

            string historyLog;
            this.m_SendReceive.SendReceiveEx(request, out historyLog);
            var resConfig = helper.Deserialize(historyLog);
            // Nothing is changed if the request fails or returns no config; the flag then stays
            // false.
            if (resConfig.Success && resConfig.Config != null)
            {
                if (resConfig.Config.ConfigVersion < MinimumCfgVersionForInt64Data)
                {
                    //then we cannot replace anything, the gc on the client side did not support int64 data yet
                    return;
                }

                // Both supported and installed detector lists get the reported Int64 signal
                // configs, so templates and installed detectors agree.
                var configuredSupportedDetectors = this.m_GcCfg.SupportedDetectorConfigs;
                var configuredInstalledDetectors = this.m_GcCfg.InstalledDetectorConfigs;

                var gcSupportedDetectors = resConfig.Config.SupportedDetectorConfigs;
                var gcInstalledDetectors = resConfig.Config.InstalledDetectorConfigs;

                AddMissingInt64SignalConfig(configuredSupportedDetectors, gcSupportedDetectors);
                AddMissingInt64SignalConfig(configuredInstalledDetectors, gcInstalledDetectors);

                this.m_WasConfigUpdatedToVersionThree = true;
            }
        }

        /// <summary>
        /// For each configured detector, the first reported detector of the same Type supplies
        /// Int64SignalConfig. Detectors with no match, or where either side is not the Trace1300
        /// subtype, are left unchanged; a null list on either side skips everything.
        /// </summary>
        private static void AddMissingInt64SignalConfig(List<DetectorConfig> configuredDetectors, List<DetectorConfig> gcDetectors)
        {
            if (configuredDetectors != null && gcDetectors != null)
            {
                foreach (var detectorConfig in configuredDetectors)
                {
                    var gcDetector = gcDetectors.FirstOrDefault(elem => elem.Type == detectorConfig.Type);
                    var trace1300GcDetector = gcDetector as Trace1300DetectorConfig;
                    if (trace1300GcDetector != null)
                    {
                        var trace1300MyDetector = detectorConfig as Trace1300DetectorConfig;
                        if (trace1300MyDetector != null)
                        {
                            trace1300MyDetector.Int64SignalConfig = trace1300GcDetector.Int64SignalConfig;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges a reported config into the edited one. Scalar settings are copied straight from
        /// the instrument, then each module list is merged in turn. Module names and other local
        /// settings survive wherever a module can be matched.
        /// </summary>
        private void UpdateConfigAfterSendReceive(Trace1300Config myConfig, Trace1300Config gcConfig)
        {
            // Entry level is kept only when the config version supports models; below version 4 it
            // is always reset to false.
            myConfig.IsEntryLevelGc = this.SupportsGcModel && gcConfig.IsEntryLevelGc;
            myConfig.MajorFirmwareVersion = gcConfig.MajorFirmwareVersion;
            myConfig.MinorFirmwareVersion = gcConfig.MinorFirmwareVersion;
            myConfig.FirmwareBuildNumber = gcConfig.FirmwareBuildNumber;
            myConfig.MainFirmwareVersion = gcConfig.MainFirmwareVersion;
            myConfig.SelectedPressureUnit = gcConfig.SelectedPressureUnit;
            myConfig.UsedCryoType = gcConfig.UsedCryoType;
            myConfig.PowerlineFrequency = gcConfig.PowerlineFrequency;
            myConfig.HydrogenSensorInstalled = gcConfig.HydrogenSensorInstalled;

            UpdateSignalSettingsAfterSendReceive(myConfig.SignalSettings, gcConfig.SignalSettings);
            // The oven object is replaced, not updated, so the returned clone must be assigned
            // back.
            myConfig.OvenConfig = UpdateOvenAfterSendReceive(myConfig.OvenConfig, gcConfig.OvenConfig);
            UpdateInletsAfterSendReceive(myConfig.InstalledInletConfigs, gcConfig.InstalledInletConfigs);
            UpdateDetectorTypesAfterSendReceive(myConfig, gcConfig);
            UpdateDetectorsAfterSendReceive(myConfig.InstalledDetectorConfigs, gcConfig.InstalledDetectorConfigs);
            UpdateRelaysAfterSendReceive(myConfig.InstalledRelayConfigs, gcConfig.InstalledRelayConfigs);
            UpdateAuxCarriersAfterSendReceive(myConfig.InstalledAuxModuleConfigs, gcConfig.InstalledAuxModuleConfigs);
            UpdateAuxTemperaturesAfterSendReceive(myConfig.InstalledAuxTempConfigs, gcConfig.InstalledAuxTempConfigs);
            UpdateValveOvenAfterSendReceive(myConfig.ValveOvenConfig, gcConfig);
        }

        /// <summary>
        /// Copies the six remote and ready signal settings; other fields in the signal settings are
        /// left alone.
        /// </summary>
        private void UpdateSignalSettingsAfterSendReceive(SignalSettings myConfig, SignalSettings gcConfig)
        {
            myConfig.GCReadyOutSignal = gcConfig.GCReadyOutSignal;
            myConfig.InhibitReady = gcConfig.InhibitReady;
            myConfig.PrepRunOut = gcConfig.PrepRunOut;
            myConfig.RemoteStartIn = gcConfig.RemoteStartIn;
            myConfig.StartRunOut = gcConfig.StartRunOut;
            myConfig.EndRunOut = gcConfig.EndRunOut;
        }

        private void UpdateValveOvenAfterSendReceive(ValveOvenConfig myConfig, Trace1300Config gcConfig)
        {
            // A config without its own valve oven object ignores the reported valve oven.
            if (myConfig == null)
            {
                return;
            }

            if (gcConfig != null && gcConfig.ValveOvenConfig != null)
            {
                myConfig.IsUsed = gcConfig.ValveOvenConfig.IsUsed;
                this.UpdateAuxTemperaturesAfterSendReceive(myConfig.InstalledAuxTempConfigs, gcConfig.ValveOvenConfig.InstalledAuxTempConfigs);
                UpdateRelaysAfterSendReceive(myConfig.InstalledRelayConfigs, gcConfig.ValveOvenConfig.InstalledRelayConfigs);

                // Valves are merged only when both configs support valve configuration. Otherwise
                // installed valves stay as they are, while IsUsed, aux heaters and relays are
                // still updated.
                if (IsValveConfigSupported(this.Config) && IsValveConfigSupported(gcConfig))
                {
                    // An empty or missing reported list clears the local valves to a new empty
                    // list.
                    if (gcConfig.ValveOvenConfig.InstalledValveConfigs == null || gcConfig.ValveOvenConfig.InstalledValveConfigs.Count == 0)
                    {
                        myConfig.InstalledValveConfigs = new List<Trace1300ValveConfig>();
                        return;
                    }

                    // With no local valves, the reported valve objects are added to the local list
                    // as they are.
                    if (myConfig.InstalledValveConfigs == null || myConfig.InstalledValveConfigs.Count == 0)
                    {
                        myConfig.InstalledValveConfigs = new List<Trace1300ValveConfig>(gcConfig.ValveOvenConfig.InstalledValveConfigs.Count);
                        foreach (Trace1300ValveConfig valve in gcConfig.ValveOvenConfig.InstalledValveConfigs)
                        {
                            myConfig.InstalledValveConfigs.Add(valve);
                        }

                        return;
                    }

                    // Both sides have valves, so they are matched by Index as in
                    // UpdateValvesAfterSendReceive.
                    UpdateValvesAfterSendReceive(myConfig.InstalledValveConfigs, gcConfig.ValveOvenConfig.InstalledValveConfigs);
                }
            }
            else
            {
                // The instrument reports no valve oven, so the local one is marked unused.
                myConfig.IsUsed = false;
            }
        }

        /// <summary>
        /// Builds the new oven from a clone of the reported oven. Only the local module name is
        /// kept, and IsUsed is forced true because the oven is always present.
        /// </summary>
        private TraceOvenConfig UpdateOvenAfterSendReceive(TraceOvenConfig myConfig, TraceOvenConfig gcConfig)
        {
            var config = (TraceOvenConfig)gcConfig.Clone();
            config.ModuleName = myConfig.ModuleName;
            config.IsUsed = true;
            config.SerialNumber = gcConfig.SerialNumber;
            config.FirmwareVersion = gcConfig.FirmwareVersion;
            return config;
        }

        private void UpdateInletsAfterSendReceive(List<InletConfig> myConfig, List<InletConfig> gcConfig)
        {
            var updatedInlets = new List<InletConfig>();
            // The foreach cast throws if any reported inlet is not a TraceInletConfig. Reported
            // inlets are matched to local ones by Location, first match only.
            foreach (TraceInletConfig gcInlet in gcConfig)
            {
                var index = myConfig.FindIndex(inlet => inlet.Location == gcInlet.Location);
                if (index != -1)
                {
                    var inlet = myConfig[index] as TraceInletConfig;
                    // Local inlets that are not TraceInletConfig are skipped and so end up unused.
                    // The updated list makes a second reported inlet at the same location leave
                    // the first result alone.
                    if (inlet != null && !updatedInlets.Contains(inlet))
                    {
                        if (inlet.Type != gcInlet.Type)
                        {
                            // A type change swaps in a template clone that keeps the local name
                            // and location; other local inlet settings are lost. The indexer
                            // throws KeyNotFoundException if no template exists for the reported
                            // type.
                            var inletTemplate = (TraceInletConfig)GetDeviceTemplate(gcInlet.Type).Clone();
                            inletTemplate.ModuleName = inlet.ModuleName;
                            inletTemplate.Location = inlet.Location;
                            myConfig[index] = inlet = inletTemplate;
                        }

                        inlet.SupportsBackFlush = gcInlet.SupportsBackFlush;
                        inlet.HasGasSamplingValve = gcInlet.HasGasSamplingValve;
                        inlet.SupportsHeConservation = gcInlet.SupportsHeConservation;
                        inlet.UsedGasType = gcInlet.UsedGasType;
                        inlet.HasCryogenics = gcInlet.HasCryogenics;
                        inlet.HasEpc = gcInlet.HasEpc;
                        inlet.FirmwareVersion = gcInlet.FirmwareVersion;
                        inlet.SerialNumber = gcInlet.SerialNumber;
                        inlet.IsUsed = gcInlet.IsUsed;
                        inlet.PressureRateConfig = gcInlet.PressureRateConfig;
                        // The new object is recorded, so the final pass below does not clear it.
                        updatedInlets.Add(inlet);
                    }
                }
            }

            // Local inlets with no reported counterpart are marked unused but stay in the list.
            myConfig.FindAll(inlet => !updatedInlets.Contains(inlet)).ForEach(inlet => inlet.IsUsed = false);
        }

        private void UpdateDetectorsAfterSendReceive(List<DetectorConfig> myConfig, List<DetectorConfig> gcConfig)
        {
            var updatedDetectors = new List<DetectorConfig>();
            foreach (var gcDetector in gcConfig)
            {
                // Detectors are matched by Location the same way as inlets; duplicate reported
                // locations update the local detector only once.
                var index = myConfig.FindIndex(det => det.Location == gcDetector.Location);
                if (index != -1)
                {
                    var detector = myConfig[index];
                    if (detector != null && !updatedDetectors.Contains(detector))
                    {
                        if (detector.Type != gcDetector.Type)
                        {
                            // Both branches clone the same template for the reported type; the
                            // first keeps the Trace1300 subtype. Name and location stay local, and
                            // a missing template throws KeyNotFoundException.
                            if (gcDetector is Trace1300DetectorConfig)
                            {
                                var trace1300DetectorTemplate = (Trace1300DetectorConfig)GetDeviceTemplateEx<Trace1300DetectorConfig>(gcDetector.Type).Clone();
                                trace1300DetectorTemplate.ModuleName = detector.ModuleName;
                                trace1300DetectorTemplate.Location = detector.Location;
                                myConfig[index] = detector = trace1300DetectorTemplate;
                            }
                            else
                            {
                                var detectorTemplate = (DetectorConfig)GetDeviceTemplate(gcDetector.Type).Clone();
                                detectorTemplate.ModuleName = detector.ModuleName;
                                detectorTemplate.Location = detector.Location;
                                myConfig[index] = detector = detectorTemplate;
                            }
                        }

                        detector.SelectedMakeUpFlowGasType = gcDetector.SelectedMakeUpFlowGasType;
                        detector.SelectedFuelFlowGasType = gcDetector.SelectedFuelFlowGasType;
                        detector.SelectedUtilFlowGasType = gcDetector.SelectedUtilFlowGasType;
                        detector.HasEpc = gcDetector.HasEpc;
                        detector.FirmwareVersion = gcDetector.FirmwareVersion;
                        detector.SerialNumber = gcDetector.SerialNumber;
                        detector.IsUsed = gcDetector.IsUsed;

                        var gdiTemplate = detector as GDIConfig;
                        var gdiGc = gcDetector as GDIConfig;
                        // Only when both sides are GDI detectors are the temperature and flow
                        // upper limits and the ADC full scale copied from the instrument.
                        if (gdiTemplate != null && gdiGc != null)
                        {
                            gdiTemplate.TemperatureConfig.UpperLimit = gdiGc.TemperatureConfig.UpperLimit;
                            gdiTemplate.MakeUpFlowConfig.UpperLimit = gdiGc.MakeUpFlowConfig.UpperLimit;
                            gdiTemplate.FuelFlowConfig.UpperLimit = gdiGc.FuelFlowConfig.UpperLimit;
                            gdiTemplate.UtilFlowConfig.UpperLimit = gdiGc.UtilFlowConfig.UpperLimit;
                            gdiTemplate.SelectedAdcFullScale = gdiGc.SelectedAdcFullScale;
                        }

                        var trace1300Template = detector as Trace1300DetectorConfig;
                        var trace1300Gc = gcDetector as Trace1300DetectorConfig;
                        // The reported Int64 signal config is taken only when the local detector
                        // has none, so an existing local one is kept.
                        if (trace1300Gc != null && trace1300Gc.Int64SignalConfig != null && trace1300Template != null && trace1300Template.Int64SignalConfig == null)
                        {
                            trace1300Template.Int64SignalConfig = trace1300Gc.Int64SignalConfig;
                        }

                        updatedDetectors.Add(detector);
                    }
                }
            }

            // Unmatched local detectors are marked unused; this includes aux left and aux right
            // detectors the instrument no longer reports.
            myConfig.FindAll(det => !updatedDetectors.Contains(det)).ForEach(det => det.IsUsed = false);
        }

        private void UpdateDetectorTypesAfterSendReceive(Trace1300Config myConfig, Trace1300Config gcConfig)
        {
            // Just ignore detectors already configured in myConfig.
            foreach (var gcDetectortype in gcConfig.SupportedDetectorTypes)
            {
                // Adds reported detector types missing from the local list; no type is ever
                // removed, so the list only grows.
                if (myConfig.SupportedDetectorTypes.All(myDetectortype => gcDetectortype != myDetectortype))
                {
                    myConfig.SupportedDetectorTypes.Add(gcDetectortype);
                }
            }
        }

        /// <summary>
        /// Relays are matched by Index; only IsUsed, serial number and firmware are copied.
        /// Unmatched local relays are marked unused.
        /// </summary>
        private static void UpdateRelaysAfterSendReceive(List<RelayConfig> myConfig, List<RelayConfig> gcConfig)
        {
            var updatedRelays = new List<RelayConfig>();
            foreach (var gcRelay in gcConfig)
            {
                var index = myConfig.FindIndex(r => r.Index == gcRelay.Index);
                if (index != -1)
                {
                    var relay = myConfig[index];
                    if (relay != null && !updatedRelays.Contains(relay))
                    {
                        relay.IsUsed = gcRelay.IsUsed;
                        relay.SerialNumber = gcRelay.SerialNumber;
                        relay.FirmwareVersion = gcRelay.FirmwareVersion;
                        updatedRelays.Add(relay);
                    }
                }
            }

            myConfig.FindAll(r => !updatedRelays.Contains(r)).ForEach(r => r.IsUsed = false);
        }

        /// <summary>
        /// Same Index matching as relays, with the valve type copied as well; a valve type change
        /// needs no template.
        /// </summary>
        private static void UpdateValvesAfterSendReceive(List<Trace1300ValveConfig> myConfig, List<Trace1300ValveConfig> gcConfig)
        {
            var updatedValves = new List<Trace1300ValveConfig>();
            foreach (var gcValve in gcConfig)
            {
                var index = myConfig.FindIndex(r => r.Index == gcValve.Index);
                if (index != -1)
                {
                    var valve = myConfig[index];
                    if (valve != null && !updatedValves.Contains(valve))
                    {
                        valve.IsUsed = gcValve.IsUsed;
                        valve.SerialNumber = gcValve.SerialNumber;
                        valve.FirmwareVersion = gcValve.FirmwareVersion;
                        valve.ValveType = gcValve.ValveType;
                        updatedValves.Add(valve);
                    }
                }
            }

            myConfig.FindAll(r => !updatedValves.Contains(r)).ForEach(r => r.IsUsed = false);
        }

        private static void UpdateAuxCarriersAfterSendReceive(List<AuxModuleConfig> myConfig, List<AuxModuleConfig> gcConfig)
        {
            var updatedAuxCarriers = new List<AuxModuleConfig>();
            foreach (var gcAuxCarrier in gcConfig)
            {
                var index = myConfig.FindIndex(c => c.Index == gcAuxCarrier.Index);
                if (index != -1)
                {
                    var auxCarrier = myConfig[index];
                    if (auxCarrier != null && !updatedAuxCarriers.Contains(auxCarrier))
                    {
                        auxCarrier.IsUsed = gcAuxCarrier.IsUsed;
                        // Each of the three pressure channels counts as used only if the reported
                        // module is used as well.
                        auxCarrier.AuxPressure1.IsUsed = gcAuxCarrier.IsUsed && gcAuxCarrier.AuxPressure1.IsUsed;
                        auxCarrier.AuxPressure2.IsUsed = gcAuxCarrier.IsUsed && gcAuxCarrier.AuxPressure2.IsUsed;
                        auxCarrier.AuxPressure3.IsUsed = gcAuxCarrier.IsUsed && gcAuxCarrier.AuxPressure3.IsUsed;
                        auxCarrier.Enhanced = gcAuxCarrier.Enhanced;
                        auxCarrier.AuxPressure1.UsedCarrierGas = gcAuxCarrier.AuxPressure1.UsedCarrierGas;
                        auxCarrier.AuxPressure2.UsedCarrierGas = gcAuxCarrier.AuxPressure2.UsedCarrierGas;
                        auxCarrier.AuxPressure3.UsedCarrierGas = gcAuxCarrier.AuxPressure3.UsedCarrierGas;
                        updatedAuxCarriers.Add(auxCarrier);
                    }
                }
            }

            // Unmatched aux modules are switched off together with all three pressure channels.
            myConfig.FindAll(c => !updatedAuxCarriers.Contains(c)).ForEach(
                c =>
                    {
                        c.IsUsed = false;
                        c.AuxPressure1.IsUsed = false;
                        c.AuxPressure2.IsUsed = false;
                        c.AuxPressure3.IsUsed = false;
                    });
        }

        private void UpdateAuxTemperaturesAfterSendReceive(List<Trace1300AuxTemperatureConfig> myConfig, List<Trace1300AuxTemperatureConfig> gcConfig)
        {
            var updatedAuxTemps = new List<Trace1300AuxTemperatureConfig>();
            foreach (var gcHeater in gcConfig)
            {
                // Reported heaters that are unused or Disabled are skipped, so their local
                // counterpart falls into the final pass and is disabled.
                if (gcHeater.IsUsed == false || gcHeater.AuxHeaterType == AuxHeater.Disabled)
                {
                    continue;
                }

                var index = myConfig.FindIndex(h => h.Index == gcHeater.Index);
                if (index != -1)
                {
                    var heater = myConfig[index];
                    if (heater != null && !updatedAuxTemps.Contains(heater))
                    {
                        if (heater.AuxHeaterType != gcHeater.AuxHeaterType)
                        {
                            // A heater type change swaps in a template clone keeping the local
                            // name, location and index; templates include valve oven heater types.
                            var heaterTemplate = (Trace1300AuxTemperatureConfig)GetDeviceTemplate(gcHeater.AuxHeaterType).Clone();
                            heaterTemplate.ModuleName = heater.ModuleName;
                            heaterTemplate.Location = heater.Location;
                            heaterTemplate.Index = heater.Index;
                            myConfig[index] = heater = heaterTemplate;
                        }

                        heater.IsUsed = gcHeater.IsUsed;
                        heater.SerialNumber = gcHeater.SerialNumber;
                        heater.FirmwareVersion = gcHeater.FirmwareVersion;
                        updatedAuxTemps.Add(heater);
                    }
                }
            }

            // Unmatched heaters are both marked unused and set to Disabled, which
            // UpdateIsUsedForDependentModules relies on when it derives IsUsed from the heater
            // type.
            myConfig.FindAll(h => !updatedAuxTemps.Contains(h)).ForEach(
                h =>
                {
                    h.IsUsed = false;
                    h.AuxHeaterType = AuxHeater.Disabled;
                });
        }

        private List<ModuleConfig> GetModules(bool isUsedOnly)
        {
            // Passing true keeps only modules marked used.
            return this.m_CfgHelper.GetModulesFromConfiguration(this.Config, isUsedOnly);
        }

        private TopicId GetCurrentHelpTopic()
        {
            // Maps tab page Name strings set in InitializeComponent to help topics. A renamed page
            // falls back to the general topic.
            switch (this.tabControl1.SelectedTab.Name)
            {
                case "tabPageGeneral":
                    return TopicId.TraceConfigurationGeneral;
                case "tabPageTimebase":
                    return TopicId.TraceConfigurationTimebase;
                case "tabPageOven":
                    return TopicId.TraceConfigurationOven;
                case "tabPageFrontInlet":
                case "tabPageBackInlet":
                    return TopicId.TraceConfigurationInlets;
                case "tabPageFrontDetector":
                case "tabPageBackDetector":
                case "tabPageAuxLeftDetector":
                case "tabPageAuxRightDetector":
                    return TopicId.TraceConfigurationDetectors;
                case "tabPageAuxiliaryHeaters":
                    return TopicId.TraceConfigurationAuxHeaters;
                case "tabPageAuxiliaryCarriers":
                    return TopicId.TraceConfigurationAuxCarriers;
                case "tabPageRelays":
                    return TopicId.TraceConfigurationRelays;
                case "tabPageSignals":
                    return TopicId.TraceConfigurationSignals;
                default:
                    return TopicId.TraceConfigurationGeneral;
            }
        }

        /// <summary>
        /// Shared is offered only when asked for; Front and Back always come first.
        /// </summary>
        public Location[] GetLocations(bool allowShared)
        {
            if (allowShared)
            {
                return new[] { GcUtils.Defines.Location.Front, GcUtils.Defines.Location.Back, GcUtils.Defines.Location.Shared };
            }
            else
            {
                return new[] { GcUtils.Defines.Location.Front, GcUtils.Defines.Location.Back };
            }
        }

        public string GetLocationName(Location location)
        {
            if (location == GcUtils.Defines.Location.Shared)
            {
                // The literal string is used for Shared; every other location shows its enum name.
                return "Shared";
            }
            else
            {
                return location.ToString();
            }
        }

        private void SetupDeviceTemplates()
        {
            // At dialog start the templates come from the passed-in config; after Get they come
            // from the reported config.
            UpdateDeviceTemplatesAfterSendReceive(m_GcCfg);
        }

        private void UpdateDeviceTemplatesAfterSendReceive(Trace1300Config gcConfig)
        {
            // All three maps are cleared first, so types the new config no longer supports
            // disappear.
            m_DetectorTemplates.Clear();
            m_InletTemplates.Clear();
            m_AuxHeaterTemplates.Clear();

            // Values are clones, so editing a template never changes the supported lists. The cast
            // throws if a supported detector is not the Trace1300 subtype, and a later entry of
            // the same type overwrites an earlier one.
            gcConfig.SupportedDetectorConfigs.ForEach(det => m_DetectorTemplates[det.Type] = (Trace1300DetectorConfig)det.Clone());
            gcConfig.SupportedInletConfigs.ForEach(inlet => m_InletTemplates[inlet.Type] = (InletConfig)inlet.Clone());
            gcConfig.SupportedAuxTempConfigs.ForEach(aux => m_AuxHeaterTemplates[aux.AuxHeaterType] = (Trace1300AuxTemperatureConfig)aux.Clone());
            // Valve oven heater templates go into the same map, overriding main heater templates
            // of the same type.
            if (gcConfig.ValveOvenConfig != null && gcConfig.ValveOvenConfig.SupportedAuxTempConfigs != null)
            {
                gcConfig.ValveOvenConfig.SupportedAuxTempConfigs.ForEach(
                    aux => m_AuxHeaterTemplates[aux.AuxHeaterType] = (Trace1300AuxTemperatureConfig)aux.Clone());
            }
        }

        public void EnableDisableControls()
        {
            if (this.generalControl1 != null)
            {
                // Get needs a reachable instrument, so it is enabled only while the general tab
                // reports a valid IP address.
                this.buttonGet.Enabled = this.generalControl1.IpAddressValid;
            }
        }

        /// <summary>
        /// Absolute pressures take the new unit with the caller's digits. The rate config gets the
        /// matching per-second unit with its own digits; each sub-config is skipped when null.
        /// </summary>
        private void SynchroniseInletPressureUnits(InletConfig inlet, PhysUnitEnum newUnit, int digits)
        {
            if (inlet.PressureConfig != null)
            {
                inlet.PressureConfig.UpdateUnit(newUnit, digits);
            }

            var traceInlet = inlet as TraceInletConfig;
            if (traceInlet != null)
            {
                if (traceInlet.PressureRateConfig != null)
                {
                    var unit = GetPressureRateUnit(newUnit);
                    var digs = GetDigitsForUnit(unit);
                    traceInlet.PressureRateConfig.UpdateUnit(unit, digs);
                }

                if (traceInlet.SurgePressureConfig != null)
                {
                    traceInlet.SurgePressureConfig.UpdateUnit(newUnit, digits);
                }

                if (traceInlet.InjectionPressureConfig != null)
                {
                    traceInlet.InjectionPressureConfig.UpdateUnit(newUnit, digits);
                }

                if (traceInlet.EvapPressureConfig != null)
                {
                    traceInlet.EvapPressureConfig.UpdateUnit(newUnit, digits);
                }

                if (traceInlet.TransferPressureConfig != null)
                {
                    traceInlet.TransferPressureConfig.UpdateUnit(newUnit, digits);
                }
            }
        }

        /// <summary>
        /// Maps Psi, Kpa and Bar to their per-second rate units. Any other unit falls back to
        /// PsiPerSec.
        /// </summary>
        private PhysUnitEnum GetPressureRateUnit(PhysUnitEnum unit)
        {
            var result = PhysUnitEnum.PsiPerSec;
            switch (unit)
            {
                case PhysUnitEnum.Psi:
                    result = PhysUnitEnum.PsiPerSec;
                    break;
                case PhysUnitEnum.Kpa:
                    result = PhysUnitEnum.KpaPerS;
                    break;
                case PhysUnitEnum.Bar:
                    result = PhysUnitEnum.BarPerS;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Decimal digits per unit: 2 for psi, 3 for bar, 4 for kPa, with the same digits for the
        /// per-second units. Unlisted units get 2; for example, Bar gives 3 digits and its rate
        /// unit BarPerS also 3.
        /// </summary>
        private int GetDigitsForUnit(PhysUnitEnum unit)
        {
            var digits = 2;
            switch (unit)
            {
                case PhysUnitEnum.Psi:
                case PhysUnitEnum.PsiPerSec:
                    digits = 2;
                    break;
                case PhysUnitEnum.Bar:
                case PhysUnitEnum.BarPerS:
                    digits = 3;
                    break;
                case PhysUnitEnum.Kpa:
                case PhysUnitEnum.KpaPerS:
                    digits = 4;
                    break;
            }

            return digits;
        }

        /// <summary>
        /// Converts every pressure value in the config to the selected pressure unit. Inlets, inlet
        /// templates, columns, and aux carriers with their columns are all covered.
        /// </summary>
        public void SynchronisePressureUnits()
        {
            var newUnit = this.Config.SelectedPressureUnit;
            var digits = this.GetDigitsForUnit(newUnit);

            foreach (InletConfig inlet in this.Config.InstalledInletConfigs)
            {
                this.SynchroniseInletPressureUnits(inlet, newUnit, digits);
            }

            // Templates are converted too, so an inlet swapped in by a later type change already
            // uses the selected unit.
            foreach (InletConfig inlet in this.m_InletTemplates.Values)
            {
                this.SynchroniseInletPressureUnits(inlet, newUnit, digits);
            }

            foreach (ColumnConfig column in this.Config.InstalledColumnConfigs)
            {
                if (column.PressureConfig != null)
                {
                    column.PressureConfig.UpdateUnit(newUnit, digits);
                }
            }

            // Aux carrier ramp rates use the matching per-second unit; for kPa that is KpaPerS
            // with 4 digits.
            var newPressureRateUnit = this.GetPressureRateUnit(newUnit);
            var pressureRateDigits = this.GetDigitsForUnit(newPressureRateUnit);

            foreach (AuxModuleConfig aux in this.Config.InstalledAuxModuleConfigs)
            {
                foreach (var carrier in new[] { aux.AuxPressure1, aux.AuxPressure2, aux.AuxPressure3 })
                {
                    if (carrier != null)
                    {
                        if (carrier.PressureConfig != null)
                        {
                            carrier.PressureConfig.UpdateUnit(newUnit, digits);
                        }

                        if (carrier.PressureProgramRateConfig != null)
                        {
                            carrier.PressureProgramRateConfig.UpdateUnit(newPressureRateUnit, pressureRateDigits);
                        }
                    }
                }

                foreach (var column in new[] { aux.AuxColumn1, aux.AuxColumn2, aux.AuxColumn3 })
                {
                    if (column != null && column.PressureConfig != null)
                    {
                        column.PressureConfig.UpdateUnit(newUnit, digits);
                    }
                }
            }

            // Only the inlet and aux carrier tabs show pressures, so only they are rebound.
            this.BindInletTabs();
            this.BindAuxiliaryCarriersTab();
        }

        public DetectorConfig GetDeviceTemplate(DetectorType type)
        {
            // The Dictionary indexer throws KeyNotFoundException for a type without a template.
            return this.m_DetectorTemplates[type];
        }

        internal T GetDeviceTemplateEx<T>(DetectorType type) where T : class
        {
            // The map already holds the Trace1300 subtype, so the cast only decides the static
            // type returned; a missing key still throws.
            return this.m_DetectorTemplates[type] as T;
        }

        public InletConfig GetDeviceTemplate(InletType type)
        {
            return this.m_InletTemplates[type];
        }

        public Trace1300AuxTemperatureConfig GetDeviceTemplate(AuxHeater type)
        {
            return this.m_AuxHeaterTemplates[type];
        }

        /// <summary>
        /// A name must be one or more word characters (letters, digits or underscore), so
        /// "Front_Inlet1" passes and "Front Inlet" fails on the space. An empty name gets its own
        /// message, and error is null exactly when true is returned.
        /// </summary>
        public bool CheckModuleNameIsValid(ModuleConfig module, out String error)
        {
            var nameRE = new Regex(@"^[\w]{1,}$");
            if (string.IsNullOrEmpty(module.ModuleName))
            {
                error = Resources.ERR_ModuleMustHaveName;
            }
            else if (!nameRE.IsMatch(module.ModuleName))
            {
                error = Resources.ERR_NameInvalid;
            }
            else
            {
                error = null;
            }

            return error == null;
        }

        private bool CheckAllModulesHaveValidNames()
        {
            // Empty names are checked first, so the regex below never sees a null name, which
            // Regex.IsMatch would reject.
            var mod = this.InUseModules.Find(mod1 => (string.IsNullOrEmpty(mod1.ModuleName)));
            if (mod != null)
            {
                MessageBox.Show(this, string.Format(Resources.ERR_ModuleNoName, this.GetModuleType(mod)));
                return false;
            }

            var nameRE = new Regex(@"^[\w]{1,}$");
            // Reports only the first in-use module with an invalid name.
            mod = this.InUseModules.Find(mod1 => !nameRE.IsMatch(mod1.ModuleName));
            if (mod != null)
            {
                MessageBox.Show(this, string.Format(Resources.ERR_ModuleNameInvalid, mod.ModuleName, this.GetModuleType(mod)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops after the first conflict and shows one message naming both modules.
        /// </summary>
        public bool CheckAllModuleNamesUnique()
        {
            var allValidNamesUnique = true;
            foreach (var module in this.InUseModules)
            {
                ModuleConfig other;
                if (!CheckModuleNameUnique(module, out other))
                {
                    allValidNamesUnique = false;
                    MessageBox.Show(this, string.Format(Resources.ERR_NamesNotUnique, this.GetModuleType(module), module.ModuleName, this.GetModuleType(other), other.ModuleName));
                    break;
                }
            }

            return allValidNamesUnique;
        }

        /// <summary>
        /// The checks run in order and the first match wins, so a type deriving from several of
        /// these gets the earliest label.
        /// </summary>
        private string GetModuleType(ModuleConfig module)
        {
            if (module is DetectorConfig)
            {
                return Resources.ModuleDetector;
            }

            if (module is OvenConfig)
            {
                return Resources.ModuleOven;
            }

            if (module is InletConfig)
            {
                return Resources.ModuleInlet;
            }

            if (module is RelayConfig)
            {
                return Resources.ModuleRelay;
            }

            if (module is AuxCarrierConfig || module is AuxModuleConfig)
            {
                return Resources.ModuleAuxCarrier;
            }

            if (module is Trace1300AuxTemperatureConfig)
            {
                return Resources.ModuleAuxTemperature;
            }

            if (module is ColumnConfig)
            {
                return Resources.ModuleColumn;
            }

            return Resources.ModuleUnknown;
        }

        private bool CheckModuleNameUnique(ModuleConfig module, out ModuleConfig other)
        {
            // The other module must be a different object with the same name ignoring case and a
            // location other than None. Because && binds tighter than ||, the condition reads
            // (vectors equal and no shared location bit) or shared location bit. So with equal
            // front and back timebase vectors any same-name pair conflicts. With different
            // vectors, a Front and a Back module may share a name, but two modules whose locations
            // share a bit may not.
            other = this.InUseModules.Find(mod => (mod != module) &&
                                            (string.Compare(mod.ModuleName, module.ModuleName, StringComparison.InvariantCultureIgnoreCase) == 0) &&
                                            (mod.Location != GcUtils.Defines.Location.None) &&
                                            ((m_GcCfg.BackTimebaseVector == m_GcCfg.FrontTimebaseVector) && ((mod.Location & module.Location) == 0) || ((mod.Location & module.Location) != 0)));
            return other == null;
        }

        /// <summary>
        /// Per-field variant for the tab controls: returns a message naming the type of the
        /// conflicting module instead of showing a box.
        /// </summary>
        public bool CheckModuleNameUnique(ModuleConfig module, out String error)
        {
            ModuleConfig other;
            if (!CheckModuleNameUnique(module, out other))
            {
                error = string.Format(Resources.ERR_NameNotUnique, this.GetModuleType(other));
                return false;
            }

            error = null;

            return true;
        }

        public bool CheckDemoFileIsSelected()
        {
            // Both offline modes run from a simulation file, so one must be chosen.
            if ((this.m_GcCfg.OperationMode == OperationMode.OfflineRead) || (this.m_GcCfg.OperationMode == OperationMode.OfflineWrite))
            {
                if (string.IsNullOrEmpty(this.m_GcCfg.SelectedSimulationFileName))
                {
                    MessageBox.Show(this, Resources.ERR_MissingDemoFile);
                    return false;
                }
            }

            return true;
        }

        public bool CheckIpAddress()
        {
            // Online and OfflineWrite talk to the instrument and need an address that
            // IPAddress.TryParse accepts; OfflineRead skips this check.
            if ((this.m_GcCfg.OperationMode == OperationMode.Online) || (this.m_GcCfg.OperationMode == OperationMode.OfflineWrite))
            {
                IPAddress address;
                if ((Config.IpAddress == null)
                    || (!(IPAddress.TryParse(Config.IpAddress, out address))))
                {
                    MessageBox.Show(this, Resources.ERR_InvalidIPAddress);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// All errors of a page go into one message, one per line, under the given caption. A null
        /// page or one with no errors passes.
        /// </summary>
        public bool CheckPageErrors(ControlBase page, string caption)
        {
            var result = true;
            if (page != null)
            {
                var sb = new StringBuilder();
                foreach (string error in page.Errors)
                {
                    sb.AppendLine(error);
                }

                if (sb.Length > 0)
                {
                    MessageBox.Show(this, sb.ToString(), caption);
                    result = false;
                }
            }

            return (result);
        }


        /// <summary>
        /// The valve oven adds or removes aux detector pages, heaters and relays, so those tabs are
        /// refreshed.
        /// </summary>
        public void ValveOvenInstalledChanged()
        {
            this.AddRemoveAuxDetectorPages();
            this.BindAuxiliaryHeatersTab();
            this.BindRelaysTab();
        }

        /// <summary>
        /// A model change also changes the allowed valve oven, inlets, detectors and aux carriers,
        /// so all of those tabs are refreshed.
        /// </summary>
        public void GcModelChanged()
        {
            this.ValveOvenInstalledChanged();
            this.BindAuxiliaryCarriersTab();
            this.BindInletTabs();
            this.BindDetectorTabs();
        }

        /// <summary>
        /// Cryo gas choices show on the inlet and oven tabs.
        /// </summary>
        public void CryoGasTypeChanged()
        {
            this.BindInletTabs();
            this.BindOvenTab();
        }

        private void AddRemoveAuxDetectorPages()
        {
            // Positions 7 and 8 follow the back detector page in the designer order. Left is
            // inserted before right so that right lands just after it.
            if (this.Config.ValveOvenConfig != null && this.Config.ValveOvenConfig.IsUsed && this.ValveOvenAllowed)
            {
                if (!this.tabControl1.TabPages.Contains(this.tabPageAuxLeftDetector))
                {
                    this.tabControl1.TabPages.Insert(7, this.tabPageAuxLeftDetector);
                }

                if (!this.tabControl1.TabPages.Contains(this.tabPageAuxRightDetector))
                {
                    this.tabControl1.TabPages.Insert(8, this.tabPageAuxRightDetector);
                }
            }
            else
            {
                // Removed pages stay alive as fields, so they can be inserted again later.
                if (this.tabControl1.TabPages.Contains(this.tabPageAuxLeftDetector))
                {
                    this.tabControl1.TabPages.Remove(this.tabPageAuxLeftDetector);
                }

                if (this.tabControl1.TabPages.Contains(this.tabPageAuxRightDetector))
                {
                    this.tabControl1.TabPages.Remove(this.tabPageAuxRightDetector);
                }
            }
        }

        private bool ValidateConfiguration()
        {
            // The && chain stops at the first failing check, so only one error dialog appears.
            // Only the two inlet pages are checked for page errors here.
            return (this.CheckAllModulesHaveValidNames() && this.CheckAllModuleNamesUnique() && this.CheckDemoFileIsSelected()
                    && this.CheckIpAddress()
                    && this.CheckPageErrors(this.inletControl1, Resources.ModuleInlet)
                    && this.CheckPageErrors(this.inletControl2, Resources.ModuleInlet));
        }

        /// <summary>
        /// Asks each tab control, where present, to check its inputs; the general and timebase tabs
        /// are not included.
        /// </summary>
        internal void ValidatePages()
        {
            if (this.inletControl1 != null)
            {
                this.inletControl1.ValidateControls();
            }

            if (this.inletControl2 != null)
            {
                this.inletControl2.ValidateControls();
            }

            if (this.detectorControl1 != null)
            {
                this.detectorControl1.ValidateControls();
            }

            if (this.detectorControl2 != null)
            {
                this.detectorControl2.ValidateControls();
            }

            if (this.detectorControl3 != null)
            {
                this.detectorControl3.ValidateControls();
            }

            if (this.detectorControl4 != null)
            {
                this.detectorControl4.ValidateControls();
            }

            if (this.relaysControl1 != null)
            {
                this.relaysControl1.ValidateControls();
            }

            if (this.ovenControl1 != null)
            {
                this.ovenControl1.ValidateControls();
            }

            if (this.signalsControl1 != null)
            {
                this.signalsControl1.ValidateControls();
            }

            if (this.auxiliaryCarriersControl1 != null)
            {
                this.auxiliaryCarriersControl1.ValidateControls();
            }

            if (this.auxiliaryHeatersControl1 != null)
            {
                this.auxiliaryHeatersControl1.ValidateControls();
            }
        }

        private void UpdateIsUsedForDependentModules()
        {
            if (this.Config.InstalledInletConfigs != null)
            {
                // Columns pair with inlets by list position: column i is used only while inlet i
                // is used. Columns beyond the inlet count are left alone.
                for (int i = 0; i < this.Config.InstalledInletConfigs.Count; i++)
                {
                    if (this.Config.InstalledColumnConfigs.Count > i && this.Config.InstalledColumnConfigs[i] != null)
                    {
                        this.Config.InstalledColumnConfigs[i].IsUsed = (this.Config.InstalledInletConfigs[i] != null) && this.Config.InstalledInletConfigs[i].IsUsed;
                    }
                }
            }

            if (this.Config.InstalledAuxModuleConfigs != null)
            {
                for (int i = 0; i < this.Config.InstalledAuxModuleConfigs.Count; i++)
                {
                    var Aux = this.Config.InstalledAuxModuleConfigs[i];
                    if (Aux != null)
                    {
                        var carriers = new[] { Aux.AuxPressure1, Aux.AuxPressure2, Aux.AuxPressure3 };
                        var cols = new[] { Aux.AuxColumn1, Aux.AuxColumn2, Aux.AuxColumn3 };
                        for (int j = 0; j < carriers.Length; j++)
                        {
                            if (carriers[j] != null)
                            {
                                // An unused aux module switches off all its carriers. A column is
                                // switched off when its carrier is off or the module is not
                                // Enhanced; this code never turns a column on.
                                if (!Aux.IsUsed)
                                {
                                    carriers[j].IsUsed = false;
                                }

                                if (!carriers[j].IsUsed || !Aux.Enhanced)
                                {
                                    if (cols[j] != null)
                                    {
                                        cols[j].IsUsed = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Heater use follows the heater type: any type other than Disabled counts as used.
            this.Config.InstalledAuxTempConfigs.ForEach(aux => aux.IsUsed = aux.AuxHeaterType != AuxHeater.Disabled);

            if (this.Config.ValveOvenConfig != null)
            {
                this.Config.ValveOvenConfig.InstalledAuxTempConfigs.ForEach(aux => aux.IsUsed = aux.AuxHeaterType != AuxHeater.Disabled);
            }

            // An unused valve oven disables its heaters, switches off its relays and marks every
            // detector at an aux left or aux right location unused.
            if (this.Config.ValveOvenConfig != null && !this.Config.ValveOvenConfig.IsUsed)
            {
                foreach (var valveOvenAux in this.Config.ValveOvenConfig.InstalledAuxTempConfigs)
                {
                    valveOvenAux.IsUsed = false;
                    valveOvenAux.AuxHeaterType = AuxHeater.Disabled;
                }

                this.Config.ValveOvenConfig.InstalledRelayConfigs.ForEach(relay => relay.IsUsed = false);
                this.Config.InstalledDetectorConfigs.FindAll(det => (det.Location & (GcUtils.Defines.Location.AuxLeft | GcUtils.Defines.Location.AuxRight)) != 0).ForEach(det => det.IsUsed = false);
            }
        }

        internal string ValidateSignalSettings(SignalConfig config, DetectorType detType)
        {
            // A signal with no device unit is flagged when its free text unit name matches no
            // known unit name, compared case-insensitively. In that case the method returns before
            // the limit check.
            if (config.DeviceUnit == PhysUnitEnum.None)
            {
                if ((config.UnknownUnitName != null))
                {
                    var isKnownUnit = ((PhysUnitEnum[])(Enum.GetValues(typeof(PhysUnitEnum)))).Any(unit => string.Compare(UnitConversionEx.PhysUnitName(unit), config.UnknownUnitName, true, CultureInfo.InvariantCulture) == 0);
                    if (!isKnownUnit)
                    {
                        return Resources.WARN_UnknownSignalUnits;
                    }
                }
            }

            // Factor that converts one device unit into the user-defined unit.
            var userDefUnitFactor = UnitConversionEx.PhysUnitConvert(config.DeviceUnit, config.UserDefinedUnit, 1);
            int result = 0;
            // The number of decimals kept depends on the detector and the data interface. For
            // FID-like detectors the Int32 path keeps one less than Digits, and HCD_RDD keeps one
            // more; ECD always keeps Digits. Other types keep 0.
            switch (detType)
            {
                case DetectorType.FID:
                case DetectorType.SID:
                case DetectorType.SID_1C:
                case DetectorType.FID_2C:
                case DetectorType.PDHID:
                    result = m_GcCfg.UseInt64DataInterface ? config.Digits : config.Digits - 1;
                    break;

                case DetectorType.HCD_RDD:
                    result = m_GcCfg.UseInt64DataInterface ? config.Digits : config.Digits + 1;
                    break;

                case DetectorType.ECD:
                    result = config.Digits;
                    break;

                default:
                    break;
            }

            // Worked example: FID with Digits 3 on the Int32 path gives 2 decimals, so the
            // smallest step is 0.01. An upper limit of 30,000,000 with factor 1, unit factor 1 and
            // offset 0 gives 3e9 steps, beyond Int32.MaxValue (2,147,483,647), so a warning is
            // returned. On the Int64 path the same values give 3e10 steps, which fits.
            var smallestSigUnit = Math.Pow(10, -result);
            var lowerLimitResult = (config.LowerLimit * config.Factor) * userDefUnitFactor + config.Offset;
            var upperLimitResult = (config.UpperLimit * config.Factor) * userDefUnitFactor + config.Offset;

            // Verify that the increment and smallestSignificantUnit are big enough to verify the upper and lower limits.
            if (m_GcCfg.UseInt64DataInterface)
            {
                // The comparisons are negated, so a NaN limit also produces the warning.
                if (!(lowerLimitResult / smallestSigUnit <= Int64.MaxValue) || !(lowerLimitResult / smallestSigUnit >= Int64.MinValue)
                    || !(upperLimitResult / smallestSigUnit <= Int64.MaxValue) || !(upperLimitResult / smallestSigUnit >= Int64.MinValue))
                {
                    return Resources.WARN_SignalSettings;
                }
            }
            else
            {
                // Verify that the increment and smallestSignificantUnit can be checked against Int32 upper limits.
                if (!(lowerLimitResult / smallestSigUnit <= Int32.MaxValue) || !(lowerLimitResult / smallestSigUnit >= Int32.MinValue)
                    || !(upperLimitResult / smallestSigUnit <= Int32.MaxValue) || !(upperLimitResult / smallestSigUnit >= Int32.MinValue))
                {
                    return Resources.WARN_SignalSettings;
                }
            }

            // Null means no warning; callers treat any string as a message to show.
            return null;
        }

        internal static bool IsValveConfigSupported(Trace1300Config cfg)
        {
            // The static form lets the merge code check both the local and the reported config.
            return ConfigHelper.IsValveConfigSupported(cfg);
        }

        /// <summary>
        /// True only after the upgrade request returned a version 3 or newer config and the Int64
        /// signal configs were merged.
        /// </summary>
        internal bool WasConfigurationConvertedToVersionThree => this.m_WasConfigUpdatedToVersionThree;

        protected override void Dispose(bool disposing)
        {
            // Disposes designer components as well as the form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. OK and Cancel set DialogResult, so either button closes the dialog and
        /// triggers OnFormClosing. The order tab pages are added in sets the indexes
        /// AddRemoveAuxDetectorPages uses, and the Names set here are the keys GetCurrentHelpTopic
        /// reads. The general control starts with an invalid IP address.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigUi));
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.tabControl1 = new TabControl();
            this.tabPageGeneral = new TabPage();
            this.generalControl1 = new GeneralControl();
            this.tabPageTimebase = new TabPage();
            this.timebaseControl1 = new TimebaseControl();
            this.tabPageOven = new TabPage();
            this.ovenControl1 = new OvenControl();
            this.tabPageFrontInlet = new TabPage();
            this.inletControl1 = new InletControl();
            this.tabPageBackInlet = new TabPage();
            this.inletControl2 = new InletControl();
            this.tabPageFrontDetector = new TabPage();
            this.detectorControl1 = new DetectorControl();
            this.tabPageBackDetector = new TabPage();
            this.detectorControl2 = new DetectorControl();
            this.tabPageAuxLeftDetector = new TabPage();
            this.detectorControl3 = new DetectorControl();
            this.tabPageAuxRightDetector = new TabPage();
            this.detectorControl4 = new DetectorControl();
            this.tabPageAuxiliaryCarriers = new TabPage();
            this.auxiliaryCarriersControl1 = new AuxiliaryCarriersControl();
            this.tabPageRelays = new TabPage();
            this.relaysControl1 = new RelaysControl();
            this.tabPageSignals = new TabPage();
            this.signalsControl1 = new SignalsControl();
            this.tabPageAuxiliaryHeaters = new TabPage();
            this.auxiliaryHeatersControl1 = new AuxiliaryHeatersControl();
            this.buttonHelp = new Button();
            this.buttonGet = new Button();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageTimebase.SuspendLayout();
            this.tabPageOven.SuspendLayout();
            this.tabPageFrontInlet.SuspendLayout();
            this.tabPageBackInlet.SuspendLayout();
            this.tabPageFrontDetector.SuspendLayout();
            this.tabPageBackDetector.SuspendLayout();
            this.tabPageAuxLeftDetector.SuspendLayout();
            this.tabPageAuxRightDetector.SuspendLayout();
            this.tabPageAuxiliaryCarriers.SuspendLayout();
            this.tabPageRelays.SuspendLayout();
            this.tabPageSignals.SuspendLayout();
            this.tabPageAuxiliaryHeaters.SuspendLayout();
            this.SuspendLayout();
            //
            // buttonOk
            //
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // tabControl1
            //
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageTimebase);
            this.tabControl1.Controls.Add(this.tabPageOven);
            this.tabControl1.Controls.Add(this.tabPageFrontInlet);
            this.tabControl1.Controls.Add(this.tabPageBackInlet);
            this.tabControl1.Controls.Add(this.tabPageFrontDetector);
            this.tabControl1.Controls.Add(this.tabPageBackDetector);
            this.tabControl1.Controls.Add(this.tabPageAuxLeftDetector);
            this.tabControl1.Controls.Add(this.tabPageAuxRightDetector);
            this.tabControl1.Controls.Add(this.tabPageAuxiliaryCarriers);
            this.tabControl1.Controls.Add(this.tabPageRelays);
            this.tabControl1.Controls.Add(this.tabPageSignals);
            this.tabControl1.Controls.Add(this.tabPageAuxiliaryHeaters);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            //
            // tabPageGeneral
            //
            this.tabPageGeneral.Controls.Add(this.generalControl1);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            //
            // generalControl1
            //
            resources.ApplyResources(this.generalControl1, "generalControl1");
            this.generalControl1.IpAddressValid = false;
            this.generalControl1.Name = "generalControl1";
            //
            // tabPageTimebase
            //
            this.tabPageTimebase.Controls.Add(this.timebaseControl1);
            resources.ApplyResources(this.tabPageTimebase, "tabPageTimebase");
            this.tabPageTimebase.Name = "tabPageTimebase";
            this.tabPageTimebase.UseVisualStyleBackColor = true;
            //
            // timebaseControl1
            //
            resources.ApplyResources(this.timebaseControl1, "timebaseControl1");
            this.timebaseControl1.Name = "timebaseControl1";
            //
            // tabPageOven
            //
            this.tabPageOven.Controls.Add(this.ovenControl1);
            resources.ApplyResources(this.tabPageOven, "tabPageOven");
            this.tabPageOven.Name = "tabPageOven";
            this.tabPageOven.UseVisualStyleBackColor = true;
            //
            // ovenControl1
            //
            resources.ApplyResources(this.ovenControl1, "ovenControl1");
            this.ovenControl1.Name = "ovenControl1";
            //
            // tabPageFrontInlet
            //
            this.tabPageFrontInlet.Controls.Add(this.inletControl1);
            resources.ApplyResources(this.tabPageFrontInlet, "tabPageFrontInlet");
            this.tabPageFrontInlet.Name = "tabPageFrontInlet";
            this.tabPageFrontInlet.UseVisualStyleBackColor = true;
            //
            // inletControl1
            //
            resources.ApplyResources(this.inletControl1, "inletControl1");
            this.inletControl1.Name = "inletControl1";
            //
            // tabPageBackInlet
            //
            this.tabPageBackInlet.Controls.Add(this.inletControl2);
            resources.ApplyResources(this.tabPageBackInlet, "tabPageBackInlet");
            this.tabPageBackInlet.Name = "tabPageBackInlet";
            this.tabPageBackInlet.UseVisualStyleBackColor = true;
            //
            // inletControl2
            //
            resources.ApplyResources(this.inletControl2, "inletControl2");
            this.inletControl2.Name = "inletControl2";
            //
            // tabPageFrontDetector
            //
            this.tabPageFrontDetector.Controls.Add(this.detectorControl1);
            resources.ApplyResources(this.tabPageFrontDetector, "tabPageFrontDetector");
            this.tabPageFrontDetector.Name = "tabPageFrontDetector";
            this.tabPageFrontDetector.UseVisualStyleBackColor = true;
            //
            // detectorControl1
            //
            resources.ApplyResources(this.detectorControl1, "detectorControl1");
            this.detectorControl1.Name = "detectorControl1";
            //
            // tabPageBackDetector
            //
            this.tabPageBackDetector.Controls.Add(this.detectorControl2);
            resources.ApplyResources(this.tabPageBackDetector, "tabPageBackDetector");
            this.tabPageBackDetector.Name = "tabPageBackDetector";
            this.tabPageBackDetector.UseVisualStyleBackColor = true;
            //
            // detectorControl2
            //
            resources.ApplyResources(this.detectorControl2, "detectorControl2");
            this.detectorControl2.Name = "detectorControl2";
            //
            // tabPageAuxLeftDetector
            //
            this.tabPageAuxLeftDetector.Controls.Add(this.detectorControl3);
            resources.ApplyResources(this.tabPageAuxLeftDetector, "tabPageAuxLeftDetector");
            this.tabPageAuxLeftDetector.Name = "tabPageAuxLeftDetector";
            this.tabPageAuxLeftDetector.UseVisualStyleBackColor = true;
            //
            // detectorControl3
            //
            resources.ApplyResources(this.detectorControl3, "detectorControl3");
            this.detectorControl3.Name = "detectorControl3";
            //
            // tabPageAuxRightDetector
            //
            this.tabPageAuxRightDetector.Controls.Add(this.detectorControl4);
            resources.ApplyResources(this.tabPageAuxRightDetector, "tabPageAuxRightDetector");
            this.tabPageAuxRightDetector.Name = "tabPageAuxRightDetector";
            this.tabPageAuxRightDetector.UseVisualStyleBackColor = true;
            //
            // detectorControl4
            //
            resources.ApplyResources(this.detectorControl4, "detectorControl4");
            this.detectorControl4.Name = "detectorControl4";
            //
            // tabPageAuxiliaryCarriers
            //
            this.tabPageAuxiliaryCarriers.Controls.Add(this.auxiliaryCarriersControl1);
            resources.ApplyResources(this.tabPageAuxiliaryCarriers, "tabPageAuxiliaryCarriers");
            this.tabPageAuxiliaryCarriers.Name = "tabPageAuxiliaryCarriers";
            this.tabPageAuxiliaryCarriers.UseVisualStyleBackColor = true;
            //
            // auxiliaryCarriersControl1
            //
            resources.ApplyResources(this.auxiliaryCarriersControl1, "auxiliaryCarriersControl1");
            this.auxiliaryCarriersControl1.Name = "auxiliaryCarriersControl1";
            //
            // tabPageRelays
            //
            this.tabPageRelays.Controls.Add(this.relaysControl1);
            resources.ApplyResources(this.tabPageRelays, "tabPageRelays");
            this.tabPageRelays.Name = "tabPageRelays";
            this.tabPageRelays.UseVisualStyleBackColor = true;
            //
            // relaysControl1
            //
            resources.ApplyResources(this.relaysControl1, "relaysControl1");
            this.relaysControl1.Name = "relaysControl1";
            //
            // tabPageSignals
            //
            this.tabPageSignals.Controls.Add(this.signalsControl1);
            resources.ApplyResources(this.tabPageSignals, "tabPageSignals");
            this.tabPageSignals.Name = "tabPageSignals";
            this.tabPageSignals.UseVisualStyleBackColor = true;
            //
            // signalsControl1
            //
            resources.ApplyResources(this.signalsControl1, "signalsControl1");
            this.signalsControl1.Name = "signalsControl1";
            //
            // tabPageAuxiliaryHeaters
            //
            this.tabPageAuxiliaryHeaters.Controls.Add(this.auxiliaryHeatersControl1);
            resources.ApplyResources(this.tabPageAuxiliaryHeaters, "tabPageAuxiliaryHeaters");
            this.tabPageAuxiliaryHeaters.Name = "tabPageAuxiliaryHeaters";
            this.tabPageAuxiliaryHeaters.UseVisualStyleBackColor = true;
            //
            // auxiliaryHeatersControl1
            //
            resources.ApplyResources(this.auxiliaryHeatersControl1, "auxiliaryHeatersControl1");
            this.auxiliaryHeatersControl1.Name = "auxiliaryHeatersControl1";
            //
            // buttonHelp
            //
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += this.OnButtonHelpClick;
            //
            // buttonGet
            //
            resources.ApplyResources(this.buttonGet, "buttonGet");
            this.buttonGet.Name = "buttonGet";
            this.buttonGet.UseVisualStyleBackColor = true;
            this.buttonGet.Click += this.OnButtonGetClick;
            //
            // ConfigUi
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonGet);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ConfigUi";
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageTimebase.ResumeLayout(false);
            this.tabPageOven.ResumeLayout(false);
            this.tabPageFrontInlet.ResumeLayout(false);
            this.tabPageBackInlet.ResumeLayout(false);
            this.tabPageFrontDetector.ResumeLayout(false);
            this.tabPageBackDetector.ResumeLayout(false);
            this.tabPageAuxLeftDetector.ResumeLayout(false);
            this.tabPageAuxRightDetector.ResumeLayout(false);
            this.tabPageAuxiliaryCarriers.ResumeLayout(false);
            this.tabPageRelays.ResumeLayout(false);
            this.tabPageSignals.ResumeLayout(false);
            this.tabPageAuxiliaryHeaters.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
