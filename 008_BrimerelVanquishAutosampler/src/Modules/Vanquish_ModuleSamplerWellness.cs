/*
 * Exposes one sampler injection unit's maintenance data and metering-head handling as a child DDK
 * device. Init must run first: it builds the device, adds two needle wear counters and a
 * metering-head change interval as sub-modules, and creates read-only counter properties that are
 * filled from instrument status. Init also creates the dock, undock and service-position commands.
 * OnStatusChange passes each status package to the first matching queued property, tracks the idle
 * volume, and derives the published head status from the metering position while the internal
 * state is Unknown. Command callbacks move the internal piston state through its prepare and final
 * values and mirror it to the MeteringHeadStatus property. ReadyForInject reads that property,
 * while the preflight handlers check the internal state.
 */
using System.Collections.Generic;
using Brimerel.Vanquish.Utils;
using CmHelpers;
using Brimerel.Vanquish.Autosampler.Properties;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    /// Serves as both a module with child sub-modules and a ready-state source whose only not-ready
    /// reason is an undocked metering head.
    /// </summary>
    class Vanquish_ModuleSamplerWellness: IVanquish_ModReadyCause, IVanquish_Module
    {
        #region private constants
        /// <summary>
        /// These names are used as DDK symbol names, and also, with the m_internalUSBId prefix
        /// added, as instrument property names, for example "Sampler.NeedleSeatCounter" for unit 1.
        /// </summary>
        private const string _SYM_NeedleSeatCounter = "NeedleSeatCounter";
        private const string _SYM_NeedleSeatChanged = "NeedleSeatChanged";
        private const string _SYM_NeedleSeatChangeDate = "NeedleSeatChangeDate";
        private const string _SYM_NeedleMovements = "NeedleMovements";
        private const string _SYM_NeedleChanged = "NeedleChanged";
        private const string _SYM_NeedleChangeDate = "NeedleChangeDate";
        private const string _SYM_HorizontalDriveMovements = "HorizontalDriveMovements";
        private const string _SYM_NeedleDriveMovements = "NeedleDriveMovements";
        private const string _SYM_MeteringDriveMovements = "MeteringDriveMovements";
        private const string _SYM_InjectValveSwitches = "InjectValveSwitches";
        private const string _SYM_TotalInjections = "TotalInjections";
        private const string _SYM_NeedleObstructions = "NeedleObstructions";
        private const string _SYM_WashPumpHours = "WashPumpHours";
        #endregion private constants

        #region private member variables
        private IVanquishSampler_DriverInfo m_DriverInfo;
        private IDevice m_DDKDevice;
        private IVanquish_CommunicationLink m_CommLink;
        /// <summary>
        /// Filled by AttachVanquishProperty during Init and only iterated in OnStatusChange; it is
        /// empty until Init has run.
        /// </summary>
        private readonly Queue<IVanquish_Property> m_PropertyQueue;
        private readonly List<IVanquish_Module> m_subModules;

        /// <summary>
        /// Selects the instrument symbol prefix and the valve number used for the valve switch
        /// counter.
        /// </summary>
        private int m_injectionUnitNumber;
        /// <summary>
        /// Prefix placed in front of every sampler-side instrument symbol this module sends or
        /// matches.
        /// </summary>
        private readonly string m_internalUSBId;
        /// <summary>
        /// OnStatusChange never assigns this field. Only Connect, Disconnect and the dock and
        /// undock callbacks do, so while it stays Unknown the published property follows
        /// MeteringPos status reports.
        /// </summary>
        private MeteringHeadStatus m_internalPistonStatus;
        /// <summary>
        /// Set and cleared only by the sequence start and end events. The manual head-exchange
        /// preflight refuses to run while it is true.
        /// </summary>
        private bool m_bSequenceRunning;
        private readonly IVanquishSampler_InjectionUnit m_samplerDevice;
        /// <summary>
        /// Holds the last parsed IdleVol status. Disconnect clears it but Connect does not.
        /// </summary>
        private int? m_currentIdleVolume;
        #endregion private member variables

        private ICommand m_cmd_MoveToChangePosition;
        private ICommand m_cmd_MoveToOperationPosition;
        /// <summary>
        /// Published head state. Its integer values are the MeteringHeadStatus members, and 0xFF
        /// equals Unknown.
        /// </summary>
        private IIntProperty m_prop_MeteringHeadState;

        private VanquishModule_LimitStruct m_limitNeedleSeatCounter;
        private VanquishModule_LimitStruct m_limitNeedleMovements;
        private VanquishModule_IntervalStruct m_meteringHeadChangeStruct;
        private ICommand m_cmd_ToggleServicePosition;

        #region constructor
        /// <summary>
        /// Only stores the arguments and creates empty collections. The DDK objects are created
        /// later in Init.
        /// </summary>
        public Vanquish_ModuleSamplerWellness(int injectionUnitNumber, IVanquishSampler_InjectionUnit samplerDev)
        {
            m_injectionUnitNumber = injectionUnitNumber;
            m_samplerDevice = samplerDev;

            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_subModules = new List<IVanquish_Module>();
            // Unit 1 gives "Sampler."; every other unit number, not just 2, gives "Sampler2.".
            m_internalUSBId = (injectionUnitNumber == 1) ? "Sampler." : "Sampler2.";
            m_internalPistonStatus = MeteringHeadStatus.Unknown;
            m_currentIdleVolume = null; // null means unknown
        }
        #endregion constructor

        #region IVanquish_Module implementation
        /// <summary>
        /// Returns the live list filled by Init: the needle seat counter, the needle counter and
        /// the metering head interval. It is empty before Init.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                return m_subModules;
            }
        }

        /// <summary>
        /// Always succeeds. It resets the head state and sequence flag but keeps any idle volume
        /// already received.
        /// </summary>
        public bool Connect()
        {
            m_internalPistonStatus = MeteringHeadStatus.Unknown;
            m_bSequenceRunning = false;
            return true;
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        /// <summary>
        /// Always succeeds. It also forgets the idle volume and republishes Unknown. The null check
        /// covers a call made before Init has created the property.
        /// </summary>
        public bool Disconnect()
        {
            m_internalPistonStatus = MeteringHeadStatus.Unknown;
            m_bSequenceRunning = false;
            m_currentIdleVolume = null;
            if (m_prop_MeteringHeadState != null)
            {
                // indicate unknown state
                m_prop_MeteringHeadState.Update(0xFF);
            }
            return true;
        }

        /// <summary>
        /// The driver is expected to be a VanquishSampler_Driver, because VDriver is dereferenced
        /// for every counter attachment below. The event handlers are hooked before the properties
        /// and commands they read are created.
        /// </summary>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;
            m_CommLink = commLink;
            VanquishSampler_Driver VDriver = driver as VanquishSampler_Driver;

            // The child device is named after its owner, for example an owner named "Sampler"
            // yields "Sampler_Wellness".
            m_DDKDevice = driver.DDK.CreateDeviceOnInstrument(owner.Name + "_Wellness", Resources.HID_SamplerWellnessDevice, owner.InstrumentMap);
            m_DDKDevice.SetOwner(owner);
            // Status level combined with the command and calculation application masks. The same
            // expression is reused for every object created here.
            m_DDKDevice.AuditLevel = (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations);
            m_DDKDevice.OnPreflightBroadcast += new BroadcastEventHandler(m_DDKDevice_OnPreflightBroadcast);
            m_DDKDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_DDKDevice_OnBatchPreflightEnd);

            m_DDKDevice.OnSequenceStart += new SequencePreflightEventHandler(m_DDKDevice_OnSequenceStart);
            m_DDKDevice.OnSequenceEnd += new SequencePreflightEventHandler(m_DDKDevice_OnSequenceEnd);


            // define wear counter
            {
                // Needle seat wear counter: it watches the prefixed NeedleSeatCounter property and
                // resets through the prefixed NeedleSeatChanged command.
                PerformanceCounterConfig wearStruct = new PerformanceCounterConfig();
                wearStruct.wearPart = Resources.WearPart_NeedleSeat;
                wearStruct.checkedPropertyInternalName = m_internalUSBId + _SYM_NeedleSeatCounter;
                wearStruct.factor = 1.0;
                wearStruct.lastDateHelp = Resources.HID_LastChange;
                wearStruct.lastDateName = _SYM_NeedleSeatChangeDate;

                wearStruct.resetCmdHelp = Resources.HID_cmd_NeedleSeatChanged;
                wearStruct.resetCmdInternalName = m_internalUSBId + _SYM_NeedleSeatChanged;
                wearStruct.resetCmdName = _SYM_NeedleSeatChanged;
                wearStruct.structHelp = Resources.HID_NeedleSeatCounter;
                wearStruct.structInternalName = m_internalUSBId + "NeedleSeatLimits";
                wearStruct.structName = _SYM_NeedleSeatCounter;
                wearStruct.type = PredPerfCounterType.Count;

                // The limit accepts 0 to 1,000,000,000 with no decimal places.
                ITypeDouble limitType = m_DriverInfo.DDK.CreateDouble(0.0, 1000000000.0, 0);
                m_limitNeedleSeatCounter = new VanquishModule_LimitStruct(wearStruct, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), limitType);
                m_limitNeedleSeatCounter.Init(m_DriverInfo, commLink, m_DDKDevice);
                // Adding it to m_subModules is what makes ChildModules report it.
                m_subModules.Add(m_limitNeedleSeatCounter);
            }


            // define wear counter
            {
                // Needle wear counter, built the same way but driven by the prefixed
                // NeedleMovements property and reset by NeedleChanged.
                PerformanceCounterConfig wearStruct = new PerformanceCounterConfig();
                wearStruct.wearPart = Resources.WearPart_Needle;
                wearStruct.checkedPropertyInternalName = m_internalUSBId + _SYM_NeedleMovements;
                wearStruct.factor = 1.0;
                wearStruct.lastDateHelp = Resources.HID_LastChange;
                wearStruct.lastDateName = _SYM_NeedleChangeDate;

                wearStruct.resetCmdHelp = Resources.HID_cmd_NeedleChanged;
                wearStruct.resetCmdInternalName = m_internalUSBId + _SYM_NeedleChanged;
                wearStruct.resetCmdName = _SYM_NeedleChanged;
                wearStruct.structHelp = Resources.HID_NeedleMovements;
                wearStruct.structInternalName = m_internalUSBId + "NeedleLimits";
                wearStruct.structName = _SYM_NeedleMovements;
                wearStruct.type = PredPerfCounterType.Count;

                ITypeDouble limitType = m_DriverInfo.DDK.CreateDouble(0.0, 1000000000.0, 0);
                m_limitNeedleMovements = new VanquishModule_LimitStruct(wearStruct, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), limitType);
                m_limitNeedleMovements.Init(m_DriverInfo, commLink, m_DDKDevice);
                m_subModules.Add(m_limitNeedleMovements);
            }


            // define interval wearStruct: exchange of metering heads
            {
                // Time-based service interval for the metering head rather than a count. Its
                // limits cannot be changed by the user (canUpdateLimits is false).
                PerformanceIntervalConfig wearStruct = new PerformanceIntervalConfig();
                wearStruct.serviceIdentifier = Resources.WearPart_MeteringHeadChangeDate;
                wearStruct.factor = 1.0 * 24.0 * 60.0 * 60.0; // => days
                wearStruct.resetCmdHelp = Resources.HID_cmd_MeteringHeadExchangeDone;
                // required InternalName, not visible to user, used internally to identify command in GUI
                wearStruct.resetCmdInternalName = m_internalUSBId + "MDHeadChangeDone";
                wearStruct.resetCmdName = "MeteringHeadChanged";

                wearStruct.structHelp = Resources.HID_MeteringHeadChange;
                wearStruct.structInternalName = m_internalUSBId + "MDHeadChange";
                wearStruct.structName = "MeteringHeadChange";
                wearStruct.canUpdateLimits = false;

                // Allows 0 to 3650 days, roughly ten years, in whole days.
                ITypeDouble limitType = driver.DDK.CreateDouble(0.0, 3650, 0);
                limitType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Days);
                m_meteringHeadChangeStruct = new VanquishModule_IntervalStruct(wearStruct, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), limitType);
                // No grace period. An operator entry is recorded and the interval is not treated
                // as a qualification.
                m_meteringHeadChangeStruct.HasGrace = false;
                m_meteringHeadChangeStruct.HasOperator = true;
                m_meteringHeadChangeStruct.IsQualification = false;
                m_meteringHeadChangeStruct.Init(m_DriverInfo, commLink, m_DDKDevice);
                m_subModules.Add(m_meteringHeadChangeStruct);
            }


            // Each counter is a read-only integer from 0 to 1,000,000. It is queued so that
            // OnStatusChange can update it from the matching instrument symbol.
            IIntProperty prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_HorizontalDriveMovements, Resources.HID_HorizontalDriveMovements, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, m_internalUSBId + _SYM_HorizontalDriveMovements);

            prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_NeedleDriveMovements, Resources.HID_NeedleDriveMovements, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, m_internalUSBId + _SYM_NeedleDriveMovements);

            prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_MeteringDriveMovements, Resources.HID_MeteringDriveMovements, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, m_internalUSBId + _SYM_MeteringDriveMovements);

            prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_InjectValveSwitches, Resources.HID_InjectValveSwitches, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            // The valve counter is bound to "Valve1.Switches" or "Valve2.Switches" from the unit
            // number, not to the sampler prefix.
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, "Valve" + m_injectionUnitNumber.ToString() + ".Switches");

            prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_TotalInjections, Resources.HID_TotalInjections, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, m_internalUSBId + _SYM_TotalInjections);

            prop = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, _SYM_NeedleObstructions, Resources.HID_NeedleObstructions, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, false);
            VDriver.AttachVanquishProperty(m_PropertyQueue, prop, m_internalUSBId + _SYM_NeedleObstructions);

            // Wash pump time is shown in hours with three decimals.
            IDoubleProperty dprop = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKDevice, _SYM_WashPumpHours, Resources.HID_WashPumpHours, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), 0, 1000000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Hours), false);
            // Only this attachment passes the extra 3600.0 argument, which pairs the hours unit
            // with 3600 seconds per hour.
            VDriver.AttachVanquishProperty(m_PropertyQueue, dprop, m_internalUSBId + _SYM_WashPumpHours, 3600.0);



            // Dock and undock share one preflight handler, which tells them apart by args.Command.
            m_cmd_MoveToChangePosition = m_DDKDevice.CreateCommand("UndockMeteringHead", Resources.HID_UndockPistons);
            m_cmd_MoveToChangePosition.AuditLevel = (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations);
            m_cmd_MoveToChangePosition.OnCommand += new CommandEventHandler(m_cmd_MoveToChangePosition_OnCommand);
            m_cmd_MoveToChangePosition.OnPreflightCommand += new CommandEventHandler(OnPreflightMoveToCommands);

            m_cmd_MoveToOperationPosition = m_DDKDevice.CreateCommand("DockMeteringHead", Resources.HID_DockPistons);
            m_cmd_MoveToOperationPosition.AuditLevel = (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations);
            m_cmd_MoveToOperationPosition.OnCommand += new CommandEventHandler(m_cmd_MoveToOperationPosition_OnCommand);
            m_cmd_MoveToOperationPosition.OnPreflightCommand += new CommandEventHandler(OnPreflightMoveToCommands);

            // The property's value set comes from the MeteringHeadStatus enum. It starts at 0xFF,
            // which is Unknown, until status or a command reply arrives.
            m_prop_MeteringHeadState = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKDevice, "MeteringHeadStatus", Resources.HID_MeteringHeadState, (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations), typeof(Vanquish_ModuleSamplerWellness.MeteringHeadStatus), false);
            m_prop_MeteringHeadState.Update(0xFF);

            // The service-position toggle gets its own preflight, which only enforces manual use.
            m_cmd_ToggleServicePosition = m_DDKDevice.CreateCommand("ToggleServicePosition", Resources.HID_ToggleServicePosition);
            m_cmd_ToggleServicePosition.AuditLevel = (AuditLevel)(AuditLevel.Status + (int)AuditAppMask.aamCommands + (int)AuditAppMask.aamCalculations);
            m_cmd_ToggleServicePosition.OnCommand += new CommandEventHandler(OnCommandToggleServicePosition);
            m_cmd_ToggleServicePosition.OnPreflightCommand += new CommandEventHandler(OnPreflightToggleServicePosition);



        }


        /// <summary>
        /// Unit 1 gives "Sampler1.Wellness" and any other unit gives "Sampler2.Wellness". This
        /// naming differs from the "Sampler." symbol prefix.
        /// </summary>
        public string ModuleName()
        {
            return (m_injectionUnitNumber == 1) ? "Sampler1.Wellness" : "Sampler2.Wellness";
        }

        /// <summary>
        /// Driver Arch 5.0 functionality: Called whenever the device is unloaded. PortUser has been revoked by
        /// DDK. No ICE methods and no DDK methods which involve non-transactional properties may be called.
        /// Non-transactional data should be kept such that OnRevoked can clean up DDK related UI.     
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
        }




        /// <summary>
        /// Makes three independent checks on each package. The idle volume is stored before the
        /// metering position is evaluated, so a package pair arriving in that order is seen
        /// consistently.
        /// </summary>
        public void OnStatusChange(VanquishCommPackage package)
        {
            // check for detach from property
            foreach (IVanquish_Property prop in m_PropertyQueue)
            {
                // Stops at the first queued property whose symbol matches, so each package updates
                // at most one counter.
                if (package.IsStatusFromProperty(prop.InternalSymbolName))
                {
                    prop.UpdateParameter(package);
                    break;
                }
            }


            // need to keep track of incoming idle volumes to avoid race conditions on startup
            if (package.IsStatusFromProperty(m_internalUSBId + "IdleVol"))
            {
                // A response without a parsable integer sets the value back to null, meaning
                // unknown.
                m_currentIdleVolume = VanquishUtilities.GetIntParameterFromResponse(package.Response);
            }


            // get current piston status, only read status as long as internal state unknown
            if (m_internalPistonStatus == MeteringHeadStatus.Unknown && package.IsStatusFromProperty(m_internalUSBId + "MeteringPos"))
            {
                // Worked cases: MeteringPos 5 gives Operational. MeteringPos 0 with IdleVol 25
                // gives Undocked. MeteringPos 0 with IdleVol 0, or with no IdleVol received yet,
                // gives Operational. An unparsable MeteringPos changes nothing.
                int? newState = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                if (newState.HasValue)
                {
                    if (newState.Value != 0)
                    {
                        m_prop_MeteringHeadState.Update((int)Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Operational);
                    }
                    else
                    {
                        if (m_currentIdleVolume.HasValue && m_currentIdleVolume != 0)
                        {
                            m_prop_MeteringHeadState.Update((int)Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Undocked);
                        }
                        else
                        {
                            m_prop_MeteringHeadState.Update((int)Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Operational);
                        }
                    }
                }
            }
        }


        #endregion IVanquish_Module implementation

        #region IVanquish_ModReadyCause implementation
        /// <summary>
        /// Only a published Undocked state blocks injection. Unknown (0xFF), the two prepare
        /// states, Operational and no value all count as ready.
        /// </summary>
        public bool ReadyForInject()
        {
            if (m_prop_MeteringHeadState.Value.HasValue)
            {
                return m_prop_MeteringHeadState.Value.Value != (int)Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Undocked;
            }
            return true;
        }


        /// <summary>
        /// Mirrors ReadyForInject: the text is non-empty exactly when that method returns false,
        /// and empty otherwise.
        /// </summary>
        public string NotReadyCause
        {
            get
            {
                if (m_prop_MeteringHeadState.Value.HasValue)
                {
                    if (m_prop_MeteringHeadState.Value.Value == (int)Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Undocked)
                    {
                        return "Metering Head Undocked";
                    }
                }
                return "";
            }
        }

        #endregion IVanquish_ModReadyCause  implementation

        #region preflight handlers, common for both units
        /// <summary>
        /// Checks run in a fixed order and the first failure returns. Firmware older than 1.6 (for
        /// example 1.5 or 0.9) gets a warning. If either version part is null, the firmware checks
        /// are skipped.
        /// </summary>
        private void OnPreflightMoveToCommands(CommandEventArgs args)
        {
            if (m_DriverInfo.Main.FirmwareMajorVersion != null && m_DriverInfo.Main.FirmwareMinorVersion != null
                && ((m_DriverInfo.Main.FirmwareMajorVersion < 1)
                    || ((m_DriverInfo.Main.FirmwareMajorVersion == 1) && (m_DriverInfo.Main.FirmwareMinorVersion < 6))
                   )
               )
            {
                m_DDKDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Error_HeadExchange_FirmwareTooOld);
                return; // no more tests !!
            }


            // docking the metering head is not supported by firmware 1.06
            if (args != null && args.Command == m_cmd_MoveToOperationPosition && m_DriverInfo.Main.FirmwareMajorVersion != null && m_DriverInfo.Main.FirmwareMinorVersion != null
            && ((m_DriverInfo.Main.FirmwareMajorVersion == 1)
                && (m_DriverInfo.Main.FirmwareMinorVersion == 6)
               )
           )
            {
                m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_Cant_PerformDock_With_106);
                return; // no more tests !!
            }


            // A manual ready check continues with the busy and idle tests. An automated ready
            // check is rejected outright. Other run contexts pass with no message.
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                // can't query piston positions in this state
                if (m_internalPistonStatus == MeteringHeadStatus.PrepareDocking || m_internalPistonStatus == MeteringHeadStatus.PrepareUndocking)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_Cant_PerformDockCommand_Busy_F, args.Command.Name));
                    return;
                }

                // only allow head exchange while sampler is idle
                if (m_bSequenceRunning || (m_samplerDevice != null && (!m_samplerDevice.SamplerStatus.SamplerIsIdle && !m_samplerDevice.SamplerStatus.SamplerIsUndocked)))
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Error_HeadExchange_NotIdle);
                    return;
                }
            }
            else if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
            {
                // error: may not be used from method
                m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_HeadExchange_NotManual);
                return;
            }

        }


        /// <summary>
        /// A batch is refused when the internal state is PrepareUndocking, Undocked or
        /// PrepareDocking. Operational and Unknown both pass.
        /// </summary>
        private void m_DDKDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // look for messages supposed to be calculated and written in batch context
            if (m_internalPistonStatus != Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Operational && m_internalPistonStatus != Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Unknown)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_Cant_StartQueue_PistonsNotDocked);
            }
        }


        /// <summary>
        /// Sequence start and end only toggle the flag that the manual head-exchange preflight
        /// reads.
        /// </summary>
        private void m_DDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            m_bSequenceRunning = true;
        }

        private void m_DDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_bSequenceRunning = false;
        }


        /// <summary>
        /// Applies the same docked-state rule as the batch check, but only to a manual ready check
        /// of an injection start.
        /// </summary>
        private void m_DDKDevice_OnPreflightBroadcast(BroadcastEventArgs args)
        {
            // Injection starts: injector status is "running"
            if (args != null && args.RunContext.IsReadyCheck && args.RunContext.IsManual && args.Broadcast == Broadcast.InjectionStart)
            {
                if (m_internalPistonStatus != Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Operational && m_internalPistonStatus != Vanquish_ModuleSamplerWellness.MeteringHeadStatus.Unknown)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_Cant_CantInject_PistonsNotDocked);
                }
            }
        }
        #endregion preflight handlers, private, common for both units


        #region command handlers
        /// <summary>
        /// For unit 1 this sends "Sampler.UndockPiston=1". The outcome is handled by the callback
        /// below, not here.
        /// </summary>
        private void m_cmd_MoveToChangePosition_OnCommand(CommandEventArgs args)
        {
            string sUndockHeads = m_internalUSBId + "UndockPiston" + "=1";
            m_CommLink.TaskSend(new VanquishCommPackage(sUndockHeads, new VanquishCommandCallback(m_cmd_ChangePistons_OnCommandCallback)));
        }

        /// <summary>
        /// A ResponseOK reply marks the undock as in progress (PrepareUndocking), Succeeded marks
        /// it Undocked, and errors or any other result set Unknown. Busy handling on the sampler
        /// runs first, whatever the result.
        /// </summary>
        public void m_cmd_ChangePistons_OnCommandCallback(VanquishCommPackage cmd)
        {
            if (m_samplerDevice != null)
            {
                m_samplerDevice.HandleBusyCommands(cmd, "Undock Metering Head");
            }
            switch (cmd.Result)
            {
                case ECommunicationResults.ECR_Succeeded:
                    m_DDKDevice.AuditMessage(AuditLevel.Status, AuditMessages.Message_UndockPistonsComplete);
                    m_internalPistonStatus = MeteringHeadStatus.Undocked;
                    break;

                // Both error kinds have their response parsed into a message before the state is
                // reset to Unknown.
                case ECommunicationResults.ECR_ReceivedError:
                case ECommunicationResults.ECR_ReceivedErrorMessage:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    m_internalPistonStatus = MeteringHeadStatus.Unknown;
                    break;

                case ECommunicationResults.ECR_ResponseOK:
                    m_DDKDevice.AuditMessage(AuditLevel.Status, AuditMessages.Message_UndockingPistons);
                    m_internalPistonStatus = MeteringHeadStatus.PrepareUndocking;
                    break;

                default:
                    m_internalPistonStatus = MeteringHeadStatus.Unknown;
                    break;
            }
            // The published property is always overwritten with the new internal state, so a
            // failure publishes 0xFF.
            m_prop_MeteringHeadState.Update((int)m_internalPistonStatus);
        }


        /// <summary>
        /// Docking sends the same symbol with value 0, for example "Sampler.UndockPiston=0" for
        /// unit 1.
        /// </summary>
        private void m_cmd_MoveToOperationPosition_OnCommand(CommandEventArgs args)
        {
            string sDockHeads = m_internalUSBId + "UndockPiston" + "=0";
            m_CommLink.TaskSend(new VanquishCommPackage(sDockHeads, new VanquishCommandCallback(m_cmd_PistonsChanged_OnCommandCallback)));
        }

        /// <summary>
        /// Follows the undock callback in reverse: ResponseOK gives PrepareDocking and Succeeded
        /// gives Operational.
        /// </summary>
        public void m_cmd_PistonsChanged_OnCommandCallback(VanquishCommPackage cmd)
        {
            if (m_samplerDevice != null)
            {
                m_samplerDevice.HandleBusyCommands(cmd, "Dock Metering Head");
            }
            switch (cmd.Result)
            {
                case ECommunicationResults.ECR_Succeeded:
                    m_internalPistonStatus = MeteringHeadStatus.Operational;
                    m_DDKDevice.AuditMessage(AuditLevel.Status, AuditMessages.Message_DockPistonsComplete);
                    break;

                // Unlike the undock callback, ECR_ReceivedErrorMessage is not listed here. It
                // takes the default branch, which sets Unknown without parsing a message.
                case ECommunicationResults.ECR_ReceivedError:
                    m_internalPistonStatus = MeteringHeadStatus.Unknown;
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
                case ECommunicationResults.ECR_ResponseOK:
                    m_internalPistonStatus = MeteringHeadStatus.PrepareDocking;
                    m_DDKDevice.AuditMessage(AuditLevel.Status, AuditMessages.Message_DockingPistons);
                    break;

                default:
                    m_internalPistonStatus = MeteringHeadStatus.Unknown;
                    break;
            }
            m_prop_MeteringHeadState.Update((int)m_internalPistonStatus);
        }

        /// <summary>
        /// Rejects only automated ready checks. There is no firmware, busy or idle test for this
        /// command.
        /// </summary>
        private void OnPreflightToggleServicePosition(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_OnlyManual_F, m_cmd_ToggleServicePosition.Name));
            }
        }

        private void OnCommandToggleServicePosition(CommandEventArgs args)
        {
            // Sends the prefixed ServiceKey symbol with no value assignment.
            string toggleCmd = m_internalUSBId + "ServiceKey";
            m_CommLink.TaskSend(new VanquishCommPackage(toggleCmd, new VanquishCommandCallback(ToggleServicePosition_OnCommandCallback)));
        }

        /// <summary>
        /// Only ECR_ReceivedError produces output. Every other result is ignored and no state is
        /// changed.
        /// </summary>
        private void ToggleServicePosition_OnCommandCallback(VanquishCommPackage cmd)
        {
            switch (cmd.Result)
            {
                case ECommunicationResults.ECR_ReceivedError:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }
        #endregion command handlers


        #region private types
        /// <summary>
        /// Values are Operational 0, PrepareUndocking 1, Undocked 2, PrepareDocking 3 and Unknown
        /// 255. They are published unchanged through the integer property, which is why the 0xFF
        /// literals elsewhere mean Unknown.
        /// </summary>
        private enum MeteringHeadStatus
        {
            Operational,
            PrepareUndocking,
            Undocked,
            PrepareDocking,
            Unknown = 0xFF,
        }
        #endregion private types
    }
}
