/*
 * Exposes one pump flow's diagnostics as a DDK diagnostics device, mainly a tightness test, and
 * drives it by sending text commands over the communication link. Init must run first. It creates
 * the device and all symbols, binding each device-reported property into m_parameterQueue so
 * OnStatusChange can pass every status package to them. Starting the test sends a command whose
 * callback ends the run, logs the values and calls DDK.Diagnostics.Stop. Abort, override and
 * disconnect work through the same Result and Running properties. Availability and its reasons
 * each combine a firmware part and an instrument-controller part, and a running test blocks
 * injection and parameter changes in preflight.
 */
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;
using Brimerel.Vanquish.Pump.Helper_Classes;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Utils;
using static CmHelpers.CMDiagnosticsAttributes;

namespace Brimerel.Vanquish.Pump.Modules
{
    /// <summary>
    /// One instance serves one flow index, which is formatted into every command and symbol path.
    /// The ready-cause members depend only on the Running property.
    /// </summary>
    internal class Pump4000_DiagnosticsDevice : IVanquish_ModReadyCause, IVanquish_Module, ISolventInformationConsumer
    {
        /// <summary>
        /// Prefix of every tightness-test symbol name. For example, the run command becomes
        /// Basic_Tightness_Test_Run and the solvent property Basic_Tightness_Test_Solvent.
        /// </summary>
        private const string BasicTightnessTest = "Basic_Tightness_Test";
        /// <summary>
        /// Passed to DDK.Diagnostics.Stop whenever no result value is stored. -2 lies outside the
        /// local Result values of -1 to 2, so it cannot collide with one of them.
        /// </summary>
        private const Mivotor.Chromeleon.DDK.DiagnosticsV2.Result DiagnosticsResultUnknown = (Mivotor.Chromeleon.DDK.DiagnosticsV2.Result)(-2);
        /// <summary>
        /// Written into paths with {0:d}, so 1 gives Flow1.Diagnostics.Abort. The DGP branch of the
        /// run handler maps 1 to Left and any other value to Right.
        /// </summary>
        private readonly int m_FlowIdx;
        protected List<string> m_solventNames;
        /// <summary>
        /// Filled during Init with every property bound to a device symbol. The queue is only
        /// enumerated and never dequeued, so each status package reaches all of them in creation
        /// order.
        /// </summary>
        private readonly Queue<IVanquish_Property> m_parameterQueue;
        /// <summary>
        /// Set in Init by an as-cast. If the driver info passed there is not of the pump driver
        /// info type, this stays null and the DDK property returns null.
        /// </summary>
        private IVanquishPump_DriverInfo m_DriverInfo;
        /// <summary>
        /// In simulation mode the firmware availability symbol is bound with its InitSymbol flag
        /// false instead of true.
        /// </summary>
        private readonly bool m_isSimulationMode;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKDevice;

        /// <summary>
        /// Set true when the run callback reports Finished, and reset by Connect and
        /// EndBasicTightnessTest. The Error branch of that callback reads it to choose how to end a
        /// run.
        /// </summary>
        public bool IsBusy { get; private set; }
        private ICommand m_cmd_Diagnostics_InterlinkInfo;
        private ICommand m_cmd_Diagnostics_InterlinkConfigurationCheck;
        private ICommand m_cmd_Diagnostics_Abort;
        private Vanquish_PropertyInt m_prop_Diagnostics_Progress;
        private Vanquish_PropertyDouble m_prop_Diagnostics_Elapsed;
        private Vanquish_PropertyDouble m_prop_Diagnostics_Estimate;

        /// <summary>
        /// Integer values of the Result property. They are cast unchanged to the DDK
        /// DiagnosticsV2.Result when a run ends or an override is rejected.
        /// </summary>
        private enum Result
        {
            Failed = -1,
            Aborted = 0,
            Passed = 1,
            FailureOverridden = 2,
        }

        /// <summary>
        /// Both availability parts are 0/1 values combined with a bitwise AND. With only 0 and 1
        /// possible, the combined value is Yes only when both parts are Yes.
        /// </summary>
        private enum TestAvailability
        {
            No = 0,
            Yes = 1,
        }

        /// <summary>
        /// Used only by the Running property. RunningDiagnosticsCommand writes Yes or No to it, and
        /// IsDiagnosticTestRunning compares its value with Yes.
        /// </summary>
        private enum TestRunning
        {
            No = 0,
            Yes = 1,
        }

        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_LeakRateCombined;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_LeakRatePump;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_LeakRateSampler;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_LeakVolumeCombined;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_LeakVolumePump;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Running;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_DurationCombined;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_DurationPump;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Availability;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_AvailabilityFirmware;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_AvailabilityInstrumentController;
        private Vanquish_PropertyString m_prop_Basic_Tightness_Test_NotAvailableReasons;
        /// <summary>
        /// A plain DDK string property, written only by
        /// TestNotAvailableReasonsFirmware_StatusChanged with the text decoded from the firmware
        /// bits.
        /// </summary>
        private IStringProperty m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware;
        private Vanquish_PropertyString m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Result;
        private Vanquish_PropertyString m_prop_Basic_Tightness_Test_Comment;
        private Vanquish_PropertyString m_prop_Basic_Tightness_Test_Operator;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_Run_Duration;
        private Vanquish_PropertyDouble m_prop_Basic_Tightness_Test_Run_LeakLimit;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Run_MaxColumnTemperature;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Run_FlushVolume;
        private Vanquish_PropertyInt m_prop_Basic_Tightness_Test_Run_Solvent;
        /// <summary>
        /// Receives the pump maximum in bar, which DetermineMinMaxPressureRangeForTest must have
        /// set before this property is constructed.
        /// </summary>
        private LeakTestPressureProperty m_prop_Basic_Tightness_Test_Run_Pressure;
        private ICommand m_cmd_Basic_Tightness_Test_Run;
        private IParameter m_cmd_Basic_Tightness_Test_Run_Comment;
        private ICommand m_cmd_Basic_Tightness_Test_OverrideFailure;
        private IParameter m_cmd_Basic_Tightness_Test_OverrideFailure_Comment;
        /// <summary>
        /// Holds either the time built from the device's Status response in OnStatusChange or the
        /// local time written by AbortBasicTightnessTest.
        /// </summary>
        private IStringProperty m_prop_Basic_Tightness_Test_Last_Execution;
        private IStringProperty m_prop_Basic_Tightness_Test_PressureUnit;
        private ICommand m_RunningDiagnosticsCommand;

        private IDDK DDK
        {
            get
            {
                // Null until Init has stored a pump driver info. For that reason Init assigns
                // m_DriverInfo before any symbol is created through this property.
                if (m_DriverInfo == null) return null;
                return m_DriverInfo.DDK;
            }
        }

        /// <summary>
        /// Currently executed diagnostics test. The whole diagnostics module supports only one diagnostics
        /// test executed at the same time. Usually this variable is null.
        /// Another way to inspecting the test state is m_prop_Basic_Tightness_Test_Running.
        /// </summary>
        private ICommand RunningDiagnosticsCommand
        {
            get
            {
                return m_RunningDiagnosticsCommand;
            }
            set
            {
                m_RunningDiagnosticsCommand = value;
                // Running becomes Yes only when the tightness run command is assigned. Assigning
                // null, as EndBasicTightnessTest does, sets it back to No. This keeps the field
                // and the DDK-visible property in step, which ReadyForInject and the preflight
                // handlers rely on.
                this.m_prop_Basic_Tightness_Test_Running.Property.Update(m_RunningDiagnosticsCommand == m_cmd_Basic_Tightness_Test_Run ? (int)TestRunning.Yes : (int)TestRunning.No);
            }
        }

        private bool TightnessTestInProgress
        {
            get
            {
                // Compares the field, not the Running property. The two agree as long as the field
                // changes only through RunningDiagnosticsCommand.
                return this.m_RunningDiagnosticsCommand == this.m_cmd_Basic_Tightness_Test_Run;
            }
        }

