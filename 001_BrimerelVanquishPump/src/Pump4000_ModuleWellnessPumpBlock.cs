/*
 * Exposes one pump block's wear and maintenance data as a Chromeleon DDK device, and relays
 * piston-exchange and pressure-calibration commands to the pump. Init builds the device and its
 * symbols, and every device key is prefixed with the block's access string. Simple properties are
 * queued in m_ParameterQueue and limit or interval sub-modules in m_ModuleQueue. OnStatusChange
 * then passes each incoming communication package to every queued property and then to every
 * sub-module. Piston moves and calibrations are sent asynchronously through the communication
 * link, and their callbacks update an internal piston status that the move commands' preflight
 * reads.
 */
using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Pump.Properties;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Wellness module for a single pump block, created by its owning pump module. Init must run
    /// once before Connect, Disconnect, OnStatusChange or OnRevoked, because those methods iterate
    /// queues and use symbols that only Init creates.
    /// </summary>
    internal class Pump4000_ModuleWellnessPumpBlock : IVanquish_Module
    {
        /// <summary>
        /// Device key of the workload counter. The Workload property and both the piston and seal
        /// limit structs check this same key, so the three stay tied to one counter.
        /// </summary>
        private const string _SYM_WORKLOAD = "WorkLoad";

        /// <summary>
        /// Set in Init by casting the passed driver info, so it stays null if that object does not
        /// implement IVanquishPump_DriverInfo.
        /// </summary>
        private IVanquishPump_DriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        /// <summary>
        /// DDK device that owns every symbol and command created here, and is the target of all
        /// audit messages.
        /// </summary>
        private IDevice m_DDKPumpBlockWellnessDevice;
        private IDevice m_owner;
        /// <summary>
        /// Block index; it goes into the access string and into the device name suffix.
        /// </summary>
        private Int32 m_motorIdx;
        /// <summary>
        /// Prefix for every device key this block sends or watches, for example "Flow1.Blk2." or
        /// "Blk2.", depending on which constructor ran.
        /// </summary>
        private string m_usbAccessString;

        /// <summary>
        /// Simple properties that get refreshed from every status package; filled only in Init.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;
        /// <summary>
        /// Limit and interval sub-modules that get connect, disconnect, status and revoke calls
        /// forwarded to them; filled only in Init.
        /// </summary>
        private Queue<IVanquish_Module> m_ModuleQueue;

        // DDK parameter, corresponds to internal property workload.
        private Vanquish_PropertyDouble m_prop_WorkLoad;
        // DDK parameter, corresponds to the internal property "Compression".
        private Vanquish_PropertyDouble m_prop_CompressionDrv1;
        // DDK parameter, corresponds to the internal property "Compression".
        private Vanquish_PropertyDouble m_prop_CompressionDrv2;
        // DDK command to move piston to change position
        private ICommand m_cmd_MoveToChangePosition;
        // DDK command to move piston to operation position
        private ICommand m_cmd_MoveToOperationPosition;

        // Module wide properties
        // DDK parameter corresponds to the internal property operatingtime.
        private Vanquish_PropertyDouble m_prop_OperatingHours;
        // Limit and lasttime/lastdate
        // limit and last change date for plungers
        private VanquishModule_LimitStruct m_pistonWorkloadStruct = null;
        // limit and last change date for the piston stroke
        private VanquishModule_LimitStruct m_pistonsStrokeStruct = null;
        // limit and last change date for the seal workload
        private VanquishModule_LimitStruct m_sealWorkloadStruct = null;
        // time limit and last date check for check valves service, defined in days
        private VanquishModule_IntervalStruct m_checkValveServiceStruct = null;


        /// <summary>
        /// Pressure calibration command, created only for Horizon pumps; otherwise it stays null
        /// and its handlers are never attached.
        /// </summary>
        private ICommand m_cmd_CalibratePressure;
        /// <summary>
        /// Eight calibration coefficients: AZ, B0, B1 and B2 for each of the two drives. They are
        /// read from the positions 0 to 3 of each drive's "Pressure.Calib" key and exist only for
        /// Horizon pumps.
        /// </summary>
        private Vanquish_PropertyInt m_PressCalib_Drv1_AZ;
        private Vanquish_PropertyInt m_PressCalib_Drv1_B0;
        private Vanquish_PropertyInt m_PressCalib_Drv1_B1;
        private Vanquish_PropertyInt m_PressCalib_Drv1_B2;
        private Vanquish_PropertyInt m_PressCalib_Drv2_AZ;
        private Vanquish_PropertyInt m_PressCalib_Drv2_B0;
        private Vanquish_PropertyInt m_PressCalib_Drv2_B1;
        private Vanquish_PropertyInt m_PressCalib_Drv2_B2;

        /// <summary>
        /// Per-drive piston calibration values in the range 0 to 999, created only for Horizon
        /// pumps.
        /// </summary>
        private Vanquish_PropertyInt m_pistonCalibrationValueDrv1;
        private Vanquish_PropertyInt m_pistonCalibrationValueDrv2;

        /// <summary>
        /// Driver-side piston status. The move commands set it at once, before the device reports
        /// anything, and their callbacks correct it afterwards; the preflight check reads it to
        /// detect a transition still in progress.
        /// </summary>
        private PistonStatus m_internalPistonPositionStatus;
        /// <summary>
        /// Piston status as reported by the device through the "ChangePistonStatus" key. Its raw
        /// integer is read back as a PistonStatus value.
        /// </summary>
        private Vanquish_PropertyInt m_propPistonPositionStatus;


        /// <summary>
        /// The DDK, MainDDKDevice and Cfg accessors return null while no driver info is set, that
        /// is, before Init or after a failed cast. Init itself dereferences m_DriverInfo directly.
        /// </summary>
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

        // constructors


        public Pump4000_ModuleWellnessPumpBlock(Int32 flowIdx, Int32 motorIdx)
        {
            // With flowIdx 1 and motorIdx 2 the prefix becomes "Flow1.Blk2.", so the workload key
            // is "Flow1.Blk2.WorkLoad".
            m_motorIdx = motorIdx;
            m_usbAccessString = String.Format("Flow{0:d}.Blk{1:d}.", flowIdx, m_motorIdx);
        }

        public Pump4000_ModuleWellnessPumpBlock(Int32 motorIdx)
        {
            // Used when no flow index applies; motorIdx 2 gives the prefix "Blk2.".
            m_motorIdx = motorIdx;
            m_usbAccessString = String.Format("Blk{0:d}.", m_motorIdx);
        }


        /// <summary>
        /// Builds the whole symbol tree in a fixed order: device, operating hours, compression,
        /// workload, check-valve interval, piston workload, piston strokes, seal workload, the two
        /// move commands, piston status, and finally the Horizon-only calibration symbols. It also
        /// decides what lands in each queue. A driver info that is not an IVanquishPump_DriverInfo
        /// leaves m_DriverInfo null, and the first dereference below then throws.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            //Unpack context
            m_DriverInfo = driverInfo as IVanquishPump_DriverInfo;
            m_CommLink = commLink;
            m_owner = owner;

            // The queues have to exist before any symbol is enqueued below. Later calls also rely
            // on them, so none of those calls are valid before Init.
            m_ParameterQueue = new Queue<IVanquish_Property>();
            m_ModuleQueue = new Queue<IVanquish_Module>();

            //Construct symbols
            //Device
            UnitConversion conv = new UnitConversion();
            // The device name joins the owner name, "_Wellness_" and the driver's block appendix
            // for this motor index, so each block of one owner gets its own device.
            m_DDKPumpBlockWellnessDevice = DDK.CreateDeviceOnInstrument(m_owner.Name + "_Wellness_" + m_DriverInfo.BlockAppendix(m_motorIdx), Resources.HID_PumpBlockWellnessDevice, owner.InstrumentMap);
            m_DDKPumpBlockWellnessDevice.SetOwner(owner);
            m_DDKPumpBlockWellnessDevice.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
            // Internal running hours of the pump, DGP and HPG only 
            if ((m_DriverInfo.Main.Driver.PumpType == PumpModelVariantEnums.HPG) || (m_DriverInfo.Main.Driver.PumpType == PumpModelVariantEnums.DGP))
            {
                // Operating hours are created only for HPG and DGP pump types. For any other type
                // the property stays null and is never enqueued.
                m_prop_OperatingHours = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "OperatingHours", Resources.HID_PumpBlockOperatingHours, AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, 0, 1000000, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Dimension_Time));
                if (m_prop_OperatingHours != null)
                {
                    // The last argument evaluates to 1.0 * 60 * 60 = 3600. It is passed as the
                    // scaling value for the "OperatingTime" key.
                    m_prop_OperatingHours.InitSymbol(commLink, m_usbAccessString + "OperatingTime", 0, true, 0.0, 1.0 * 60 * 60);
                    m_ParameterQueue.Enqueue(m_prop_OperatingHours);
                }
            }

            // percent, compression and pressure symbols
            ITypeDouble type_percent = m_DriverInfo.DDK.CreateDouble(0.0, 100.0, 1);
            // One percent type, from 0 to 100 with one decimal, is shared by both compression
            // properties.
            type_percent.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);

            // Symbol of compression values read from the pump device
            IDoubleProperty prop_CompressionDrv1 = m_DDKPumpBlockWellnessDevice.CreateProperty("CompressionDrv1", Resources.HID_CompressionValue, type_percent);
            prop_CompressionDrv1.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
            m_prop_CompressionDrv1 = new Vanquish_PropertyDouble(prop_CompressionDrv1);

            // On Horizon pumps compression is read per drive from "Drv1.Compression" with a scale
            // value of 10000, because the device reports counts. Other pumps read one
            // "Compression" key with a scale value of 100.
            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                m_prop_CompressionDrv1.InitSymbol(m_CommLink, m_usbAccessString + "Drv1.Compression", 0, true, 0.0, 10000.0);     // available in counts
            }
            else
            {
                m_prop_CompressionDrv1.InitSymbol(m_CommLink, m_usbAccessString + "Compression", 0, true, 0.0, 100.0);
            }
            m_ParameterQueue.Enqueue(m_prop_CompressionDrv1);

            // A second compression property for drive 2 exists only on Horizon pumps; otherwise
            // m_prop_CompressionDrv2 stays null.
            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                IDoubleProperty prop_CompressionDrv2 = m_DDKPumpBlockWellnessDevice.CreateProperty("CompressionDrv2", Resources.HID_CompressionValue, type_percent);
                prop_CompressionDrv2.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
                m_prop_CompressionDrv2 = new Vanquish_PropertyDouble(prop_CompressionDrv2);
                m_prop_CompressionDrv2.InitSymbol(m_CommLink, m_usbAccessString + "Drv2.Compression", 0, true, 0.0, 10000.0);     // available in counts
                m_ParameterQueue.Enqueue(m_prop_CompressionDrv2);
            }

            // Symbol of workload counter values read from the pump device
            m_prop_WorkLoad = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "Workload", Resources.HID_Workload, AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, 0, 2000.0, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Dimension_Force));
            if (m_prop_WorkLoad != null)
            {
                // The raw workload key is paired with 1000 * 1000 = 1,000,000, the same factor
                // that the piston and seal limit structs use for that key.
                m_prop_WorkLoad.InitSymbol(m_CommLink, m_usbAccessString + _SYM_WORKLOAD, true, 0.0, 1000 * 1000);
                m_ParameterQueue.Enqueue(m_prop_WorkLoad);
            }
            // Calculate limit and last time check for check valves service.
            // We take the workload scaled by a day factor.
            {
                // Interval values run from 0 to 10 * 365 = 3650 with no decimals, in the time
                // unit.
                var typeCheckValveService = DDK.CreateDouble(0, 10 * 365, 0);
                typeCheckValveService.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Dimension_Time);

                PerformanceIntervalConfig config = new PerformanceIntervalConfig();
                config.serviceIdentifier = Resources.WearPart_Valves;
                // The factor 24 * 60 * 60 = 86400 is the number of seconds in a day, which fits
                // the interval being defined in days.
                config.factor = 24 * 60 * 60;
                config.resetCmdHelp = Resources.HID_cmd_CheckValvesServiceDone;
                config.resetCmdInternalName = m_usbAccessString + "CheckValvesServiceDone";

                config.resetCmdName = "CheckValvesServiceDone";
                config.structHelp = Resources.HID_CheckValvesService;
                config.structInternalName = m_usbAccessString + "CheckValvesService";
                config.structName = "CheckValvesService";
                // Allows the interval limits of this struct to be changed.
                config.canUpdateLimits = true;

                // Valve Service
                m_checkValveServiceStruct = new VanquishModule_IntervalStruct(config,
                                    AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, typeCheckValveService);
                // Each sub-module is initialised against this block's device and enqueued, so it
                // later receives status packages and connect calls.
                if (m_checkValveServiceStruct != null)
                {
                    m_checkValveServiceStruct.Init(driverInfo, commLink, m_DDKPumpBlockWellnessDevice);
                    m_ModuleQueue.Enqueue(m_checkValveServiceStruct);
                }
            }   // end local variable scope

            // workload type, shared by the piston and the seal workload
            ITypeDouble typeWorkload;

            {   // piston workload, change date and their controlling symbols
                PerformanceCounterConfig config = new PerformanceCounterConfig();
                config.wearPart = Resources.WearPart_Pistons;
                // The piston workload watches the same "WorkLoad" key as the Workload property,
                // with the same 1,000,000 factor.
                config.checkedPropertyInternalName = m_usbAccessString + _SYM_WORKLOAD;
                config.factor = 1000 * 1000;
                config.lastDateHelp = Resources.HID_LastChange;
                config.lastDateName = "PistonsChangeDate";
                config.resetCmdHelp = Resources.HID_cmd_PistonChanged;
                config.resetCmdInternalName = m_usbAccessString + "PistonsChanged";
                config.resetCmdName = "PistonsChanged";
                config.structHelp = Resources.HID_PistonWorkload;
                config.structInternalName = m_usbAccessString + "PistonWorkLoad";
                config.structName = "PistonsWorkLoad";
                // Piston workload, piston strokes and seal workload all use
                // PredPerfCounterType.Manual.
                config.type = PredPerfCounterType.Manual;

                // Workload type from 0 to 2000 with three decimals and a force unit. It is created
                // here and used again for the seal workload struct, so both structs share one type
                // object.
                typeWorkload = DDK.CreateDouble(0, 2000.0, 3);
                typeWorkload.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Dimension_Force);

                
                m_pistonWorkloadStruct = new VanquishModule_LimitStruct(config,
                                      AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived,
                                      typeWorkload);
                if (m_pistonWorkloadStruct != null)
                {
                    m_pistonWorkloadStruct.Init(driverInfo, commLink, m_DDKPumpBlockWellnessDevice);
                    m_ModuleQueue.Enqueue(m_pistonWorkloadStruct);
                }
            }   // end local variable scope

            {   // piston stroke, change date and their controlling symbols
                PerformanceCounterConfig config = new PerformanceCounterConfig();
                config.wearPart = Resources.WearPart_Pistons;
                // Horizon pumps count piston strokes from "StrokeCount"; other pumps count from
                // "CamRevolutions". The factor is 1.0, so raw counts are used as they are.
                if (m_DriverInfo.Main.Driver.IsHorizonPump)
                {
                    config.checkedPropertyInternalName = m_usbAccessString + "StrokeCount";
                }
                else
                {
                    config.checkedPropertyInternalName = m_usbAccessString + "CamRevolutions";
                }
                config.factor = 1.0;
                config.lastDateHelp = Resources.HID_LastChange;
                config.lastDateName = "PistonsStrokeChangeDate";
                config.resetCmdHelp = Resources.HID_cmd_PistonChanged;
                config.resetCmdInternalName = m_usbAccessString + "PistonsChanged";
                // Unlike the piston workload, this struct gets no reset command name. Its internal
                // reset name, however, is the same "PistonsChanged" key that the piston workload
                // uses.
                config.resetCmdName = null;
                config.structHelp = Resources.HID_PistonsStrokes;
                config.structInternalName = m_usbAccessString + "PistonStrokes";
                config.structName = "PistonsStrokes";
                config.type = PredPerfCounterType.Manual;

                // Stroke counts use a type from 0 to 1e6 with no decimals and no unit.
                ITypeDouble typeStrokeCount = m_DriverInfo.DDK.CreateDouble(0, 1e6, 0);
                m_pistonsStrokeStruct = new VanquishModule_LimitStruct(config,
                                      AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived,
                                      typeStrokeCount);
                if (m_pistonsStrokeStruct != null)
                {
                    m_pistonsStrokeStruct.Init(driverInfo, commLink, m_DDKPumpBlockWellnessDevice);
                    m_ModuleQueue.Enqueue(m_pistonsStrokeStruct);
                }
            }   // end local variable scope

            {   // seal workload, change date and their controlling symbols
                PerformanceCounterConfig config = new PerformanceCounterConfig();
                config.wearPart = Resources.WearPart_Seal;
                // The seal workload checks the same "WorkLoad" key and factor as the piston
                // workload. It differs only in wear part, names and reset command.
                config.checkedPropertyInternalName = m_usbAccessString + _SYM_WORKLOAD;
                config.factor = 1000 * 1000;
                config.lastDateHelp = Resources.HID_LastChange;
                config.lastDateName = "SealsChangeDate";
                config.resetCmdHelp = Resources.HID_cmd_SealsChanged;
                config.resetCmdInternalName = m_usbAccessString + "SealsChanged";
                config.resetCmdName = "SealsChanged";
                config.structHelp = Resources.HID_SealWorkload;
                config.structInternalName = m_usbAccessString + "SealsWorkLoad";
                config.structName = "SealsWorkload";
                config.type = PredPerfCounterType.Manual;

                // Passes the typeWorkload created in the piston block, so the seal and piston
                // workload limits share one value type.
                m_sealWorkloadStruct = new VanquishModule_LimitStruct(config,
                                      AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived,
                                      typeWorkload);
                if (m_sealWorkloadStruct != null)
                {
                    m_sealWorkloadStruct.Init(driverInfo, commLink, m_DDKPumpBlockWellnessDevice);
                    m_ModuleQueue.Enqueue(m_sealWorkloadStruct);

                }
            }   // end local variable scope

            // "UndockPistons" moves the pistons to the change position. The command is wired up
            // only if creation returned an object.
            m_cmd_MoveToChangePosition = m_DDKPumpBlockWellnessDevice.CreateCommand("UndockPistons", Resources.HID_MoveToChangePosition);
            if (m_cmd_MoveToChangePosition != null)
            {
                m_cmd_MoveToChangePosition.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
                m_cmd_MoveToChangePosition.OnCommand += new CommandEventHandler(this.m_cmd_MoveToChangePosition_OnCommand);
                // Both move commands share one preflight handler, so the busy check applies
                // equally to docking and undocking.
                m_cmd_MoveToChangePosition.OnPreflightCommand += new CommandEventHandler(this.OnPreflightMoveToCommands);
            }

            m_cmd_MoveToOperationPosition = m_DDKPumpBlockWellnessDevice.CreateCommand("DockPistons", Resources.HID_MoveToOperationPosition);
            if (m_cmd_MoveToOperationPosition != null)
            {
                m_cmd_MoveToOperationPosition.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
                m_cmd_MoveToOperationPosition.OnCommand += new CommandEventHandler(this.m_cmd_MoveToOperationPosition_OnCommand);
                m_cmd_MoveToOperationPosition.OnPreflightCommand += new CommandEventHandler(this.OnPreflightMoveToCommands);
            }


            // Status property with the range 0 to 255, typed by the PistonStatus enum so that its
            // values show up as named states.
            m_propPistonPositionStatus = new Vanquish_PropertyInt(DDK, m_DDKPumpBlockWellnessDevice, "PistonPositionStatus", Resources.HID_PistonStatus, AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, 0, 255, (string)null, typeof(PistonStatus));
            if (m_propPistonPositionStatus != null)
            {
                m_propPistonPositionStatus.InitSymbol(commLink, m_usbAccessString + "ChangePistonStatus", true);
                m_ParameterQueue.Enqueue(m_propPistonPositionStatus);
                // Starts at 255, the same value Disconnect writes, until the device reports a real
                // status.
                m_propPistonPositionStatus.Property.Update(255);
            }

            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                // The calibration command and its handlers are created only for Horizon pumps,
                // matching the per-drive keys used below.
                m_cmd_CalibratePressure = m_DDKPumpBlockWellnessDevice.CreateCommand("CalibratePressure", Resources.HID_CalibratePressure);
                m_cmd_CalibratePressure.AuditLevel = AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived;
                ITypeInt typeDrive = m_DriverInfo.DDK.CreateInt(1, 2);
                typeDrive.AddNamedValue("Drive1", 1);
                typeDrive.AddNamedValue("Drive2", 2);
                // DriveIndex must be given, and only 1 ("Drive1") or 2 ("Drive2") is allowed; the
                // handler uses it in the drive part of the key.
                IIntParameter parDrive = m_cmd_CalibratePressure.AddParameter("DriveIndex", Resources.HID_CalibratePressure_DrivePar, typeDrive);
                parDrive.Required = true;
                // Speed is optional, from 0 to 20,000,000; the command handler falls back to
                // 800000 when it is missing.
                ITypeInt typeSpeed = m_DriverInfo.DDK.CreateInt(0, 20000000);
                IIntParameter parSpeed = m_cmd_CalibratePressure.AddParameter("Speed", Resources.HID_CalibratePressure_SpeedPar, typeSpeed);
                m_cmd_CalibratePressure.OnPreflightCommand += new CommandEventHandler(this.m_cmd_CalibratePressure_OnPreflightCommand);
                m_cmd_CalibratePressure.OnCommand += new CommandEventHandler(this.m_cmd_CalibratePressure_OnCommand);

                // The four coefficients of each drive come from one multi-value key,
                // "DrvN.Pressure.Calib", at positions 0 to 3 in the order AZ, B0, B1, B2. Each one
                // accepts -10,000,000 to 10,000,000.
                m_PressCalib_Drv1_AZ = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv1_AZ", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv1_AZ.InitSymbol(commLink, m_usbAccessString + "Drv1.Pressure.Calib", 0, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv1_AZ);
                m_PressCalib_Drv1_B0 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv1_B0", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv1_B0.InitSymbol(commLink, m_usbAccessString + "Drv1.Pressure.Calib", 1, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv1_B0);
                m_PressCalib_Drv1_B1 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv1_B1", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv1_B1.InitSymbol(commLink, m_usbAccessString + "Drv1.Pressure.Calib", 2, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv1_B1);
                m_PressCalib_Drv1_B2 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv1_B2", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv1_B2.InitSymbol(commLink, m_usbAccessString + "Drv1.Pressure.Calib", 3, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv1_B2);
                m_PressCalib_Drv2_AZ = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv2_AZ", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv2_AZ.InitSymbol(commLink, m_usbAccessString + "Drv2.Pressure.Calib", 0, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv2_AZ);
                m_PressCalib_Drv2_B0 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv2_B0", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv2_B0.InitSymbol(commLink, m_usbAccessString + "Drv2.Pressure.Calib", 1, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv2_B0);
                m_PressCalib_Drv2_B1 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv2_B1", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv2_B1.InitSymbol(commLink, m_usbAccessString + "Drv2.Pressure.Calib", 2, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv2_B1);
                m_PressCalib_Drv2_B2 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PressCalib_Drv2_B2", Resources.HID_PressCalib_Coeff, AuditLevel.Normal | AuditLevel.InformationalStatus, -10000000, 10000000);
                m_PressCalib_Drv2_B2.InitSymbol(commLink, m_usbAccessString + "Drv2.Pressure.Calib", 3, true);
                m_ParameterQueue.Enqueue(m_PressCalib_Drv2_B2);

                // Piston calibration values are initialised with false as the last argument, where
                // the other properties in Init pass true.
                m_pistonCalibrationValueDrv1 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PistonCalibrationValue_Drv1", Resources.HID_PistonCalibrationValue, AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, 0, 999);
                m_pistonCalibrationValueDrv1.InitSymbol(commLink, m_usbAccessString + "Drv1.PistonCalibration", false);
                m_ParameterQueue.Enqueue(m_pistonCalibrationValueDrv1);
                m_pistonCalibrationValueDrv2 = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKPumpBlockWellnessDevice, "PistonCalibrationValue_Drv2", Resources.HID_PistonCalibrationValue, AuditLevel.OperationalStatus | AuditLevel.SequenceStatus | AuditLevel.RCStatus | AuditLevel.RCReceived, 0, 999);
                m_pistonCalibrationValueDrv2.InitSymbol(commLink, m_usbAccessString + "Drv2.PistonCalibration", false);
                m_ParameterQueue.Enqueue(m_pistonCalibrationValueDrv2);
            }// Horizon pump
        }

        /// <summary>
        /// Connects every sub-module in queue order. Inside that loop it copies the device-reported
        /// piston status into the internal status, so the preflight starts from the device's state.
        /// It then queries the pressure calibration coefficients and always returns true.
        /// </summary>
        public Boolean Connect()
        {
            foreach (var mod in m_ModuleQueue)
            {
                if (mod != null)
                {
                    mod.Connect();
                }
                // Put the pistons into the same state as the device
                m_internalPistonPositionStatus = PistonStatus;
            }

            // Update calibration parameters after connection is established
            UpdatePressureCalibrationParameters();

            return (true);
        }

        /// <summary>
        /// Gets called after shutdown of driver
        /// </summary>
        public bool Disconnect()
        {
            // Disconnects each sub-module, then sets the status property back to 255. Like
            // Connect, it returns true in every case.
            foreach (var mod in m_ModuleQueue)
            {//IVanquish_Module
                if (mod != null)
                {
                    mod.Disconnect();
                }
            }
            // Needs Init to have created m_propPistonPositionStatus; this line does not check it
            // for null.
            m_propPistonPositionStatus.Property.Update(255);	// Unknown state after disconnect    
            return (true);
        }

        /// <summary>
        /// Blocks injection only when the device has reported a piston status that is neither
        /// Operational nor Unknown, for example Undocked. When there is no status property or no
        /// value yet, it returns true.
        /// </summary>
        public Boolean ReadyForInject()
        {
            if (this.m_propPistonPositionStatus != null)
            {
                if (this.m_propPistonPositionStatus.Property.Value != null)
                {
                    if (this.m_propPistonPositionStatus.Property.Value.Value != (int)PistonStatus.Operational)
                    {
                        if (this.m_propPistonPositionStatus.Property.Value.Value != (int)PistonStatus.Unknown)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Gets called if any parameter wants to know the module name for its symbol prefix.
        /// </summary>
        /// <returns></returns>
        public string ModuleName()
        {
            // Gives an empty module name, so no module name is added to symbol prefixes.
            return "";
        }

        /// <summary>
        /// Gets called before any other parameter delivers its symbols.
        /// </summary>
        public IDevice DDKDevice
        {
            // The wellness device created in Init; it is null before Init runs.
            get { return m_DDKPumpBlockWellnessDevice; }
        }

        /// <summary>
        /// The implementing module may give the package to its children.
        /// </summary>
        /// <param name="package"></param>
        public void OnStatusChange(VanquishCommPackage package)
        {

            // Each package goes first to every queued property and then to every sub-module.
            // Properties therefore already hold the new values when sub-modules process the same
            // package.
            foreach (IVanquish_Property prop in m_ParameterQueue)
            {
                if (prop != null)
                {
                    prop.UpdateParameter(package);
                }
            }
            foreach (IVanquish_Module mod in m_ModuleQueue)
            {
                if (mod != null)
                {
                    mod.OnStatusChange(package);
                }
            }
        }

        /// <summary>
        /// If the communication layer loses its lock on the channel, the driver is supposed notify its device. Usually this is after shutdown.
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
            // Only sub-modules are told about the revoked port; queued properties are not
            // notified.
            foreach (IVanquish_Module mod in m_ModuleQueue)
            {
                if (mod != null)
                {
                    mod.OnRevoked(port);

                }
            }
        }

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                // Returns null rather than the sub-modules. They are driven directly through
                // m_ModuleQueue instead.
                return null;
            }
        }

        /// <summary>
        /// The preflight Move to XXXX Position commands are not allowed to run in Ready Check mode while the actual moves
        /// are reported as done. Additionally, queuing commands while moving from one state to the other generates duplicate
        /// other state status messages on the device (in both after the correct one), which also was fixed in the device firmware,
        /// however to encapsulate this behavior the preflight checks for the state being in transition for at least those 300ms and
        /// forbidding all commands while in transition.
        /// </summary>
        /// <param name="args"></param>
        private void OnPreflightMoveToCommands(CommandEventArgs args)
        {
            // The check runs only when the run is both a ready check and manual; in any other run
            // context the preflight does nothing.
            if ((args.RunContext.IsReadyCheck) && (args.RunContext.IsManual))
            {
                // The internal status is used because it changes as soon as a move command runs,
                // before the device confirms anything.
                PistonStatus currentStatus = m_internalPistonPositionStatus;
                // Lubrication states reported by the device override the internal status, because
                // the move commands never set those states themselves.
                if (this.PistonStatus == PistonStatus.Lubricating)
                {
                    currentStatus = PistonStatus.Lubricating;
                }
                else if (this.PistonStatus == PistonStatus.AutoLubricating)
                {
                    currentStatus = PistonStatus.AutoLubricating;
                }
                // A transition or lubrication state produces an error audit naming the state and
                // the command. Any other state gives, on non-Horizon pumps only, the warning from
                // PF_Warn_OpenPurgeValve.
                switch (currentStatus)
                {
                    case PistonStatus.PrepareUndocking:
                    case PistonStatus.PrepareDocking:
                    case PistonStatus.Lubricating:
                    case PistonStatus.AutoLubricating:
                        // Fills the Error_PistonChangedBusy_F format with the status name and the
                        // command name, for example "PrepareUndocking" and "UndockPistons".
                        string msg = String.Format(Resources.Error_PistonChangedBusy_F, currentStatus.ToString(), args.Command.Name);
                        m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, msg);
                        break;
                    default:
                        if (!this.m_DriverInfo.Main.Driver.IsHorizonPump)
                        {
                            m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Warn_OpenPurgeValve);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Puts the pistons into the exchange position
        /// </summary>
        /// <param name="args"></param>
        private void m_cmd_MoveToChangePosition_OnCommand(CommandEventArgs args)
        {
            // Set internally to avoid resetting the button on WC side
            m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;
            // With the prefix "Blk1." this yields "Blk1.UndockPistons". The internal status was
            // set to PrepareUndocking just before, so a preflight run while this command is
            // pending sees the block as busy.
            String cmdUndockPistons = String.Format("{0}UndockPistons", m_usbAccessString);
            // Send a request and let us tell from the responses which state we are currently in
            m_CommLink.TaskSend(new VanquishCommPackage(cmdUndockPistons, new VanquishCommandCallback(m_cmd_ChangePistons_OnCommandCallback)));
        }

        /// <summary>
        /// Callback for manual Piston Exchange start command.
        /// Updates the early internal piston status to the actual device status.
        /// </summary>
        /// <param name="cmd"></param>
        public void m_cmd_ChangePistons_OnCommandCallback(VanquishCommPackage cmd)
        {

            // Maps the undock result onto the internal status: Success gives Undocked,
            // OtherCmdRunning keeps PrepareUndocking, and ManualCancel, Failed and every other
            // result give Operational.
            switch (cmd.Result)
            {
                case ECommunicationResults.ECR_Success:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.ChangingPistonsComplete);
                    // The device answers after the long move motions, so the position is already reached
                    m_internalPistonPositionStatus = PistonStatus.Undocked;
                    break;
                // ManualCancel is handled like Failed here: the device's error response is parsed
                // and written out, and the status is reset.
                case ECommunicationResults.ECR_ManualCancel:
                case ECommunicationResults.ECR_Failed:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    // It is up to the next poll to determine the actual position
                    // E.g. if we aborted the manual cancel, the pistons are read to be in transition
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    break;
                // Another command is still running, so the block stays in transition and the
                // preflight keeps rejecting move commands.
                case ECommunicationResults.ECR_OtherCmdRunning:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.ChangingPistons);
                    m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;
                    break;
                // Any unlisted result aborts with ErrorChangingPistons and resets the internal
                // status to Operational.
                default:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Resources.ErrorChangingPistons);
                    // Reset the internal state to the operational state
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    break;
            }
        }

        /// <summary>
        /// Puts the pistons into the operational position
        /// </summary>
        /// <param name="args"></param>
        private void m_cmd_MoveToOperationPosition_OnCommand(CommandEventArgs args)
        {
            // Set internally to avoid resetting the button on WC side
            m_internalPistonPositionStatus = PistonStatus.PrepareDocking;
            // With the prefix "Blk1." this yields "Blk1.DockPistons", sent after the internal
            // status was set to PrepareDocking.
            String cmdDockPistons = String.Format("{0}DockPistons", m_usbAccessString);
            // Send a request and let us tell from the responses which state we are currently in
            m_CommLink.TaskSend(new VanquishCommPackage(cmdDockPistons, new VanquishCommandCallback(m_cmd_PistonsChanged_OnCommandCallback)));
        }

        /// <summary>
        /// Callback for manual Piston Exchange end command.
        /// Updates the early internal piston status to the actual device status.
        /// </summary>
        /// <param name="cmd"></param>
        public void m_cmd_PistonsChanged_OnCommandCallback(VanquishCommPackage cmd)
        {
            // Maps the dock result: Success, Failed and unlisted results give Operational, while
            // OtherCmdRunning keeps PrepareDocking.
            switch (cmd.Result)
            {
                case ECommunicationResults.ECR_Success:
                    // The device answers after the long move motions, so the position is already reached
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.PistonsChangedComplete);
                    break;
                case ECommunicationResults.ECR_Failed:
                    // It is up to the next poll to determine the actual position
                    // E.g. if we aborted the manual cancel, the pistons are read to be in transition
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
                case ECommunicationResults.ECR_OtherCmdRunning:
                    m_internalPistonPositionStatus = PistonStatus.PrepareDocking;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.PistonsChangedBusy);
                    break;
                // ManualCancel is not listed here, unlike in the undock callback, so it falls into
                // this branch and produces an abort message.
                default:
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Resources.ErrorPistonsChanged);
                    break;
            }
        }

        private void m_cmd_CalibratePressure_OnPreflightCommand(CommandEventArgs args)
        {
            // The warning is given only during a ready check, in manual and automated runs alike.
            if (args.RunContext.IsReadyCheck)
            {
                // Let the user know, that blind nut is being screwed.
                m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Resources.Warn_PressCalibBlindNut);
            }
        }

        private void m_cmd_CalibratePressure_OnCommand(CommandEventArgs args)
        {
            // Both values are looked up by the parameter names given in Init. A missing parameter
            // yields null, and then no command is sent.
            IIntParameterValue iDrive = args.ParameterValue(m_cmd_CalibratePressure.FindParameter("DriveIndex")) as IIntParameterValue;
            IIntParameterValue iSpeed = args.ParameterValue(m_cmd_CalibratePressure.FindParameter("Speed")) as IIntParameterValue;
            if (iDrive != null)
            {
                if (iDrive.Value != null)
                {
                    // Default speed when the Speed parameter is absent or has no value.
                    Int32 speedVal = 800000;
                    if (iSpeed != null)
                    {
                        if (iSpeed.Value != null)
                        {
                            speedVal = iSpeed.Value.Value;
                        }
                    }
                    // With the prefix "Blk1.", drive 2 and no speed given, the string becomes
                    // "Blk1.Drv2.CalibratePressure=800000,0".
                    String cmdString = String.Format("{0}Drv{1:d}.CalibratePressure={2:d},0", m_usbAccessString, iDrive.Value.Value, speedVal);
                    // Sent asynchronously; the outcome is reported only through
                    // OnCalibratePressureCB.
                    VanquishCommPackage cmd = new VanquishCommPackage(cmdString, OnCalibratePressureCB);
                    m_CommLink.TaskSend(cmd);
                }
            }
        }

        private void OnCalibratePressureCB(VanquishCommPackage package)
        {
            // Coefficients are read back after Success and after Failed. OtherCmdRunning only
            // reports that calibration has started, and any other result aborts without reading
            // anything back.
            switch (package.Result)
            {
                case ECommunicationResults.ECR_Success:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.Message_PressureCalibSuccessful);
                    UpdatePressureCalibrationParameters();
                    break;
                case ECommunicationResults.ECR_OtherCmdRunning:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Normal, Resources.Message_PressureCalibStarted);
                    break;
                case ECommunicationResults.ECR_Failed:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Resources.Error_PressureCalibFailed);
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                    UpdatePressureCalibrationParameters();
                    break;
                default:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Resources.Error_PressureCalibFailedUnknown);
                    break;

            }
        }

        private void UpdatePressureCalibrationParameters()
        {
            // Queries "DrvN.Pressure.Calib?" for drives 1 and 2. The inner index does not appear
            // in the key, so each drive's query is sent twice, four packages in all. Nothing here
            // checks the pump type, so the queries also go out from Connect on non-Horizon pumps.
            for (Int32 driveIdx = 1; driveIdx <= 2; ++driveIdx)
            {
                for (Int32 propIdx = 1; propIdx <= 2; ++propIdx)
                {
                    String cmd = String.Format("{0}Drv{1:d}.Pressure.Calib?", m_usbAccessString, driveIdx);
                    VanquishCommPackage package = new VanquishCommPackage(cmd, OnPressureCalibParametersUpdate);
                    m_CommLink.TaskSend(package);
                }
            }
        }

        private void OnPressureCalibParametersUpdate(VanquishCommPackage package)
        {
            // Only successful answers reach the properties; failed queries leave the previous
            // coefficients unchanged.
            if (package.Result == ECommunicationResults.ECR_Success)
            {
                UpdateParameters(package);
            }
        }
        /// <summary>
        /// Waits until the given piston status is reached by the pump device.
        /// If no status property exists, it is not waited at all.
        /// </summary>
        /// <param name="stat">The status which is to be waited for</param>
        /// <param name="timeout">The time to wait in ms until the function returns, in any case.</param>
        private void WaitFor(PistonStatus stat, Int32 timeout)
        {
            // Returns at once when there is no status property or no value yet, so it never waits
            // in that case.
            if ((m_propPistonPositionStatus == null) || (m_propPistonPositionStatus.Property == null) || (m_propPistonPositionStatus.Property.Value == null))
            {
                return;
            }
            DateTime startTime = DateTime.Now;
            // A TimeSpan tick is 100 ns, so one millisecond is 10,000 ticks; a timeout of 500
            // gives 5,000,000 ticks, which is 0.5 s.
            TimeSpan timeoutSpan = new TimeSpan(timeout * 10000L);
            // The loop polls the property value, so it can only end early if another thread, such
            // as the one delivering status packages, updates the value meanwhile.
            while ((m_propPistonPositionStatus.Property.Value.Value != (int)stat) && ((DateTime.Now - startTime) < timeoutSpan))
            {//not yet in the right state and time not over
                // Sleeping 10 ms per pass keeps the poll from using the CPU fully while the status
                // is awaited.
                System.Threading.Thread.Sleep(10);	//Give the bus time to do its job
            }
        }

        /// <summary>
        /// Returns the device status directly from the device
        /// </summary>
        private PistonStatus PistonStatus
        {
            get
            {
                // Reads the device-reported value, not the internal status, and falls back to
                // Unknown when the property or its value is missing.
                if ((m_propPistonPositionStatus != null) && (m_propPistonPositionStatus.Property != null))
                {
                    if (m_propPistonPositionStatus.Property.Value != null)
                    {
                        // The raw integer is cast straight to the enum without checking its range,
                        // so a value such as the 255 written by Init and Disconnect passes through
                        // unchanged.
                        return (PistonStatus)m_propPistonPositionStatus.Property.Value.Value;
                    }
                }
                return PistonStatus.Unknown;
            }
        }
        private void UpdateParameters(VanquishCommPackage package)
        {
            // Feeds a package to the simple properties only, not to sub-modules; the calibration
            // query answers use it to fill the coefficient properties.
            foreach (IVanquish_Property prop in m_ParameterQueue)
            {
                if (prop != null)
                {
                    prop.UpdateParameter(package);
                }
            }
        }
    }
}
