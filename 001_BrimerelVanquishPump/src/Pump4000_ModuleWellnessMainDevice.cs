/*
 * Creates the pump's top-level wellness device and gathers its instrument-wide maintenance data.
 * This covers operating hours and power-on time from the firmware timer, the qualification and
 * service interval structs, and a command that clears the firmware exception log. Init must run
 * before any other member because it creates the two queues the others walk. Connect, Disconnect,
 * OnRevoked and OnStatusChange forward to the interval structs in m_ModuleQueue. OnStatusChange
 * first updates the timer properties held in m_ParameterQueue. ChildModules exposes those interval
 * structs to the caller.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;


using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump
{
    class Pump4000_ModuleWellnessMainDevice : IVanquish_Module
    {
        #region private constants
        /// <summary>
        /// Names of the two timer properties shown on the wellness device.
        /// </summary>
        private const string _SYM_OPERATING_HOURS = "OperatingHours";
        private const string _SYM_POWER_ON_TIME = "PowerOnTime";
        #endregion

        #region private members
        private IVanquishPump_DriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKMainWellnessDevice;
        private IDevice m_owner;

        /// <summary>
        /// Holds the qualification struct and then the service struct, in the order Init queues
        /// them. Every forwarding method walks them in that order.
        /// </summary>
        private Queue<IVanquish_Module> m_ModuleQueue;
        /// <summary>
        /// Holds the two timer properties, which OnStatusChange updates before the interval
        /// structs.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;

        private Vanquish_PropertyDouble m_prop_OperatingHours;
        private Vanquish_PropertyDouble m_prop_PowerOnTime;
        private VanquishModule_IntervalStruct m_serviceStruct;
        private VanquishModule_IntervalStruct m_qualificationStruct;
        private ICommand m_cmd_ExceptionLogClear;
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

        #region public functions
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = (driverInfo as IVanquishPump_DriverInfo);
            m_CommLink = commLink;
            m_owner = owner;

            m_ModuleQueue = new Queue<IVanquish_Module>();
            m_ParameterQueue = new Queue<IVanquish_Property>();

            UnitConversion unitConv = new UnitConversion();

            // Created with CreateDevice rather than on an instrument map, and named after the
            // driver's main device plus "_Wellness".
            m_DDKMainWellnessDevice = DDK.CreateDevice(MainDDKDevice.Name + "_Wellness", Properties.Resources.HID_MainWellnessDevice);
            m_DDKMainWellnessDevice.SetOwner(owner);
            m_DDKMainWellnessDevice.AuditLevel = AuditLevel.Predictive;

            // operating hours
            m_prop_OperatingHours = new Vanquish_PropertyDouble(
                m_DriverInfo.DDK,
                m_DDKMainWellnessDevice,
                _SYM_OPERATING_HOURS,
                Properties.Resources.HID_OperatingHours,
                AuditLevel.Predictive,
                0.0,
                1000000.0,
                1,
                UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.CompTime_s)
                );
            // The operating-hours property reads index 0 of the shared "<T>Timer.System" symbol
            // and is shown as hours and minutes.
            if (m_prop_OperatingHours != null)
            {
                m_prop_OperatingHours.InitSymbol(commLink, "<T>Timer.System", 0, true, 0.0, 3600.0);
                m_ParameterQueue.Enqueue(m_prop_OperatingHours);
                m_prop_OperatingHours.Property.AddIntervalFormatAttribute(EIntervalFormat.hh_mm);
            }

            // power on time - no host command required
            m_prop_PowerOnTime = new Vanquish_PropertyDouble(
                m_DriverInfo.DDK,
                m_DDKMainWellnessDevice,
                _SYM_POWER_ON_TIME,
                Properties.Resources.HID_PowerOnTime,
                AuditLevel.Predictive,
                0.0,
                1000000.0,
                2,
                UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.CompTime_s)
                );
            // The power-on time reads index 1 of the same timer symbol and is shown with days
            // added, since it is the longer-running value.
            if (m_prop_PowerOnTime != null)
            {
                m_prop_PowerOnTime.InitSymbol(commLink, "<T>Timer.System", 1, true, 0.0, 3600.0);
                m_ParameterQueue.Enqueue(m_prop_PowerOnTime);
                m_prop_PowerOnTime.Property.AddIntervalFormatAttribute(EIntervalFormat.dd_hh_mm);
            }

            // Qualification & Maintenance
            ITypeDouble limitType = DDK.CreateDouble(0.0, 3650.0, 0);
            // One limit type, 0 to 3650 whole days, is shared by both interval structs. The factor
            // 86400 converts days to seconds.
            limitType.Unit = unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Seconds_Day);

            PerformanceIntervalConfig cfg = new PerformanceIntervalConfig();
            cfg.serviceIdentifier = Properties.Resources.WearPart_Qualification;
            cfg.factor = 86400.0;
            cfg.resetCmdHelp = Properties.Resources.HID_cmd_QualificationDone;
            cfg.resetCmdInternalName = "QualificationDone";
            cfg.resetCmdName = "QualificationDone";
            cfg.structHelp = Properties.Resources.HID_Qualification;
            cfg.structInternalName = "Qualification";
            cfg.structName = "Qualification";
            cfg.canUpdateLimits = true;

            // Qualification gets grace, operator and qualification flags, while service gets only
            // IsService. All flags are set before Init so Init sees them.
            m_qualificationStruct = new VanquishModule_IntervalStruct(cfg, AuditLevel.Predictive, limitType);
            if (m_qualificationStruct != null)
            {
                m_qualificationStruct.HasGrace = true;
                m_qualificationStruct.HasOperator = true;
                m_qualificationStruct.IsQualification = true;
                m_qualificationStruct.Init(driverInfo, commLink, m_DDKMainWellnessDevice);
                m_ModuleQueue.Enqueue(m_qualificationStruct);
            }

            cfg = new PerformanceIntervalConfig();
            cfg.serviceIdentifier = Properties.Resources.WearPart_Service;
            cfg.factor = 86400.0;
            cfg.resetCmdHelp = Properties.Resources.HID_cmd_ServiceDone;
            cfg.resetCmdInternalName = "ServiceDone";
            cfg.resetCmdName = "ServiceDone";
            cfg.structHelp = Properties.Resources.HID_Service;
            cfg.structInternalName = "Service";
            cfg.structName = "Service";
            cfg.canUpdateLimits = true;

            // Reuses limitType but gets a fresh config object, so the qualification settings above
            // are not changed.
            m_serviceStruct = new VanquishModule_IntervalStruct(cfg, AuditLevel.Predictive, limitType);            
            if (m_serviceStruct != null)
            {
                m_serviceStruct.IsService = true;
                m_serviceStruct.Init(driverInfo, commLink, m_DDKMainWellnessDevice);
                m_ModuleQueue.Enqueue(m_serviceStruct);
            }

            // The handler is attached only if the command was created.
            m_cmd_ExceptionLogClear = m_DDKMainWellnessDevice.CreateCommand("ExceptionLogClear", Properties.Resources.HID_ExceptionLogClear);
            if (m_cmd_ExceptionLogClear != null)
            {
                m_cmd_ExceptionLogClear.AuditLevel = AuditLevel.Predictive;
                m_cmd_ExceptionLogClear.OnCommand += m_cmd_ExceptionLogClear_OnCommand;
            }
        }

        /// <summary>
        /// Results from the child Connect calls are ignored, and this always returns true.
        /// </summary>
        public bool Connect()
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Connect();
                }
            }

            return true;
        }

        public bool Disconnect()
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Disconnect();
                }
            }

            return true;
        }

        /// <summary>
        /// The main wellness device never blocks an injection.
        /// </summary>
        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        /// <summary>
        /// Unlike the per-flow module, this returns the wellness device created in Init.
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return m_DDKMainWellnessDevice;
            }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            foreach (IVanquish_Property parameter in m_ParameterQueue)
            {
                if (parameter != null)
                {
                    parameter.UpdateParameter(package);
                }
            }

            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnStatusChange(package);
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnRevoked(port);
                }
            }
        }

        /// <summary>
        /// This is an iterator, so the null check runs only when the sequence is enumerated. Before
        /// Init it yields nothing.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get 
            {
                if (m_ModuleQueue != null)
                {
                    foreach (IVanquish_Module module in m_ModuleQueue)
                    {
                        yield return module;
                    }
                }
            }
        }
        #endregion

        #region private functions
        /// <summary>
        /// Sends "ExceptionLog.Clear" to the firmware; the outcome is reported only through the
        /// callback.
        /// </summary>
        private void m_cmd_ExceptionLogClear_OnCommand(CommandEventArgs args)
        {
            string logClearQuery = "ExceptionLog.Clear";
            m_CommLink.TaskSend(new VanquishCommPackage(logClearQuery, m_cmd_ExceptionLogClear_OnCommandCallback));
        }
        /// <summary>
        /// On Ok it writes a success message. On Error it parses the firmware reply for text,
        /// source and audit level, then writes the message at that level with a prefix derived from
        /// the source. Other results are ignored. Any exception is dumped through the driver info,
        /// so it does not propagate out of the callback.
        /// </summary>
        public void m_cmd_ExceptionLogClear_OnCommandCallback(VanquishCommPackage cmd)
        {
            try
            {
                switch (cmd.Result)
                {
                    case ECommunicationResults.Ok:
                        m_DDKMainWellnessDevice.AuditMessage(AuditLevel.NormalOperation, Properties.Resources.Message_ExceptionLogCleared);
                        break;
                    case ECommunicationResults.Error:
                        string msg, addInfo;
                        AuditLevel level;
                        ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out msg, out addInfo, out level);
                        string prefix = m_CommLink.GetPrefixFromSource(addInfo);

                        m_DDKMainWellnessDevice.AuditMessage(level, string.Format(Properties.Resources.Error_ExceptionLogClearedFailed, prefix + msg));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                m_DriverInfo.DumpException(m_DDKMainWellnessDevice.Name, ex);
            }
        }
        #endregion

    }
}