        private readonly Dictionary<int, SolventInformation> m_solvents = new Dictionary<int, SolventInformation>();
        private readonly long m_instrumentMap;
        private readonly string m_CfgPumpName;
        private double m_maxPumpPressureInBar;

        /// <summary>
        /// Keeps the list reference itself. Its Count fixes the range and named values of the
        /// Solvent property when Init builds the symbols.
        /// </summary>
        internal Pump4000_DiagnosticsDevice(string cfgPumpName, int flowIdx, List<string> solventNames, long instrumentMap, bool isSimulationMode)
        {
            m_CfgPumpName = cfgPumpName;
            m_FlowIdx = flowIdx;
            this.m_solventNames = solventNames;
            m_instrumentMap = instrumentMap;
            m_isSimulationMode = isSimulationMode;
            m_parameterQueue = new Queue<IVanquish_Property>();
        }

        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // Stored first because the DDK property used by every creation call below reads it.
            m_DriverInfo = driverInfo as IVanquishPump_DriverInfo;
            m_CommLink = commLink;
            // The device must exist before symbols are created on it, so this call comes before
            // both symbol-creating calls.
            m_DDKDevice = CreateDiagnosticDevice(owner);
            CreateCommonDiagnosticSymbols(commLink);
            CreateBasicTightnessTestSymbols(commLink);
        }
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                // This module has no submodules.
                return null;
            }
        }

        public bool Connect()
        {
            // Only clears the busy flag. Availability set to No by Disconnect is restored only
            // when the firmware or controller availability changes and is recombined.
            IsBusy = false;
            return true;
        }

        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        /// <summary>
        /// Needed because IVanquish_ModReadyCause is implemented
        /// </summary>
        public bool Disconnect()
        {
            // A run still marked in progress is ended locally with Result Aborted, and an abort is
            // sent to the device before the link goes away.
            if (this.TightnessTestInProgress)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Message, Resources.Aborting_BasicTightnessTest_External);
                this.AbortBasicTightnessTest();
            }
            // Forces No with the disconnected reason. This overrides the combined value until a
            // firmware or controller update recombines it.
            this.m_prop_Basic_Tightness_Test_Availability.Property.Update((int)TestAvailability.No);
            this.m_prop_Basic_Tightness_Test_NotAvailableReasons.Property.Update(Resources.DiagnosticTestNotAvailDisconnected);
            return true;
        }

        public string ModuleName()
        {
            // Needs Init to have created the device, because m_DDKDevice is null before that.
            return m_DDKDevice.Name;
        }

        public void OnRevoked(IPort_User port)
        {
            // Not needed.
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            // Every bound property receives every package and picks out its own symbol. Null
            // entries are skipped.
            foreach (IVanquish_Property prop in m_parameterQueue)
            {
                if (prop != null)
                {
                    prop.UpdateParameter(package);
                }
            }
            // Matches lines such as ~Flow1.Diagnostics.Tightness.Status=... . The length test
            // skips a line that ends right after the equals sign.
            string start = string.Format(@"~Flow{0:d}.Diagnostics.Tightness.Status=", m_FlowIdx);
            int start_len = start.Length;

            if (package.Response.StartsWith(start) && package.Response.Length > (start_len))
            {
                string tempstring = package.Response.Substring(start_len);
                string[] TempArray = tempstring.Split(',');
                // Fields 1 and 2 of the comma-separated value form the last-execution time. With
                // fewer than three fields the stored time stays unchanged.
                if (TempArray.Length > 2)
                {
                    String testResultTime = VanquishUtilities.ParseTimeT(TempArray[1], TempArray[2]);
                    m_prop_Basic_Tightness_Test_Last_Execution.Update(testResultTime);
                }
            }

            // This prefix has no equals sign. The value is pulled out by
            // GetStringParameterFromResponse and parsed by ParseInt32, and the handler treats a
            // null result like 0.
            start = string.Format(@"~Flow{0:d}.Diagnostics.Tightness.Availability", m_FlowIdx);
            start_len = start.Length;

            if (package.Response.StartsWith(start) && package.Response.Length > (start_len))
            {
                string newAvailabilityAsString = VanquishUtilities.GetStringParameterFromResponse(package.Response, 1);
                this.TestNotAvailableReasonsFirmware_StatusChanged(ParseInt32(newAvailabilityAsString));
            }
        }

        /// <summary>
        /// Maps the device placeholder texts to null and parses everything else. 0x1A is read as
        /// hexadecimal and gives 26, and -5 gives -5. Text in neither form makes int.Parse throw a
        /// FormatException.
        /// </summary>
        private static int? ParseInt32(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                // Value not received from device.
                return null;
            }
            if (newValue == "*")
            {
                // Value is not updated (e.g. status not requested yet).
                return null;
            }
            if (newValue == ".")
            {
                // Value is unknown.
                return null;
            }
            // The prefix test is case-sensitive, so 0X10 goes to the decimal parse.
            if (newValue.StartsWith("0x"))
            {
                return int.Parse(newValue.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return int.Parse(newValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        public bool ReadyForInject()
        {
            // Blocks injection from the moment the run command is assigned until
            // EndBasicTightnessTest or the Error branch of the run callback clears the running
            // command.
            return !IsDiagnosticTestRunning();
        }

        public string NotReadyCause
        {
            get
            {
                // Empty while ready, so the resource text appears only while ReadyForInject
                // returns false.
                if (!IsDiagnosticTestRunning())
                {
                    return string.Empty;
                }
                return Resources.NotReadyCauseDiagnosticTest;
            }
        }

        IDevice CreateDiagnosticDevice(IDevice owner)
        {
            // Named after the owner, so an owner called X yields X_Diagnostics. The device is
            // created on the instrument map given to the constructor.
            IDevice device = DDK.CreateDeviceOnInstrument(owner.Name + "_Diagnostics", Resources.HID_Diagnostics, m_instrumentMap);
            device.SetOwner(owner);
            device.AuditLevel = Defs.AuditHot;
            // After each batch preflight the stored result is checked, so an earlier failed or
            // aborted run is reported before the batch starts.
            device.OnBatchPreflightEnd += On_BatchPreflightEnd;
            return device;
        }

        private void CreateCommonDiagnosticSymbols(IVanquish_CommunicationLink commLink)
        {
            UnitConversion uc = new UnitConversion();

            // The interlink and abort commands only send a fixed text and register no completion
            // callback.
            m_cmd_Diagnostics_InterlinkInfo = m_DDKDevice.CreateCommand("InterlinkInfo", Resources.hidDiagnostics_InterlinkInfo);
            m_cmd_Diagnostics_InterlinkInfo.OnCommand += new CommandEventHandler(On_Diagnostics_InterlinkInfo);
            m_cmd_Diagnostics_InterlinkInfo.AuditLevel = Defs.AuditDirectFunction;

            m_cmd_Diagnostics_InterlinkConfigurationCheck = m_DDKDevice.CreateCommand("InterlinkConfigurationCheck", Resources.hidDiagnostics_InterlinkConfigurationCheck);
            m_cmd_Diagnostics_InterlinkConfigurationCheck.OnCommand += new CommandEventHandler(On_Diagnostics_InterlinkConfigurationCheck);
            m_cmd_Diagnostics_InterlinkConfigurationCheck.AuditLevel = Defs.AuditDirectFunction;

            m_cmd_Diagnostics_Abort = m_DDKDevice.CreateCommand("Diagnostics_Abort", Resources.hidDiagnostics_Abort);
            m_cmd_Diagnostics_Abort.OnCommand += new CommandEventHandler(On_Diagnostics_Abort);
            m_cmd_Diagnostics_Abort.AuditLevel = Defs.AuditDirectFunction;
            // Marks this as the abort command in the diagnostics attributes. The run command gets
            // the matching start attribute.
            AttachCMDiagnosticsAttributes.AddAbortCommandAttribute(m_cmd_Diagnostics_Abort);

            string percentUnit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_RatioPercent);
            // Progress, elapsed and estimate are fields 0, 1 and 2 of the same ExecutionStatus
            // symbol. Progress is limited to 0–100 percent and reset to 0 by the run handler
            // before starting.
            m_prop_Diagnostics_Progress = new Vanquish_PropertyInt(DDK, m_DDKDevice, "Diagnostics_Progress", Resources.hidDiagnostics_Progress, Defs.AuditHot, 0, 100, percentUnit);
            if (m_prop_Diagnostics_Progress != null)
            {
                m_prop_Diagnostics_Progress.InitSymbol(commLink, string.Format("Flow{0:d}.Diagnostics.ExecutionStatus", m_FlowIdx), 0, true);
                m_parameterQueue.Enqueue(m_prop_Diagnostics_Progress);
            }

            string unitAsLatin = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Minute);

            m_prop_Diagnostics_Elapsed = new Vanquish_PropertyDouble(DDK, m_DDKDevice, "Diagnostics_Elapsed", Resources.hidDiagnostics_Elapsed, Defs.AuditHot, 0, double.MaxValue, 3, unitAsLatin);
            if (m_prop_Diagnostics_Elapsed != null)
            {
                // Elapsed and estimate are minute values with three decimals. Both pass 0 and
                // 60000 to InitSymbol, which the integer progress field does not.
                m_prop_Diagnostics_Elapsed.InitSymbol(commLink, string.Format("Flow{0:d}.Diagnostics.ExecutionStatus", m_FlowIdx), 1, true, 0, 60000);
                m_parameterQueue.Enqueue(m_prop_Diagnostics_Elapsed);
            }

            m_prop_Diagnostics_Estimate = new Vanquish_PropertyDouble(DDK, m_DDKDevice, "Diagnostics_Estimate", Resources.hidDiagnostics_Estimate, Defs.AuditHot, 0, double.MaxValue, 3, unitAsLatin);
            if (m_prop_Diagnostics_Estimate != null)
            {
                m_prop_Diagnostics_Estimate.InitSymbol(commLink, string.Format("Flow{0:d}.Diagnostics.ExecutionStatus", m_FlowIdx), 2, true, 0, 60000);
                m_parameterQueue.Enqueue(m_prop_Diagnostics_Estimate);
            }
        }

        /// <summary>
        /// Value is nullable, and null compares unequal to Yes, so an unset value counts as not
        /// running.
        /// </summary>
        private bool IsDiagnosticTestRunning()
        {
            return (m_prop_Basic_Tightness_Test_Running.Property.Value == (int)TestRunning.Yes);
        }

        private void CreateBasicTightnessTestSymbols(IVanquish_CommunicationLink commLink)
        {
            var uc = new UnitConversion();
            // The run command's preflight checks solvent limits and availability. Execution sends
            // the start text with the optional Comment parameter encoded into it.
            m_cmd_Basic_Tightness_Test_Run = m_DDKDevice.CreateCommand(BasicTightnessTest + "_Run", Resources.hid_Basic_Tightness_Test_Run);
            m_cmd_Basic_Tightness_Test_Run.OnCommand += On_Basic_Tightness_Test_Run;
            m_cmd_Basic_Tightness_Test_Run.OnPreflightCommand += On_Basic_Tightness_Test_Run_OnPreflightCommand;
            m_cmd_Basic_Tightness_Test_Run.AuditLevel = Defs.AuditHot;
            AttachCMDiagnosticsAttributes.AddStartCommandAttribute(m_cmd_Basic_Tightness_Test_Run, Resources.DiagnosticsTestNameBasicTightness, true);
            // The same 64-character string type is reused for the override command's Comment,
            // which is made required there.
            ITypeString st = DDK.CreateString(64);
            this.m_cmd_Basic_Tightness_Test_Run_Comment = m_cmd_Basic_Tightness_Test_Run.AddParameter("Comment", Resources.hid_Basic_Tightness_Test_Comment, st);

            // Accepts 0–50 µL/s with two decimals and binds to field 0 of the Parameters symbol.
            // Like every test parameter, it is rejected in preflight while a test runs.
            ITypeDouble leakLimit = DDK.CreateDouble(0.00, 50.00, 2);
            leakLimit.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Microliter_Per_Second);
            IDoubleProperty prop_Basic_Tightness_Test_Leak_Limit = 
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_Leak_Limit", Resources.hid_Basic_Tightness_Test_LeakLimit, leakLimit);
            prop_Basic_Tightness_Test_Leak_Limit.AuditLevel = Defs.AuditCold;
            this.m_prop_Basic_Tightness_Test_Run_LeakLimit = new Vanquish_PropertyDouble(prop_Basic_Tightness_Test_Leak_Limit);
            this.m_prop_Basic_Tightness_Test_Run_LeakLimit.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 0, false,
                0.0, 1000.0);
            this.m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Run_LeakLimit);
            prop_Basic_Tightness_Test_Leak_Limit.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;
            AttachCMDiagnosticsAttributes.ParentCommandNameOfProperty(prop_Basic_Tightness_Test_Leak_Limit, m_cmd_Basic_Tightness_Test_Run);

            // Must run before the pressure property is built. It returns the range, digits and
            // unit, and it sets m_maxPumpPressureInBar for the LeakTestPressureProperty
            // constructor.
            DetermineMinMaxPressureRangeForTest(out double minimumPressureRangeInPressureUnit, out double maximumPressureRangeInPressureUnit, out int digits, out string pressureUnit);

            ITypeDouble pressure = DDK.CreateDouble(minimumPressureRangeInPressureUnit, maximumPressureRangeInPressureUnit, digits);
            pressure.Unit = pressureUnit;
            IDoubleProperty prop_Basic_Tightness_Test_Pressure =
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_Pressure", Resources.hid_Basic_Tightness_Test_Pressure, pressure);
            prop_Basic_Tightness_Test_Pressure.AuditLevel = Defs.AuditCold;
            this.m_prop_Basic_Tightness_Test_Run_Pressure = new LeakTestPressureProperty(prop_Basic_Tightness_Test_Pressure, m_maxPumpPressureInBar);

            // The last argument is the kilopascal value of one configured unit, for example 100
            // for bar. The other parameter bindings use fixed numbers here.
            this.m_prop_Basic_Tightness_Test_Run_Pressure.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 1, false,
                0.0, ConvertToKiloPascal(1.0, pressureUnit));

            this.m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Run_Pressure);
            prop_Basic_Tightness_Test_Pressure.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;
            AttachCMDiagnosticsAttributes.ParentCommandNameOfProperty(prop_Basic_Tightness_Test_Pressure, m_cmd_Basic_Tightness_Test_Run);

            // Allows 0.2–120 minutes. Unlike leak limit, pressure and solvent, neither this nor
            // the column temperature or flush volume is given the run command as parent.
            ITypeDouble leakTestDurationInMinutes = DDK.CreateDouble(0.2, 120.00, 1);
            leakTestDurationInMinutes.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Minute);
            IDoubleProperty prop_Basic_Tightness_Test_Duration =
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_Duration", Resources.hid_Basic_Tightness_Test_DurationCombined, leakTestDurationInMinutes);
            prop_Basic_Tightness_Test_Duration.AuditLevel = Defs.AuditCold;
            m_prop_Basic_Tightness_Test_Run_Duration = new Vanquish_PropertyDouble(prop_Basic_Tightness_Test_Duration);
            m_prop_Basic_Tightness_Test_Run_Duration.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 2, false,
                0, 60.0);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Run_Duration);
            prop_Basic_Tightness_Test_Duration.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;

            // The solvent is an index from 0 to Count-1, and each index is named after its
            // solvent. With three names the range is 0–2, and 1 shows the second name.
            ITypeInt solvent = DDK.CreateInt(0, m_solventNames.Count - 1);
            for (int i = 0; i < m_solventNames.Count; i++)
                solvent.AddNamedValue(m_solventNames[i], i);
            IIntProperty prop_Basic_Tightness_Test_Solvent =
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_Solvent", Resources.hid_Basic_Tightness_Test_Solvent, solvent);
            prop_Basic_Tightness_Test_Solvent.AuditLevel = Defs.AuditCold;
            this.m_prop_Basic_Tightness_Test_Run_Solvent = new Vanquish_PropertyInt(prop_Basic_Tightness_Test_Solvent);
            this.m_prop_Basic_Tightness_Test_Run_Solvent.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 3, false);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Run_Solvent);
            prop_Basic_Tightness_Test_Solvent.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;
            AttachCMDiagnosticsAttributes.ParentCommandNameOfProperty(prop_Basic_Tightness_Test_Solvent, m_cmd_Basic_Tightness_Test_Run);

            // Column temperature is limited to 5–120 °C and flush volume to 0–100000 µL. They bind
            // to fields 4 and 5 of the Parameters symbol.
            ITypeInt columnTemp = DDK.CreateInt(5, 120);
            columnTemp.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_DegreeCelsius);
            IIntProperty prop_Basic_Tightness_Test_MaxColumnTemperature =
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_MaxColumnTemperature",
                Resources.hid_Basic_Tightness_Test_MaxColumnTemperature, columnTemp);
            prop_Basic_Tightness_Test_MaxColumnTemperature.AuditLevel = Defs.AuditCold;
            this.m_prop_Basic_Tightness_Test_Run_MaxColumnTemperature = new Vanquish_PropertyInt(prop_Basic_Tightness_Test_MaxColumnTemperature);
            this.m_prop_Basic_Tightness_Test_Run_MaxColumnTemperature.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 4, false,
                0, 1000);
            m_parameterQueue.Enqueue(this.m_prop_Basic_Tightness_Test_Run_MaxColumnTemperature);
            prop_Basic_Tightness_Test_MaxColumnTemperature.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;

            ITypeInt flushVolume = DDK.CreateInt(0, 100000);
            flushVolume.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Microliter);
            IIntProperty prop_Basic_Tightness_Test_FlushVolume =
                m_DDKDevice.CreateProperty(BasicTightnessTest + "_FlushVolume",
                Resources.hid_Basic_Tightness_Test_FlushVolume, flushVolume);
            prop_Basic_Tightness_Test_FlushVolume.AuditLevel = Defs.AuditCold;
            m_prop_Basic_Tightness_Test_Run_FlushVolume = new Vanquish_PropertyInt(prop_Basic_Tightness_Test_FlushVolume);
            m_prop_Basic_Tightness_Test_Run_FlushVolume.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Parameters", m_FlowIdx), 5, false
                );
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Run_FlushVolume);
            prop_Basic_Tightness_Test_FlushVolume.OnPreflightSetProperty += OnPreflightSetDiagnosticProperty;

            // The override's preflight admits it only after a Failed result and with the needed
            // privilege, and its Comment must be supplied.
            m_cmd_Basic_Tightness_Test_OverrideFailure = m_DDKDevice.CreateCommand(
                BasicTightnessTest + "_Override_Failure",
                Resources.hid_Basic_Tightness_Test_Override_Failure);
            m_cmd_Basic_Tightness_Test_OverrideFailure.OnCommand += On_Basic_Tightness_Test_Override_Failure;
            m_cmd_Basic_Tightness_Test_OverrideFailure.OnPreflightCommand += On_Basic_Tightness_Test_Override_Failure_PreflightCommand;
            m_cmd_Basic_Tightness_Test_OverrideFailure.AuditLevel = Defs.AuditCold;
            m_cmd_Basic_Tightness_Test_OverrideFailure_Comment =
                m_cmd_Basic_Tightness_Test_OverrideFailure.AddParameter("Comment",
                Resources.hid_Basic_Tightness_Test_Comment, st);
            m_cmd_Basic_Tightness_Test_OverrideFailure_Comment.Required = true;

            // Filled from the device's Availability symbol and starting at No. Each value update
            // recombines the availability.
            m_prop_Basic_Tightness_Test_AvailabilityFirmware = new Vanquish_PropertyInt(DDK, 
                m_DDKDevice, BasicTightnessTest + "_AvailabilityFirmware",
                Resources.hid_Basic_Tightness_Test_Availability,
                Defs.AuditReadInit, (int)TestAvailability.No, (int)TestAvailability.Yes, "",
                typeof(TestAvailability));
            m_prop_Basic_Tightness_Test_AvailabilityFirmware.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Availability", m_FlowIdx),
                0, !m_isSimulationMode);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_AvailabilityFirmware);
            m_prop_Basic_Tightness_Test_AvailabilityFirmware.ValueUpdated += m_prop_Basic_Tightness_Test_AvailabilityFirmware_ValueUpdated;
            m_prop_Basic_Tightness_Test_AvailabilityFirmware.Property.Update((int)TestAvailability.No);

            // The combined availability is the only one of the three with neither a symbol nor a
            // setter. Only Calculate_Test_Availability and Disconnect write it.
            m_prop_Basic_Tightness_Test_Availability = new Vanquish_PropertyInt(DDK,
                m_DDKDevice, BasicTightnessTest + "_Availability",
                Resources.hid_Basic_Tightness_Test_Availability,
                Defs.AuditHot, (int)TestAvailability.No, (int)TestAvailability.Yes, "",
                typeof(TestAvailability));
            m_prop_Basic_Tightness_Test_Availability.Property.Update((int)TestAvailability.Yes);

            // Set from outside through OnSetProperty and starting at Yes, so only the firmware
            // part decides until a controller value arrives.
            m_prop_Basic_Tightness_Test_AvailabilityInstrumentController = new Vanquish_PropertyInt(DDK,
                m_DDKDevice, BasicTightnessTest + "_AvailabilityInstrumentController",
                Resources.hid_Basic_Tightness_Test_Availability,
                Defs.AuditReadInit, (int)TestAvailability.No, (int)TestAvailability.Yes, "",
                typeof(TestAvailability));
            m_prop_Basic_Tightness_Test_AvailabilityInstrumentController.Property.OnSetProperty += m_prop_Basic_Tightness_Test_AvailabilityInstrumentController_OnSetProperty;
            m_prop_Basic_Tightness_Test_AvailabilityInstrumentController.Property.Update(
                (int)TestAvailability.Yes);
            this.m_prop_Basic_Tightness_Test_NotAvailableReasons = new Vanquish_PropertyString(DDK,
                m_DDKDevice,
                BasicTightnessTest + "_NotAvailableReasons",
                Resources.hid_Basic_Tightness_Test_NotAvailableReasons,
                Defs.AuditCold, 200);

            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware = m_DDKDevice.CreateProperty(
                BasicTightnessTest + "_NotAvailableReasonsFirmware",
                Resources.hid_Basic_Tightness_Test_NotAvailableReasons,
                DDK.CreateString(200));
            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware.AuditLevel = Defs.AuditReadInit;

            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController =
                new Vanquish_PropertyString(DDK,
                m_DDKDevice,
                BasicTightnessTest + "_NotAvailableReasonsInstrumentController",
                Resources.hid_Basic_Tightness_Test_NotAvailableReasons,
                Defs.AuditReadInit, 200);
            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController.Property.OnSetProperty += m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController_OnSetProperty;

            // Traced from the start values: controller 1 AND firmware 0 gives 0, so the test
            // starts unavailable. The next call fills the firmware reasons from the initializing
            // bit until the device reports its own value.
            this.Calculate_Test_Availability();
            this.TestNotAvailableReasonsFirmware_StatusChanged((int)StatusBitflags.DiagnosticsNotReady_Initializing);

            this.m_prop_Basic_Tightness_Test_Comment = new Vanquish_PropertyString(DDK,
                m_DDKDevice, BasicTightnessTest + "_Comment", Resources.hid_Basic_Tightness_Test_Comment,
                Defs.AuditHot, 64);
            // Field 0 of the Comment symbol, decoded with QuotedBase64 like the Operator string
            // below.
            m_prop_Basic_Tightness_Test_Comment.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Comment", m_FlowIdx), 0, true,
                VanquishUtilities.StringEncodingMode.QuotedBase64);
            m_parameterQueue.Enqueue(this.m_prop_Basic_Tightness_Test_Comment);

            // Created only here, so RunningDiagnosticsCommand, IsDiagnosticTestRunning and
            // Disconnect must not run before this line.
            this.m_prop_Basic_Tightness_Test_Running = new Vanquish_PropertyInt(DDK,
                m_DDKDevice, BasicTightnessTest + "_Running",
                Resources.hid_Basic_Tightness_Test_Running,
                Defs.AuditHot, (int)TestRunning.No, (int)TestRunning.Yes, "",
                typeof(TestRunning));
            this.m_prop_Basic_Tightness_Test_Running.Property.Update((int)TestRunning.No);

            // Holds the latest outcome. It is written by Status updates, AbortBasicTightnessTest
            // and a successful override, and read at batch preflight end, in the override
            // preflight and when a run ends.
            this.m_prop_Basic_Tightness_Test_Result = new Vanquish_PropertyInt(DDK,
                m_DDKDevice, BasicTightnessTest + "_Status",
                Resources.hid_Basic_Tightness_Test_Result,
                Defs.AuditHot, (int)Result.Failed, (int)Result.FailureOverridden, "",
                typeof(Result));
            // Field 0 of the Status symbol. Fields 1 and 2 are read by OnStatusChange for the
            // time, and field 3 binds the operator below.
            this.m_prop_Basic_Tightness_Test_Result.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Status", m_FlowIdx), 0, true);
            this.m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Result);

            this.m_prop_Basic_Tightness_Test_Operator = new Vanquish_PropertyString(DDK,
                m_DDKDevice, BasicTightnessTest + "_Operator",
                Resources.hid_Basic_Tightness_Test_Operator,
                Defs.AuditHot, 31);
            m_prop_Basic_Tightness_Test_Operator.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Status", m_FlowIdx), 3, true,
                VanquishUtilities.StringEncodingMode.QuotedBase64);
            this.m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_Operator);

            this.m_prop_Basic_Tightness_Test_Last_Execution = m_DDKDevice.CreateProperty(BasicTightnessTest + "_Last_Execution", Resources.hid_Basic_Tightness_Test_Execution,
                DDK.CreateString(25));
            this.m_prop_Basic_Tightness_Test_Last_Execution.AuditLevel = Defs.AuditHot;
            if (this.m_prop_Basic_Tightness_Test_Last_Execution is IAttributeDefinition)
            {
                // Writing it into the *.run file allows IS to display "Last Leak Test" properly
                // in colored "Ready For Injection" diagram.
                ((IAttributeDefinition)this.m_prop_Basic_Tightness_Test_Last_Execution).AddSmall(305, true);
            }

            string leakrateUnit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Microliter_Per_Second);
            // Leak rates bind to fields 0–2 of the Result symbol. Each one gets the named value
            // Unknown at -0.001, so that value shows by name instead of as a number.
            m_prop_Basic_Tightness_Test_LeakRateCombined =
                new Vanquish_PropertyDouble(DDK, m_DDKDevice,
                BasicTightnessTest + "_LeakRate_Combined",
                Resources.hid_Basic_Tightness_Test_LeakRateCombined,
                Defs.AuditCold, 0, double.MaxValue, 3, leakrateUnit);
            m_prop_Basic_Tightness_Test_LeakRateCombined.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 0, true,
                0.0, 1000.0);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_LeakRateCombined);
            this.m_prop_Basic_Tightness_Test_LeakRateCombined.Property.DataType.AddNamedValue("Unknown", -0.001);

            m_prop_Basic_Tightness_Test_LeakRatePump = new Vanquish_PropertyDouble(
                DDK, m_DDKDevice,
                BasicTightnessTest + "_LeakRate_Pump",
                Resources.hid_Basic_Tightness_Test_LeakRatePump,
                Defs.AuditCold, 0, double.MaxValue, 3, leakrateUnit);
            this.m_prop_Basic_Tightness_Test_LeakRatePump.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 1, true,
                0.0, 1000.0);
            m_prop_Basic_Tightness_Test_LeakRatePump.Property.DataType.AddNamedValue("Unknown", -0.001);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_LeakRatePump);

            m_prop_Basic_Tightness_Test_LeakRateSampler = new Vanquish_PropertyDouble(
                DDK, m_DDKDevice,
                BasicTightnessTest + "_LeakRate_Sampler",
                Resources.hid_Basic_Tightness_Test_LeakRateSampler,
                Defs.AuditCold, 0, double.MaxValue, 3, leakrateUnit);
            this.m_prop_Basic_Tightness_Test_LeakRateSampler.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 2, true,
                0.0, 1000.0);
            m_prop_Basic_Tightness_Test_LeakRateSampler.Property.DataType.AddNamedValue("Unknown", -0.001);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_LeakRateSampler);

            var leakUnit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Microliter);
            // Volumes use fields 3 and 5 and durations fields 4 and 6, so the combined and pump
            // values alternate in the device's field order.
            m_prop_Basic_Tightness_Test_LeakVolumeCombined =
                new Vanquish_PropertyDouble(DDK, m_DDKDevice,
                BasicTightnessTest + "_LeakVolumeCombined",
                Resources.hid_Basic_Tightness_Test_LeakVolumeCombined,
                Defs.AuditCold, 0, double.MaxValue, 3, leakUnit);
            m_prop_Basic_Tightness_Test_LeakVolumeCombined.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 3, true,
                0.0, 1000.0);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_LeakVolumeCombined);

            m_prop_Basic_Tightness_Test_LeakVolumePump = new Vanquish_PropertyDouble(
                DDK, m_DDKDevice,
                BasicTightnessTest + "_LeakVolumePump",
                Resources.hid_Basic_Tightness_Test_LeakVolumePump,
                Defs.AuditCold, 0, double.MaxValue, 3, leakUnit);
            m_prop_Basic_Tightness_Test_LeakVolumePump.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 5, true,
                0.0, 1000.0);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_LeakVolumePump);

            var timeSpanUnit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_Minute);

            m_prop_Basic_Tightness_Test_DurationCombined = new Vanquish_PropertyDouble(DDK, m_DDKDevice,
               BasicTightnessTest + "_DurationCombined",
               Resources.hid_Basic_Tightness_Test_DurationCombined,
               Defs.AuditCold, 0, double.MaxValue, 3, timeSpanUnit);
            m_prop_Basic_Tightness_Test_DurationCombined.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 4, true,
                0, 60000);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_DurationCombined);

            m_prop_Basic_Tightness_Test_DurationPump = new Vanquish_PropertyDouble(DDK, m_DDKDevice,
                BasicTightnessTest + "_DurationPump",
                Resources.hid_Basic_Tightness_Test_DurationPump,
                Defs.AuditCold, 0, double.MaxValue, 3, timeSpanUnit);
            m_prop_Basic_Tightness_Test_DurationPump.InitSymbol(commLink,
                string.Format("Flow{0:d}.Diagnostics.Tightness.Result", m_FlowIdx), 6, true,
                0, 60000);
            m_parameterQueue.Enqueue(m_prop_Basic_Tightness_Test_DurationPump);

            // Publishes the unit returned by DetermineMinMaxPressureRangeForTest as its own
            // property, limited to three characters.
            m_prop_Basic_Tightness_Test_PressureUnit = PropertyHelpers.CreateStringProperty(DDK, m_DDKDevice, BasicTightnessTest + "_PressureUnit", Resources.HID_PumpPressureUnit, Defs.AuditHot, 3, false);
            m_prop_Basic_Tightness_Test_PressureUnit.Update(pressureUnit);
        }

        /// <summary>
        /// Runs when the firmware availability property receives a value from the device.
        /// </summary>
        private void m_prop_Basic_Tightness_Test_AvailabilityFirmware_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            this.Calculate_Test_Availability();
        }

        /// <summary>
        /// The handler stores the requested value itself and then recombines, so an outside set
        /// changes both the controller part and the combined availability.
        /// </summary>
        private void m_prop_Basic_Tightness_Test_AvailabilityInstrumentController_OnSetProperty(SetPropertyEventArgs args)
        {
            this.m_prop_Basic_Tightness_Test_AvailabilityInstrumentController.Property.Update(((SetIntPropertyEventArgs)args).NewValue);
            this.Calculate_Test_Availability();
        }

        /// <summary>
        /// Stores the outside text itself and then rebuilds the combined reasons from both parts.
        /// </summary>
        private void m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController_OnSetProperty(SetPropertyEventArgs args)
        {
            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController.Property.Update(((SetStringPropertyEventArgs)args).NewValue);
            this.Calculate_Test_NotAvailableReasons();
        }

        /// <summary>
        /// Converts the firmware not-ready bitmask into text. Each set bit N from 0 to 30 looks up
        /// DiagnosticsNotReady_BitN and falls back to DiagnosticsNotReady_Unknown with N. For 5,
        /// meaning bits 0 and 2, the result is the Bit0 text, a comma, then the Bit2 text.
        /// </summary>
        private void TestNotAvailableReasonsFirmware_StatusChanged(int? newValue)
        {
            StringBuilder unreachReasons = new StringBuilder();

            // A null value also adds nothing in the loop, because null & bit is null and never
            // equals the bit. The update after the loop therefore writes an empty string as well.
            if ((newValue == null) || (newValue == 0))
            {
                this.m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware.Update("");
            }

            // Bit 31, the sign bit, is never examined.
            for (int bitNo = 0; bitNo < 31; bitNo++)
            {
                int currentBitValue = 1 << bitNo;
                if (((newValue & currentBitValue) == currentBitValue))
                {
                    if (unreachReasons.Length > 0)
                    {
                        unreachReasons.Append(", ");
                    }

                    string resourceId = $"DiagnosticsNotReady_Bit{bitNo}";
                    var resourceManager = Resources.ResourceManager;
                    // Looked up in Resources.Culture, so the reasons follow the driver's resource
                    // language.
                    string reason = resourceManager.GetString(resourceId, Resources.Culture);
                    if (string.IsNullOrEmpty(reason))
                    {
                        reason = string.Format(Resources.DiagnosticsNotReady_Unknown, bitNo);
                    }

                    unreachReasons.Append(reason);
                }
            }

            this.m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware.Update(unreachReasons.ToString());
            // Every change of the firmware reasons rebuilds the combined reason text.
            this.Calculate_Test_NotAvailableReasons();
        }

        /// <summary>
        /// A missing value counts as 0, so a null in either part makes the combined availability
        /// No.
        /// </summary>
        private void Calculate_Test_Availability()
        {
            int instrumentAvailability = 
                this.m_prop_Basic_Tightness_Test_AvailabilityInstrumentController.Property.Value ?? 0;
            int firmwareAvailability =
                this.m_prop_Basic_Tightness_Test_AvailabilityFirmware.Property.Value ?? 0;
            this.m_prop_Basic_Tightness_Test_Availability.Property.Update(instrumentAvailability & firmwareAvailability);
        }

        /// <summary>
        /// Joins the non-empty firmware and controller texts, firmware first, with the comma
        /// delimiter resource. One non-empty text gets no delimiter, and two empty texts give an
        /// empty string.
        /// </summary>
        private void Calculate_Test_NotAvailableReasons()
        {
            string noTestFirmware = this.m_prop_Basic_Tightness_Test_NotAvailableReasonsFirmware.Value;
            string noTestControlling = this.m_prop_Basic_Tightness_Test_NotAvailableReasonsInstrumentController.Property.Value;
            string[] reasonLinesArray = new string[] { noTestFirmware, noTestControlling };
            string delimiter = string.Empty;

            StringBuilder listBuilder = new StringBuilder();
            foreach (string cur in reasonLinesArray)
            {
                if (!string.IsNullOrEmpty(cur))
                {
                    listBuilder.Append(delimiter);
                    listBuilder.Append(cur);
                    delimiter = Resources.DelimiterComma;
                }
            }
            this.m_prop_Basic_Tightness_Test_NotAvailableReasons.Property.Update(listBuilder.ToString());
        }

        /// <summary>
        /// The upper bound is the pump maximum converted from bar, minus a margin of one tenth of
        /// 10000 kPa, unless the configured maximum is lower. The lower bound is at least 10000
        /// kPa. In bar, with pump maximum 1500, configured minimum 0 and configured maximum 1500:
        /// 10000 kPa is 100 bar and the margin 10 bar, so the range is 100–1490.
        /// </summary>
        private void DetermineMinMaxPressureRangeForTest(out double minimumPressureRangeInPressureUnit,
                                                                                out double maximumPressureRangeInPressureUnit,
                                                                                out int digits,
                                                                                out string pressureUnit)
        {
            string pressMax = m_DriverInfo.Cfg.GetPressMaxBar();
            // Parsed with the invariant culture, so the configured text must use a dot as decimal
            // separator.
            m_maxPumpPressureInBar = double.Parse(pressMax, NumberStyles.Float, CultureInfo.InvariantCulture);
            pressureUnit = m_DriverInfo.Cfg.LimitParameter(m_CfgPumpName, "Pressure", "Unit", "bar");
            UnitConversion uc = new UnitConversion();
            double maximumPressureInPressureUnit = uc.PhysUnitConvert(UnitConversion.PhysUnitEnum.PhysUnitEnum_BAR,
                uc.PhysUnitFindLatin(pressureUnit), m_maxPumpPressureInBar);
            double minimumPressureInPressureUnit = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Minimum", 0.0);
            double maximumPressureInPressureUnitConfigLimit = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Maximum", maximumPressureInPressureUnit);
            // Sets the number of decimals of the pressure type.
            digits = m_DriverInfo.Cfg.IntLimitParameter(m_CfgPumpName, "Pressure", "RangePrecision", 1);

            double tenKiloPascalInPressureUnit = ConvertFromKiloPascal(10000.0, pressureUnit);
            double maximumPressureMarginInPressureUnit = tenKiloPascalInPressureUnit / 10.0;
            minimumPressureRangeInPressureUnit = minimumPressureInPressureUnit > tenKiloPascalInPressureUnit ? minimumPressureInPressureUnit : tenKiloPascalInPressureUnit;
            maximumPressureRangeInPressureUnit = maximumPressureInPressureUnitConfigLimit > maximumPressureInPressureUnit - maximumPressureMarginInPressureUnit ? maximumPressureInPressureUnit - maximumPressureMarginInPressureUnit : maximumPressureInPressureUnitConfigLimit;
        }

        /// <summary>
        /// Multiplies by the kilopascal value of one source unit, so 2.0 bar gives 2.0 × 100 = 200
        /// kPa.
        /// </summary>
        private static double ConvertToKiloPascal(double pressure, string fromPressureUnit)
        {
            UnitConversion uc = new UnitConversion();
            double factor = uc.PhysUnitConvert(uc.PhysUnitFindLatin(fromPressureUnit), UnitConversion.PhysUnitEnum.PhysUnitEnum_KiloPascal, 1.0);
            return pressure * factor;
        }

        /// <summary>
        /// Works in the opposite direction: 10000.0 kPa to bar uses a factor of 0.01 and gives 100.
        /// </summary>
        private static double ConvertFromKiloPascal(double pressure, string toPressureUnit)
        {
            UnitConversion uc = new UnitConversion();
            double factor = uc.PhysUnitConvert(UnitConversion.PhysUnitEnum.PhysUnitEnum_KiloPascal, uc.PhysUnitFindLatin(toPressureUnit), 1.0);
            return pressure * factor;
        }

        /// <summary>
        /// A missing or non-string comment becomes an empty string before encoding, so the device
        /// always receives a quoted field.
        /// </summary>
        private static string GetTestComment(CommandEventArgs e, IParameter commentParameter)
        {
            IStringParameterValue pv = e.ParameterValue(commentParameter) as IStringParameterValue;
            string descr = pv != null ? pv.Value : string.Empty;
            // quote and encode for Vanquish communication
            descr = '\"' + VanquishUtilities.EncodeString(
                descr, VanquishUtilities.StringEncodingMode.QuotedBase64) + '\"';
            return descr;
        }

        /// <summary>
        /// Encodes the run context's user name the same way, giving the second field of the run and
        /// override commands.
        /// </summary>
        private static string GetCurrentUserName(CommandEventArgs e)
        {
            string pv = '\"' + VanquishUtilities.EncodeString(
                e.RunContext.UserInfo.Name,
                VanquishUtilities.StringEncodingMode.QuotedBase64) + '\"';
            return pv;
        }

        /// <summary>
        /// Logging comes first, so the log holds the values present when the run ends. Afterwards
        /// the stored result, or the unknown value if none is stored, goes to DDK.Diagnostics.Stop,
        /// and the running command and busy flag are cleared.
        /// </summary>
        private void EndBasicTightnessTest()
        {
            this.Logging();
            Mivotor.Chromeleon.DDK.DiagnosticsV2.Result result = DiagnosticsResultUnknown;
            if (m_prop_Basic_Tightness_Test_Result.Property.Value.HasValue)
            {
                // The local Result number is cast unchanged to the DDK result type.
                result = (Mivotor.Chromeleon.DDK.DiagnosticsV2.Result)m_prop_Basic_Tightness_Test_Result.Property.Value.Value;
            }
            // Uses the run command field instead of RunningDiagnosticsCommand, so this call does
            // not depend on that property still being set.
            DDK.Diagnostics.Stop(result, this.m_cmd_Basic_Tightness_Test_Run);
            this.RunningDiagnosticsCommand = null;
            IsBusy = false;
        }

        /// <summary>
        /// Logs operator, comment, result and time first, then the measured rates, volumes and
        /// durations, and last the run parameters.
        /// </summary>
        private void Logging()
        {
            m_prop_Basic_Tightness_Test_Operator.Property.LogValue();
            m_prop_Basic_Tightness_Test_Comment.Property.LogValue();
            m_prop_Basic_Tightness_Test_Result.Property.LogValue();
            VanquishUtilities.LogTimeInDateTimeLocalFormat(m_prop_Basic_Tightness_Test_Last_Execution, m_DDKDevice);

            m_prop_Basic_Tightness_Test_LeakRateCombined.Property.LogValue();
            m_prop_Basic_Tightness_Test_LeakRatePump.Property.LogValue();
            m_prop_Basic_Tightness_Test_LeakRateSampler.Property.LogValue();
            m_prop_Basic_Tightness_Test_LeakVolumeCombined.Property.LogValue();
            m_prop_Basic_Tightness_Test_LeakVolumePump.Property.LogValue();
            m_prop_Basic_Tightness_Test_DurationCombined.Property.LogValue();
            m_prop_Basic_Tightness_Test_DurationPump.Property.LogValue();

            m_prop_Basic_Tightness_Test_Run_Duration.Property.LogValue();
            m_prop_Basic_Tightness_Test_Run_LeakLimit.Property.LogValue();
            m_prop_Basic_Tightness_Test_Run_MaxColumnTemperature.Property.LogValue();
            m_prop_Basic_Tightness_Test_Run_FlushVolume.Property.LogValue();
            m_prop_Basic_Tightness_Test_Run_Solvent.Property.LogValue();
            this.m_prop_Basic_Tightness_Test_Run_Pressure.Property.LogValue();
        }

        /// <summary>
        /// Marks the run aborted, stamps the local time and ends the run locally before sending the
        /// abort text. The abort is sent without a callback, so the local state is already final
        /// when it goes out.
        /// </summary>
        private void AbortBasicTightnessTest()
        {
            m_prop_Basic_Tightness_Test_Result.Property.Update((int)Result.Aborted);
            // Produces year-month-day, a T, hours:minutes:seconds and the UTC offset with a colon.
            string currentTime = string.Format("{0:yyyy-MM-ddTHH:mm:sszzz}", DateTime.Now);
            m_prop_Basic_Tightness_Test_Last_Execution.Update(currentTime);

            EndBasicTightnessTest();
            this.m_CommLink.TaskSend(new VanquishCommPackage(string.Format(@"Flow{0:d}.Diagnostics.Abort", m_FlowIdx)));
        }

        /// <summary>
        /// A Passed or FailureOverridden result, or no stored result, adds no message.
        /// </summary>
        private void On_BatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (m_prop_Basic_Tightness_Test_Result.Property.Value != null)
            {
                if (m_prop_Basic_Tightness_Test_Result.Property.Value == (int)Result.Failed)
                {
                    // Audit message with an Error level causes that the "Starting Batch" Preflight Check fails.
                    m_DDKDevice.AuditMessage(AuditLevel.Error, Resources.ErrorBasicTightnessTestFailed);
                }
                if (m_prop_Basic_Tightness_Test_Result.Property.Value == (int)Result.Aborted)
                {
                    // Audit message with an Warning level does not cause the "Starting Batch" Preflight Check to fail but still warns
                    m_DDKDevice.AuditMessage(AuditLevel.Warning, Resources.WarningBasicTightnessTestAborted);
                }
            }
        }

        void On_Basic_Tightness_Test_Run_OnPreflightCommand(CommandEventArgs args)
        {
            // The solvent check runs on both the ready check and the pre-execution check. The
            // availability check runs only on the pre-execution check.
            if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
            {
                RunContextInfo ri = new RunContextInfo(args.RunContext);
                // Takes the solvent that the run would use from the run context. When none is
                // found, the solvent check is skipped.
                int? solventForTest = ri.GetRelevantRunParameterInt(m_prop_Basic_Tightness_Test_Run_Solvent.Property);
                if (solventForTest != null)
                {
                    // A non-empty result lists the solvents, and possibly waste, at their error
                    // limit. It is wrapped in two resource texts and audited as an error.
                    string solventNamesWithErrorLimitReached = Check_SolventErrorLimit(solventForTest.Value);
                    if (!string.IsNullOrEmpty(solventNamesWithErrorLimitReached))
                    {
                        solventNamesWithErrorLimitReached = string.Format(Resources.DiagnosticsErrorLimitReached, solventNamesWithErrorLimitReached);
                        m_DDKDevice.AuditMessage(AuditLevel.Error, string.Format(Resources.ErrorBasicTightnessTestCannotExecute, solventNamesWithErrorLimitReached));
                    }
                }
            }
            if (args.RunContext.IsPreExecCheck)
            {
                // last to check, to ensure that these problems are always shown
                if (this.m_prop_Basic_Tightness_Test_Availability.Property.Value.GetValueOrDefault() == 0)
                {
                    // GetValueOrDefault makes an unset availability count as No. The reason text
                    // goes into the message when one exists.
                    if (string.IsNullOrEmpty(this.m_prop_Basic_Tightness_Test_NotAvailableReasons.Property.Value))
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Error, Resources.ErrorBasicTightnessTestNotAvailable);
                    }
                    else
                    {
                        string errorMsg = string.Format(Resources.ErrorBasicTightnessTestCannotExecute, this.m_prop_Basic_Tightness_Test_NotAvailableReasons.Property.Value);
                        m_DDKDevice.AuditMessage(AuditLevel.Error, errorMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the run as running before anything is sent, registers start information with the
        /// DDK and resets progress. It then sends FlowN.Diagnostics.Tightness=comment,user, with
        /// both fields quoted and encoded, and the callback finishes the run.
        /// </summary>
        private void On_Basic_Tightness_Test_Run(CommandEventArgs args)
        {
            string currentUser = GetCurrentUserName(args);
            string comment = GetTestComment(args, this.m_cmd_Basic_Tightness_Test_Run_Comment);
            RunningDiagnosticsCommand = args.Command;

            string physRegionName = string.Empty;

            if (this.m_DriverInfo.PumpType == PumpModelVariantEnums.DGP)
            {
                // Diagnostics device is installed under LM Pump using physical location, but has no virtual location.
                // In the Run File physical region is stored, so that Intelligent Output can put this test onto COA in right region.
                // (Otherwise Intelligent Output searches for test in left and then for right region only.)
                physRegionName = (this.m_FlowIdx == 1) ? "Left" : "Right";
            }

            // For pump types other than DGP the region name stays empty.
            DDK.Diagnostics.AddStartInformation(m_DriverInfo.Main.SerialNumberModule, physRegionName, this.RunningDiagnosticsCommand);
            this.m_prop_Diagnostics_Progress.Property.Update(0);   // Progress = 0
            string commandString = string.Format(@"Flow{0:d}.Diagnostics.Tightness={1},{2}",
                m_FlowIdx,
                comment,
                currentUser);
            m_CommLink.TaskSend(new VanquishCommPackage(commandString, On_Send_Basic_Tightness_Run_Callback));
        }

        /// <summary>
        /// In pre-execution the override is allowed only if the stored result is Failed and the
        /// user may override. Any other result, including none, is rejected with its name, or with
        /// a blank name when none is stored.
        /// </summary>
        void On_Basic_Tightness_Test_Override_Failure_PreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext.IsPreExecCheck)
            {
                if (m_prop_Basic_Tightness_Test_Result.Property.Value == (int)Result.Failed)
                {
                    if (!args.RunContext.UserInfo.MayOverrideFailedDiagnostics)
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Missing_Privilege_To_Override_Result);
                    }
                }
                else
                {
                    string resultAsString = string.Empty;
                    if (m_prop_Basic_Tightness_Test_Result.Property.Value != null)
                    {
                        // Concatenating with the empty string turns the DDK enum value into its
                        // name.
                        resultAsString = resultAsString + (Mivotor.Chromeleon.DDK.DiagnosticsV2.Result)m_prop_Basic_Tightness_Test_Result.Property.Value.Value;
                    }
                    string msg = string.Format(Resources.Err_Cannot_Override_Basic_Tightness_Test_Result, resultAsString);
                    m_DDKDevice.AuditMessage(AuditLevel.Error, msg);
                }
            }
        }

        /// <summary>
        /// Sends FlowN.Diagnostics.Tightness.OverrideFailure with the encoded comment and user. The
        /// Result property changes only later, in the callback on success.
        /// </summary>
        void On_Basic_Tightness_Test_Override_Failure(CommandEventArgs args)
        {
            string currentUser = GetCurrentUserName(args);
            string comment = GetTestComment(args, this.m_cmd_Basic_Tightness_Test_OverrideFailure_Comment);

            string commandString = string.Format(@"Flow{0:d}.Diagnostics.Tightness.OverrideFailure={1},{2}",
                m_FlowIdx,
                comment,
                currentUser);
            m_CommLink.TaskSend(new VanquishCommPackage(commandString, On_Send_Basic_Tightness_OverrideFailure_Callback));
            m_DDKDevice.AuditMessage(AuditLevel.Message, Resources.MessageBasicTightnessTestStarted);
        }

        /// <summary>
        /// Handles the device's answers to the start command. Success ends the run normally,
        /// Finished only sets IsBusy, and Error writes the parsed device message and then stops the
        /// run in one of two ways chosen by IsBusy.
        /// </summary>
        private void On_Send_Basic_Tightness_Run_Callback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Message, Resources.MessageBasicTightnessTestDone);
                this.EndBasicTightnessTest();
            }
            else if (cmd.Result == ECommunicationResults.Finished)
            {
                IsBusy = true;
            }
            else if (cmd.Result == ECommunicationResults.Error)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_DriverInfo.Main, cmd.Response);
                // Without IsBusy, the run is stopped with the unknown result and the running
                // command cleared, but nothing is logged. With IsBusy, the full
                // EndBasicTightnessTest path runs and reports the stored result.
                if (!IsBusy)
                {
                    // was not aborted and DDK.Diagnostics.Stop must be called, otherwise the next test will fail
                    DDK.Diagnostics.Stop(DiagnosticsResultUnknown, this.RunningDiagnosticsCommand);
                    this.RunningDiagnosticsCommand = null;
                }
                else
                {
                    this.EndBasicTightnessTest();
                }
            }
        }

        /// <summary>
        /// Only Success sets FailureOverridden and logs it. An Error writes the parsed device
        /// message and leaves the result unchanged.
        /// </summary>
        private void On_Send_Basic_Tightness_OverrideFailure_Callback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Message, Resources.MessageBasicTightnessTestOverridden);
                this.m_prop_Basic_Tightness_Test_Result.Property.Update((int)Result.FailureOverridden);
                this.m_prop_Basic_Tightness_Test_Result.Property.LogValue();
            }
            else if (cmd.Result == ECommunicationResults.Error)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_DriverInfo.Main, cmd.Response);
            }
        }

        private void On_Diagnostics_InterlinkInfo(CommandEventArgs e)
        {
            // Unlike the configuration check and the abort below, this text carries no flow index.
            m_CommLink.TaskSend(new VanquishCommPackage("Interlink.Info=1"));
        }

        private void On_Diagnostics_InterlinkConfigurationCheck(CommandEventArgs e)
        {
            m_CommLink.TaskSend(new VanquishCommPackage(string.Format(@"Flow{0:d}.Interlink.ConfigurationCheck", m_FlowIdx)));
        }

        /// <summary>
        /// Sends the device abort only. It does not change Result, Last_Execution or the running
        /// state, which AbortBasicTightnessTest does on the disconnect path.
        /// </summary>
        private void On_Diagnostics_Abort(CommandEventArgs e)
        {
            m_CommLink.TaskSend(new VanquishCommPackage(string.Format(@"Flow{0:d}.Diagnostics.Abort", m_FlowIdx)));
        }

        /// <summary>
        /// Attached to every test parameter property. During a run it raises an error audit naming
        /// the property, so the change fails its preflight.
        /// </summary>
        private void OnPreflightSetDiagnosticProperty(SetPropertyEventArgs args)
        {
            if (TightnessTestInProgress)
            {
                DDKDevice.AuditMessage(AuditLevel.Error, String.Format(Resources.Pf_Error_CannotSetDiagnosticPropertyDuringTest, args.Property.Name));
            }
        }

        /// <summary>
        /// The new solvent's availability is stored in a dictionary. Variable availability is used while a test is running.
        /// </summary>
        public void SolventAvailabilityChanged(SolventInformation solvent)
        {
            // Keyed by the solvent's Index, so a newer report for the same index replaces the
            // older one. The lock is the same one Check_SolventErrorLimit takes.
            lock (m_solvents)
            {
                m_solvents[solvent.Index] = solvent;
            }
        }

        /// <summary>
        /// Lists the user names of solvents that have both IsErrorLevelReached and SlmModeActive
        /// and are either the test solvent or currently used, joined by the And delimiter. Waste is
        /// added when the key -1 entry has both flags. With test solvent 0, flagged entries A at
        /// key 0 and B at key 2 in use, and key -1 flagged, the result is A, and, B, and, Waste.
        /// </summary>
        private string Check_SolventErrorLimit(int solventForTest)
        {
            string commaOrAndDelimiter = string.Empty;
            string formattedCompleteSolventName = string.Empty;
            bool isSlm = false;
            lock (m_solvents)
            {
                foreach (KeyValuePair<int, SolventInformation> current in m_solvents)
                {
                    // Key -1 holds no solvent. It only sets isSlm and is never added by name.
                    if (current.Key == -1)
                    {
                        isSlm = current.Value.IsErrorLevelReached && current.Value.SlmModeActive;
                        continue;
                    }

                    if ((current.Key != solventForTest) && (!current.Value.IsCurrentlyUsed))
                    {
                        continue;
                    }

                    if (!current.Value.IsErrorLevelReached)
                    {
                        continue;
                    }

                    if (!current.Value.SlmModeActive)
                    {
                        continue;
                    }

                    // Names appear in the dictionary's enumeration order, with the And delimiter
                    // between each pair.
                    formattedCompleteSolventName = formattedCompleteSolventName + commaOrAndDelimiter;
                    formattedCompleteSolventName = formattedCompleteSolventName + current.Value.UserName;
                    commaOrAndDelimiter = Resources.DelimiterAnd;
                }
            }

            // Waste always comes last and is preceded by the delimiter only if a name was already
            // added.
            if (isSlm)
            {
                formattedCompleteSolventName = formattedCompleteSolventName + commaOrAndDelimiter;
                formattedCompleteSolventName = formattedCompleteSolventName + Resources.Waste;
            }

            return formattedCompleteSolventName;
        }
    }
}
