/*
 * Builds one wellness device per pump flow on the owner's instrument and keeps its
 * predictive-maintenance symbols in step with the firmware. Init must run first. It creates the
 * device, an inline-filter or mixer volume counter, and a lubrication interval for non-Horizon
 * pumps. It also adds a self-test command with a pass flag, and proportioning-valve cycle counters
 * when the pump type is neither HPG nor Isocratic and the flow unit is the HPG variant.
 * OnStatusChange passes each incoming status package to the valve counters, the two structs and
 * the "Operational" flag. The self-test command sends a firmware request, and its callback sets
 * the pass flag and running flag that the preflight handlers check.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;

using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump
{
    class Pump4000_ModuleWellnessFlowDevice : IVanquish_Module
    {
        #region private members
        /// <summary>
        /// Set by Init through an "as" cast, so it is null if the given driver info is not a pump
        /// driver info. The DDK, MainDDKDevice and Cfg properties return null until then.
        /// </summary>
        private IVanquishPump_DriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;

        private IDevice m_DDKMainWellnessDevice;
        private IDevice m_owner;

        /// <summary>
        /// Prefix put before every firmware symbol this flow uses, such as "Flow1.TotalVolume". It
        /// is built once in the constructor.
        /// </summary>
        private string m_flowIndexStr;

        /// <summary>
        /// True from the moment the self-test command runs until a response other than Busy
        /// arrives. Connect clears it.
        /// </summary>
        private bool m_bSelftestRunning;

        /// <summary>
        /// Holds only the valve cycle counters that were created; OnStatusChange walks it for every
        /// status package.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;

        private ICommand m_cmd_Selftest;
        private IIntProperty m_prop_SelfTestPassed;

        private EFlowHandlerType m_flowUnitType;

        /// <summary>
        /// Sized 3 for DGP pumps and 4 otherwise, but the entries stay null unless the
        /// valve-counter condition in Init holds, so every reader must null-check them.
        /// </summary>
        private Vanquish_PropertyInt[] m_prop_PropValveCounts;

        private VanquishModule_LimitStruct m_inlineFilterStruct;
        private VanquishModule_IntervalStruct m_lubricationLimitStruct;
        #endregion

        #region private properties
        private IDDK DDK
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDK;
            }
        }

        private IDevice MainDDKDevice
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDKMainDevice;
            }
        }

        private VanquishPump_ConfigurationParser Cfg
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.Cfg;
            }
        }
        #endregion

        /// <summary>
        /// Only stores the flow prefix and unit type; nothing is created until Init is called.
        /// </summary>
        internal Pump4000_ModuleWellnessFlowDevice(int flowIdx, EFlowHandlerType flowUnitType)
        {
            // {0:d1} writes the index with at least one digit: index 2 gives "Flow2." and index 12
            // gives "Flow12.".
            m_flowIndexStr = string.Format("Flow{0:d1}.", flowIdx);
            m_flowUnitType = flowUnitType;
        }

        #region public functions
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = (driverInfo as IVanquishPump_DriverInfo);
            m_CommLink = commLink;
            m_owner = owner;

            UnitConversion unitConv = new UnitConversion();

            m_ParameterQueue = new Queue<IVanquish_Property>();

            // Unlike the main wellness device, this one is created on the owner's instrument map
            // and is named after the owner, for example "Pump_Wellness" for an owner named "Pump".
            m_DDKMainWellnessDevice = DDK.CreateDeviceOnInstrument(m_owner.Name + "_Wellness", Properties.Resources.HID_FlowUnitWellnessDevice, owner.InstrumentMap);
            m_DDKMainWellnessDevice.SetOwner(owner);
            m_DDKMainWellnessDevice.AuditLevel = AuditLevel.Predictive;

            // An inline pump line picks the inline-filter wording and wear part; any other line
            // uses the mixer wording for the same counter.
            bool isInlineFilter = m_DriverInfo.Cfg.PumpLine == VPUMP_Line.Inline;

            PerformanceCounterConfig counterCfg = new PerformanceCounterConfig();
            counterCfg.wearPart = isInlineFilter ? Properties.Resources.WearPart_InlineFilter : Properties.Resources.WearPart_Mixer;
            // Only the display names, help texts and wear part switch between filter and mixer.
            // The internal names keep the "InlineFilter" form in both cases, and the counter
            // always checks this flow's TotalVolume symbol.
            counterCfg.checkedPropertyInternalName = m_flowIndexStr + "TotalVolume";
            counterCfg.factor = 1000.0;
            counterCfg.lastDateHelp = Properties.Resources.HID_LastChange;
            counterCfg.lastDateName = isInlineFilter ? "InlineFilterChangeDate" : "MixerChangeDate";
            counterCfg.resetCmdHelp = isInlineFilter ? Properties.Resources.HID_cmd_InlineFilterChanged : Properties.Resources.HID_cmd_MixerChanged;
            counterCfg.resetCmdInternalName = m_flowIndexStr + "InlineFilterChanged";
            counterCfg.resetCmdName = isInlineFilter ? "InlineFilterChanged" : "MixerChanged";
            counterCfg.structHelp = isInlineFilter ? Properties.Resources.HID_InlineFritVolume : Properties.Resources.HID_MixerVolume;
            counterCfg.structInternalName = m_flowIndexStr + "InlineFilter";
            counterCfg.structName = isInlineFilter ? "InlineFilterWorkload" : "MixerWorkload";
            counterCfg.type = PredPerfCounterType.WarnAndError;

            // Limits for the volume counter are 0 to 100000 with three decimals, shown in ml.
            ITypeDouble workLoadLimitType = DDK.CreateDouble(0.0, 100000.0, 3);
            workLoadLimitType.Unit = unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volume_ml);
            m_inlineFilterStruct = new VanquishModule_LimitStruct(counterCfg, AuditLevel.Predictive, workLoadLimitType);
            if (m_inlineFilterStruct != null)
            {
                m_inlineFilterStruct.Init(driverInfo, commLink, m_DDKMainWellnessDevice);
            }

            // Horizon pumps get no lubrication interval, so m_lubricationLimitStruct stays null
            // and OnStatusChange skips it.
            if (!m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                // Limits run from 0 to 3650 whole days. The factor 86400 is the number of seconds
                // in a day, which matches the Seconds_Day unit.
                ITypeDouble lubLimitType = DDK.CreateDouble(0.0, 3650.0, 0);
                lubLimitType.Unit = unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Seconds_Day);

                PerformanceIntervalConfig lubCfg = new PerformanceIntervalConfig();
                lubCfg.serviceIdentifier = Properties.Resources.WearPart_Lubrication;
                lubCfg.factor = 86400.0;
                // The reset command fields are left empty and canUpdateLimits is false, unlike the
                // qualification and service intervals of the main wellness device.
                lubCfg.resetCmdHelp = string.Empty;
                lubCfg.resetCmdInternalName = string.Empty;
                lubCfg.resetCmdName = string.Empty;
                lubCfg.structHelp = Properties.Resources.HID_LastLubrication;
                lubCfg.structInternalName = m_flowIndexStr + "CamTrackLubrication";
                lubCfg.structName = "LastLubrication";
                lubCfg.canUpdateLimits = false;
                lubCfg.additionalMessage = Properties.Resources.Warn_LubricationOverdue_PleasePurge;

                m_lubricationLimitStruct = new VanquishModule_IntervalStruct(lubCfg, AuditLevel.Predictive, lubLimitType);
                // HasGrace is set before Init so that Init already sees it.
                m_lubricationLimitStruct.HasGrace = true;
                if (m_lubricationLimitStruct != null)
                {
                    m_lubricationLimitStruct.Init(driverInfo, commLink, m_DDKMainWellnessDevice);
                }
            }

            // Two handlers cooperate here: the preflight handler raises an error while a test is
            // running, and the command handler sends the firmware request.
            m_cmd_Selftest = m_DDKMainWellnessDevice.CreateCommand("SelfTest", Properties.Resources.HID_SelfTest);
            m_cmd_Selftest.AuditLevel = AuditLevel.Predictive;
            m_cmd_Selftest.OnPreflightCommand += m_cmd_Selftest_OnPreflightCommand;
            m_cmd_Selftest.OnCommand += m_cmd_Selftest_OnCommand;

            m_prop_SelfTestPassed = m_DDKMainWellnessDevice.CreateBooleanProperty("SelfTestPassed", Properties.Resources.HID_SelfTestPassed, "No", "Yes");
            m_prop_SelfTestPassed.AuditLevel = AuditLevel.Predictive;
            // The flag starts as passed (1), so ReadyForInject allows injection until the firmware
            // reports otherwise.
            m_prop_SelfTestPassed.Update(1);

            int numProportioningValves;
            // DGP pumps get three counters (valves A to C); every other type gets four (A to D).
            numProportioningValves = ((m_DriverInfo.PumpType == PumpModelVariantEnums.DGP) ? 3 : 4);
            m_prop_PropValveCounts = new Vanquish_PropertyInt[numProportioningValves];

            if (m_DriverInfo.PumpType != PumpModelVariantEnums.HPG &&
                m_DriverInfo.PumpType != PumpModelVariantEnums.Isocratic &&
                m_flowUnitType == EFlowHandlerType.HPGVariant)
            {
                for (int i = 0; i < numProportioningValves; i++)
                {
                    // Display names count up from 'A', for example "ProportioningValve_B_Cycles"
                    // for i = 1. The range tops out at int.MaxValue - 2.
                    m_prop_PropValveCounts[i] = new Vanquish_PropertyInt(DDK, m_DDKMainWellnessDevice, string.Format("ProportioningValve_{0}_Cycles", (char)('A' + i)), Properties.Resources.HID_PropValveCycles, AuditLevel.Predictive, 0, int.MaxValue - 2, "");
                    if (m_prop_PropValveCounts[i] != null)
                    {
                        // Each counter is bound to a firmware symbol such as "Flow1.CounterValveA"
                        // and queued, so status packages can update it.
                        m_prop_PropValveCounts[i].InitSymbol(commLink, string.Format("{0}CounterValve{1}", m_flowIndexStr, (char)('A' + i)), true);
                        m_ParameterQueue.Enqueue(m_prop_PropValveCounts[i]);
                    }
                }
            }

            m_DDKMainWellnessDevice.OnPreflightEnd += OnPreflightEnd;
        }

        /// <summary>
        /// Clearing the running flag here means a flag left over from before the connection no
        /// longer makes the preflight check fail.
        /// </summary>
        public bool Connect()
        {
            m_bSelftestRunning = false;
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// Returns false only when the self-test flag holds 0. A missing property or an unset value
        /// counts as ready.
        /// </summary>
        public bool ReadyForInject()
        {
            if (m_prop_SelfTestPassed != null)
            {
                if (m_prop_SelfTestPassed.Value != null)
                {
                    return m_prop_SelfTestPassed.Value.Value != 0;
                }
            }
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        /// <summary>
        /// Returns the driver's main device, not the per-flow wellness device that Init creates.
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return MainDDKDevice;
            }
        }

        /// <summary>
        /// Valve counters are updated first, then the filter/mixer and lubrication structs. Last
        /// comes the "Operational" status, which overwrites the self-test flag.
        /// </summary>
        public void OnStatusChange(VanquishCommPackage package)
        {
            foreach (IVanquish_Property parameter in m_ParameterQueue)
            {
                if (parameter != null)
                {
                    parameter.UpdateParameter(package);
                }
            }

            if (m_inlineFilterStruct != null)
            {
                m_inlineFilterStruct.OnStatusChange(package);
            }

            if (m_lubricationLimitStruct != null)
            {
                m_lubricationLimitStruct.OnStatusChange(package);
            }

            if (package.IsStatusFromProperty(m_flowIndexStr + "Operational"))
            {
                // A response that does not parse to an int leaves the flag unchanged.
                int? val = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                if (val != null)
                {
                    m_prop_SelfTestPassed.Update(val);
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
            // nothing needed here
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }
        #endregion

        #region private functions
        /// <summary>
        /// Adds a preflight error only when all three hold: the self-test flag is 0, the run
        /// context is a ready check, and it is a sample.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if (m_prop_SelfTestPassed != null)
            {
                if (m_prop_SelfTestPassed.Value != null)
                {
                    if (
                        (m_prop_SelfTestPassed.Value.Value == 0) &&
                        (args.RunContext.IsReadyCheck) &&
                        (args.RunContext.IsSample))
                    {
                        m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Properties.Resources.PF_Err_Selftest_Failed);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects starting another self-test during a ready check while one is still marked as
        /// running.
        /// </summary>
        private void m_cmd_Selftest_OnPreflightCommand(CommandEventArgs args)
        {
            if (m_bSelftestRunning)
            {
                if (args.RunContext.IsReadyCheck)
                {
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Properties.Resources.PF_Err_SelftestRunning);
                }
            }
        }

        private void m_cmd_Selftest_OnCommand(CommandEventArgs args)
        {
            // The flag is set before sending, so a second command's preflight already sees the
            // test as running.
            m_bSelftestRunning = true;
            m_CommLink.TaskSend(new VanquishCommPackage(m_flowIndexStr + "Selftest=", OnSelfTestResponse));
        }

        /// <summary>
        /// Busy means the test is under way, so the flag drops to 0 and the running state is kept.
        /// Ok sets the flag to 1; Error parses and writes the firmware error text. Every result
        /// except Busy clears the running state.
        /// </summary>
        public void OnSelfTestResponse(VanquishCommPackage package)
        {
            switch (package.Result)
            {
                case ECommunicationResults.Busy:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.NormalOperation, Properties.Resources.InitSelfTest);
                    m_prop_SelfTestPassed.Update(0);
                    break;
                case ECommunicationResults.Ok:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.NormalOperation, Properties.Resources.SelfTestPassed);
                    m_prop_SelfTestPassed.Update(1);
                    m_bSelftestRunning = false;
                    break;
                case ECommunicationResults.Error:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Properties.Resources.SelfTestError);
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                    m_prop_SelfTestPassed.Update(0);
                    m_bSelftestRunning = false;
                    break;
                default:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Properties.Resources.SelfTestError);
                    m_prop_SelfTestPassed.Update(0);
                    m_bSelftestRunning = false;
                    break;
            }
        }

        /// <summary>
        /// Sets each created valve counter's local property back to 0. Nothing is sent over
        /// m_CommLink here, and the null entries of non-gradient configurations are skipped.
        /// </summary>
        internal void OnResetPropValves()
        {
            if (m_prop_PropValveCounts != null)
            {
                foreach (Vanquish_PropertyInt valveCount in m_prop_PropValveCounts)
                {
                    if ((valveCount != null) && (valveCount.Property != null))
                    {
                        valveCount.Property.Update(0);
                    }
                }
            }
        }
        #endregion
    }
}
