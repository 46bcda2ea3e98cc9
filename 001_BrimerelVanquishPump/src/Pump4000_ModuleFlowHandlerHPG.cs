/*
 * Runs one flow channel of the pump: Init creates the channel's device symbols and child modules,
 * Connect matches them to the firmware, and OnStatusChange keeps them current from firmware status
 * messages. Flow, composition, selector and ramp setpoints are not sent when they arrive. Their
 * handlers store them as this-step ramp segments and raise m_bRampTransactionRequired. The
 * device's sync handler then sends them in one BeginTxn…Commit transaction. The flow mode
 * (running, stopped, held, purging) is tracked in m_nominalFlowMode and changed by run-clock
 * broadcasts, the MotorOn and Purge symbols, and firmware mode reports. Preflight handlers keep
 * per-run state in the run context and use it for pressure-limit, footprint, curve and SmartStroke
 * audit messages; child modules for diagnostics, pressure and locking receive the same connect,
 * status and revoke calls and feed the ready state.
 */
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Xml;
using CmHelpers;
using Brimerel.Vanquish.Pump.Helper_Classes;
using Brimerel.Vanquish.Pump.Modules;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Modules;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// One flow channel, identified by m_FlowIdx, with up to six solvents split over two selector
    /// sides. Even solvent indices belong to side A and odd ones to side B, so solvent index 3 is
    /// channel 2 of side B. The flow handler has one component per side, and status handling keeps
    /// component 0 at 100 minus component 1.
    /// </summary>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The idea of the class is to save the allocated ressource. Its necesary to break debugging, too.")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "COM class is available through marshal and itď¸’s not necessary to implement in this connection.")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "COM class is available through marshal and it is not necessary to implement in this connection.")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "CHROM-9210: VMSN-3915: Driver review issues reported by code analysis tool fxcop, confirmed by Brimerel-K. Based on G1600-420 code.")]
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedMember.Global
    internal class Pump4000_ModuleFlowHandlerHPG : IVanquishPump_FlowHandlerModule, IVanquish_Module, IVanquish_ModReadyCause
    {
        #region Fields

        /// <summary>
        /// The flow handler created in Init on the pump device; it is null before Init has run.
        /// </summary>
        public IFlowHandler FlowHandler
        {
            get
            {
                return m_FlowHandler;
            }
        }

        /// <summary>
        /// The ramp handler built in Init also serves as this channel's eluent-consumption
        /// calculator; it is null before Init.
        /// </summary>
        public IEluentConsumptionCalculation MyEluentConsumptionHandler
        {
            get { return m_hpgRampHandler; }
        }

        public EFlowHandlerType FlowHandlerType
        {
            get
            {
                return EFlowHandlerType.Normal;
            }
        }

        /// <summary>
        /// Yields the diagnostics device as the single consumer. That item is null before Init, or
        /// when the pump device could not be created.
        /// </summary>
        public IEnumerable<ISolventInformationConsumer> SolventInformationConsumers
        {
            get
            {
                yield return m_diagnosticsDevice;
            }
        }

        /// <summary>
        /// Passes through the diagnostics device's DDK device, or null when there is no diagnostics
        /// device.
        /// </summary>
        public IDevice DiagnosticsDDKDevice
        {
            get
            {
                return null != m_diagnosticsDevice ? m_diagnosticsDevice.DDKDevice : null;
            }
        }

        /// <summary>
        /// Stores the driver, the configured internal name and the flow index, and reads the
        /// solvent count from configuration. No device symbols exist until Init runs.
        /// </summary>
        internal Pump4000_ModuleFlowHandlerHPG(VanquishPump_Driver driver, string intPumpName, int flowIdx)
        {
            m_Driver = driver;

            m_CfgFlowUnitInternalName = intPumpName;
            m_NumberOfSolvents = m_Driver.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName);
            m_FlowIdx = flowIdx;
            m_bFlowStopped = false;
            m_bFlowHolded = false;
            m_flowUnitConverter = new UnitConversion();

            // Both ramp-segment arrays hold one entry per selector side, with index 0 for A and
            // index 1 for B.
            m_thisTimeStep_ComponentRampSegment = new RampSegment[2];

            m_currentComponentRampSegment = new RampSegment[2];

            // Before any purge, the mode to return to is StopFlow. Connect and OnSetPurgeProperty
            // overwrite it.
            m_modeBeforePurge = FlowModeEnums.StopFlow;
            m_bFlowStoppedUnsolicited = false;
        }

        // ReSharper disable once FunctionComplexityOverflow
        // ReSharper disable once ExcessiveIndentation
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // Init must run before Connect. It keeps the communication link, creates the symbols
            // on a new pump device, wires their set and preflight handlers, and builds the child
            // modules that later receive connect, status and revoke calls.
            m_CommLink = commLink;
            // The flow range limit is read only in double flow mode. Otherwise m_FlowRangeMax
            // stays null and CheckDoubleFlowMode returns false at once.
            if (this.m_Driver.Cfg.IsInDoubleFlowMode)
            {
                m_FlowRangeMax = m_Driver.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "RangeMaximum", 50.0);
            }
            m_Modules = new List<IVanquish_Module>();
            m_Properties = new List<IVanquish_Property>();

            // Create the required Symbols
            Int64 deviceInstrumentMap = m_Driver.Cfg.GetDeviceInstrumentMap(m_CfgFlowUnitInternalName);
            // A zero map from configuration is replaced by the driver DDK's instrument map when
            // that has a value. If neither is set, the device is created with map 0.
            if (deviceInstrumentMap == 0)
            {
                if (driverInfo.DDK.InstrumentMap.HasValue)
                {
                    deviceInstrumentMap = driverInfo.DDK.InstrumentMap.Value;
                }
            }
            string devName = m_Driver.Cfg.DeviceParameter(m_CfgFlowUnitInternalName, "Device Name", "Pump");
            m_PumpDevice = m_Driver.DDK.CreateDeviceOnInstrument(devName, "", deviceInstrumentMap); //Intern FlowDevice
            if (null != m_PumpDevice)
            {
                m_PumpDevice.SetOwner(owner);

                // The ready symbols are created first, so UpdateReadyProperties can write them
                // from Connect, Disconnect and each status change.
                CreateReadyProperties();

                // MotorOn is writable: setting it changes the flow mode through
                // OnSetPropertyMotorOn, and firmware mode reports set it back in
                // OnFlowModeUpdated.
                m_prop_MotorOn = m_PumpDevice.CreateBooleanProperty("Motor", Resources.HID_Motor, "Off", "On");
                m_prop_MotorOn.AuditLevel = AuditLevel.DataMask;
                m_prop_MotorOn.Writeable = true;
                m_prop_MotorOn.OnSetProperty += OnSetPropertyMotorOn;
                m_prop_MotorOn.OnPreflightSetProperty += m_prop_MotorOn_OnPreflightSetProperty;

                // A selector picks a channel on its side, so its range is 1 to (solvents − 1) / 2
                // + 1: six solvents give 1..3, four give 1..2 and two give 1..1. The loop still
                // adds the named values %A1..%A3 and %B1..%B3 to both types.
                ITypeInt typSel1 = m_Driver.DDK.CreateInt(1, (m_NumberOfSolvents - 1) / 2 + 1);
                ITypeInt typSel2 = m_Driver.DDK.CreateInt(1, (m_NumberOfSolvents - 1) / 2 + 1);
                for (int i = 1; i <= 3; i++)
                {
                    typSel1.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}{1:d}", "%A", i), i);
                    typSel2.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}{1:d}", "%B", i), i);
                }

                m_prop_Selector = new IIntProperty[2];   // one for A, one for B
                m_prop_Selector[0] = m_PumpDevice.CreateProperty("%A_Selector", Resources.HID_SolventSelector, typSel1);
                m_prop_Selector[0].OnSetProperty += OnSolventSelectorChange;
                m_prop_Selector[0].OnPreflightSetProperty += OnPreflightSetSolventSelectorProperty;
                // A single-solvent unit gets no side-B selector, so m_prop_Selector[1] stays null.
                // Later code checks that element before using it.
                if (m_NumberOfSolvents > 1)
                {
                    m_prop_Selector[1] = m_PumpDevice.CreateProperty("%B_Selector", Resources.HID_SolventSelector, typSel2);
                    m_prop_Selector[1].OnSetProperty += OnSolventSelectorChange;
                    m_prop_Selector[1].OnPreflightSetProperty += OnPreflightSetSolventSelectorProperty;
                }
                m_FlowDigits = m_Driver.Cfg.IntLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Precision", 3);
                m_FlowUnit = m_Driver.Cfg.LimitParameter(m_CfgFlowUnitInternalName, "Flow", "Unit", "ml/min");
                m_FlowMinimum = m_Driver.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Minimum", 0.0);
                m_FlowMaximum = m_Driver.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Maximum", 5.0);
                // m_FlowFactor converts from the configured flow unit to the nano flow unit.
                // Firmware flow values are divided by it on status and multiplied by it when sent.
                // With a factor of 1000, a reported 250 becomes 0.25.
                m_FlowFactor = m_flowUnitConverter.PhysUnitConvert(m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), UnitConversion.PhysUnitEnum.PhysUnitFlowNano, 1);
                m_flowType = m_Driver.DDK.CreateDouble(m_FlowMinimum, m_FlowMaximum, m_FlowDigits);
                m_flowType.Unit = m_FlowUnit;

                // The flow handler gets two components when there is more than one solvent, one
                // per side, and one component otherwise.
                m_FlowHandler = m_PumpDevice.CreateFlowHandler(m_flowType, m_NumberOfSolvents > 1 ? 2 : 1, 1);
                m_FlowHandler.FlowNominalProperty.OnSetProperty += OnSetTotalFlow;
                m_FlowHandler.FlowNominalProperty.OnPreflightSetProperty += OnPreflightSetFlowProperty;
                // The nominal flow starts at the configured minimum until status or a setpoint
                // replaces it. Flow setpoints and ramps go to OnSetTotalFlow and OnSetRamp, which
                // only store segments for the next sync.
                m_FlowHandler.FlowNominalProperty.Update(m_FlowMinimum);
                m_FlowHandler.FlowNominalProperty.OnSetRamp += OnSetRamp;
                m_FlowHandler.FlowNominalProperty.OnPreflightSetRamp += OnPreflightSetFlowRamp;

                // One name (equate) symbol is created per solvent, named by side and channel.
                // Index 0 gives %A1_Equate, 1 gives %B1_Equate, 2 gives %A2_Equate and 5 gives
                // %B3_Equate. Each starts with the configured solvent name, and the flow handler's
                // equate properties mirror the one each selector points at.
                m_prop_Equates = new IStringProperty[m_NumberOfSolvents];
                var equateType = m_FlowHandler.EquateProperties[0].DataType;
                for (int solventIdx = 0; solventIdx < m_NumberOfSolvents; solventIdx++)
                {
                    string solventName = m_Driver.Cfg.SolventName(m_CfgFlowUnitInternalName, solventIdx);
                    string equateName = string.Format(CultureInfo.InvariantCulture, "%{0}{1:d}_Equate", solventIdx % 2 == 0 ? 'A' : 'B', (solventIdx + 2) / 2);
                    m_prop_Equates[solventIdx] = m_PumpDevice.CreateProperty(equateName, Resources.HID_EquateNames, equateType);
                    m_prop_Equates[solventIdx].OnSetProperty += OnEquateNameUpdate;
                    m_prop_Equates[solventIdx].Update(solventName);
                }
                // Component 0 is read-only and starts at 100. Status handling later sets it to 100
                // minus component 1.
                m_FlowHandler.ComponentProperties[0].Writeable = false;
                m_FlowHandler.ComponentProperties[0].Update(100.0);

                // Only component 1 accepts setpoints and ramps. A value set there becomes the
                // side-B segment, and the side-A segment is built from it.
                if (m_NumberOfSolvents > 1)
                {
                    m_FlowHandler.ComponentProperties[1].OnSetProperty += OnSetPropertyGradient;
                    m_FlowHandler.ComponentProperties[1].OnSetRamp += OnSetRamp;
                    m_FlowHandler.ComponentProperties[1].OnPreflightSetRamp += OnPreflightSetGradRamp;
                    m_FlowHandler.ComponentProperties[1].Update(0.0);
                }

                // OnSync sends the pending ramp transaction, OnBroadcast follows the run clock,
                // and OnTransferPreflightToRun sets the firmware base time at run start. The
                // preflight events keep per-run state in the run context.
                m_PumpDevice.OnSync += m_PumpDevice_OnSync;
                m_PumpDevice.OnLatch += m_PumpDevice_OnLatch;
                m_PumpDevice.OnBroadcast += OnBroadcast;
                m_PumpDevice.OnTransferPreflightToRun += OnTransferPreflightToRun;
                m_PumpDevice.OnPreflightBegin += OnPreflightBegin;
                m_PumpDevice.OnPreflightEnd += OnPreflightEnd;
                m_PumpDevice.OnPreflightLatch += OnPreflightLatch;
                m_PumpDevice.OnPreflightSync += OnPreflightSync;

                m_PumpDevice.OnBatchPreflightEnd += m_PumpDevice_OnBatchPreflightEnd;

                m_PumpDevice.OnSequenceStart += m_PumpDevice_OnSequenceStart;
                m_PumpDevice.OnSequenceEnd += m_PumpDevice_OnSequenceEnd;

                // The diagnostics channel names follow the same side/channel pattern as the equate
                // names: %A1, %B1, %A2 and so on.
                List<string> chanName = new List<string>();
                for (int i = 0; i < m_NumberOfSolvents; i++)
                {
                    chanName.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1:d}", i % 2 == 0 ? "%A" : "%B", i / 2 + 1));
                }


                // The diagnostics device becomes a child module, so it receives Connect,
                // Disconnect, status and revoke calls and counts toward the ready state.
                m_diagnosticsDevice = new Pump4000_DiagnosticsDevice(
                    m_CfgFlowUnitInternalName, m_FlowIdx, chanName, deviceInstrumentMap, m_Driver.Cfg.IsDemoMode);

                m_diagnosticsDevice.Init(driverInfo, commLink, m_PumpDevice);
                m_Modules.Add(m_diagnosticsDevice);

                // The SmartStroke symbols are created only when IsHorizonPump is set.
                // HasSmartStrokeOption tests m_prop_SmartStroke for null, so the SmartStroke paths
                // are skipped on other pumps.
                if (m_Driver.IsHorizonPump)
                {
                    m_prop_SmartStroke = new Vanquish_PropertyInt(
                        m_Driver.DDK,
                        m_PumpDevice,
                        "SmartStroke",
                        Resources.HID_SmartStroke,
                        AuditLevel.Activity | AuditLevel.DataMask,
                        0,
                        1,
                        String.Empty,
                        typeof (BoolEnums));
                    m_prop_SmartStroke.Property.OnPreflightSetProperty += OnPreflightSetPropertySmartStroke;
                    m_prop_SmartStroke.Property.OnSetProperty += OnSetPropertySmartStroke;
                    m_prop_SmartStroke.Property.Update(0);
                    m_Properties.Add(m_prop_SmartStroke);

                    m_prop_SmartStrokeStatus = new Vanquish_PropertyInt(
                        m_Driver.DDK,
                        m_PumpDevice,
                        "SmartStrokeStatus",
                        Resources.HID_SmartStrokeStatus,
                        AuditLevel.Activity | AuditLevel.DataMask,
                        0,
                        1,
                        String.Empty,
                        typeof (BoolEnums));
                    // SmartStrokeStatus is bound to the firmware symbol Flow<n>.SmartStroke.
                    // SendSmartStrokeStatusToFirmware writes through it, and
                    // OnPropSmartStrokeStatusOnValueUpdated logs each update.
                    m_prop_SmartStrokeStatus.InitSymbol(
                        commLink,
                        String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.SmartStroke", m_FlowIdx),
                        true);
                    m_prop_SmartStrokeStatus.Property.Update(0);
                    m_Properties.Add(m_prop_SmartStrokeStatus);
                    m_prop_SmartStrokeStatus.ValueUpdated += OnPropSmartStrokeStatusOnValueUpdated;

                    m_prop_SmartStrokeOutsideQueueRun = new Vanquish_PropertyInt(
                        m_Driver.DDK,
                        m_PumpDevice,
                        "SmartStrokeOutsideQueueRun",
                        Resources.HID_SmartStrokeOutsideQueueRun,
                        AuditLevel.Activity | AuditLevel.DataMask,
                        0,
                        1,
                        String.Empty,
                        typeof (BoolEnums));
                    // SmartStrokeOutsideQueueRun gets no InitSymbol binding here.
                    // SetSmartStrokeOutsideQueueRunOption sends its value explicitly, and
                    // StatusChangeWorker updates it from status.
                    m_prop_SmartStrokeOutsideQueueRun.Property.OnSetProperty += OnSetPropertySmartStrokeOutsideQueueRun;
                    m_prop_SmartStrokeOutsideQueueRun.Property.OnPreflightSetProperty += OnPreflightSetPropertySmartStrokeOutsideQueueRun;
                    m_prop_SmartStrokeOutsideQueueRun.Property.Update(0);
                    m_Properties.Add(m_prop_SmartStrokeOutsideQueueRun);
                }
            }

            ITypeInt curveType = m_Driver.DDK.CreateInt(1, 9);
            // The Curve symbol exists only when the configuration reports a curve for this unit.
            // When m_prop_Curve is null, OnSync uses the default curve and the batch preflight
            // checks are skipped.
            if (m_Driver.Cfg.HasCurve(m_CfgFlowUnitInternalName))
            {
                m_prop_Curve = m_PumpDevice.CreateProperty("Curve", Resources.HID_Curve, curveType);
                m_prop_Curve.RampSyntax = true;
                m_prop_Curve.OnPreflightSetProperty += m_prop_Curve_OnPreflightSetProperty;
                m_prop_Curve.OnPreflightSetRamp += m_prop_Curve_OnPreflightSetRamp;
                m_prop_Curve.OnSetProperty += m_prop_Curve_OnSetProperty;
                m_prop_Curve.OnSetRamp += m_prop_Curve_OnSetRamp;
            }
            else
            {
                m_prop_Curve = null;
            }

            // The pressure module works on this channel's Flow<n> token. Its preflight events feed
            // the pressure-limit and footprint checks below.
            m_ModulePressure = new Pump4000_ModulePressure(m_CfgFlowUnitInternalName, "Pressure", string.Format(CultureInfo.InvariantCulture, "Flow{0:d}", m_FlowIdx));
            if (m_ModulePressure != null)
            {
                m_ModulePressure.Init(m_Driver, commLink, DDKDevice);
                m_ModulePressure.OnPreflightSetUpperPressure += m_ModulePressure_OnPreflightSetUpperPressure;
                m_ModulePressure.OnPreflightSetLowerPressure += m_ModulePressure_OnPreflightSetLowerPressure;
                m_Modules.Add(m_ModulePressure);
            }

            UnitConversion unitConversion = new UnitConversion();

            // find units
            UnitConversion.PhysUnitEnum flowPhysUnit = unitConversion.PhysUnitFindName(m_FlowUnit);


            // The ramp factor converts from the micro flow unit into the configured unit and falls
            // back to 1 if the conversion gives 0. The ramp symbols get 0 decimals and rounding
            // when the configured unit is PhysUnitFlow, and 2 decimals otherwise.
            double maximumFlowRampFactor = unitConversion.PhysUnitConvert(UnitConversion.PhysUnitEnum.PhysUnitFlowMicro, flowPhysUnit, 1);
            if (0 == maximumFlowRampFactor)
            {
                maximumFlowRampFactor = 1.0;
            }
            int maximumFlowRampDigits = (UnitConversion.PhysUnitEnum.PhysUnitFlow == flowPhysUnit) ? 0 : 2;
            string maximumFlowRampUnit = (UnitConversion.PhysUnitEnum.PhysUnitFlow == flowPhysUnit)
                                                ? unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitFlow2)
                                                : unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitFlow1);

            // create properties

            m_prop_MaxRampUp = new Vanquish_PropertyDouble(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampUp", Resources.HID_MaxFlowRampUp, AuditLevel.DataMask, 
                                                           0.0, 9999.99 * maximumFlowRampFactor, maximumFlowRampDigits, maximumFlowRampUnit, typeof(MaxRampSpeedEnums));
            if (null != m_prop_MaxRampUp)
            {
                m_prop_MaxRampUp.UseRounding = (UnitConversion.PhysUnitEnum.PhysUnitFlow == flowPhysUnit);
                // The symbol is bound to Flow<n>.MaximumFlowRampUp. The scale passed to InitSymbol
                // is divided by the ramp factor, so it follows the configured flow unit; the
                // ramp-down symbol below is bound the same way.
                m_prop_MaxRampUp.InitSymbol(commLink, String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.MaximumFlowRampUp", m_FlowIdx), false, 0.0, 416.6666666666667 / maximumFlowRampFactor);
                m_Properties.Add(m_prop_MaxRampUp);
            }

            m_prop_MaxRampDown = new Vanquish_PropertyDouble(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampDown", Resources.HID_MaxFlowRampDown, AuditLevel.DataMask,
                                                             0.0, 9999.99 * maximumFlowRampFactor, maximumFlowRampDigits, maximumFlowRampUnit, typeof(MaxRampSpeedEnums));
            if (null != m_prop_MaxRampDown)
            {
                m_prop_MaxRampDown.UseRounding = (UnitConversion.PhysUnitEnum.PhysUnitFlow == flowPhysUnit);
                m_prop_MaxRampDown.InitSymbol(commLink, String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.MaximumFlowRampDown", m_FlowIdx), false, 0.0, 416.6666666666667 / maximumFlowRampFactor);
                m_Properties.Add(m_prop_MaxRampDown);
            }

            // Purge is a plain on/off symbol. OnSetPurgeProperty turns it into a flow-mode change,
            // and OnFlowModeUpdated sets it from firmware mode reports.
            m_prop_Purge = DDKDevice.CreateBooleanProperty("Purge", Resources.HID_Purge, "Off", "On");
            m_prop_Purge.OnPreflightSetProperty += OnPreflightSetPurgeProperty;
            m_prop_Purge.OnSetProperty += OnSetPurgeProperty;

            // PurgeTime ranges from 0 to 3600 in the time unit. After a hold, OnBroadcast compares
            // it, in seconds, with the time since m_latestPurgeStart.
            m_prop_PurgeTime = new Vanquish_PropertyInt(m_Driver.DDK, m_PumpDevice, "PurgeTime", Resources.HID_PurgeTime, AuditLevel.DataMask,
                                                        0, 3600, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitTime));
            if (null != m_prop_PurgeTime)
            {
                m_prop_PurgeTime.InitSymbol(commLink, String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.PurgeTime", m_FlowIdx), false, 0, 1000);
                m_Properties.Add(m_prop_PurgeTime);
            }

            // Purge flow uses the configured flow unit and the same firmware scale, m_FlowFactor,
            // as the flow symbols. Its upper bound is the configured maximum purge times the ramp
            // factor.
            m_prop_PurgeFlow = new Vanquish_PropertyDouble(m_Driver.DDK, m_PumpDevice, "PurgeFlow", Resources.HID_PurgeFlow, AuditLevel.DataMask,
                                                           0.0, m_Driver.Cfg.MaxPurge(m_CfgFlowUnitInternalName) * maximumFlowRampFactor, 3, m_FlowUnit);
            if (null != m_prop_PurgeFlow)
            {
                m_prop_PurgeFlow.InitSymbol(commLink, String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.PurgeFlow", m_FlowIdx), false, 0.0, m_FlowFactor);
                m_Properties.Add(m_prop_PurgeFlow);
            }

            // Both purge-via-sampler symbols start at 0 (No) and are bound to Flow<n> firmware
            // symbols. The availability symbol is also refreshed by the
            // PurgeViaSamplerAvailability branch of StatusChangeWorker.
            m_prop_PurgeViaSamplerEnabled = new Vanquish_PropertyInt(
                DDKDevice.CreateBooleanProperty("PurgeViaSamplerEnabled",
                                                Resources.HID_PurgeViaSamplerEnabled,
                                                "No",
                                                "Yes"));
            m_prop_PurgeViaSamplerEnabled.InitSymbol(commLink,
                                                     String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.PurgeViaSamplerEnabled", m_FlowIdx),
                                                     0,
                                                     m_Driver.IsHorizonPump);
            m_prop_PurgeViaSamplerEnabled.Property.AuditLevel = AuditLevel.DataMask;
            m_prop_PurgeViaSamplerEnabled.Property.Update(0);

            m_prop_PurgeViaSamplerAvailable = new Vanquish_PropertyInt(
                DDKDevice.CreateBooleanProperty("PurgeViaSamplerAvailable",
                                                Resources.HID_PurgeViaSamplerAvailable,
                                                "No",
                                                "Yes"));
            m_prop_PurgeViaSamplerAvailable.InitSymbol(commLink,
                                                       String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.PurgeViaSamplerAvailability", m_FlowIdx),
                                                       0,
                                                       !m_Driver.Cfg.IsDemoMode || m_Driver.IsHorizonPump);
            m_prop_PurgeViaSamplerAvailable.Property.AuditLevel = AuditLevel.DataMask;
            m_prop_PurgeViaSamplerAvailable.Property.Update(0);

            m_prop_PurgeViaSamplerNotAvailableReasons = PropertyHelpers.CreateStringProperty(
                m_Driver.DDK, DDKDevice, "PurgeViaSamplerNotAvailableReasons", Resources.HID_PurgeViaSamplerNotAvailableReasons, AuditLevel.Activity | AuditLevel.DataMask, 200, false);
            // The reasons text starts with the bit-14 resource text until the first availability
            // status replaces it through PurgeViaSamplerNotAvailableReasons_StatusChanged.
            m_prop_PurgeViaSamplerNotAvailableReasons.Update(Resources.DiagnosticsNotReady_Bit14);

            // FlowMode mirrors the firmware Flow<n>.Mode symbol. Each update runs
            // OnFlowModeUpdated, which also ends the wait in WaitForFlowModeInit.
            m_prop_FlowMode = new Vanquish_PropertyInt(m_Driver.DDK, m_PumpDevice, "FlowMode", Resources.HID_FlowMode, AuditLevel.Activity | AuditLevel.DataMask, 0, 3, null, typeof(FlowModeEnums));
            if (null != m_prop_FlowMode)
            {
                m_prop_FlowMode.InitSymbol(commLink, String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.Mode", m_FlowIdx), true);
                m_Properties.Add(m_prop_FlowMode);
                m_prop_FlowMode.ValueUpdated += OnFlowModeUpdated;
            }

            // Both mixer symbols allow only named values and start at -1.
            // CheckMixerTypeForValidValue rejects negative values when they are set, and an
            // accepted value starts the background firmware write in UpdateStaticMixer.
            m_prop_CapillaryMixerType = PropertyHelpers.CreateIntProperty(m_Driver.DDK, m_PumpDevice, "CapillaryMixer", Resources.HID_CapillaryMixer, AuditLevel.Activity | AuditLevel.DataMask, -1, 3, true);
            m_Driver.AddNamedValues(m_prop_CapillaryMixerType.ValueType as ITypeInt, typeof(CapillaryMixerTypes), "VPUMP_");
            m_prop_CapillaryMixerType.DataType.NamedValuesOnly = true;
            m_prop_CapillaryMixerType.AuditLevel = AuditLevel.Activity | AuditLevel.DataMask;
            m_prop_CapillaryMixerType.OnSetProperty += OnSetCapillaryMixerType;
            m_prop_CapillaryMixerType.OnPreflightSetProperty += OnPreflightSetMixerTypeProperty;
            m_prop_CapillaryMixerType.Update(-1);

            m_prop_StaticMixerType = PropertyHelpers.CreateIntProperty(m_Driver.DDK, m_PumpDevice, "StaticMixer", Resources.HID_StaticMixer, AuditLevel.Activity | AuditLevel.DataMask, -1, 6, true);
            m_Driver.AddNamedValues(m_prop_StaticMixerType.ValueType as ITypeInt, typeof(MixingChamberTypes), "VPUMP_");
            m_prop_StaticMixerType.DataType.NamedValuesOnly = true;
            m_prop_StaticMixerType.AuditLevel = AuditLevel.Activity | AuditLevel.DataMask;
            m_prop_StaticMixerType.OnSetProperty += OnSetStaticMixerType;
            m_prop_StaticMixerType.OnPreflightSetProperty += OnPreflightSetMixerTypeProperty;
            m_prop_StaticMixerType.Update(-1);

            ITypeString typModelNo = m_Driver.DDK.CreateString(11);
            m_prop_modelNo = DDKDevice.CreateStandardProperty(StandardPropertyID.SymbolModelCode, typModelNo);
            // The model code comes from the main device's Subtype configuration entry, with the
            // given default passed to DeviceParameter.
            string model = m_Driver.Cfg.DeviceParameter("MainDevice", "Subtype", "VH-P10-A");
            m_prop_modelNo.Update(model);

            // create property with the model variant
            ITypeInt typeModelVariant = m_Driver.DDK.CreateInt(0, 5);
            VanquishPump_MainDevice.AddEnumerationsToSymbolType(typeModelVariant, typeof(PumpModelVariantEnums));
            m_prop_modelVariant = DDKDevice.CreateProperty("ModelVariant", Resources.HID_ModelVariant, typeModelVariant);
            m_prop_modelVariant.Update((int)PumpModelVariantEnums.Default);

            // create property with the head type
            var typePumpHeadTypes = m_Driver.DDK.CreateInt(0, Enum.GetValues(typeof(PumpHeadTypeEnums)).Length - 1);
            // The head-type range covers every value of PumpHeadTypeEnums. Pumps with
            // IsHorizonPump set start at H10, all others at the default.
            VanquishPump_MainDevice.AddEnumerationsToSymbolType(typePumpHeadTypes, typeof(PumpHeadTypeEnums));
            m_prop_HeadType = DDKDevice.CreateProperty("HeadType", Resources.HID_HeadType, typePumpHeadTypes);
            m_prop_HeadType.AuditLevel = AuditLevel.Activity | AuditLevel.DataMask;
            m_prop_HeadType.Update(m_Driver.IsHorizonPump ? (int)PumpHeadTypeEnums.H10 : (int)PumpHeadTypeEnums.Default);

            ITypeString typSerialNoLabel = m_Driver.DDK.CreateString(16);
            // The serial number is read-only and is filled from the main module in Connect.
            m_serialNumber = DDKDevice.CreateStandardProperty(StandardPropertyID.SymbolSerialNumber, typSerialNoLabel);
            m_serialNumber.AuditLevel = AuditLevel.DataMask | AuditLevel.Configuration;
            m_serialNumber.Writeable = false;

            // The ramp handler receives the flow handler, both selectors and the solvent count. It
            // calls back into m_hpgRampHandler_OnSolventNamePropertyCallback to find equate
            // symbols and reads MotorOn and Curve through the properties set here.
            m_hpgRampHandler = HPGFlowRampHandler.CreateHPGFlowRampHandler(m_FlowHandler, m_prop_Selector, 2, 3, m_NumberOfSolvents);
            m_hpgRampHandler.FlowValuesUpdated += m_rampHandler_FlowValuesUpdated;
            m_hpgRampHandler.MotorOnProperty = m_prop_MotorOn;
            m_hpgRampHandler.OnSolventNamePropertyCallback += m_hpgRampHandler_OnSolventNamePropertyCallback;
            m_hpgRampHandler.CurveProperty = m_prop_Curve;

            // The pressure/flow footprint depends on the pressure module's unit. It is set only
            // when IsFlexPump or IsCorePump is set and the unit is bar, psi or MPa. In every other
            // case it stays null, and CheckPressureAndFlowFootprint then reports nothing.
            UnitConversion.PhysUnitEnum pressUnit = unitConversion.PhysUnitFindLatin(PressureModule.PressureUnit);
            if (m_Driver.IsFlexPump)
            {
                switch (pressUnit)
                {
                    case UnitConversion.PhysUnitEnum.PhysUnitBar:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 1034.0, 8.0, 800.0);
                        break;
                    case UnitConversion.PhysUnitEnum.PhysUnitPsi:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 15000.0, 8.0, 11603.0);
                        break;
                    case UnitConversion.PhysUnitEnum.PhysUnitMPa:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 103.0, 8.0, 80.0);
                        break;
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else if (m_Driver.IsCorePump)
            {
                switch (pressUnit)
                {
                    case UnitConversion.PhysUnitEnum.PhysUnitBar:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 1034.0, 8.0, 800.0);
                        break;
                    case UnitConversion.PhysUnitEnum.PhysUnitPsi:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 15000.0, 8.0, 11603.0);
                        break;
                    case UnitConversion.PhysUnitEnum.PhysUnitMPa:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 103.0, 8.0, 80.0);
                        break;
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else
            {
                m_pressFlowFootprint = null;
            }

            // Locking support is a child module too, so a lock it reports counts as not ready in
            // UpdateReadyProperties.
            LockingSupport = new VanquishModule_LockingSupport(string.Format(CultureInfo.InvariantCulture, "Flow{0:d}", m_FlowIdx), m_Driver.Cfg.IsDemoMode);
            LockingSupport.Init(driverInfo, commLink, m_PumpDevice);
            m_Modules.Add(LockingSupport);

            // The fluidic symbol's string length is fixed here from a shortened description.
            // Connect and the mixer reply later write the full text.
            CreateFluidicProperty();
            // In demo mode the ramp handler is told to publish nominal flow, actual flow and
            // compositions itself.
            if (m_Driver.Cfg.IsDemoMode)
            {
                m_hpgRampHandler.UpdateFlowNominal = true;
                m_hpgRampHandler.UpdateFlowActual = true;
                m_hpgRampHandler.UpdateSolventCompositions = true;
            }
        }
        // ReSharper restore FunctionComplexityOverflow
        // ReSharper restore ExcessiveIndentation

        public bool Connect()
        {
            // Connect requires Init to have run. It connects the child modules, seeds the current
            // ramp segments, waits for the first firmware flow-mode report, and matches that mode
            // to the hold state. Only then does it mark the channel connected.
            foreach (var module in m_Modules)
            {
                if (null != module)
                {
                    module.Connect();
                }
            }

            // The current segments start from the present property values at time 0, so a sync
            // without a new setpoint continues from them. Without a gradient the sides get
            // constant values of 100 and 0.
            m_currentFlowRampSegment = new RampSegment(m_FlowHandler.FlowNominalProperty, new RetentionTime(0));
            for (int i = 0; i < 2; i++)
            {
                if (m_NumberOfSolvents > 1 && null != m_FlowHandler.ComponentProperties[i])
                {
                    m_currentComponentRampSegment[i] = new RampSegment(m_FlowHandler.ComponentProperties[i], new RetentionTime(0));
                }
                else
                {
                    m_currentComponentRampSegment[i] = new RampSegment((0 == i) ? 100.0 : 0.0, 0.0, null, new RetentionTime(0));
                }
            }

            // In demo mode the ramp handler's flow updates also feed the virtual communication
            // handler for flow 1, or for flow 2 with any other index.
            if (m_Driver.Cfg.IsDemoMode)
            {
                if (m_FlowIdx == 1)
                {
                    m_hpgRampHandler.FlowValuesUpdated += m_Driver.VirtualComm.FlowUpdatedEventHandler1;
                }
                else
                {
                    m_hpgRampHandler.FlowValuesUpdated += m_Driver.VirtualComm.FlowUpdatedEventHandler2;
                }
            }

            // The curve is reset to its default on each connect.
            if (null != m_prop_Curve)
            {
                m_prop_Curve.Update((Int32)CurveParams.Default);
            }

            // Blocks for up to about five seconds for OnFlowModeUpdated. If no mode report arrives
            // it throws, so Connect fails before sending anything else.
            WaitForFlowModeInit();

            // RevertTxn is sent before any new transaction. Its reply goes to
            // OnSetFlowParameterCallback, which reports only failures.
            m_CommLink.TaskSend(new VanquishCommPackage(string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.RevertTxn", m_FlowIdx), OnSetFlowParameterCallback));
            // When held and the reported mode is odd, the mode one below is set, or StopFlowHold
            // if the flow was stopped. When not held and the mode is even, the mode one above is
            // set, except 6, which becomes StopFlow. Otherwise the reported mode becomes the
            // nominal mode.
            if (m_prop_FlowMode.Property.Value.HasValue)
            {
                Int32 flowModeCurr = m_prop_FlowMode.Property.Value.Value;
                if (m_bFlowHolded && 0 != (flowModeCurr % 2))
                {
                    if (!m_bFlowStopped)
                    {
                        TaskSetFlowMode((FlowModeEnums)(flowModeCurr - 1));
                    }
                    else
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                }
                else if (!m_bFlowHolded && 0 == (flowModeCurr % 2))
                {
                    if (6 != flowModeCurr)
                    {
                        TaskSetFlowMode((FlowModeEnums)(flowModeCurr + 1));
                    }
                    else
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlow);
                    }
                }
                else
                {
                    m_nominalFlowMode = (FlowModeEnums)m_prop_FlowMode.Property.Value.Value;
                }

                // The mode to restore after purging comes from the nominal mode: Purge returns to
                // Running, PurgeHold to Hold, and any other mode to itself.
                if (FlowModeEnums.Purge == m_nominalFlowMode)
                {
                    m_modeBeforePurge = FlowModeEnums.Running;
                }
                else if (FlowModeEnums.PurgeHold == m_nominalFlowMode)
                {
                    m_modeBeforePurge = FlowModeEnums.Hold;
                }
                else
                {
                    m_modeBeforePurge = m_nominalFlowMode;
                }
            }

            m_hpgRampHandler.Connect();

            // After the mode is settled, the serial number is copied from the main module and the
            // firmware gets Flow<n>.Name set to this DDK device's name.
            m_serialNumber.Update(m_Driver.Main.SerialNumberModule);
            m_CommLink.TaskSend(string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.Name=\"{1}\"", m_FlowIdx, m_FlowHandler.FlowNominalProperty.Device.Name));

            // A selector nominal defaults to 1 when the selector has no value or does not exist.
            // OnSync reads these nominals, not the properties, to decide which slot gets a
            // composition point.
            m_selectorNominals[0] = (null != m_prop_Selector[0]) && m_prop_Selector[0].Value.HasValue ? m_prop_Selector[0].Value.Value : 1;

            m_selectorNominals[1] = (null != m_prop_Selector[1]) && m_prop_Selector[1].Value.HasValue ? m_prop_Selector[1].Value.Value : 1;

            // The purge clock starts here, so the elapsed purge time measured in OnBroadcast
            // counts from connect rather than from DateTime.MinValue.
            m_latestPurgeStart = DateTime.Now;

            m_prop_Fluidics.Update(GetFluidicDescription());
            
            UpdateSmartStrokeOptionOnConnect();

            // The flag is set last. While it is false, the SolventSelector branch of
            // StatusChangeWorker still writes the reported selector positions into the symbols.
            m_bIsConnected = true;
            UpdateReadyProperties();
            return true;
        }

        public bool Disconnect()
        {
            // Clears the unsolicited-stop flag, disconnects the ramp handler and re-arms the
            // flow-mode wait, so the next Connect waits for a fresh mode report.
            m_bFlowStoppedUnsolicited = false;
            m_hpgRampHandler.Disconnect();

            m_waitForFlowModeInit = true;

            // Selector values and nominals are cleared. The SolventSelector and LastValve status
            // branches fill selectors only while disconnected or empty, so they can restore them
            // after reconnecting.
            for (int selIdx = 0; selIdx <= 1; selIdx++)
            {
                if (m_prop_Selector[selIdx] != null)
                {
                    m_prop_Selector[selIdx].Update(null);
                    m_selectorNominals[selIdx] = null;
                }
            }

            foreach (var module in m_Modules)
            {
                if (null != module)
                {
                    module.Disconnect();
                }
            }

            m_bIsConnected = false;
            UpdateReadyProperties();
            return true;
        }

        /// <summary>
        /// The channel is not ready while the nominal mode is Purge or PurgeHold. Child modules are
        /// checked separately in UpdateReadyProperties.
        /// </summary>
        public bool ReadyForInject()
        {
            return FlowModeEnums.Purge != m_nominalFlowMode && FlowModeEnums.PurgeHold != m_nominalFlowMode;
        }

        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_PumpDevice;
            }
        }

        // this method gets notified when the firmware value for a property changes
        public void OnStatusChange(VanquishCommPackage package)
        {
            // Every status message passes through the worker and then the ready state is
            // recomputed.
            StatusChangeWorker(package);
            UpdateReadyProperties();
        }

        // ReSharper disable once FunctionComplexityOverflow
        // ReSharper disable once ExcessiveIndentation
        private void StatusChangeWorker(VanquishCommPackage package)
        {
            // Unsolicited messages are matched by their ~Flow<n>.<name>= prefix. Most matching
            // branches return, so later checks, m_Properties and the child modules see a message
            // only when no branch consumed it. The SolventSelector and LastValve branches do not
            // return.
            if (package.IsUnsolicited)
            {
                // for each property...
                string statusVal = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.Value=", m_FlowIdx);
                if (package.Response.StartsWith(statusVal))
                {
                    // Flow values arrive as integers in firmware units and are divided by
                    // m_FlowFactor; a missing value clears the symbol. With a factor of 1000, 1500
                    // becomes 1.5.
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = m_FlowFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    m_FlowHandler.FlowValueProperty.Update(correctedValue);
                    return;
                }

                string statusNominal = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.Nominal=", m_FlowIdx);
                if (package.Response.StartsWith(statusNominal))
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = m_FlowFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    m_FlowHandler.FlowNominalProperty.Update(correctedValue);
                    return;
                }

                string statusMixerType = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.MixerType=", m_FlowIdx);
                // The mixer type is one packed integer that UpdateNewMixerTypeValues splits into
                // its static and capillary parts. Without a value, the message falls through to
                // the later checks.
                if (package.Response.StartsWith(statusMixerType))
                {
                    int? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    if (null != newValue)
                    {
                        UpdateNewMixerTypeValues((int)newValue);
                        return;
                    }
                }

                string statusSelector = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.SolventSelector=", m_FlowIdx);
                // The firmware reports the actual solvent for each side, and the code stores it.
                // Selectors are set from it only while disconnected: a side-A value v maps to v /
                // 2 + 1 and a side-B value to (v + 1) / 2, so 4 gives A3 and 3 gives B2.
                if (package.Response.StartsWith(statusSelector))
                {
                    m_selectorActuals[0] = VanquishUtilities.GetIntParameterFromResponse(package.Response, 0);
                    m_selectorActuals[1] = VanquishUtilities.GetIntParameterFromResponse(package.Response, 1);
                    if (!m_bIsConnected && m_selectorActuals[0].HasValue && m_selectorActuals[1].HasValue)
                    {
                        m_prop_Selector[0].Update(m_selectorActuals[0].Value / 2 + 1);
                        if (null != m_prop_Selector[1])
                        {
                            m_prop_Selector[1].Update((m_selectorActuals[1].Value + 1) / 2);
                        }
                    }
                }

                string statusGradBCD = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradBCD=", m_FlowIdx);
                // GradBCD carries one entry per solvent after the first, in solvent order: entry 0
                // is solvent 1 (B1), entry 1 is solvent 2 (A2), and so on. Each positive entry
                // moves its side's selector and equate, so the last positive one per side wins.
                // Side-B entries also set component 1 to value / c_gradFactor. An empty entry ends
                // the scan, and entries of 0 or less are skipped.
                if (package.Response.StartsWith(statusGradBCD))
                {
                    string[] vals = VanquishUtilities.GetStringParametersFromResponse(package.Response, VanquishUtilities.StringEncodingMode.TokenInData);
                    bool[] zeroVal = { true, true };
                    for (int solventIdx = 1; solventIdx < m_NumberOfSolvents; solventIdx++)
                    {
                        if (String.IsNullOrEmpty(vals[solventIdx - 1]) || m_FlowHandler.ComponentProperties[1] == null)
                        {
                            break;
                        }
                        int compVal = Convert.ToInt32(vals[solventIdx - 1]);
                        if (compVal <= 0)
                        {
                            continue;
                        }
                        if (1 == solventIdx % 2)
                        {
                            if (null != m_prop_Selector[1])
                            {
                                double? newVal = Convert.ToDouble(vals[solventIdx - 1]) / VanquishPump_Constants.c_gradFactor;
                                m_FlowHandler.ComponentProperties[1].Update(newVal);
                                m_prop_Selector[1].Update((solventIdx + 1) / 2);
                                m_FlowHandler.EquateProperties[1].Update(m_prop_Equates[solventIdx].Value);
                                zeroVal[1] = false;
                            }
                        }
                        else
                        {
                            // A side-A entry only moves selector A: solvent index 2 gives channel
                            // 2 and index 4 gives channel 3. UpdateGradientAPnt derives the A
                            // component afterwards.
                            m_prop_Selector[0].Update((solventIdx + 2) / 2);
                            m_FlowHandler.EquateProperties[0].Update(m_prop_Equates[solventIdx].Value);
                            zeroVal[0] = false;
                        }

                    }

                    // Ensure default values if necessary.
                    if (zeroVal[1] && m_NumberOfSolvents > 1)
                    {
                        m_FlowHandler.ComponentProperties[1].Update(0.0);
                    }
                    // Selector A falls back to channel 1 when no positive entry was found, when
                    // there is a single solvent, or when no side-A entry was found and side B is
                    // below 100 percent.
                    if ((zeroVal[0] && zeroVal[1]) || m_NumberOfSolvents == 1 || (zeroVal[0] && m_FlowHandler.ComponentProperties[1].Value < 100.0))
                    {
                        m_prop_Selector[0].Update(1);
                    }

                    UpdateGradientAPnt();

                    return;
                }

                // LastValve status for block 1 or 2 fills selector A or B only while that selector
                // has no value. Here the loop index is the side (0 = A, 1 = B), and the block
                // number is side + 1.
                for (int flowIdx = 0; flowIdx <= 1; flowIdx++)
                {
                    string sslv = String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.Blk{1:d}.LastValve", m_FlowIdx, flowIdx + 1);
                    if (package.IsStatusFromProperty(sslv) && m_prop_Selector[flowIdx] != null && m_prop_Selector[flowIdx].Value == null)
                    {
                        int? flowSelectorVal = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                        if (null != flowSelectorVal)
                        {
                            // Reported values 1 and 2 are kept, and any other value becomes
                            // channel 3.
                            m_prop_Selector[flowIdx].Update((flowSelectorVal == 1) ? 1 : ((flowSelectorVal == 2) ? 2 : (3)));
                            m_FlowHandler.EquateProperties[flowIdx].Update(m_prop_Equates[flowIdx].Value);
                        }
                    }
                }

                // Point messages for solvents B to F each carry a percentage scaled by
                // c_gradFactor. Each is handled only when the unit has that many solvents. B, D
                // and F write component 1 and move selector B to channel 1, 2 or 3. C and E write
                // component 0 and move selector A to channel 2 or 3. A selector moves only on a
                // positive value.
                string statusGradBPnt = string.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradBPnt=", m_FlowIdx);
                if (package.Response.StartsWith(statusGradBPnt) && m_NumberOfSolvents > 1)
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = VanquishPump_Constants.c_gradFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    if (null != m_FlowHandler.ComponentProperties[1])
                    {
                        m_FlowHandler.ComponentProperties[1].Update(correctedValue);
                        if (correctedValue > 0)
                        {
                            m_prop_Selector[1].Update(1);
                        }
                        // Component 0 is then recomputed as 100 minus component 1.
                        UpdateGradientAPnt();
                        return;

                    }
                }

                string statusGradCPnt = String.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradCPnt=", m_FlowIdx);
                if (package.Response.StartsWith(statusGradCPnt) && m_NumberOfSolvents > 2)
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = VanquishPump_Constants.c_gradFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    if (null != m_FlowHandler.ComponentProperties[0])
                    {
                        m_FlowHandler.ComponentProperties[0].Update(correctedValue);
                        if (correctedValue > 0)
                        {
                            m_prop_Selector[0].Update(2);
                        }
                        UpdateGradientAPnt();
                        return;

                    }
                }

                string statusGradDPnt = String.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradDPnt=", m_FlowIdx);
                if (package.Response.StartsWith(statusGradDPnt) && m_NumberOfSolvents > 3)
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = VanquishPump_Constants.c_gradFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    if (null != m_FlowHandler.ComponentProperties[1])
                    {
                        m_FlowHandler.ComponentProperties[1].Update(correctedValue);
                        if (correctedValue > 0)
                        {
                            m_prop_Selector[1].Update(2);
                        }
                        UpdateGradientAPnt();
                        return;
                    }
                }

                string statusGradEPnt = String.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradEPnt=", m_FlowIdx);
                if (package.Response.StartsWith(statusGradEPnt) && m_NumberOfSolvents > 4)
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = VanquishPump_Constants.c_gradFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    if (null != m_FlowHandler.ComponentProperties[0])
                    {
                        m_FlowHandler.ComponentProperties[0].Update(correctedValue);
                        if (correctedValue > 0)
                        {
                            m_prop_Selector[0].Update(3);
                        }
                        UpdateGradientAPnt();
                        return;
                    }
                }

                string statusGradFPnt = String.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.GradFPnt=", m_FlowIdx);
                if (package.Response.StartsWith(statusGradFPnt) && m_NumberOfSolvents > 5)
                {
                    double? newValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    double? valuef = (null != newValue) ? (double)newValue : (double?)null;
                    double factor = VanquishPump_Constants.c_gradFactor;
                    double? correctedValue = (null != valuef) ? (double?)((double)valuef / factor) : (double?)null;

                    if (null != m_FlowHandler.ComponentProperties[1])
                    {
                        m_FlowHandler.ComponentProperties[1].Update(correctedValue);
                        if (correctedValue > 0)
                        {
                            m_prop_Selector[1].Update(3);
                        }
                        UpdateGradientAPnt();
                        return;
                    }
                }

                // The first parameter updates the availability symbol. The second is a bit mask of
                // reasons, turned into text by PurgeViaSamplerNotAvailableReasons_StatusChanged.
                string statusPurgeAvailability = String.Format(CultureInfo.InvariantCulture, "~Flow{0:d}.PurgeViaSamplerAvailability=", m_FlowIdx);
                if (package.Response.StartsWith(statusPurgeAvailability))
                {
                    m_prop_PurgeViaSamplerAvailable.UpdateParameter(package);
                    int? reasons = VanquishUtilities.GetIntParameterFromResponse(package.Response, 1);
                    PurgeViaSamplerNotAvailableReasons_StatusChanged(reasons);
                    return;
                }
                else
                {
                    // Any other unsolicited message is offered to every wrapped property in
                    // m_Properties through UpdateParameter.
                    foreach (var prop in m_Properties)
                    {
                        if (null != prop)
                        {
                            prop.UpdateParameter(package);
                        }
                    }
                }
            }

            // This check runs for solicited and unsolicited messages and matches anywhere in the
            // response. It consumes the message only when a state parameter is present and the
            // SmartStroke symbols exist.
            string statusSmartStrokeOutsideQueueRun = String.Format(CultureInfo.InvariantCulture, "Flow{0:d}.SmartStrokeOutsideQueueRun=", m_FlowIdx);
            if (package.Response.Contains(statusSmartStrokeOutsideQueueRun))
            {
                int? state = VanquishUtilities.GetIntParameterFromResponse(package.Response, 1);
                if (state.HasValue && HasSmartStrokeOption())
                {
                    m_prop_SmartStrokeOutsideQueueRun.Property.Update(state.Value);
                    return;
                }
            }

            // Whatever was not consumed above goes to every child module.
            foreach (var module in m_Modules)
            {
                if (null != module)
                {
                    module.OnStatusChange(package);
                }
            }
        }

        // this method gets notified when a port local to the driver instance on which it has been operated is requested by another process
        public void OnRevoked(IPort_User port)
        {
            // Port revocation is only forwarded to the child modules.
            foreach (var module in m_Modules)
            {
                if (null != module)
                {
                    module.OnRevoked(port);
                }
            }
        }

        /// <summary>
        /// Keeps component 0 at 100 minus component 1: with B at 35 percent, A becomes 65. Nothing
        /// happens for a single solvent or while component 1 has no value.
        /// </summary>
        private void UpdateGradientAPnt()
        {
            if (m_NumberOfSolvents == 1)
            {
                return;
            }
            if (m_FlowHandler.ComponentProperties[1] != null)
            {
                if (m_FlowHandler.ComponentProperties[1].Value.HasValue)
                {
                    var val = m_FlowHandler.ComponentProperties[1].Value.Value;
                    m_FlowHandler.ComponentProperties[0].Update(100.0 - val);
                }
            }
        }

        #region IVanquish_Module Members

        /// <summary>
        /// The child modules built in Init: the diagnostics device when the pump device was
        /// created, the pressure module, and the locking support.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_Modules; }
        }

        /// <summary>
        /// Purging is the only not-ready cause this class reports for itself. UpdateReadyProperties
        /// appends the child modules' causes.
        /// </summary>
        public string NotReadyCause
        {
            get { return FlowModeEnums.Purge == m_nominalFlowMode || FlowModeEnums.PurgeHold == m_nominalFlowMode ? Resources.NotReadyCausePurging : String.Empty; }
        }

        #endregion

        /// <summary>
        /// Created and initialised near the end of Init and added to the child modules.
        /// </summary>
        public VanquishModule_LockingSupport LockingSupport { get; private set; }
        #endregion

        #region private helper functions

        private void m_rampHandler_FlowValuesUpdated(object sender, FlowUpdatedEventArgs args)
        {
            // No longer needed, because the composition symbols are now updated before Sync
        }

        /// <summary>
        /// Ramp-handler callback that maps a solvent index to its equate symbol. Indices outside 0
        /// to the solvent count give null.
        /// </summary>
        private IStringProperty m_hpgRampHandler_OnSolventNamePropertyCallback(int solventIdx)
        {
            if (solventIdx >= 0 && solventIdx < m_NumberOfSolvents)
            {
                return m_prop_Equates[solventIdx];
            }
            return null;
        }

        /// <summary>
        /// At preflight start, each flow channel stores a new PreflightFlowUnit under m_FlowIdx in
        /// the run context. For a pre-execution check, or a manual ready check, it is seeded with
        /// the pressure module's current limits, which the later limit and footprint checks start
        /// from.
        /// </summary>
        private void OnPreflightBegin(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
        {
            if (args.RunContext != null)
            {
                HPGFlowHandlerRunContext runContext = args.RunContext.CustomData as HPGFlowHandlerRunContext;
                if (null != runContext)
                {
                    var customData = new PreflightFlowUnit();
                    if (args.RunContext.IsPreExecCheck || (args.RunContext.IsReadyCheck && args.RunContext.IsManual))
                    {
                        customData.currentUpperPressLimit = PressureModule.PressureCurrentUpperLimit;
                        customData.currentLowerPressLimit = PressureModule.PressureCurrentLowerLimit;
                    }
                    runContext.SetCustomData(m_FlowIdx, customData);
                }
            }
        }

        /// <summary>
        /// For a non-manual preflight, reports an error when the curve was set somewhere in the
        /// program and some timestamp set a solvent without a curve. The maximum ramp-time check
        /// runs for every context that carries preflight data.
        /// </summary>
        private void OnPreflightEnd(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
        {
            HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(args.RunContext.CustomData);
            if (null == pfData)
            {
                return;
            }

            if (!args.RunContext.IsManual)
            {
                if (pfData.bTimestampWithoutCurveSetting && pfData.bCurveSetInThisPGM)
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Error,Resources.PF_Error_CurveAlwaysOrNever);
                }
            }

            CommonPreflightChecks.PreflightCheckForMaximumRampTime(args, m_PumpDevice);
        }

        /// <summary>
        /// Records the lower limit set at this timestamp. When both limits were set at the same
        /// timestamp, they are checked together and the result is kept in issuedPressureError.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetLowerPressure(SetPropertyEventArgs args)
        {
            if (null != args && null != args.RunContext)
            {
                var val = args as SetDoublePropertyEventArgs;
                var custom = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                if (null != val && null != custom)
                {
                    if (val.NewValue.HasValue)
                    {
                        custom.currentLowerPressLimit = val.NewValue;
                        // if upper limit was already set, check if pressure limits are reasonable
                        // the lower limit was set now in this Timestamp. lower and upper are awillable
                        custom.lowerLimitSetThisTimeStamp = true;
                        if (custom.upperLimitSetThisTimeStamp && custom.lowerLimitSetThisTimeStamp)
                        {
                            custom.issuedPressureError = PressureModule.CheckPressureLimits(custom.currentLowerPressLimit.Value, custom.currentUpperPressLimit.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same bookkeeping for the upper limit, then runs the pressure/flow footprint
        /// check. upperPressure keeps the limit that was in force before this assignment.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetUpperPressure(SetPropertyEventArgs args)
        {
            if (null != args && null != args.RunContext)
            {
                var custom = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                var pfData = GetHPGFlowHandlerPreflightData(args.RunContext.CustomData);
                if (null != custom)
                {
                    var upperPressure = custom.currentUpperPressLimit;
                    bool rampUpperPressure = false;
                    RetentionTime thisTimestep = args.RetentionTime != null ? args.RetentionTime : new RetentionTime();
                    var val = args as SetDoublePropertyEventArgs;
                    if (null != val)
                    {
                        if (val.NewValue.HasValue)
                        {
                            custom.currentUpperPressLimit = val.NewValue.Value;
                            // if lower limit was already set in this Timestamp, check if pressure limits are reasonable
                            // the upper limit was set now in this Timestamp. lower and upper are available
                            custom.upperLimitSetThisTimeStamp = true;
                            if (custom.upperLimitSetThisTimeStamp && custom.lowerLimitSetThisTimeStamp)
                            {
                                custom.issuedPressureError = PressureModule.CheckPressureLimits(custom.currentLowerPressLimit.Value, custom.currentUpperPressLimit.Value);
                            }
                        }
                    }

                    RetentionTime thisStep = args.RetentionTime != null ? args.RetentionTime : new RetentionTime();
                    double flow = 0.0;
                    // The flow comes from the preflight flow ramp at this retention time. During a
                    // ready check without a ramp, it comes from the nominal flow property. When
                    // the flow ramp is active and not constant here, the earlier upper limit is
                    // checked as well.
                    if (null != pfData && null != pfData.m_flowRamp)
                    {
                        flow = pfData.m_flowRamp.ValueAt(thisStep);
                        if (pfData.m_flowRamp.IsActiveRampAt(thisTimestep) && !pfData.m_flowRamp.IsConstant)
                        {
                            rampUpperPressure = true;
                        }
                    }
                    else if (args.RunContext.IsReadyCheck)
                    {
                        if (m_FlowHandler.FlowNominalProperty.Value.HasValue)
                        {
                            flow = m_FlowHandler.FlowNominalProperty.Value.Value;
                        }
                    }

                    // The footprint check runs only for non-manual contexts with positive flow,
                    // and only until one check in the run context has reported a violation.
                    if (flow > 0 && !args.RunContext.IsManual && !custom.issuedFootprintErrorPress && null != val)
                    {
                        if (val.NewValue.HasValue)
                        {
                            custom.issuedFootprintErrorPress = CheckPressureAndFlowFootprint(val.NewValue.Value, flow, false, thisTimestep);
                            if (rampUpperPressure && upperPressure.HasValue && !custom.issuedFootprintErrorPress)
                            {
                                custom.issuedFootprintErrorPress = CheckPressureAndFlowFootprint(upperPressure.Value, flow, false, thisTimestep);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// At each latch the per-timestamp state is reset: the curve-set flag, the ramp count, and
        /// which pressure limits were set.
        /// </summary>
        private void OnPreflightLatch(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
        {
            HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(args.RunContext.CustomData);
            if (null != pfData)
            {
                pfData.bCurveSetInThisTimestamp = false;
                pfData.noOfRamps = 0;
            }

            var custom = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
            if (null != custom)
            {
                custom.lowerLimitSetThisTimeStamp = false;
                custom.upperLimitSetThisTimeStamp = false;
            }
        }

        /// <summary>
        /// At sync, records that this timestamp set a solvent without a curve; OnPreflightEnd reads
        /// that. If only one pressure limit changed at this timestamp, the pair is checked here,
        /// because the set handlers check only when both were set.
        /// </summary>
        private void OnPreflightSync(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
        {
            HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(args.RunContext.CustomData);
            if (null != pfData && pfData.bAtLeastOneSolventSetAtThisTimeStep && !pfData.bCurveSetInThisTimestamp)
            {
                pfData.bTimestampWithoutCurveSetting = true;
            }

            var custom = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
            if (null != custom && custom.lowerLimitSetThisTimeStamp != custom.upperLimitSetThisTimeStamp)
            {
                if (custom.currentLowerPressLimit.HasValue && custom.currentUpperPressLimit.HasValue)
                {
                    custom.issuedPressureError = PressureModule.CheckPressureLimits(custom.currentLowerPressLimit.Value, custom.currentUpperPressLimit.Value);
                }
            }
        }

        /// <summary>
        /// Both curve preflight handlers mark the curve as set for the program and for this
        /// timestamp. OnPreflightSync, OnPreflightEnd and the batch check read these flags.
        /// </summary>
        private void m_prop_Curve_OnPreflightSetRamp(SetRampEventArgs args)
        {
            var pgmistep = args.RunContext;
            if (null != pgmistep)
            {
                HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(pgmistep.CustomData);
                if (null != pfData)
                {
                    pfData.bCurveSetInThisPGM = true;
                    pfData.bCurveSetInThisTimestamp = true;
                }
            }
        }

        private void m_prop_Curve_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            var pgmistep = args.RunContext;
            if (null != pgmistep)
            {
                HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(pgmistep.CustomData);
                if (null != pfData)
                {
                    pfData.bCurveSetInThisPGM = true;
                    pfData.bCurveSetInThisTimestamp = true;
                }
            }
        }

        /// <summary>
        /// Rejects a selector value whose solvent does not exist. The solvent index is 2 × (value −
        /// 1) + side. With four solvents, B3 gives 2 × 2 + 1 = 5, which is not below 4, so an abort
        /// message is issued.
        /// </summary>
        private void OnPreflightSetSolventSelectorProperty(SetPropertyEventArgs args)
        {
            var val = args as SetIntPropertyEventArgs;
            if (null != val)
            {
                if (val.NewValue.HasValue)
                {
                    int selectorIdx = m_hpgRampHandler.GetSelectorIndexFromProperty(args.Property as IIntProperty);
                    int solventIdx = 2 * (val.NewValue.Value - 1) + selectorIdx;
                    if (solventIdx >= m_NumberOfSolvents)
                    {
                        string auditMessage = String.Format(CultureInfo.InvariantCulture, Resources.Error_SolventSelector_SelectorIndex_OutOfRange, (solventIdx + 1), m_NumberOfSolvents);
                        m_PumpDevice.AuditMessage(AuditLevel.Abort, auditMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Preflight of a flow setpoint. It checks the main module's alarm state and runs the
        /// rear-seal check for a manual ready check with positive flow. For non-manual contexts it
        /// compares the flow with the footprint at the current upper pressure limit, until a
        /// violation has been reported.
        /// </summary>
        private void OnPreflightSetFlowProperty(SetPropertyEventArgs args)
        {
            var flowVal = args as SetDoublePropertyEventArgs;
            if (flowVal.NewValue.HasValue)
            {
                m_Driver.Main.PreflightCheckAlarm(args.RunContext, args.Property);
                if (flowVal.NewValue.Value > 0.0)
                {
                    if (null != m_Driver.Main.RearSealModule)
                    {
                        if (flowVal.RunContext.IsReadyCheck && flowVal.RunContext.IsManual)
                        {
                            m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                        }
                    }

                    var customPreflightData = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                    if (customPreflightData != null && customPreflightData.currentUpperPressLimit.HasValue)
                    {
                        if (!args.RunContext.IsManual)
                        {
                            if (!customPreflightData.issuedFootprintErrorFlow)
                            {
                                RetentionTime thisTimestep = args.RetentionTime != null ? args.RetentionTime : new RetentionTime();
                                customPreflightData.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint(customPreflightData.currentUpperPressLimit.Value, flowVal.NewValue.Value, true, thisTimestep);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the ramp, then applies the alarm and footprint checks to the ramp's start value.
        /// Unlike the plain setpoint, this path has no manual-context condition before the
        /// footprint check.
        /// </summary>
        private void OnPreflightSetFlowRamp(SetRampEventArgs args)
        {
            OnPreflightSetRamp(args);
            var flowVal = args as SetDoubleRampEventArgs;
            if (flowVal.StartValue.HasValue)
            {
                m_Driver.Main.PreflightCheckAlarm(args.RunContext, args.Property);
                if (flowVal.StartValue.Value > 0.0)
                {
                    var customPreflightData = GetHPGFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                    if (customPreflightData != null && customPreflightData.currentUpperPressLimit.HasValue)
                    {
                        if (!customPreflightData.issuedFootprintErrorFlow)
                        {
                            RetentionTime thisTimestep = args.RetentionTime != null ? args.RetentionTime : new RetentionTime();
                            customPreflightData.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint(customPreflightData.currentUpperPressLimit.Value, flowVal.StartValue.Value, true, thisTimestep);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the gradient ramp, then counts it like any other ramp.
        /// </summary>
        private void OnPreflightSetGradRamp(SetRampEventArgs args)
        {
            m_Driver.DumpWithSource(m_PumpDevice.Name, "Got PreflightRamp: {0} at {1}, Duration {2}", args.Property.Name, args.RetentionTime.Minutes, args.Duration.Minutes);

            OnPreflightSetRamp(args);
        }

        /// <summary>
        /// Counts ramps per timestamp; OnPreflightLatch resets the count.
        /// </summary>
        private void OnPreflightSetRamp(SetRampEventArgs args)
        {
            var pgmistep = args.RunContext;
            if (null != pgmistep)
            {
                HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(pgmistep.CustomData);
                if (null != pfData)
                {
                    pfData.noOfRamps++;
                }
            }
        }

        /// <summary>
        /// Per-flow preflight data is looked up with the zero-based index m_FlowIdx − 1.
        /// GetHPGFlowHandlerCustomPreflightData uses m_FlowIdx itself, the key OnPreflightBegin
        /// stores under. A blob that is not an HPGFlowHandlerRunContext gives null.
        /// </summary>
        private HPGFlowHandlerPreflightData GetHPGFlowHandlerPreflightData(object blob)
        {
            var hpgFlowHandlerRunContext = blob as HPGFlowHandlerRunContext;
            if (null != hpgFlowHandlerRunContext)
            {
                return hpgFlowHandlerRunContext.HPGFlowHandlerPreflightData(m_FlowIdx - 1);
            }
            return null;
        }

        private object GetHPGFlowHandlerCustomPreflightData(object blob)
        {
            var hpgFlowHandlerRunContext = blob as HPGFlowHandlerRunContext;
            if (null != hpgFlowHandlerRunContext)
            {
                return hpgFlowHandlerRunContext.CustomData(m_FlowIdx);
            }
            return null;
        }

        /// <summary>
        /// The batch checks, including the SmartStroke validations, run only when the unit has a
        /// Curve symbol. Entries are walked in order, starting from the current curve value. An
        /// entry that sets the curve updates the carried curve. An entry that sets a solvent
        /// without a curve gets an error unless the carried curve is 5 or unknown. The message
        /// numbers the entry by its 1-based position.
        /// </summary>
        private void m_PumpDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (null != m_prop_Curve)
            {
                int? lastCurve = m_prop_Curve.Value;
                int curCountInBatch = 0;
                double lowerLimit = m_ModulePressure.PressureCurrentLowerLimit;
                double upperLimit = m_ModulePressure.PressureCurrentUpperLimit;
                bool pressureCheckDone = false;
                ValidateMethodForSmartStrokePropertiesUsingDevice(args);
                ValidateEmergencyMethodForSmartStrokePropertiesUsingDevice(args);
                foreach (IBatchEntryPreflight entry in args.BatchPreflight.Entries)
                {
                    curCountInBatch++;
                    if (null == entry || null == entry.RunContext)
                    {
                        continue;
                    }
                    HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(entry.RunContext.CustomData);
                    if (null == pfData)
                    {
                        continue;
                    }
                    if (pfData.bCurveSetInThisPGM)
                    {
                        lastCurve = pfData.nCurveSetAtThisTimeStep;
                    }
                    else
                    {
                        if (pfData.bAtLeastOneSolventSetAtThisTimeStep)
                        {
                            if (lastCurve.HasValue && lastCurve.Value != 5)
                            {
                                m_PumpDevice.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, Resources.PF_Err_NoCurveSet, curCountInBatch, args.BatchPreflight.Entries.Count));
                            }
                        }
                    }

                    // Replays the pressure limits through each entry's program steps, starting
                    // from the module's current limits. Limit assignments update the pair, and
                    // each latch step checks it. Checking stops for the whole batch after the
                    // first check that returns true. Entries whose preflight already issued a
                    // pressure error are skipped.
                    var customData = GetHPGFlowHandlerCustomPreflightData(entry.RunContext.CustomData) as PreflightFlowUnit;
                    if (null != entry.RunContext && !pressureCheckDone && null != customData && !customData.issuedPressureError)
                    foreach (IProgramStep pgmiStep in entry.RunContext.ProgramSteps)
                    {
                        IPropertyAssignmentStep pgmiAssignment = pgmiStep as IPropertyAssignmentStep;
                        if (null != pgmiAssignment && pgmiAssignment.Property == PressureModule.UpperLimitProperty)
                        {
                            var pgmiVal = pgmiAssignment.Value as IDoublePropertyValue;
                            if (pgmiVal.Value.HasValue)
                            {
                                upperLimit = pgmiVal.Value.Value;
                            }
                        }
                        else if (null != pgmiAssignment && pgmiAssignment.Property == PressureModule.LowerLimitProperty)
                        {
                            var pgmiVal = pgmiAssignment.Value as IDoublePropertyValue;
                            if (pgmiVal.Value.HasValue)
                            {
                                lowerLimit = pgmiVal.Value.Value;
                            }
                        }
                        else if (null != pgmiStep as ILatchStep)
                        {
                            if (!pressureCheckDone)
                            {
                                pressureCheckDone = PressureModule.CheckPressureLimits(lowerLimit, upperLimit);
                            }
                        }
                    }
                }
            }
        }

        private void m_PumpDevice_OnLatch(RuntimeEventArgs args)
        {
        }

        /// <summary>
        /// Runs only when a setpoint, ramp or selector change has arrived since the last sync. It
        /// sends one firmware transaction: BeginTxn, the flow point, points for solvents B to F,
        /// then Commit. Those commands report to OnSetFlowParameterCallback, while mode changes
        /// report to OnSetFlowModeCallback.
        /// </summary>
        private void m_PumpDevice_OnSync(RuntimeEventArgs args)
        {
            if (m_bRampTransactionRequired)
            {
                RetentionTime retTimestep = new RetentionTime();

                var verbCmd = new VanquishCommPackage(string.Format(CultureInfo.InvariantCulture, "Flow{0:d1}.BeginTxn=1", m_FlowIdx), OnSetFlowParameterCallback);
                m_CommLink.TaskSend(verbCmd);

                // The Curve symbol's value, or the default, is used for the composition points. In
                // this handler the flow point is sent with the default curve.
                int curve = (m_prop_Curve != null && m_prop_Curve.Value != null) ? m_prop_Curve.Value.Value : (Int32)CurveParams.Default;

                // A new flow segment becomes the current one. A user stop is lifted: StopFlow
                // becomes Running and StopFlowHold becomes Hold. After an unsolicited stop, the
                // nominal mode is resent, with Purge mapped to Running and PurgeHold to Hold.
                if (m_thisTimeStep_FlowRampSegment != null)
                {
                    SendFlowRampStep(m_thisTimeStep_FlowRampSegment, (Int32)CurveParams.Default);
                    retTimestep = m_thisTimeStep_FlowRampSegment.StartTime;

                    m_currentFlowRampSegment = m_thisTimeStep_FlowRampSegment;

                    if (FlowModeEnums.StopFlow == m_nominalFlowMode)
                    {
                        TaskSetFlowMode(FlowModeEnums.Running);
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if (FlowModeEnums.StopFlowHold == m_nominalFlowMode)
                    {
                        TaskSetFlowMode(FlowModeEnums.Hold);
                        if (FlowModeEnums.StopFlow == m_flowModeBeforeHold)
                        {
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if (m_bFlowStoppedUnsolicited)
                    {
                        if (FlowModeEnums.Purge == m_nominalFlowMode)
                        {
                            TaskSetFlowMode(FlowModeEnums.Running);
                        }
                        else if (FlowModeEnums.PurgeHold == m_nominalFlowMode)
                        {
                            TaskSetFlowMode(FlowModeEnums.Hold);
                        }
                        else
                        {
                            TaskSetFlowMode(m_nominalFlowMode);
                        }

                        m_bFlowStoppedUnsolicited = false;
                        if (FlowModeEnums.Purge == m_flowModeBeforeHold)
                        {
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                    }
                }

                // Walks all six solvent slots. Slot i belongs to side i % 2 and channel i / 2 + 1,
                // so slot 3 is B2. A slot whose side selector points at its channel gets a
                // composition point. Every other slot except A1 gets 0.
                for (int solvIdx = 0; solvIdx < MAXSOLVENTS; solvIdx++)
                {
                    int? currSelVal = m_selectorNominals[solvIdx % 2];
                    int selectorChannel = solvIdx / 2 + 1;
                    if (currSelVal != null && currSelVal == selectorChannel) //selector is on this solvent
                    {
                        RampSegment comp = null;
                        if (m_thisTimeStep_ComponentRampSegment[solvIdx % 2] != null)
                        {
                            comp = m_thisTimeStep_ComponentRampSegment[solvIdx % 2];
                            m_currentComponentRampSegment[solvIdx % 2] = comp;
                        }
                        else
                        {
                            // Without a new segment for this side, the current one continues from
                            // this step. Its start value is the value now, its end value is
                            // unchanged, and its duration is what remains. A ramp that started at
                            // 2.0 min with a 5.0 min duration, synced at 4.0 min, continues for
                            // 3.0 min. A constant or finished ramp gets duration 0.
                            double startValAtThisTimestep = m_currentComponentRampSegment[solvIdx % 2].ValueAt(m_thisStepRetentionTime);
                            double compRampDuration = 0.0;
                            if (!m_currentComponentRampSegment[solvIdx % 2].IsConstant && m_currentComponentRampSegment[solvIdx % 2].IsActiveRampAt(m_thisStepRetentionTime))
                            {
                                compRampDuration = m_currentComponentRampSegment[solvIdx % 2].Duration - (m_thisStepRetentionTime.Minutes - m_currentComponentRampSegment[solvIdx % 2].StartTime.Minutes);
                                if (compRampDuration <= 0.0)
                                {
                                    compRampDuration = 0.0;
                                }
                            }
                            // With more than one solvent, the continuation keeps the side's
                            // component property and the curve. A single solvent gets a segment
                            // with value 0 and no property.
                            if (m_NumberOfSolvents > 1)
                            {
                                comp = new RampSegment(startValAtThisTimestep, m_currentComponentRampSegment[solvIdx % 2].EndValue, compRampDuration, curve, m_FlowHandler.ComponentProperties[solvIdx % 2], m_thisStepRetentionTime);
                            }
                            else
                            {
                                comp = new RampSegment(0.0, compRampDuration, null, m_thisStepRetentionTime);
                            }
                        }

                        if (solvIdx > 0) // Solvent A point is not listed as a configurable symbol
                        {
                            SendCompositionRampStep(solvIdx, comp, curve);
                        }
                    }
                    else
                    {
                        if (solvIdx > 0)
                        {
                            // Unselected slots are set to zero. The letter is 'A' + slot, so slot
                            // 2 sends GradCPnt=0.
                            var cppcmd = new VanquishCommPackage(string.Format(CultureInfo.InvariantCulture, "Flow{0:d1}.Grad{1}Pnt=0", m_FlowIdx, (char)(0x41 + solvIdx)), OnSetFlowParameterCallback);
                            m_CommLink.TaskSend(cppcmd);
                        }
                    }
                }

                m_CommLink.TaskSend(new VanquishCommPackage(string.Format(CultureInfo.InvariantCulture, "Flow{0:d1}.Commit=", m_FlowIdx), OnSetFlowParameterCallback));

                m_bRampTransactionRequired = false;
                Trace.TraceInformation("Received Sync with Ramp: {0:f3}\n", retTimestep.Minutes);
                // Pending segments are cleared after Commit, so the next sync sends again only
                // after a new setpoint. Equate name changes queued during a sample run are logged
                // to the device now.
                CleanupThisTimeStepRamps();

                for (int sideIdx = 0; sideIdx < 2; sideIdx++)
                {
                    if (m_nextEquateUpdatesToLog != null && m_nextEquateUpdatesToLog[sideIdx] != null)
                    {
                        m_nextEquateUpdatesToLog[sideIdx].SendLogMessageToDevice(m_PumpDevice);
                        m_nextEquateUpdatesToLog[sideIdx] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Drops this step's pending segments, then traces the current segments and selectors.
        /// </summary>
        private void CleanupThisTimeStepRamps()
        {
            m_thisTimeStep_FlowRampSegment = null;
            for (Int32 i = 0; i < 2; i++)
            {
                m_thisTimeStep_ComponentRampSegment[i] = null;
            }
            Trace.WriteLine(" ---- Current Ramp Info -----------------");
            for (Int32 i = 0; i < 2; i++)
            {
                if (m_currentComponentRampSegment[i] != null)
                {
                    string deviceName = m_currentComponentRampSegment[i].Property != null ? m_currentComponentRampSegment[i].Property.Owner.Name : "(None)";
                    Trace.TraceInformation("Property {0}: Start {1:f3}, End {2:f3}, Duration = {3:f3}\n", deviceName, m_currentComponentRampSegment[i].StartValue, m_currentComponentRampSegment[i].EndValue, m_currentComponentRampSegment[i].Duration);
                }
                if (m_prop_Selector[i] != null)
                {
                    if (m_prop_Selector[i].Value.HasValue)
                    {
                        Trace.TraceInformation("Selector {0}: {1:d}\n", (Char)(65 + i), m_prop_Selector[i].Value.Value);
                    }

                }
            }
            Trace.WriteLine(" ---- Current Ramp Info End -----------------");
        }

        /// <summary>
        /// Follows the run clock. StartNow leaves any held mode. StopNow resets the gradient and
        /// drops the clocked program. Hold, Ready and Resumed enter the held form of the current
        /// mode. ResumeSuspended and Unready return to the mode saved before the hold.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            m_Driver.DumpWithSource(m_PumpDevice.Name, "Broadcast: {0}", args.Broadcast);

            switch (args.Broadcast)
            {
                case Broadcast.StartNow:          // Nach Laufzeitstart und nach Initialisierung des Gerätes
                    m_Driver.DumpWithSource(m_PumpDevice.Name, "Received Clock Start");
                    // The run start clears both the stop and hold flags.
                    m_bFlowStopped = false;
                    m_bFlowHolded = false;
                    // Held modes go to their running forms: Hold to Running, StopFlowHold to
                    // StopFlow, PurgeHold to Purge.
                    switch (m_nominalFlowMode)
                    {
                        case FlowModeEnums.StopFlow:
                        case FlowModeEnums.Running:
                            break;
                        case FlowModeEnums.Hold:
                            TaskSetFlowMode(FlowModeEnums.Running);
                            break;
                        case FlowModeEnums.StopFlowHold:
                            TaskSetFlowMode(FlowModeEnums.StopFlow);
                            break;
                        case FlowModeEnums.PurgeHold:
                            TaskSetFlowMode(FlowModeEnums.Purge);
                            break;
                    }
                    break;
                case Broadcast.StopNow:           // Wird ausgesendet, wenn die Zeitbasis gestoppt wird
                    m_Driver.DumpWithSource(m_PumpDevice.Name, "Received Clock Stop");
                    var verbCmd1 = new VanquishCommPackage(string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.GradReset={1:d}", m_FlowIdx, 0), OnSendCommandCallback);
                    m_CommLink.TaskSend(verbCmd1);
                    // Without m_latestPGMWithClock, TaskSetFlowMode sends modes without a time
                    // value.
                    m_latestPGMWithClock = null;
                    if (m_Driver.Cfg.IsDebugMode)
                    {
                        DDKDevice.AuditMessage(AuditLevel.DebugMask, "Send GradReset:");
                    }

                    if (m_nominalFlowMode == FlowModeEnums.Hold)
                    {
                        TaskSetFlowMode(FlowModeEnums.Running);
                    }
                    break;
                case Broadcast.Hold:              // Ausgesendet vom Timebase-Gerät, wenn die Zeitbasis den Zustand "HOLD" erreicht
                    // The mode before the hold is saved only on entering the hold, so repeated
                    // hold broadcasts keep the first one. An unsolicited stop is saved as
                    // StopFlow.
                    if (!m_bFlowHolded)
                    {
                        if (!m_bFlowStoppedUnsolicited)
                        {
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        }
                        else
                        {
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow;
                        }
                    }
                    m_bFlowStopped = true;
                    m_bFlowHolded = true;
                    // A Hold broadcast stops the flow in any mode, as StopFlowHold.
                    if (m_nominalFlowMode != FlowModeEnums.StopFlowHold)
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    break;
                case Broadcast.Ready:
                case Broadcast.Resumed:
                    if (!m_bFlowHolded)
                    {
                        if (!m_bFlowStoppedUnsolicited)
                        {
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        }
                        else
                        {
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow;
                        }
                    }
                    m_bFlowHolded = true;
                    // Ready and Resumed keep the flow in its held form: Running becomes Hold,
                    // StopFlow or an unsolicited stop becomes StopFlowHold, and Purge becomes
                    // PurgeHold.
                    if (m_nominalFlowMode == FlowModeEnums.Running && !m_bFlowStoppedUnsolicited)
                    {
                        TaskSetFlowMode(FlowModeEnums.Hold);
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited)
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.Purge)
                    {
                        TaskSetFlowMode(FlowModeEnums.PurgeHold);
                    }
                    break;
                case Broadcast.ResumeSuspended:
                case Broadcast.Unready:
                    m_bFlowHolded = false;
                    if (m_bFlowStopped)
                    {
                        m_bFlowStopped = false;
                    }
                    // Leaving the hold restores the saved mode. A purge held by the clock resumes
                    // only if no more than PurgeTime seconds have passed since it started. With
                    // PurgeTime 300 and 400 s elapsed, the mode before purge is set instead.
                    if (m_nominalFlowMode == FlowModeEnums.StopFlowHold || m_nominalFlowMode == FlowModeEnums.Hold)
                    {
                        TaskSetFlowMode(m_flowModeBeforeHold);
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                    {
                        if (FlowModeEnums.Purge == m_flowModeBeforeHold && null != m_prop_PurgeTime && m_prop_PurgeTime.Property.Value.HasValue)
                        {
                            var diffTime = DateTime.Now - m_latestPurgeStart;
                            if (diffTime.TotalSeconds > m_prop_PurgeTime.Property.Value.Value)
                            {
                                TaskSetFlowMode(m_modeBeforePurge);
                            }
                            else
                            {
                                TaskSetFlowMode(m_flowModeBeforeHold);
                            }
                        }
                        else
                        {
                            TaskSetFlowMode(m_flowModeBeforeHold);
                        }
                    }
                    break;
            }
        }

        // ReSharper disable once ExcessiveIndentation
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // At run start, instrument, emergency and startup methods push their SmartStroke value
            // to the firmware. If the program has a start and an end with positive length, the
            // firmware base time is set and the gradient reset. The program is then remembered, so
            // later mode changes carry a time.
            RunContextInfo rcInfo = new RunContextInfo(args.RunContext);

            if (null != rcInfo && HasSmartStrokeOption())
            {
                if (args.RunContext.InstrumentMethodType == InstrumentMethodTypeID.MeInstrumentMethod ||
                    args.RunContext.InstrumentMethodType == InstrumentMethodTypeID.MeEmergencyMethod ||
                    args.RunContext.InstrumentMethodType == InstrumentMethodTypeID.MeSmartStartup)
                {
                    int? smartStrokeValue = rcInfo.GetIntParameterFromPGM(m_prop_SmartStroke.Property);
                    SetSmartStrokeOption(smartStrokeValue);
                }
            }

            // ReSharper disable once ExcessiveIndentation
            if (rcInfo != null && rcInfo.PGMStartTime != null && rcInfo.PGMEndTime != null && (rcInfo.PGMEndTime - rcInfo.PGMStartTime) > 0)
            {
                // The base time is the program start × GRAD_CLOCK_DIV. Flow 1 writes the first
                // field and any other flow the second, after a leading comma. A start of 30 gives
                // SetBaseTime=300 or SetBaseTime=,300.
                string baseTimeCmd = m_FlowIdx == 1 ? string.Format(CultureInfo.InvariantCulture, "SetBaseTime={0:d}", rcInfo.PGMStartTime * GRAD_CLOCK_DIV) : string.Format(CultureInfo.InvariantCulture, "SetBaseTime=,{0:d}", rcInfo.PGMStartTime * GRAD_CLOCK_DIV);
                var verbCmd1 = new VanquishCommPackage(baseTimeCmd, OnSendCommandCallback);
                m_CommLink.TaskSend(verbCmd1);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Send SetBaseTime: {0}", baseTimeCmd));
                }
                string resetCmd = string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.GradReset", m_FlowIdx);
                var verbCmd2 = new VanquishCommPackage(resetCmd, 0, OnSendCommandCallback);
                m_CommLink.TaskSend(verbCmd2);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, "Send GradReset:");
                }

                // send the first point of the datastream when we are running in a sample and the flow is greater 0.
                double? flow = rcInfo.GetInitialFlowValue(m_FlowHandler.FlowNominalProperty);
                HPGFlowHandlerPreflightData pfData = GetHPGFlowHandlerPreflightData(args.RunContext.CustomData);
                // In a sample with a positive initial flow while the flow is stopped, the first
                // flow point is sent at once at the program start and the pump is switched to
                // Running.
                if (args.RunContext.IsSample && (null != pfData) && flow > 0.0)
                {
                    if (m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited)
                    {
                        RetentionTime ret = new RetentionTime(rcInfo.PGMStartTime.Value);
                        RampSegment initialOnSegment = new RampSegment((double)flow, 0, m_FlowHandler.FlowNominalProperty, ret);
                        SendFlowRampStep(initialOnSegment, (Int32)CurveParams.Default);
                        TaskSetFlowMode(FlowModeEnums.Running);
                        m_bFlowStoppedUnsolicited = false;
                    }
                }

                // The moment of this base-time reset is the reference for the time value that
                // TaskSetFlowMode sends.
                m_latestPGMWithClock = rcInfo;
                m_latestBaseTimeReset = DateTime.Now;
            }
            else
            {
                // Missing program times are reported only in debug mode, and only for non-manual
                // contexts.
                if (null == rcInfo)
                {
                    if (m_Driver.Cfg.IsDebugMode)
                    {
                        if (args.RunContext != null && !args.RunContext.IsManual)
                        {
                            m_Driver.DumpWithSource(m_PumpDevice.Name, "No valid rcInfo at sample time!");
                            DDKDevice.AuditMessage(AuditLevel.DebugMask, "No valid rcInfo at sample time!");
                        }
                    }
                }
                else
                {
                    if (m_Driver.Cfg.IsDebugMode)
                    {
                        if (!rcInfo.PGMStartTime.HasValue && !args.RunContext.IsManual)
                        {
                            m_Driver.DumpWithSource(m_PumpDevice.Name, "No valid PGM start time at sample time!");
                            DDKDevice.AuditMessage(AuditLevel.DebugMask, "No valid PGM start time at sample time!");
                        }
                    }
                    if (m_Driver.Cfg.IsDebugMode)
                    {
                        if (!rcInfo.PGMEndTime.HasValue && !args.RunContext.IsManual)
                        {
                            m_Driver.DumpWithSource(m_PumpDevice.Name, "No valid PGM end time at sample time!");
                            DDKDevice.AuditMessage(AuditLevel.DebugMask, "No valid PGM end time at sample time!");
                        }
                    }
                }
            }
        }

        public void OnSendCommandCallback(VanquishCommPackage package)
        {
        }

        /// <summary>
        /// Both forward a new maximum ramp value to the firmware through the wrapped property.
        /// </summary>
        public void OnSetMaximumFlowRampUp(double newVal)
        {
            m_prop_MaxRampUp.SendNewValue(newVal);
        }

        public void OnSetMaximumFlowRampDown(double newVal)
        {
            m_prop_MaxRampDown.SendNewValue(newVal);
        }

        /// <summary>
        /// Applies a selector change when the selected solvent exists. It stores the nominal for
        /// OnSync, flags a ramp transaction at this retention time, and points the flow handler's
        /// equate at the chosen solvent's name. In a sample run, the equate change is queued for
        /// logging at the next sync, at the initial time when the step has no positive retention
        /// time.
        /// </summary>
        private void OnSolventSelectorChange(SetPropertyEventArgs args)
        {
            var symbol = args.Property as IIntProperty;
            var val = args as SetIntPropertyEventArgs;
            if (symbol != null && val != null)
            {
                int selectorIndex = m_hpgRampHandler.GetSelectorIndexFromProperty(args.Property as IIntProperty);
                // Uses the same index rule as the preflight check: a side-B value of 2 gives
                // solvent 3. An out-of-range value issues an abort message instead.
                int solventIdx = 2 * (val.NewValue.Value - 1) + selectorIndex;
                if (solventIdx < m_NumberOfSolvents)
                {
                    m_selectorNominals[selectorIndex] = val.NewValue;
                    m_prop_Selector[selectorIndex].Update(val.NewValue);

                    m_bRampTransactionRequired = true;
                    m_thisStepRetentionTime = args.RetentionTime;

                    m_FlowHandler.EquateProperties[selectorIndex].Update(m_prop_Equates[solventIdx].Value);
                    if (args.RunContext.IsSample)
                    {
                        string equatePropName = m_FlowHandler.EquateProperties[selectorIndex].Owner.Name + "." + m_FlowHandler.EquateProperties[selectorIndex].Name;
                        RetentionTime r = args.RetentionTime;
                        if (r == null || r.Minutes <= 0.0)
                        {
                            r = new RetentionTime();
                        }
                        m_nextEquateUpdatesToLog[selectorIndex] = new LogEquateNameUpdates(equatePropName, m_prop_Equates[solventIdx].Value, m_FlowHandler.EquateProperties[selectorIndex].AuditLevel, r);
                    }
                }
                else
                {
                    string auditMessage = String.Format(CultureInfo.InvariantCulture, Resources.Error_SolventSelector_SelectorIndex_OutOfRange, (solventIdx + 1), m_NumberOfSolvents);
                    m_PumpDevice.AuditMessage(AuditLevel.Abort, auditMessage);
                }
            }
        }

        // ReSharper disable once ExcessiveIndentation
        private void OnEquateNameUpdate(SetPropertyEventArgs args)
        {
            // Applies a new solvent name. The side and channel are read from the symbol name:
            // %A2_Equate gives side 0 ('A' − 65) and channel 2 ('2' − 48). If that side's selector
            // is on that channel, the flow handler's equate is updated and, in a sample run,
            // queued for logging.
            var symbol = args.Property as IStringProperty;
            var val = args as SetStringPropertyEventArgs;
            if (symbol != null && val != null)
            {
                symbol.Update(val.NewValue);
                int intSolventIdx = symbol.Name[1] - 65;
                int intChannelNo = symbol.Name[2] - 48;
                if (intSolventIdx >= 0 && intSolventIdx < m_prop_Selector.Length && m_prop_Selector[intSolventIdx] != null && m_prop_Selector[intSolventIdx].Value.HasValue && m_prop_Selector[intSolventIdx].Value == intChannelNo)
                {
                    m_FlowHandler.EquateProperties[intSolventIdx].Update(val.NewValue);
                    if (args.RunContext.IsSample)
                    {
                        RetentionTime r = args.RetentionTime;
                        if (r == null || r.Minutes <= 0.0)
                        {
                            r = new RetentionTime();
                        }
                        string equatePropName = m_FlowHandler.EquateProperties[intSolventIdx].Owner.Name + "." + m_FlowHandler.EquateProperties[intSolventIdx].Name;
                        m_nextEquateUpdatesToLog[intSolventIdx] = new LogEquateNameUpdates(equatePropName, val.NewValue, m_FlowHandler.EquateProperties[intSolventIdx].AuditLevel, r);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current name of a solvent. An index at or beyond the solvent count gives an
        /// empty string.
        /// </summary>
        public string GetCurrentEluentName(int eluentIdx)
        {
            if (eluentIdx < m_NumberOfSolvents && null != m_prop_Equates[eluentIdx])
            {
                return m_prop_Equates[eluentIdx].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// External flow setpoint in the micro flow unit. It is converted into the configured unit
        /// and stored as a constant segment for the next sync. With a factor of 0.001, 500 becomes
        /// 0.5.
        /// </summary>
        public void OnSetExternalFlow(RetentionTime ret, double newValue)
        {
            var factor = m_flowUnitConverter.PhysUnitConvert(UnitConversion.PhysUnitEnum.PhysUnitFlowMicro, m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), 1);

            m_thisTimeStep_FlowRampSegment = new RampSegment(newValue * factor, 0.0, m_FlowHandler.FlowNominalProperty, ret);
            m_thisStepRetentionTime = ret;
            m_bRampTransactionRequired = true;
        }

        /// <summary>
        /// Sets the flow first, then stores component segments from the entries at index 1 and up,
        /// with side A built from side B. Entry 0 is not read.
        /// </summary>
        public void OnSetExternalFlowAndComposition(RetentionTime ret, double newFlowVal, double[] newComp)
        {
            OnSetExternalFlow(ret, newFlowVal);

            for (int i = 1; i < newComp.Length; i++)
            {
                m_thisTimeStep_ComponentRampSegment[i] = new RampSegment(newComp[i], 0.0, m_FlowHandler.ComponentProperties[i], ret);
                m_thisTimeStep_ComponentRampSegment[0] = new RampSegment(m_thisTimeStep_ComponentRampSegment[1], true);
                m_thisStepRetentionTime = ret;
                m_bRampTransactionRequired = true;
            }
        }

        /// <summary>
        /// Stores the new flow as this step's segment for OnSync; a null value is ignored.
        /// </summary>
        private void OnSetTotalFlow(SetPropertyEventArgs args)
        {
            var flowVal = args as SetDoublePropertyEventArgs;
            if (!flowVal.NewValue.HasValue)
            {
                return; // don't react
            }

            m_thisTimeStep_FlowRampSegment = new RampSegment(flowVal);
            m_thisStepRetentionTime = args.RetentionTime;
            m_bRampTransactionRequired = true;
        }

        /// <summary>
        /// Stores the new side-B percentage and a side-A segment built from it for OnSync; a null
        /// value is ignored.
        /// </summary>
        private void OnSetPropertyGradient(SetPropertyEventArgs args)
        {
            var gradPropVal = args as SetDoublePropertyEventArgs;
            if (!gradPropVal.NewValue.HasValue)
            {
                return; // don't react
            }

            m_thisTimeStep_ComponentRampSegment[1] = new RampSegment(gradPropVal);
            m_thisTimeStep_ComponentRampSegment[0] = new RampSegment(m_thisTimeStep_ComponentRampSegment[1], true);
            m_thisStepRetentionTime = args.RetentionTime;
            m_bRampTransactionRequired = true;
        }

        /// <summary>
        /// Stores a flow or side-B ramp for OnSync. A zero-length ramp whose start equals its end
        /// clears the clocked program, so later mode changes go without a time. The transaction
        /// flag is raised for any ramp, including ramps on other properties.
        /// </summary>
        private void OnSetRamp(SetRampEventArgs args)
        {
            var setRampVal = args as SetDoubleRampEventArgs;
            m_Driver.DumpWithSource(m_PumpDevice.Name, "GetRamp for: {0}, at {1:f}, Duration: {2:f}, Value: {3:f} -> {4:f}", setRampVal.Property.Owner.Name, setRampVal.RetentionTime.Minutes, setRampVal.Duration.Minutes, setRampVal.StartValue, setRampVal.EndValue);
            if (setRampVal.Duration.HundredthSeconds == 0 && setRampVal.StartValue == setRampVal.EndValue)
            {
                m_Driver.DumpWithSource(m_PumpDevice.Name, "EndOfRampPGM: {0}", setRampVal.Property.Owner.Name);
                m_latestPGMWithClock = null;
            }

            if (setRampVal.Property == m_FlowHandler.FlowNominalProperty)
            {
                m_thisTimeStep_FlowRampSegment = new RampSegment(setRampVal);
                m_thisStepRetentionTime = args.RetentionTime;
            }
            else if (setRampVal.Property == m_FlowHandler.ComponentProperties[1])
            {
                if (setRampVal.EndValue.HasValue)
                {
                    m_thisTimeStep_ComponentRampSegment[1] = new RampSegment(setRampVal);
                    m_thisTimeStep_ComponentRampSegment[0] = new RampSegment(m_thisTimeStep_ComponentRampSegment[1], true);
                    m_thisStepRetentionTime = args.RetentionTime;
                }
            }

            m_bRampTransactionRequired = true;
        }

        /// <summary>
        /// Flow points use the firmware scale m_FlowFactor.
        /// </summary>
        private void SendFlowRampStep(RampSegment segment, int curve)
        {
            string ident = string.Format(CultureInfo.InvariantCulture, "Flow{0:d1}.FlowPnt", m_FlowIdx);
            SendRampStep(ident, segment, curve, m_FlowFactor);
            m_Driver.DumpWithSource(m_PumpDevice.Name, "Flow Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}", segment.StartValue, segment.EndValue, segment.Duration, curve);
        }

        /// <summary>
        /// Composition points name the solvent by the letter 'A' + index, so index 1 is GradBPnt,
        /// and use c_gradFactor as the scale.
        /// </summary>
        private void SendCompositionRampStep(int compIdx, RampSegment segment, int curve)
        {
            string ident = string.Format(CultureInfo.InvariantCulture, "Flow{0:d1}.Grad{1}Pnt", m_FlowIdx, new string(Convert.ToChar(compIdx + 65), 1));
            SendRampStep(ident, segment, curve, VanquishPump_Constants.c_gradFactor);
            m_Driver.DumpWithSource(m_PumpDevice.Name, "Composition Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}", segment.StartValue, segment.EndValue, segment.Duration, curve);
        }

        // ReSharper disable once UnusedParameter.Local
        private void SendRampStep(string ident, RampSegment segment, int curve, double factor)
        {
            // A constant segment is sent as one value. A ramp is sent as two points, start and
            // end, each with its absolute time in milliseconds and the curve. A ramp from 0.5 to
            // 1.0 starting at 1 min for 2 min, with factor 1000, gives <ident>=500,60000,c and
            // <ident>=1000,180000,c.
            if (segment.IsConstant)
            {
                string txt = string.Format(CultureInfo.InvariantCulture, "{0}={1:d}", ident, Convert.ToInt32(segment.StartValue * factor));
                m_CommLink.TaskSend(new VanquishCommPackage(txt, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Send C Ramp: {0}", txt));
                }
            }
            else
            {
                string txt = string.Format(CultureInfo.InvariantCulture, "{0}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.StartValue * factor), Convert.ToInt32((segment.StartTime.Minutes * 60 * 1000.0)), curve);
                m_CommLink.TaskSend(new VanquishCommPackage(txt, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Send Ramp S: {0}", txt));
                }
                txt = string.Format(CultureInfo.InvariantCulture, "{0}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.EndValue * factor), Convert.ToInt32((segment.StartTime.Minutes + segment.Duration) * 60 * 1000.0), curve);
                m_CommLink.TaskSend(new VanquishCommPackage(txt, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Send Ramp E: {0}", txt));
                }
            }
        }

        /// <summary>
        /// A curve ramp only takes its end value, converted to an integer.
        /// </summary>
        private void m_prop_Curve_OnSetRamp(SetRampEventArgs args)
        {
            var rampArgs = args as SetDoubleRampEventArgs;
            if (null != rampArgs)
            {
                if (rampArgs.EndValue.HasValue)
                {
                    Int32 intVal = Convert.ToInt32(rampArgs.EndValue.Value);
                    m_prop_Curve.Update(intVal);
                }
            }
        }

        private void m_prop_Curve_OnSetProperty(SetPropertyEventArgs args)
        {
            if (null != args)
            {
                var rampArgs = args as SetIntPropertyEventArgs;
                if (null != rampArgs)
                {
                    if (rampArgs.NewValue.HasValue)
                    {
                        m_prop_Curve.Update(rampArgs.NewValue.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Shared reply handler for the ramp and transaction commands. A protocol error is parsed
        /// into the firmware message and reported as an abort. Success and timeout are silent. Any
        /// other result is reported as an unknown error, with the command in the debug log.
        /// </summary>
        public void OnSetFlowParameterCallback(VanquishCommPackage cmd)
        {
            switch (cmd.Result)
            {
                case ECommunicationResults.ProtocolError:
                    string message = string.Empty, source = string.Empty;
                    AuditLevel auditLevel;

                    ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out message, out source, out auditLevel);
                    var prefix = m_CommLink.GetPrefixFromSource(source);
                    DDKDevice.AuditMessage(AuditLevel.Abort, String.Format(CultureInfo.CurrentCulture, Resources.ErrSetRampSegment_F, prefix + message));
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Command was {0}", cmd.SendString));
                    break;
                case ECommunicationResults.Success:
                case ECommunicationResults.Timeout:
                    break;
                default:
                    DDKDevice.AuditMessage(AuditLevel.Abort, String.Format(CultureInfo.CurrentCulture, Resources.ErrSetRampSegment_F, Resources.UnknownError));
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, string.Format(CultureInfo.InvariantCulture, "Command was {0}", cmd.SendString));
                    break;
            }
        }

        /// <summary>
        /// Turning purge on saves the mode to come back to: Running when the mode symbol is 3,
        /// StopFlow otherwise. It then switches to Purge, restarts the purge clock and stops the
        /// ramp handler's actual-flow updates. Turning purge off restores the saved mode.
        /// </summary>
        private void OnSetPurgeProperty(SetPropertyEventArgs args)
        {
            var val = args as SetIntPropertyEventArgs;
            if (val != null)
            {
                if (val.NewValue.HasValue)
                {
                    if (val.NewValue.Value > 0)
                    {
                        m_modeBeforePurge = (m_prop_FlowMode.Property.Value.HasValue && 3 == m_prop_FlowMode.Property.Value.Value) ? FlowModeEnums.Running : FlowModeEnums.StopFlow;
                        TaskSetFlowMode(FlowModeEnums.Purge);
                        m_latestPurgeStart = DateTime.Now;
                        m_hpgRampHandler.UpdateFlowActual = false;
                    }
                    else
                    {
                        TaskSetFlowMode(m_modeBeforePurge);
                    }
                }
            }
        }

        // ReSharper disable once ExcessiveIndentation
        private void OnPreflightSetPurgeProperty(SetPropertyEventArgs args)
        {
            // For a manual ready check that turns purge on, checks the rear-seal washing system.
            // Unless IsHorizonPump is set, it also warns when purge via sampler is not reported as
            // available.
            var val = args as SetIntPropertyEventArgs;
            if (val != null)
            {
                if (val.NewValue.HasValue)
                {
                    m_Driver.Main.PreflightCheckAlarm(args.RunContext, args.Property);

                    // ReSharper disable once ExcessiveIndentation
                    if (val.NewValue.Value == 1 && val.RunContext.IsReadyCheck && val.RunContext.IsManual)
                    {
                        if (null != m_Driver.Main.RearSealModule)
                        {
                            m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                        }
                        if (!m_Driver.IsHorizonPump) // no purge via sampler available for Horizon Pumps so no need to show warning
                        {
                            if (!m_prop_PurgeViaSamplerAvailable.Property.Value.HasValue || m_prop_PurgeViaSamplerAvailable.Property.Value.Value != 1)
                            {
                                m_PumpDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Warn_StartPurge);
                            }
                        }
                    }
                }
            }
        }

        // ReSharper disable once ExcessiveIndentation
        internal bool CheckPressureAndFlowFootprint(double pressUpperLimit, double flow, bool setFlow, RetentionTime ret)
        {
            // The footprint is a straight line from (MinPress, FlowStartMinPress) to (MaxPress,
            // FlowEndMaxPress). Nothing is reported without a footprint or for an upper limit at
            // or below MinPress. Returns true when a warning was issued; callers store that so
            // they issue it once per run context.
            if (m_pressFlowFootprint == null)
            {
                return false;
            }

            if (pressUpperLimit <= m_pressFlowFootprint.m_MinPress)
            {
                return false;
            }

            if (setFlow)
            {
                if (pressUpperLimit < m_pressFlowFootprint.m_MinPress)
                {
                    return false;
                }
                // Flow check: the flow allowed at this upper limit is read off the line. With
                // MinPress 100, MaxPress 200, FlowStartMinPress 10 and FlowEndMaxPress 5, a limit
                // of 150 allows 10 − (5 / 100) × 50 = 7.5, so a flow of 8 is reported.
                double flowLimit = m_pressFlowFootprint.m_FlowStartMinPress - ((m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress) / (m_pressFlowFootprint.m_MaxPress - m_pressFlowFootprint.m_MinPress)) * (pressUpperLimit - m_pressFlowFootprint.m_MinPress);
                if (flowLimit < flow)
                {
                    string errMsg = string.Empty;
                    // The message variant with a time is used unless the retention time is the
                    // initial one.
                    if (ret.Initial)
                    {
                        errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet, flow, flowLimit, pressUpperLimit, PressureModule.PressureUnit);
                    }
                    else
                    {
                        errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet_Time, flow, flowLimit, pressUpperLimit, PressureModule.PressureUnit, ret.Minutes);
                    }
                    m_PumpDevice.AuditMessage(AuditLevel.Warning, errMsg);
                    return true;
                }
            }
            else
            {
                // Pressure check: the highest upper limit allowed for this flow, floored and not
                // below MinPress. With the same numbers, a flow of 7.5 gives 200 + (−100 / 5) ×
                // 2.5 = 150, so an upper limit of 160 is reported.
                double pressLimit = m_pressFlowFootprint.m_MaxPress + ((m_pressFlowFootprint.m_MinPress - m_pressFlowFootprint.m_MaxPress) / (m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress)) * (flow - m_pressFlowFootprint.m_FlowEndMaxPress);
                pressLimit = Math.Floor(pressLimit);

                if (pressLimit < m_pressFlowFootprint.m_MinPress)
                {
                    pressLimit = m_pressFlowFootprint.m_MinPress;
                }

                if (pressLimit < pressUpperLimit)
                {
                    string errMsg = string.Empty;
                    if (ret.Initial)
                    {
                        errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet, pressUpperLimit, pressLimit, flow, PressureModule.PressureUnit);
                    }
                    else
                    {
                        errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet_Time, pressUpperLimit, pressLimit, flow, PressureModule.PressureUnit, ret.Minutes);
                    }
                    m_PumpDevice.AuditMessage(AuditLevel.Warning, errMsg);
                    return true;
                }
            }
            return false;
        }

        // ReSharper disable once ExcessiveIndentation
        internal bool CheckDoubleFlowMode(HPGFlowHandlerPreflightData pfData, bool isManual, bool IsReadyCheck)
        {
            // Checks the larger solvent share of the flow against the range maximum read in double
            // flow mode. Nothing is checked without that maximum, preflight data or a retention
            // time.
            if (!m_FlowRangeMax.HasValue ||  null == pfData || null == pfData.retTimeThisTimestep)
            {
               return false;
            }
            if (!IsReadyCheck)
            {
               if ( null == pfData.m_flowRamp || null == pfData.m_gradientRamps || null == pfData.m_gradientRamps[1])
               {
                  return false;
               }
            }
            bool bError = false;
            double? apoints = null;
            // The A percentage comes from component 0 when there is no side-B ramp. Otherwise it
            // comes from the preflight data at this time, or at the initial time from 100 minus
            // the side-B start value.
            if (null == pfData.m_gradientRamps[1])
            {
               apoints = m_FlowHandler.ComponentProperties[0].Value;
            }
            else
            {
               if (!pfData.retTimeThisTimestep.Initial)
               {
                  apoints = pfData.PercentAAt(pfData.retTimeThisTimestep);
               }
               else
               {
                  apoints = 100.0 - pfData.m_gradientRamps[1].StartValue;
               }
            }

            if (apoints.HasValue)
            {
               // ReSharper disable once ExcessiveIndentation
               bool bInverted = false;
               // A share below 50 is replaced by its complement, so the larger side is checked. A
               // flow of 80 with A at 30 checks 80 × 70 / 100 = 56, which exceeds a maximum of 50
               // and issues an abort.
               if (apoints.Value < 50.0)
               {
                  apoints = 100.0 - apoints.Value;
                  bInverted = true;
               }

               double flow = 0;
               if (null != pfData.m_flowRamp)
               {
                  flow = pfData.m_flowRamp.ValueAt(pfData.retTimeThisTimestep);
               }
               else
               {
                  flow = m_FlowHandler.FlowNominalProperty.Value.Value;
               }
               double dFlow = (flow * apoints.Value) / 100.0;
               if (dFlow > m_FlowRangeMax)
               {
                  string errMsg;
                  if (!pfData.retTimeThisTimestep.Initial)
                  {
                     errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Err_Pf_DoubleFlowMode, flow,
                                            pfData.retTimeThisTimestep.Minutes, bInverted ? 100.0 - apoints.Value : apoints.Value,
                                            bInverted ? apoints.Value : 100.0 - apoints.Value, 5000.0 / apoints.Value);
                  }
                  else
                  {
                     errMsg = string.Format(CultureInfo.InvariantCulture, Resources.Err_Pf_DoubleFlowMode_NoRetention, flow,
                                            bInverted ? 100.0 - apoints.Value : apoints.Value, bInverted ? apoints.Value : 100.0 - apoints.Value, 5000.0 / apoints.Value);
                  }
                  m_PumpDevice.AuditMessage(AuditLevel.Abort, errMsg);
                  bError = true;
               }
            }
            return bError;
        }

        /// <summary>
        /// Polls every 100 ms, at most 50 times, until OnFlowModeUpdated clears
        /// m_waitForFlowModeInit. After about five seconds without a mode report it throws.
        /// </summary>
        private void WaitForFlowModeInit()
        {
            int ii;
            for (ii = 0; m_waitForFlowModeInit && ii < 50; ii++)
            {
                Thread.Sleep(100);
            }
            if (ii >= 50)
            {
                throw new Exception(Resources.error_connect_set_flow_Mode);
            }
        }

        /// <summary>
        /// Sets the nominal mode before sending, so local state changes while the reply is pending.
        /// OnSetFlowModeCallback puts it back to the firmware value on failure.
        /// </summary>
        private void TaskSetFlowMode(FlowModeEnums newMode)
        {
            var oldMode = m_nominalFlowMode;
            m_nominalFlowMode = newMode;
            if (m_latestPGMWithClock != null)
            {
                TimeSpan diffTime = DateTime.Now - m_latestBaseTimeReset;
                string modeCmd = string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.Mode", m_FlowIdx);
                // During a clocked program, the mode is sent with a time: milliseconds since the
                // base-time reset plus program start × GRAD_CLOCK_DIV. Sent 1500 ms after the
                // reset with a start of 30, that gives 1800.
                string modeVal = string.Format(CultureInfo.InvariantCulture, "{0:d},{1:d}", (Int32)newMode, Convert.ToInt64(diffTime.TotalMilliseconds) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * GRAD_CLOCK_DIV));
                m_CommLink.TaskSend(new VanquishCommPackage(modeCmd, modeVal, OnSetFlowModeCallback));
                string auditMessage = string.Format(CultureInfo.InvariantCulture, "New flow mode ({1:d}): {0}, old nominal {2}", m_nominalFlowMode, Convert.ToInt64(diffTime.TotalMilliseconds) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * GRAD_CLOCK_DIV), oldMode);
                m_Driver.DumpWithSource(m_PumpDevice.Name, auditMessage);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, auditMessage);
                }
            }
            else
            {
                // Outside a clocked program, only the mode value is sent.
                string modeCmd = string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.Mode", m_FlowIdx);
                m_CommLink.TaskSend(new VanquishCommPackage(modeCmd, (Int32)newMode, OnSetFlowModeCallback));
                string auditMessage = string.Format(CultureInfo.InvariantCulture, "New flow mode (no time): {0}, old nominal {1}", m_nominalFlowMode, oldMode);
                m_Driver.DumpWithSource(m_PumpDevice.Name, auditMessage);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.DebugMask, auditMessage);
                }
            }
        }

        /// <summary>
        /// A reply containing .Mode=OK or .Mode=. counts as success. Otherwise the firmware error
        /// is parsed and audited; if parsing fails, it is an abort with an unknown cause.
        /// </summary>
        public void OnSetFlowModeCallback(VanquishCommPackage cmd)
        {
            // check success
            if (cmd.HasResponse && !cmd.Response.Contains(".Mode=OK") && !cmd.Response.Contains(".Mode=."))
            {
                string message;
                string source;
                AuditLevel auditLevel;
                if (!ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out message, out source, out auditLevel))
                {
                    message = Resources.CauseUnknown;
                    auditLevel = AuditLevel.Abort;
                }

                var prefix = m_CommLink.GetPrefixFromSource(source);
                string msg = string.Format(CultureInfo.InvariantCulture, Resources.ErrorSetFlowMode, (prefix + message));
                DDKDevice.AuditMessage(auditLevel, msg);

                // The nominal mode is reset to the mode symbol's value when that is a defined
                // FlowModeEnums value.
                var valFlowMode = m_prop_FlowMode.Property.Value;
                if (valFlowMode.HasValue && Enum.IsDefined(typeof(FlowModeEnums), valFlowMode.Value))
                {
                    m_nominalFlowMode = (FlowModeEnums)valFlowMode.Value;
                }
            }
        }

        // ReSharper disable once ExcessiveIndentation
        public void OnFlowModeUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // Handles a firmware mode report. Purge modes switch the Purge symbol on. Leaving
            // purge while Purge was on is audited as a warning, unless IsHorizonPump is set or
            // purge via sampler is available. An unsolicited end of purge returns the nominal mode
            // to the mode before purging.
            var val = args as ValueUpdatedEventArgsInt;
            if (val.NewValue == (int)FlowModeEnums.Purge || val.NewValue == (int) FlowModeEnums.PurgeHold)
            {
                m_prop_Purge.Update(1);
            }
            else
            {
                if (m_prop_Purge.Value.HasValue)
                {
                    if (1 == m_prop_Purge.Value.Value)
                    {
                        AuditLevel level = (!m_Driver.IsHorizonPump && m_prop_PurgeViaSamplerAvailable.Property.Value != 1)
                                               ? AuditLevel.Warning
                                               : AuditLevel.Normal;
                        m_PumpDevice.AuditMessage(level, Resources.StoppedPurging);

                        if (args.Unsolicited && FlowModeEnums.Purge == m_nominalFlowMode)
                        {
                            m_nominalFlowMode = m_modeBeforePurge;
                        }
                    }
                }
                m_prop_Purge.Update(0);
                // Actual-flow updates by the ramp handler are switched back on only in demo mode.
                m_hpgRampHandler.UpdateFlowActual = m_Driver.Cfg.IsDemoMode;
            }

            // Stop modes turn MotorOn off. If the motor was on and the firmware stopped while the
            // nominal mode was not a stop mode, the stop is flagged as unsolicited, which OnSync
            // and OnTransferPreflightToRun use to restart the flow. A stopped purge falls back to
            // the mode before purging, and a held purge falls back to Hold.
            if (val.NewValue == (Int32)FlowModeEnums.StopFlow || val.NewValue == (Int32)FlowModeEnums.StopFlowHold)  // StopFlow-Modus
            {
                bool motorOn = m_prop_MotorOn.Value.HasValue && 1 == m_prop_MotorOn.Value.Value;
                m_prop_MotorOn.Update(0);
                if (motorOn && args.Unsolicited && m_nominalFlowMode != FlowModeEnums.StopFlow && m_nominalFlowMode != FlowModeEnums.StopFlowHold)
                {
                    m_Driver.DumpWithSource(m_PumpDevice.Name, "Detected Unsolicited StopFlow");
                    m_bFlowStoppedUnsolicited = true;
                    if (m_nominalFlowMode == FlowModeEnums.Purge)
                    {
                        m_nominalFlowMode = m_modeBeforePurge;
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                    {
                        m_nominalFlowMode = FlowModeEnums.Hold;
                        m_flowModeBeforeHold = m_modeBeforePurge;
                    }
                }
            }
            else // Running-Modus
            {
                // Any other reported mode counts as running and turns MotorOn on.
                m_prop_MotorOn.Update(1);
            }

            m_waitForFlowModeInit = false; // we do receive status messages for this symbol, so it works
        }

        /// <summary>
        /// MotorOn maps to Running or StopFlow, or to Hold or StopFlowHold while the run clock
        /// holds. Switching the motor on clears the unsolicited-stop flag.
        /// </summary>
        private void OnSetPropertyMotorOn(SetPropertyEventArgs args)
        {
            var val = args as SetIntPropertyEventArgs;
            if (val != null)
            {
                if (val.NewValue.HasValue)
                {
                    if (!m_bFlowHolded)
                    {
                        TaskSetFlowMode((val.NewValue.Value > 0) ? FlowModeEnums.Running : FlowModeEnums.StopFlow);
                    }
                    else
                    {
                        TaskSetFlowMode((val.NewValue.Value > 0) ? FlowModeEnums.Hold : FlowModeEnums.StopFlowHold);
                    }
                    // ReSharper disable once ExcessiveIndentation
                    if (val.NewValue.Value > 0)
                    {
                        m_bFlowStoppedUnsolicited = false;
                    }
                }
            }
        }

        // ReSharper disable once ExcessiveIndentation
        private void m_prop_MotorOn_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            // Checks the alarm state for any value. For a manual ready check that switches the
            // motor on, it also checks the rear-seal washing system.
            var val = args as SetIntPropertyEventArgs;
            if (val != null)
            {
                if (val.NewValue.HasValue)
                {
                    m_Driver.Main.PreflightCheckAlarm(args.RunContext, args.Property);
                }
            }
            var valInt = args as SetIntPropertyEventArgs;
            if (null != valInt)
            {
                if (valInt.NewValue.HasValue)
                {
                    if (valInt.NewValue.Value == 1)
                    {
                        if (null != m_Driver.Main.RearSealModule)
                        {
                            // ReSharper disable once ExcessiveIndentation
                            if (valInt.RunContext.IsReadyCheck && valInt.RunContext.IsManual)
                            {
                                m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the reason bit mask into text. Each set bit among bits 0 to 30 adds the resource
        /// DiagnosticsNotReady_Bit&lt;i&gt;, or a generic text with the bit number when that
        /// resource is empty. A mask of 5 lists bits 0 and 2; null or 0 gives an empty string.
        /// </summary>
        private void PurgeViaSamplerNotAvailableReasons_StatusChanged(int? newValue)
        {
            if ((!newValue.HasValue) || (0 == newValue.Value))
            {
                // clear reasons if no token is set, might be left over from previous status changes or connection state
                m_prop_PurgeViaSamplerNotAvailableReasons.Update(string.Empty);
            }

            var sb = new StringBuilder();
            for (int i = 0; i < 31; ++i)
            {
                int flag = 1 << i;
                if ((newValue & flag) == flag)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    var resourceKey = String.Format(CultureInfo.CurrentCulture, "DiagnosticsNotReady_Bit{0}", i);
                    var resourceString = Resources.ResourceManager.GetString(resourceKey, Resources.Culture);
                    if (string.IsNullOrEmpty(resourceString))
                    {
                        resourceString = string.Format(CultureInfo.CurrentCulture, Resources.DiagnosticsNotReady_Unknown, i);
                    }
                    sb.Append(resourceString);
                }
            }

            m_prop_PurgeViaSamplerNotAvailableReasons.Update(sb.ToString());
        }

        // ReSharper disable once FunctionComplexityOverflow
        private void CreateFluidicProperty()
        {
            // The string type is sized to the description without serial number and mixer volume,
            // plus 10 characters. Later full descriptions are written into this symbol.
            string fluidicDescription = GetFluidicDescription(true);
            m_prop_Fluidics = DDKDevice.CreateStandardProperty(StandardPropertyID.SymbolFluidics, m_Driver.DDK.CreateString(fluidicDescription.Length + 10));
            m_prop_Fluidics.AuditLevel = AuditLevel.DataMask | AuditLevel.Configuration;
            m_prop_Fluidics.Update(fluidicDescription);
        }

        private void OnPreflightSetMixerTypeProperty(SetPropertyEventArgs args)
        {
           CheckMixerTypeForValidValue(args);
        }

        // ReSharper disable once FunctionComplexityOverflow
        private bool CheckMixerTypeForValidValue(SetPropertyEventArgs args)
        {
            // Negative mixer values, such as the start value -1, are rejected with an abort
            // message. Null and non-negative values pass.
            var val = args as SetIntPropertyEventArgs;
            if (null != val)
            {
                if (val.NewValue.HasValue)
                {
                    // ReSharper disable once ExcessiveIndentation
                    if (val.NewValue.Value < 0)
                    {
                        string auditMessage = String.Format(CultureInfo.InvariantCulture, Resources.Error_NoUnknownMixerTypeAllowed, args.Property.Name);
                        m_PumpDevice.AuditMessage(AuditLevel.Abort, auditMessage);
                        return false;
                    }
                }
            }
            return true;
        }

        // ReSharper disable once FunctionComplexityOverflow
        private void OnSetCapillaryMixerType(SetPropertyEventArgs args)
        {
            if (!CheckMixerTypeForValidValue(args))
            {
                return;
            }
            var val = args as SetIntPropertyEventArgs;
            if (null != val)
            {
                if (val.NewValue != null)
                {
                    // A capillary change passes null for the static side, so the writer thread
                    // keeps the current static value. The static handler below does the reverse.
                    int? statVal = null;
                    int? capVal = val.NewValue;
                    UpdateStaticMixer(statVal, capVal);
                }
            }
        }

        // ReSharper disable once FunctionComplexityOverflow
        private void OnSetStaticMixerType(SetPropertyEventArgs args)
        {
            if (!CheckMixerTypeForValidValue(args))
            {
                return;
            }
            var val = args as SetIntPropertyEventArgs;
            if (null != val)
            {
                if (val.NewValue != null)
                {
                    int? statVal = val.NewValue;
                    int? capVal = null;
                    UpdateStaticMixer(statVal, capVal);
                }
            }
        }

        /// <summary>
        /// Runs the firmware write on a new thread, so the set handler returns at once.
        /// </summary>
        private void UpdateStaticMixer(int? staticValue, int? capValue)
        {
            FluidicDescUpdate tmpFluidicDesc = new FluidicDescUpdate(staticValue, capValue);
            ParameterizedThreadStart parameterizedThreadStart = new ParameterizedThreadStart(UpdateStaticMixerThreadFunc);
            Thread thread = new Thread(parameterizedThreadStart);
            thread.Start(tmpFluidicDesc);
        }

        // ReSharper disable once FunctionComplexityOverflow
        private void UpdateStaticMixerThreadFunc(object obj)
        {

            // Holds m_mixerConfigCallsSyncObj for the whole write and wait, so one mixer command
            // at a time is outstanding.
            Monitor.Enter(m_mixerConfigCallsSyncObj);
            try
            {
               m_bGotMixerUpdateCallback = false;
               var fluidicDescUpdate = obj as FluidicDescUpdate;
               if (null != fluidicDescUpdate)
               {
                  Int32 staticValue = 0;
                  Int32 capValue = 0;
                  // A side passed as null takes the property's current value if it is positive,
                  // and 0 otherwise.
                  if (!fluidicDescUpdate.StaticMixer.HasValue)
                  {
                     if ((null != m_prop_StaticMixerType) && m_prop_StaticMixerType.Value.HasValue)
                     {
                        // ReSharper disable once ExcessiveIndentation
                        if (m_prop_StaticMixerType.Value.Value > 0)
                        {
                           staticValue = m_prop_StaticMixerType.Value.Value;
                        }
                     }
                  }
                  else
                  {
                     staticValue = fluidicDescUpdate.StaticMixer.Value;
                  }

                  if (!fluidicDescUpdate.CapillaryMixer.HasValue)
                  {
                     if ((null != m_prop_CapillaryMixerType) && m_prop_CapillaryMixerType.Value.HasValue)
                     {
                        // ReSharper disable once ExcessiveIndentation
                        if (m_prop_CapillaryMixerType.Value.Value > 0)
                        {
                           capValue = m_prop_CapillaryMixerType.Value.Value;
                        }
                     }
                  }
                  else
                  {
                     capValue = fluidicDescUpdate.CapillaryMixer.Value;
                  }

                  // Packs both mixers into one value, with the static mixer in the low 16 bits and
                  // the capillary mixer shifted left by 16. Static 3 with capillary 2 gives 3 + 2
                  // × 65536 = 131075.
                  int val = staticValue + (capValue << 16);
                  string txtStat = string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.MixerType", m_FlowIdx);
                  VanquishCommPackage pkg = new VanquishCommPackage(txtStat, val, OnUpdateStaticMixerCB);
                  m_CommLink.TaskSend(pkg);
                  // Polls every 50 ms until OnUpdateStaticMixerCB sets the flag or about two
                  // seconds pass. The lock is released in either case.
                  DateTime startedWaiting = DateTime.UtcNow;
                  TimeSpan reallyWaited;
                  do
                  {
                     reallyWaited = DateTime.UtcNow - startedWaiting;
                     Thread.Sleep(50);
                  } while (!m_bGotMixerUpdateCallback && reallyWaited.TotalSeconds < 2.0);
               }
            }
            catch (Exception e)
            {
                m_Driver.DumpException(m_PumpDevice.Name, e);
            }
            finally
            {
                Monitor.Exit(m_mixerConfigCallsSyncObj);
            }
        }

        /// <summary>
        /// On success, the sent value is decoded back into both mixer symbols and the fluidic
        /// description is rebuilt. Otherwise the error is reported. The finally block sets the flag
        /// the writer thread polls.
        /// </summary>
        private void OnUpdateStaticMixerCB(VanquishCommPackage cmd)
        {
            try
            {
                if (cmd != null && cmd.Result == ECommunicationResults.Success)
                {
                    UpdateNewMixerTypeValues(Convert.ToInt32(cmd.Value));
                    m_prop_Fluidics.Update(GetFluidicDescription());
                }
                else
                {
                    if (cmd.Result == ECommunicationResults.ProtocolError)
                    {
                        ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    }
                    m_PumpDevice.AuditMessage(AuditLevel.Abort, Resources.Error_SettingStaticMixer);
                }
            }
            catch (Exception e)
            {
                m_Driver.DumpException(m_PumpDevice.Name, e);
            }
            finally
            {
                m_bGotMixerUpdateCallback = true;
            }
        }

        /// <summary>
        /// Splits the packed value: the low 16 bits are the static mixer and bits 16 to 30 the
        /// capillary mixer. A field of all ones (65535 or 32767) becomes -1. 131075 gives static 3
        /// and capillary 2.
        /// </summary>
        private void UpdateNewMixerTypeValues(int newFWVal)
        {
            int newStaticValue = newFWVal & 65535;
            if (newStaticValue == 65535)
            {
                newStaticValue = -1;
            }
            Int32 newCapValue = (newFWVal & 2147418112) >> 16;
            if (newCapValue == 32767)
            {
                newCapValue = -1;
            }

            m_prop_StaticMixerType.Update(newStaticValue);
            m_prop_CapillaryMixerType.Update(newCapValue);
        }

        /// <summary>
        /// Builds the fluidic XML from the Fluidics_HPG template, filling in driver, device, token
        /// and symbol names. With isCheckForLength set, the serial number and mixer volume are left
        /// out. Any exception yields &lt;Fluidics /&gt;.
        /// </summary>
        private string GetFluidicDescription( bool isCheckForLength = false)
        {
            string fluidicDescription = string.Empty;
            try
            {

                var document = new XmlDocument();
                document.LoadXml(Resources.Fluidics_HPG);

                // set the dynamic values in document

                XmlElement driverNode = document.DocumentElement.SelectSingleNode("Driver") as XmlElement;
                
                XmlAttribute driverName = driverNode.Attributes["name"];
                driverName.Value = m_Driver.MainDDKDevice.Name;

                if (!isCheckForLength)
                {
                    XmlAttribute driverSerial = driverNode.Attributes["serial"];
                    driverSerial.Value = m_Driver.Main.SerialNumberModule;
                }

                XmlElement objectsNode = driverNode.SelectSingleNode("Objects") as XmlElement;

                XmlAttribute objectsName = objectsNode.Attributes["name"];
                objectsName.Value = DDKDevice.Name;

                XmlElement unitNode = objectsNode.SelectSingleNode("FlowUnit[@name=\"HPGUnit\"]") as XmlElement;
                
                XmlElement symbol = unitNode.SelectSingleNode("Symbol") as XmlElement;
                symbol.Attributes["device"].Value = m_Driver.MainDDKDevice.Name + "." + DDKDevice.Name;

                XmlElement token = unitNode.SelectSingleNode("Token") as XmlElement;
                token.Attributes["prefix"].Value = string.Format("Flow{0:d}", m_FlowIdx);

                foreach (var composition in unitNode.SelectNodes("Composition/Symbol"))
                {
                    var compSymbol = composition as XmlElement;
                    compSymbol.Attributes["device"].Value = m_Driver.MainDDKDevice.Name + "." + DDKDevice.Name;
                }

                foreach (var valve in objectsNode.SelectNodes("Valve/Symbol"))
                {
                    var valveSymbol = valve as XmlElement;
                    valveSymbol.Attributes["device"].Value = m_Driver.MainDDKDevice.Name + "." + DDKDevice.Name;
                }

                // The mixer volume is the static chamber's volume plus a capillary volume that
                // goes with that chamber, replaced by the volume of an explicitly set capillary
                // mixer. A 150 µl chamber with the 25 µl capillary mixer gives 175 µl. Chamber
                // types not listed use 35 plus 0, and Unknown leaves the template value.
                if (!isCheckForLength)
                {
                    XmlElement capMixer = objectsNode.SelectSingleNode("Capillary[@name=\"Mixer\"]") as XmlElement;
                    if (capMixer != null && capMixer.Attributes["volume"] != null && StaticMixer != MixingChamberTypes.Unknown)
                    {
                        int staticVolume = 35;
                        int capVolume = 0;
                        switch (StaticMixer)
                        {
                            case MixingChamberTypes.None:
                                staticVolume = 0;
                                capVolume = 0;
                                break;
                            case MixingChamberTypes.VPUMP_InlineFilter_10ul:
                                staticVolume = 10;
                                capVolume = 25;
                                break;
                            case MixingChamberTypes.VPUMP_75ul:
                                staticVolume = 75;
                                capVolume = 25;
                                break;
                            case MixingChamberTypes.VPUMP_150ul:
                                staticVolume = 150;
                                capVolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_350ul:
                                staticVolume = 350;
                                capVolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_750ul:
                                staticVolume = 750;
                                capVolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_1500ul:
                                staticVolume = 1500;
                                capVolume = 50;
                                break;
                        }

                        switch (CapillaryMixer)
                        {
                            case CapillaryMixerTypes.VPUMP_50ul:
                                capVolume = 50;
                                break;
                            case CapillaryMixerTypes.VPUMP_25ul:
                                capVolume = 25;
                                break;
                            case CapillaryMixerTypes.Default:
                            case CapillaryMixerTypes.None:
                            default:
                                break;
                        }

                        capMixer.Attributes["volume"].Value = String.Format(CultureInfo.InvariantCulture, "{0:d} µl", staticVolume + capVolume);
                    }
                }
                
                // The Connections node gets a name attribute holding the device name, created if
                // it is missing.
                var connectionsNode = driverNode.SelectSingleNode("Connections") as XmlElement;

                driverName = connectionsNode.Attributes["name"];
                if (driverName == null)
                {
                    driverName = document.CreateAttribute("name");
                    connectionsNode.Attributes.Append(driverName);
                }

                driverName.Value = DDKDevice.Name;

                fluidicDescription = document.DocumentElement.OuterXml;
            }
            catch (Exception e)
            {
                m_Driver.DumpWithSource(m_PumpDevice.Name, "Error creating the fluidic description");
                m_Driver.DumpException(m_PumpDevice.Name, e);
                fluidicDescription = "<Fluidics />";
            }

            return fluidicDescription;
        }

        #endregion


        #region public properties

        /// <summary>
        /// True between the device's sequence start and end events. Outside a sequence, a
        /// SmartStrokeOutsideQueueRun change is also sent as status at once.
        /// </summary>
        public bool SequenceRunning
        {
            get
            {
                return m_SequenceRunning;
            }
        }

        public InstrumentID Instrument
        {
            get
            {
                return (InstrumentID)m_PumpDevice.InstrumentMap;
            }
        }

        #endregion

        #region event handlers


        private void m_PumpDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            m_SequenceRunning = true;
        }

        /// <summary>
        /// At sequence end, the outside-queue setting is sent again as the firmware status.
        /// </summary>
        private void m_PumpDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_SequenceRunning = false;
            if (HasSmartStrokeOption())
                SendSmartStrokeStatusToFirmware(m_prop_SmartStrokeOutsideQueueRun.Property.Value);
        }

        /// <summary>
        /// Rejects a non-zero value that the firmware does not support. Otherwise it stores and
        /// sends the outside-queue option.
        /// </summary>
        private void OnSetPropertySmartStrokeOutsideQueueRun(SetPropertyEventArgs args)
        {
            var intArgs = args as SetIntPropertyEventArgs;
            if (null != intArgs)
            {
                if (IsInvalidSmartStrokeValue(intArgs.NewValue))
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Error,
                        string.Format(Resources.PF_Error_SmartStrokeNotSupportedByFirmwareVersion, m_Driver.Main.FirmwareVersionModule));
                    return;
                }
                SetSmartStrokeOutsideQueueRunOption(intArgs.NewValue);
            }

        }

        /// <summary>
        /// Only reports an unsupported value. The SmartStroke value itself is applied at run start
        /// in OnTransferPreflightToRun.
        /// </summary>
        private void OnSetPropertySmartStroke(SetPropertyEventArgs args)
        {
            var intArgs = args as SetIntPropertyEventArgs;
            if (null != intArgs)
            {
                if (intArgs.NewValue.HasValue) // in case of undefined value the device does not support the SmartStroke options
                {
                    if (IsInvalidSmartStrokeValue(intArgs.NewValue))
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.Error,
                            string.Format(Resources.PF_Error_SmartStrokeNotSupportedByFirmwareVersion, m_Driver.Main.FirmwareVersionModule));
                    }
                }
            }

        }

        /// <summary>
        /// Setting SmartStroke manually is reported as an error; its value is applied from a method
        /// at run start.
        /// </summary>
        private void OnPreflightSetPropertySmartStroke(SetPropertyEventArgs args)
        {
            if (args != null && args.RunContext.IsManual)
            {
                m_PumpDevice.AuditMessage(AuditLevel.Error, Resources.PF_Error_SmartStrokeNotAllowedToBeSetManually);
            }
        }

        /// <summary>
        /// A manual preflight of the outside-queue option reports values the firmware does not
        /// support.
        /// </summary>
        private void OnPreflightSetPropertySmartStrokeOutsideQueueRun(SetPropertyEventArgs args)
        {
            var intArgs = args as SetIntPropertyEventArgs;
            if (null != intArgs && intArgs.RunContext.IsManual)
            {
                if (IsInvalidSmartStrokeValue(intArgs.NewValue))
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Error,
                        string.Format(Resources.PF_Error_SmartStrokeNotSupportedByFirmwareVersion, m_Driver.Main.FirmwareVersionModule));
                }
            }
        }

        /// <summary>
        /// Scans each batch entry's program for assignments to the SmartStroke symbols with an
        /// unsupported value, and reports the first one in the batch. The message is prefixed with
        /// the sequence and entry for samples, or with the method type for smart shutdown, standby
        /// and startup.
        /// </summary>
        private void ValidateMethodForSmartStrokePropertiesUsingDevice(BatchPreflightEventArgs args)
        {
            bool isBadMethodInBatch = false;
            foreach (var preflightEntry in args.BatchPreflight.Entries)
            {
                if (null != preflightEntry && null != preflightEntry.RunContext && false == isBadMethodInBatch)
                {
                    foreach (var progStep in preflightEntry.RunContext.ProgramSteps)
                    {
                        var blockProgStep = progStep as IPropertyAssignmentStep;
                        if (null != blockProgStep && null != blockProgStep.Property  && false == isBadMethodInBatch && blockProgStep.Value is IIntPropertyValue && HasSmartStrokeOption())
                        {
                            if (blockProgStep.Property == m_prop_SmartStroke.Property
                                || blockProgStep.Property == m_prop_SmartStrokeOutsideQueueRun.Property
                                )
                            {
                                int? value = (blockProgStep.Value as IIntPropertyValue).Value;
                                if (true == IsInvalidSmartStrokeValue(value))
                                {
                                    string batchInfo = string.Empty;
                                    // ReSharper disable once SwitchStatementMissingSomeCases

                                    switch (preflightEntry.RunContext.InstrumentMethodType)
                                    {
                                        case InstrumentMethodTypeID.MeInstrumentMethod:
                                            var sample = preflightEntry as ISamplePreflight;
                                            if (null != sample)
                                            {
                                                var sequenceName = m_Driver.ExtractSequenceNameFromSampleMoniker(sample.LocalUrl);
                                                var entryNumber = sample.Number.ToString(CultureInfo.CurrentCulture);

                                                batchInfo = string.Format(Resources.PF_Error_BatchPreflightErrorPrefix, sequenceName, entryNumber);
                                            }
                                            break;
                                        case InstrumentMethodTypeID.MeSmartShutdown:
                                            batchInfo = string.Format(Resources.SmartShutdown);
                                            break;
                                        case InstrumentMethodTypeID.MeSmartStandby:
                                            batchInfo = string.Format(Resources.SmartStandby);
                                            break;
                                        case InstrumentMethodTypeID.MeSmartStartup:
                                            batchInfo = string.Format(Resources.SmartStartup);
                                            break;
                                    }
                                    batchInfo += string.Format(Resources.PF_Error_SmartStrokeNotSupportedByFirmwareVersion, m_Driver.Main.FirmwareVersionModule);
                                    m_PumpDevice.AuditMessage(AuditLevel.Error, batchInfo);
                                    isBadMethodInBatch = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same check for the batch's emergency method and reports at most once.
        /// </summary>
        private void ValidateEmergencyMethodForSmartStrokePropertiesUsingDevice(BatchPreflightEventArgs args)
        {
            bool isBadEmergencyMethodInBatch = false;
            var emergencyMethod = args.BatchPreflight.EmergencyProgramPreflight;
            if (null == emergencyMethod || null == emergencyMethod.RunContext || false == emergencyMethod.RunContext.IsEmergency)
            {
                return;
            }

            foreach (var progStep in emergencyMethod.RunContext.ProgramSteps)
            {
                var blockProgStep = progStep as IPropertyAssignmentStep;
                if (null != blockProgStep && null != blockProgStep.Property && blockProgStep.Value is IIntPropertyValue && false == isBadEmergencyMethodInBatch && HasSmartStrokeOption())
                {
                    if (blockProgStep.Property == m_prop_SmartStroke.Property
                        || blockProgStep.Property == m_prop_SmartStrokeOutsideQueueRun.Property
                        )
                    {
                        int? value = (blockProgStep.Value as IIntPropertyValue).Value;
                        if (true == IsInvalidSmartStrokeValue(value))
                        {
                            string batchInfo = Resources.EmergencyMethod;
                            batchInfo += string.Format(Resources.PF_Error_SmartStrokeNotSupportedByFirmwareVersion, m_Driver.Main.FirmwareVersionModule);
                            m_PumpDevice.AuditMessage(AuditLevel.Error, batchInfo);
                            isBadEmergencyMethodInBatch = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a method's SmartStroke value at run start. Null counts as 0; the value goes to
        /// the firmware status and is shown in the SmartStroke symbol. Unsupported values are
        /// ignored.
        /// </summary>
        private void SetSmartStrokeOption(int? smartStrokeValue)
        {
            if (false == IsInvalidSmartStrokeValue(smartStrokeValue) && HasSmartStrokeOption())
            {
                smartStrokeValue = smartStrokeValue == null ? (int?)0 : smartStrokeValue;
                SendSmartStrokeStatusToFirmware(smartStrokeValue); // use the smartstroke value and not the "smart-stroke-active" value
                m_prop_SmartStroke.Property.Update(smartStrokeValue.Value); // update properties to show user result, if only disabled, gives readonly
            }
        }

        /// <summary>
        /// Writes through the status symbol only when the firmware supports SmartStroke; null is
        /// sent as 0.
        /// </summary>
        private void SendSmartStrokeStatusToFirmware(int? smartStrokeValue)
        {
            //
            // send property SmartStroke and SmartStrokeOutsideQueueRun to the firmware which must be adjust
            // depending on user options
            //
            if (IsSmartStrokeSupportedByFirmware)
            {
                smartStrokeValue = smartStrokeValue == null ? (int?)0 : smartStrokeValue;
                m_prop_SmartStrokeStatus.SendNewValue((int)smartStrokeValue);
            }
        }

        /// <summary>
        /// Sends Flow&lt;n&gt;.SmartStrokeOutsideQueueRun directly, without a reply handler; null
        /// is sent as 0.
        /// </summary>
        private void SendSmartStrokeOutsideQueueRunToFirmware(int? value)
        {
            if (IsSmartStrokeSupportedByFirmware)
            {
                value = value == null ? (int?)0 : value;
                string txt = string.Format(CultureInfo.InvariantCulture, "Flow{0:d}.SmartStrokeOutsideQueueRun", m_FlowIdx);
                m_CommLink.TaskSend(new VanquishCommPackage(txt, value.Value, null));
            }
        }

        private void SetSmartStrokeOutsideQueueRunOption(int? smartStrokeOutsideQueueRunValue)
        {
            // ignore not supported options to avoid overwriting state in firmware
            if (false == IsInvalidSmartStrokeValue(smartStrokeOutsideQueueRunValue) && HasSmartStrokeOption() && IsSmartStrokeSupportedByFirmware)
            {
                // Null counts as 0. The value is sent and shown, and also becomes the status
                // unless a sequence is running.
                smartStrokeOutsideQueueRunValue = smartStrokeOutsideQueueRunValue == null ? (int?)0 : smartStrokeOutsideQueueRunValue;
                SendSmartStrokeOutsideQueueRunToFirmware(smartStrokeOutsideQueueRunValue);
                m_prop_SmartStrokeOutsideQueueRun.Property.Update((int)smartStrokeOutsideQueueRunValue);

                // send instantly only if we are not within a sequence. Otherwise, it wont work with the firmware.
                if (!SequenceRunning)
                    SendSmartStrokeStatusToFirmware(smartStrokeOutsideQueueRunValue);
            }
        }

        /// <summary>
        /// Null and 0 are accepted for any firmware. Any other value is accepted only when
        /// IsSmartStrokeSupportedByFirmware is true.
        /// </summary>
        private bool IsInvalidSmartStrokeValue(int? value)
        {
            // SmartStroke = enabled and smart stroke feature is not supported by firmware 
            if (value.HasValue && false == IsSmartStrokeSupportedByFirmware && value.Value != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the main module whether the firmware is at least the version passed to
        /// IsFirmwareNewerOrEqual.
        /// </summary>
        private bool IsSmartStrokeSupportedByFirmware
        {
            get
            {
                return m_Driver.Main.IsFirmwareNewerOrEqual(1, 99);
            }
        }

        private bool HasSmartStrokeOption()
        {
            return null != m_prop_SmartStroke;
        }

        /// <summary>
        /// On connect outside a sequence, the stored outside-queue option is sent as the firmware
        /// status, or 0 when it is unset.
        /// </summary>
        private void UpdateSmartStrokeOptionOnConnect()
        {
            if (HasSmartStrokeOption() == true && m_SequenceRunning==false)
            {
                int? currentOutsideQueueRun = (m_prop_SmartStrokeOutsideQueueRun.Property.Value.HasValue == true)
                                        ? m_prop_SmartStrokeOutsideQueueRun.Property.Value
                                        : 0; 

                SendSmartStrokeStatusToFirmware((int)currentOutsideQueueRun);
            }
        }

        /// <summary>
        /// Logs each status value the firmware pushes.
        /// </summary>
        private void OnPropSmartStrokeStatusOnValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            m_prop_SmartStrokeStatus.Property.LogValue();
        }

        /// <summary>
        /// Creates the ready symbol, with named values NotReady (0) and Ready (1), and the
        /// not-ready causes string.
        /// </summary>
        private void CreateReadyProperties()
        {
            ITypeInt readyCheck = m_Driver.DDK.CreateInt(0, 1);
            readyCheck.AddNamedValue("NotReady", 0);
            readyCheck.AddNamedValue("Ready", 1);
            m_prop_ready = m_PumpDevice.CreateStandardProperty(StandardPropertyID.SymbolReadyForInject, readyCheck);
            ITypeString notReadyCausesType = m_Driver.DDK.CreateString(257); // 255 plus 2
            m_prop_notReadyCauses = m_PumpDevice.CreateProperty("NotReadyCauses", Resources.hidNotReadyCausesFlowUnit, notReadyCausesType);
        }

        /// <summary>
        /// Recomputes the ready state. When disconnected, the channel is not ready and the cause is
        /// the disconnected text. Otherwise this channel's purge state is combined with every child
        /// module. Each not-ready child adds its cause, or the locked cause for locking support
        /// without one, joined by the delimiter.
        /// </summary>
        private void UpdateReadyProperties()
        {
            bool isReady = true;
            string notReadyCauses;
            if (false == m_bIsConnected)
            {
                isReady = false;
                notReadyCauses = Properties.Resources.NotReadyCauseDisconnected;
            }
            else
            {
                isReady = ReadyForInject();
                notReadyCauses = NotReadyCause;
                string delimiter = string.IsNullOrEmpty(notReadyCauses) ? string.Empty : Properties.Resources.Delimiter;

                foreach (var module in m_Modules)
                {
                    if (null != module && !module.ReadyForInject())
                    {
                        isReady = false;
                        string cause = string.Empty;
                        var rc = module as IVanquish_ModReadyCause;
                        if (null != rc)
                        {
                            cause = rc.NotReadyCause;
                        }
                        else if (module is VanquishModule_LockingSupport)
                        {
                            cause = Properties.Resources.NotReadyCauseLocked;
                        }
                        if (!string.IsNullOrEmpty(cause))
                        {
                            notReadyCauses += delimiter;
                            notReadyCauses += cause;
                            delimiter = Properties.Resources.Delimiter;
                        }
                    }
                }
            }

            m_prop_ready.Update(isReady ? 1 : 0);
            m_prop_notReadyCauses.Update(notReadyCauses);
        }

        /// <summary>
        /// Created in Init only when the pump device exists. It is also the single
        /// solvent-information consumer.
        /// </summary>
        private Pump4000_DiagnosticsDevice m_diagnosticsDevice;

        private IIntProperty m_prop_MotorOn;
        /// <summary>
        /// One name symbol per solvent, indexed by solvent; see the naming rule in Init.
        /// </summary>
        private IStringProperty[] m_prop_Equates;
        /// <summary>
        /// Index 0 selects the side-A channel and index 1 the side-B channel. Element 1 is null for
        /// a single solvent.
        /// </summary>
        private IIntProperty[] m_prop_Selector;
        private Vanquish_PropertyDouble m_prop_MaxRampUp;
        private Vanquish_PropertyDouble m_prop_MaxRampDown;

        public int FlowIndex
        {
            get { return m_FlowIdx; }
        }

        private Pump4000_ModulePressure m_ModulePressure;
        public Pump4000_ModulePressure PressureModule
        {
            get { return m_ModulePressure; }
        }

        public string FlowUnitInternalName
        {
            get { return m_CfgFlowUnitInternalName; }
        }

        /// <summary>
        /// Null when the configuration has no curve for this unit.
        /// </summary>
        private IIntProperty m_prop_Curve;
        private Vanquish_PropertyInt m_prop_FlowMode;
        /// <summary>
        /// The mode this class last set or accepted. It can differ from the firmware until
        /// OnSetFlowModeCallback or OnFlowModeUpdated corrects it.
        /// </summary>
        private FlowModeEnums m_nominalFlowMode;
        /// <summary>
        /// The mode saved on entering a clock hold and restored when the hold ends.
        /// </summary>
        private FlowModeEnums m_flowModeBeforeHold;

        // Physical properties of the flow handler
        private IStringProperty m_prop_modelNo;
        private IIntProperty m_prop_modelVariant;
        private IIntProperty m_prop_HeadType;
        private IStringProperty m_serialNumber;
        private IIntProperty m_prop_StaticMixerType;
        private IIntProperty m_prop_CapillaryMixerType;
        private IStringProperty m_prop_Fluidics;
        /// <summary>
        /// The three SmartStroke symbols are null unless IsHorizonPump was set during Init.
        /// </summary>
        private Vanquish_PropertyInt m_prop_SmartStroke;
        private Vanquish_PropertyInt m_prop_SmartStrokeStatus;
        private Vanquish_PropertyInt m_prop_SmartStrokeOutsideQueueRun;
        private IIntProperty m_prop_ready;
        private IStringProperty m_prop_notReadyCauses;

        /// <summary>
        /// Unknown when the symbol has no value; any stored value is cast to the enum.
        /// </summary>
        public MixingChamberTypes StaticMixer
        {
            get
            {
                if (null != m_prop_StaticMixerType && m_prop_StaticMixerType.Value.HasValue)
                {
                    return (MixingChamberTypes)m_prop_StaticMixerType.Value.Value;
                }
                return MixingChamberTypes.Unknown;
            }
        }

        /// <summary>
        /// Values not defined in CapillaryMixerTypes give Unknown, as does a missing value.
        /// </summary>
        internal CapillaryMixerTypes CapillaryMixer
        {
            get
            {
                if (null != m_prop_CapillaryMixerType && m_prop_CapillaryMixerType.Value.HasValue)
                {
                    if (Enum.IsDefined(typeof(CapillaryMixerTypes), m_prop_CapillaryMixerType.Value.Value))
                    {
                        return (CapillaryMixerTypes)m_prop_CapillaryMixerType.Value.Value;
                    }
                }
                return CapillaryMixerTypes.Unknown;
            }
        }

        // purge symbols
        private IIntProperty m_prop_Purge;
        private Vanquish_PropertyInt m_prop_PurgeTime;
        private Vanquish_PropertyDouble m_prop_PurgeFlow;
        private Vanquish_PropertyInt m_prop_PurgeViaSamplerEnabled;
        private Vanquish_PropertyInt m_prop_PurgeViaSamplerAvailable;
        private IStringProperty m_prop_PurgeViaSamplerNotAvailableReasons;

        #endregion

        #region helper classes

        /// <summary>
        /// Carries the requested mixer values to the writer thread. A null side means the current
        /// value of that mixer is kept.
        /// </summary>
        internal class FluidicDescUpdate
        {
            private int? m_statVal;
            private int? m_capVal;

            internal FluidicDescUpdate(int? statVal, int? capVal)
            {
                m_statVal = statVal;
                m_capVal = capVal;
            }

            internal int? StaticMixer
            {
                get { return m_statVal; }
            }

            internal int? CapillaryMixer
            {
                get { return m_capVal; }
            }
        }

        #endregion


        #region private fields
        /// <summary>
        /// Built in Init, connected in Connect, and also exposed as the eluent-consumption handler.
        /// </summary>
        private CmHelpers.IHPGFlowRampHandler m_hpgRampHandler;
        private VanquishPump_Driver m_Driver;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_PumpDevice;
        private string m_CfgFlowUnitInternalName;
        private int m_NumberOfSolvents;
        private int m_FlowIdx;
        /// <summary>
        /// Set only in double flow mode.
        /// </summary>
        private double? m_FlowRangeMax;
        private bool m_SequenceRunning;
        /// <summary>
        /// Number of solvent slots that OnSync walks.
        /// </summary>
        private const int MAXSOLVENTS = 6;
        /// <summary>
        /// Scale from program start time to the firmware base time, used in
        /// OnTransferPreflightToRun and TaskSetFlowMode.
        /// </summary>
        private const int GRAD_CLOCK_DIV = 10;
        private string m_FlowUnit = "ml/min";
        /// <summary>
        /// Divisor from firmware flow values to the configured unit; Init replaces it.
        /// </summary>
        private double m_FlowFactor = 1.0;
        private UnitConversion m_flowUnitConverter;
        private double m_FlowMinimum;
        private double m_FlowMaximum = 5.0;
        private int m_FlowDigits = 4;

        private IFlowHandler m_FlowHandler;
        /// <summary>
        /// Selector channels set by the user and read by OnSync. They are null while disconnected.
        /// </summary>
        private int?[] m_selectorNominals = new int?[2];
        /// <summary>
        /// Actual selector positions from the last SolventSelector status.
        /// </summary>
        private int?[] m_selectorActuals = new int?[2];
        private PressFlowFootprintDefinition m_pressFlowFootprint;
        private ITypeDouble m_flowType;

        /// <summary>
        /// Equate name changes queued in sample runs, one per side, logged and cleared at the next
        /// sync.
        /// </summary>
        private LogEquateNameUpdates[] m_nextEquateUpdatesToLog = new LogEquateNameUpdates[2];
        /// <summary>
        /// Raised by the flow, composition, ramp and selector set handlers, and cleared by OnSync
        /// after Commit.
        /// </summary>
        private bool m_bRampTransactionRequired = false;
        /// <summary>
        /// True until the first flow-mode report after connect; Disconnect sets it again.
        /// </summary>
        private bool m_waitForFlowModeInit = true;

        private bool m_bFlowStopped = false;
        /// <summary>
        /// Set by Hold, Ready and Resumed broadcasts, and cleared by StartNow, ResumeSuspended and
        /// Unready.
        /// </summary>
        private bool m_bFlowHolded;

        /// <summary>
        /// Set when the firmware stopped the flow on its own. Restarting the flow or disconnecting
        /// clears it.
        /// </summary>
        private bool m_bFlowStoppedUnsolicited;

        /// <summary>
        /// Segments received since the last sync; null means no new setpoint for that value.
        /// </summary>
        private RampSegment m_thisTimeStep_FlowRampSegment = null;
        private RampSegment[] m_thisTimeStep_ComponentRampSegment = null;
        private RetentionTime m_thisStepRetentionTime;

        /// <summary>
        /// Segments last sent, continued from the current time when no new segment arrives.
        /// </summary>
        private RampSegment m_currentFlowRampSegment = null;
        private RampSegment[] m_currentComponentRampSegment = null;
        /// <summary>
        /// When the base time was last set; the reference for timed mode changes.
        /// </summary>
        DateTime m_latestBaseTimeReset = DateTime.MinValue;
        /// <summary>
        /// The program whose clock started the run. It is cleared by StopNow or an end-of-program
        /// ramp, after which modes are sent without a time.
        /// </summary>
        RunContextInfo m_latestPGMWithClock = null;

        /// <summary>
        /// The mode restored when purging ends.
        /// </summary>
        FlowModeEnums m_modeBeforePurge;
        /// <summary>
        /// Start of the latest purge, compared with PurgeTime when a hold ends.
        /// </summary>
        DateTime m_latestPurgeStart = DateTime.MinValue;

        private List<IVanquish_Module> m_Modules;
        private List<IVanquish_Property> m_Properties;

        /// <summary>
        /// Set by the mixer reply handler and polled by the writer thread.
        /// </summary>
        private bool m_bGotMixerUpdateCallback = false;
        private bool m_bIsConnected = false;

        /// <summary>
        /// Lock that serialises mixer writes across writer threads.
        /// </summary>
        public object m_mixerConfigCallsSyncObj = new object();
        #endregion

    }
}
