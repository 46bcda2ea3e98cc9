/*
 * Builds a service-level DDK device for the Vanquish pump driver and routes traffic between it and
 * the instrument. Init creates a child device named after the main device, registers service
 * commands and properties, and binds the device-backed properties to named symbols on the
 * communication link. Those bound properties are kept in a queue that OnStatusChange walks for
 * every incoming package; unsolicited Service.Code status is then mapped onto the ServiceCode
 * property. Command and property handlers turn user actions into text packages sent with TaskSend,
 * each paired with a callback that reads the result and writes audit messages. Init must run after
 * construction and before any handler or OnStatusChange, because they all rely on the link, the
 * device and the queue it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Microsoft.Win32;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Modules
{
    internal class Pump4000_ModuleServiceMainDevice : IVanquish_Module
    {
        /// <summary>
        /// Set by the constructor and read in Init for NumberOfFlowUnits and Cfg, so it must be
        /// non-null before Init runs.
        /// </summary>
        private VanquishPump_Driver m_Driver;
        /// <summary>
        /// Stays null until Init, and the DDK, DDKMainDevice and Cfg accessors below return null
        /// while it is.
        /// </summary>
        private IDriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKServiceDevice;
        /// <summary>
        /// Holds every property bound with InitSymbol, in the order Init enqueues them;
        /// OnStatusChange offers each package to them in that same order, and nothing here removes
        /// entries.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;

        /// <summary>
        /// Allocated in Init with one nullable slot per flow unit reported by the driver.
        /// </summary>
        private Int32?[] m_maxPressureInKPa;

        private ICommand m_cmd_SendCommand;
        private IStringProperty m_prop_CmdString;
        private ICommand m_cmd_CalibrateLeakSensor;
        private ICommand m_cmd_GetServiceCode;
        private ICommand m_cmd_SetThermalCompensation;
        private ICommand m_cmd_OleCalibrationAdapter;
        private Vanquish_PropertyInt m_prop_PressChannelDebugMode;
        private Vanquish_PropertyInt m_prop_ModelSubType;
        private Vanquish_PropertyInt m_prop_DegasserType;
        private IIntProperty m_prop_ServiceCode;
        private Vanquish_PropertyInt m_prop_LeakCalibrationValue;
        private Vanquish_PropertyInt m_prop_MainboardRevision;
        private Vanquish_PropertyDouble m_prop_UpperFanSpeed;
        private Vanquish_PropertyDouble m_prop_LowerFanSpeed;

        private IDDK DDK { get { return (m_DriverInfo == null) ? null : m_DriverInfo.DDK; } }
        private IDevice DDKMainDevice { get { return (m_DriverInfo == null) ? null : m_DriverInfo.DDKMainDevice; } }
        private VanquishPump_ConfigurationParser Cfg { get { return (m_Driver == null) ? null : m_Driver.Cfg; } }
        /// <summary>
        /// Converts the raw ModelID property into the enum, falling back to UNKNOWN when the
        /// property is missing, has no value yet, or holds a number that is not a defined
        /// VPUMP_ModelIDs member.
        /// </summary>
        internal VPUMP_ModelIDs PumpModelID
        {
            get
            {
                if (m_prop_ModelSubType != null
                    && m_prop_ModelSubType.Property != null
                    && m_prop_ModelSubType.Property.Value.HasValue)
                {
                    // IsDefined is checked first so a raw value with no enum member, say a number
                    // outside the listed models, yields UNKNOWN instead of an undefined enum
                    // value.
                    if (Enum.IsDefined(typeof(VPUMP_ModelIDs), m_prop_ModelSubType.Property.Value.Value))
                        return (VPUMP_ModelIDs)(m_prop_ModelSubType.Property.Value.Value);
                }
                return VPUMP_ModelIDs.VPUMP_ModelID_UNKNOWN;
            }
        }

        #region IQuat_Module -----------------------------------------------------------------------

        internal Pump4000_ModuleServiceMainDevice(VanquishPump_Driver driver)
        {
            m_Driver = driver;
        }

        /// <summary>
        /// m_DriverInfo is assigned first because the DDK and DDKMainDevice accessors used
        /// immediately after return null until it is set.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;

            m_maxPressureInKPa = new Int32?[m_Driver.NumberOfFlowUnits];

            // The service device is named after the main device, so a main device called "Pump"
            // yields "Pump_Service"; it must exist before the fan properties below, which are
            // attached through DDKDevice.
            m_DDKServiceDevice = DDK.CreateDevice(DDKMainDevice.Name + "_Service", Properties.Resources.HID_MainServiceDevice);
            m_DDKServiceDevice.SetOwner(owner);
            m_DDKServiceDevice.AuditLevel = AuditLevel.Service;
            m_ParameterQueue = new Queue<IVanquish_Property>();


            // The command parameter accepts up to 65 characters, while the CmdString property
            // below allows 128; both routes send the text unchanged.
            ITypeString prmCmdStringType = DDK.CreateString(65);
            m_cmd_SendCommand = m_DDKServiceDevice.CreateCommand(
                "_SendCommand",
                Properties.Resources.HID_SendCommand);
            IStringParameter prmCmdString = m_cmd_SendCommand.AddParameter("CommandString", "", prmCmdStringType);
            prmCmdString.Required = true;
            m_cmd_SendCommand.OnCommand += OnSendDebugCommand;
            m_cmd_SendCommand.AuditLevel = AuditLevel.Service;

            m_prop_CmdString = m_DDKServiceDevice.CreateProperty(
                "CmdString",
                "Sends an arbitrary command to the device",
                m_DriverInfo.DDK.CreateString(128));
            m_prop_CmdString.AuditLevel = AuditLevel.Service;
            m_prop_CmdString.OnSetProperty += m_prop_CmdString_OnSetProperty;

            m_cmd_CalibrateLeakSensor = m_DDKServiceDevice.CreateCommand(
                "LeakSensorCalibrate",
                Properties.Resources.HID_LeakSensorCalibrate);
            m_cmd_CalibrateLeakSensor.OnCommand += OnCalibrateLeakSensor;
            m_cmd_CalibrateLeakSensor.AuditLevel = AuditLevel.Service;

            // The calibration offset is limited to -2048..2048 and bound to the
            // "LeakSensor.CalibOffset" symbol.
            IIntProperty symbLeakCalibrationValue = PropertyHelpers.CreateIntProperty(
                m_DriverInfo.DDK,
                m_DDKServiceDevice,
                "LeakCalibrationValue",
                Properties.Resources.HID_LeakCalibrationValue,
                AuditLevel.Service,
                -2048, 2048);
            m_prop_LeakCalibrationValue = new Vanquish_PropertyInt(symbLeakCalibrationValue);
            m_prop_LeakCalibrationValue.InitSymbol(commLink, "LeakSensor.CalibOffset", true);
            m_ParameterQueue.Enqueue(m_prop_LeakCalibrationValue);


            m_cmd_GetServiceCode = m_DDKServiceDevice.CreateCommand(
                "GetServiceCode",
                Properties.Resources.HID_GetServiceCode);
            m_cmd_GetServiceCode.AuditLevel = AuditLevel.Service;
            m_cmd_GetServiceCode.OnCommand += OnGetServiceCode;

            // The range stops two short of the Int32 limits; 0 and 1 carry the NoService and
            // Service names, but any number in range can be written.
            ITypeInt prmServiceCodeType = m_DriverInfo.DDK.CreateInt(Int32.MinValue + 2, Int32.MaxValue - 2);
            prmServiceCodeType.AddNamedValue("NoService", 0);
            prmServiceCodeType.AddNamedValue("Service", 1);
            IIntProperty prmServiceCode = m_DDKServiceDevice.CreateProperty(
                "ServiceCode",
                Properties.Resources.HID_ServiceCode,
                prmServiceCodeType);
            // The preflight handler runs before the set handler, so choosing 1 logs its warning
            // before OnSetProperty sends the code.
            prmServiceCode.Writeable = true;
            prmServiceCode.AuditLevel = AuditLevel.Service;
            prmServiceCode.OnPreflightSetProperty += m_prop_ServiceCode_OnPreflightSetProperty;
            prmServiceCode.OnSetProperty += m_prop_ServiceCode_OnSetProperty;
            m_prop_ServiceCode = prmServiceCode;

            // Creates a command whose required Mode parameter accepts only 0 (Off) or 1 (On).
            m_cmd_SetThermalCompensation = m_DDKServiceDevice.CreateCommand("SetThermalCompensation", "");
            ITypeInt prmThermalCompensationType = m_DriverInfo.DDK.CreateInt(0, 1);
            prmThermalCompensationType.AddNamedValue("Off", 0);
            prmThermalCompensationType.AddNamedValue("On", 1);
            IIntParameter prmThermalCompensMode = m_cmd_SetThermalCompensation.AddParameter(
                "Mode",
                "Off=0, On=1",
                prmThermalCompensationType);
            prmThermalCompensMode.Required = true;
            m_cmd_SetThermalCompensation.OnCommand += m_cmd_SetThermalCompensation_OnCommand;

            m_cmd_OleCalibrationAdapter = m_DDKServiceDevice.CreateCommand("SendOleCalibrationAdapterValue", "");
            m_cmd_OleCalibrationAdapter.OnCommand += m_cmd_OleCalibrationAdapter_OnCommand;

            // The debug mode property is typed by BoolEnums and bound to the "ADCDemoMode" symbol.
            m_prop_PressChannelDebugMode = new Vanquish_PropertyInt(
                m_DriverInfo.DDK,
                m_DDKServiceDevice,
                "PressChannelDebugMode",
                Properties.Resources.HID_PressChannel_DebugMode,
                AuditLevel.Service,
                typeof(BoolEnums));
            if (m_prop_PressChannelDebugMode != null)
            {
                m_prop_PressChannelDebugMode.InitSymbol(commLink, "ADCDemoMode", false);
                m_ParameterQueue.Enqueue(m_prop_PressChannelDebugMode);
            }


            // Bound to the "ModelID" symbol with a 0..256 range; PumpModelID reads this property.
            m_prop_ModelSubType = new Vanquish_PropertyInt(
                m_DriverInfo.DDK,
                m_DDKServiceDevice,
                "ModelID",
                Properties.Resources.HID_ModelID,
                AuditLevel.Service,
                0, 256, null,
                typeof(VPUMP_ModelIDs));
            if (m_prop_ModelSubType != null)
            {
                m_prop_ModelSubType.InitSymbol(commLink, "ModelID", false);
                m_ParameterQueue.Enqueue(m_prop_ModelSubType);
            }


            m_prop_DegasserType = new Vanquish_PropertyInt(
                m_DriverInfo.DDK,
                m_DDKServiceDevice,
                "DegasserType",
                Properties.Resources.HID_DegasserType,
                AuditLevel.Service,
                0, 1, null,
                typeof(VPUMP_DegasserTypes));
            if (m_prop_DegasserType != null)
            {
                m_prop_DegasserType.InitSymbol(commLink, "Degasser.Type", true);
                m_ParameterQueue.Enqueue(m_prop_DegasserType);
                // The UNKNOWN placeholder is set before the ValueUpdated handler is attached, so
                // this initial value is not passed through that handler.
                m_prop_DegasserType.Property.Update((int?)VPUMP_DegasserTypes.VPUMP_DEGASSER_UNKNOWN);
                m_prop_DegasserType.ValueUpdated += m_prop_DegasserType_ValueUpdated;
            }


            // Unlike the other properties, the board revision is attached to the main device
            // rather than the service device, at Expert audit level.
            m_prop_MainboardRevision = new Vanquish_PropertyInt(
                m_DriverInfo.DDK,
                DDKMainDevice,
                "MainBoardRevision",
                Properties.Resources.HID_MainboardRevision,
                AuditLevel.Expert,
                0, 1000000);
            if (m_prop_MainboardRevision != null)
            {
                m_prop_MainboardRevision.InitSymbol(commLink, "CpuBoardRevision", true);
                m_ParameterQueue.Enqueue(m_prop_MainboardRevision);
            }

            // this.DDKDevice returns m_DDKServiceDevice, which was created at the start of Init,
            // so the fan properties belong to the service device.
            m_prop_UpperFanSpeed = new Vanquish_PropertyDouble(
                m_DriverInfo.DDK,
                this.DDKDevice,
                "Fan1PWM",
                Properties.Resources.HID_InternalFanSpeed,
                AuditLevel.Service,
                0, 100,
                1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UT_Percent));
            if (m_prop_UpperFanSpeed != null)
            {
                // The fan property covers 0..100 percent, and InitSymbol receives 0 and 2.55 as
                // extra arguments; the lower fan below uses the same values on "Fan2Pwm".
                m_prop_UpperFanSpeed.InitSymbol(commLink, "Fan1Pwm", true, 0, 2.55);
                m_ParameterQueue.Enqueue(m_prop_UpperFanSpeed);
            }

            m_prop_LowerFanSpeed = new Vanquish_PropertyDouble(
                m_DriverInfo.DDK,
                this.DDKDevice,
                "Fan2PWM",
                Properties.Resources.HID_InternalFanSpeed,
                AuditLevel.Service,
                0, 100,
                1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UT_Percent));
            if (m_prop_LowerFanSpeed != null)
            {
                m_prop_LowerFanSpeed.InitSymbol(commLink, "Fan2Pwm", true, 0, 2.55);
                m_ParameterQueue.Enqueue(m_prop_LowerFanSpeed);
            }
        }

        /// <summary>
        /// Saves each degasser type reported through the property to the registry value named by
        /// the configuration, so it is available outside this property; updates of other argument
        /// types are ignored.
        /// </summary>
        private void m_prop_DegasserType_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt valueArgs = args as ValueUpdatedEventArgsInt;
            if (valueArgs != null)
            {
                Registry.SetValue(m_Driver.Cfg.RegKey(), m_Driver.Cfg.RegValueDegasserType(), valueArgs.NewValue);
            }
        }

        /// <summary>
        /// Connect, Disconnect and ReadyForInject all return true unconditionally, so this module
        /// never blocks these stages of the base module.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// Returns an empty name, and ChildModules below returns null, so this module reports no
        /// name and no children.
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get { return m_DDKServiceDevice; }
        }

        /// <! --------------------------------
        /// <summary>
        /// Communication status packages targeted to this module are passed into this method.
        /// </summary>
        /// <param name="package">The communication package received from the device.</param>
        public void OnStatusChange(VanquishCommPackage package)
        {
            #region Device parameters exchange
            // do clients need the update from the device?
            foreach (IVanquish_Property needUpdated in m_ParameterQueue)
            {
                // Each bound property receives every package, including null, and decides for
                // itself whether it applies; null entries in the queue are skipped.
                if (needUpdated != null)
                    needUpdated.UpdateParameter(package);
            }
            #endregion

            #region device status
            if (package != null)
            {
                // Only unsolicited responses are examined here; replies to commands sent from this
                // class are handled by their own callbacks.
                if (package.HasResponse && package.IsUnsolicited)
                {
                    if (package.IsStatusFromProperty("Service.Code"))
                    {
                        int? encodedServiceCode = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                        if (encodedServiceCode.HasValue)
                        {
                            // Code 0 maps to NoService and codes 1 to 3 map to Service; for
                            // example, a reported 2 sets the property to 1. Any other value leaves
                            // the property unchanged.
                            if (encodedServiceCode.Value == 0)
                            {
                                m_prop_ServiceCode.Update(0);
                            }
                            else if (encodedServiceCode.Value >= 1 && encodedServiceCode.Value <= 3)
                            {
                                m_prop_ServiceCode.Update(1);
                            }
                        }
                    }
                }
            }
            #endregion
        }

        public void OnRevoked(IPort_User port)
        {
            // NOP
        }

        /// <summary>
        /// automate collection for use in base module
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules { get { return null; } }

        #endregion

        #region SendDebugCommand -------------------------------------------------------------------

        /// <summary>
        /// Sends the raw CommandString parameter as one package; a missing, null or empty string
        /// sends nothing.
        /// </summary>
        private void OnSendDebugCommand(CommandEventArgs args)
        {
            IStringParameterValue cmdString =
                args.ParameterValue(m_cmd_SendCommand.FindParameter("CommandString")) as IStringParameterValue;
            if (cmdString != null)
            {
                if (!string.IsNullOrEmpty(cmdString.Value))
                {
                    m_CommLink.TaskSend(new VanquishCommPackage(
                        cmdString.Value, OnSendDebugCommandCallback));
                }
            }
        }

        /// <summary>
        /// Same path as the command above, driven by writing the CmdString property; its replies go
        /// to the same audit callback.
        /// </summary>
        private void m_prop_CmdString_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs ssargs = args as SetStringPropertyEventArgs;
            if (ssargs != null)
            {
                if (!string.IsNullOrEmpty(ssargs.NewValue))
                {
                    m_CommLink.TaskSend(new VanquishCommPackage(
                        ssargs.NewValue,
                        OnSendDebugCommandCallback));
                }
            }
        }

        #endregion

        #region Service Code support ----------------------------------------------------------------

        /// <summary>
        /// Sends a random challenge number through "Service.Challenge=" and leaves reporting the
        /// returned value to OnGetServiceCodeCallback.
        /// </summary>
        private void OnGetServiceCode(CommandEventArgs args)
        {
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            // Masking with Int32.MaxValue clears the sign bit, giving 0..Int32.MaxValue, and the
            // modulo then maps Int32.MaxValue to 0. For example, bytes read as -5 become
            // 2147483643, which stays unchanged after the modulo.
            int number = (BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue) % Int32.MaxValue;

            // Create Command String
            string strcmdGetServiceCode = string.Format("Service.Challenge={0:d}", number);

            m_CommLink.TaskSend(new VanquishCommPackage(
                strcmdGetServiceCode,
                OnGetServiceCodeCallback));
        }

        private void OnSendDebugCommandCallback(VanquishCommPackage cmd)
        {
            // Packages without a response produce no audit entry at all.
            if (cmd.HasResponse)
            {
                if (cmd.Result == ECommunicationResults.CommandFailed)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }
                else if (cmd.Result == ECommunicationResults.ResourceBusy)
                {
                    DDKDevice.AuditMessage(AuditLevel.Service, string.Format("Send '{0}': Busy", cmd.SendString));
                }
                else
                {
                    string auditMsg = string.Format("Send '{0}': response '{1}'", cmd.SendString, cmd.Response);
                    DDKDevice.AuditMessage(AuditLevel.Service, auditMsg);
                }
            }
        }

        /// <summary>
        /// Starts from the generic error text at Error level and overwrites it only when a value is
        /// parsed on success, or when a failure message can be parsed.
        /// </summary>
        private void OnGetServiceCodeCallback(VanquishCommPackage cmd)
        {
            string auditMsg = Properties.Resources.GetServiceCodeError;
            AuditLevel auditLevel = AuditLevel.Error;
            if (cmd.Result == ECommunicationResults.ResultOk ||
                    cmd.Result == ECommunicationResults.Done)
            {
                // A success result whose response holds no integer keeps the generic error
                // message.
                int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                if (value != null)
                {
                    auditMsg = string.Format(Properties.Resources.GetServiceCodeResult, value);
                    auditLevel = AuditLevel.Message;
                }
            }
            else if (cmd.Result == ECommunicationResults.CommandFailed)
            {
                string errMsg = null;
                string errSource = null;
                if (ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager,
                                                        out errMsg, out errSource, out auditLevel))
                {
                    // The error source is turned into a prefix by the main module, and the level
                    // is forced to Error whatever ParseMessage returned.
                    string prefix = m_Driver.Main.GetPrefixFromSource(errSource);
                    auditMsg = Properties.Resources.GetServiceCodeErrorWithResult + prefix + errMsg;
                    auditLevel = AuditLevel.Error;
                }
            }
            DDKDevice.AuditMessage(auditLevel, auditMsg);
        }

        /// <summary>
        /// Sends four packages, one for each combination of drivers 1..2 and blocks 1..2 on Flow1;
        /// with Mode=0 the first is "Flow1.Blk1.Drv1.ThermalComp=0,0,0". A missing or empty Mode
        /// sends nothing.
        /// </summary>
        private void m_cmd_SetThermalCompensation_OnCommand(CommandEventArgs args)
        {
            // Parameter
            IIntParameterValue enableParameter = args.ParameterValue(m_cmd_SetThermalCompensation.FindParameter("Mode")) as IIntParameterValue;
            if (enableParameter != null)
            {
                if (enableParameter.Value.HasValue)
                {
                    for (int driverNumber = 1; driverNumber <= 2; ++driverNumber)
                    {
                        for (int blockNumber = 1; blockNumber <= 2; ++blockNumber)
                        {
                            // Create Command String
                            string strcmdSetThermalComp = string.Empty;
                            // Any Mode other than 0 takes the "On" text, although the parameter
                            // type only allows 0 or 1.
                            if (enableParameter.Value.Value == 0)
                            {
                                strcmdSetThermalComp = string.Format("Flow1.Blk{0:d}.Drv{1:d}.ThermalComp=0,0,0", blockNumber, driverNumber);
                            }
                            else
                            {
                                strcmdSetThermalComp = string.Format("Flow1.Blk{0:d}.Drv{1:d}.ThermalComp=1,", blockNumber, driverNumber);
                            }
                            VanquishCommPackage cmd = new VanquishCommPackage(strcmdSetThermalComp,
                                                                                OnSetThermalCompensationCB);
                            m_CommLink.TaskSend(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of the four packages gets its own callback, so one failing block or driver produces
        /// its own Abort-level audit entry naming the exact command text.
        /// </summary>
        private void OnSetThermalCompensationCB(VanquishCommPackage package)
        {
            if (package.Result != ECommunicationResults.ResultOk)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Abort, "Changing the Thermal mode failed: Command: '" + package.SendString + "'.");
                if (package.Result == ECommunicationResults.CommandFailed)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                }
            }
        }

        /// <summary>
        /// Sends the query with an empty value; the result arrives in OnOleCalibrationAdapterCB.
        /// </summary>
        private void m_cmd_OleCalibrationAdapter_OnCommand(CommandEventArgs args)
        {
            m_CommLink.TaskSend(new VanquishCommPackage("OleCalibrationAdapter=",
                                                        OnOleCalibrationAdapterCB));
        }

        /// <summary>
        /// Only ResultOk is reported; any other result is dropped without a message.
        /// </summary>
        private void OnOleCalibrationAdapterCB(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.ResultOk)
            {
                // Errors raised while parsing or formatting the response are passed to the
                // driver's DumpException under the service device name instead of propagating into
                // the link callback.
                try
                {
                    int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                    m_DDKServiceDevice.AuditMessage(AuditLevel.Expert, string.Format("OleCalibrationAdapter Result: {0:d}", value));
                }
                catch (Exception exc)
                {
                    m_Driver.DumpException(m_DDKServiceDevice.Name, exc);
                }
            }
        }

        /// <summary>
        /// A non-zero value is sent as "Service.Code=N" and handled by OnSetServiceCodeCallback;
        /// writing 0 sends "Service.Lock" instead and is handled by OnLockServiceCallback. A null
        /// value sends nothing.
        /// </summary>
        private void m_prop_ServiceCode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs sargs = args as SetIntPropertyEventArgs;
            if (sargs != null)
            {
                if (sargs.NewValue.HasValue)
                {
                    VanquishCommPackage cmd;
                    if (sargs.NewValue.Value != 0)
                    {
                        cmd = new VanquishCommPackage(
                            string.Format("Service.Code={0:d}", sargs.NewValue.Value),
                            OnSetServiceCodeCallback);
                    }
                    else
                    {
                        cmd = new VanquishCommPackage("Service.Lock", OnLockServiceCallback);
                    }
                    m_CommLink.TaskSend(cmd);
                }
            }
        }

        /// <summary>
        /// The property is not changed when it is set; only this callback moves it to 1 or 0, based
        /// on what the device returns.
        /// </summary>
        private void OnSetServiceCodeCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.ResultOk ||
                    cmd.Result == ECommunicationResults.Done)
            {
                int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                // A successful reply of 1, 2 or 3 means service mode is active, matching the
                // unsolicited mapping in OnStatusChange; any other reply, including one with no
                // integer, falls back to user mode.
                if (value.HasValue &&
                        (value.Value == 1 || value.Value == 2 || value.Value == 3))
                {
                    m_prop_ServiceCode.Update(1);
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Properties.Resources.SwitchedToServiceMode);
                }
                else
                {
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Properties.Resources.SwitchedToUserMode);
                    m_prop_ServiceCode.Update(0);
                }
            }
            else if (cmd.Result == ECommunicationResults.CommandFailed)
            {
                string msg = null;
                string source = null;
                AuditLevel lvl = AuditLevel.Message;
                // The return value of ParseMessage is not checked; msg and source are formatted
                // even if parsing did not fill them.
                ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out msg, out source, out lvl);
                string prefix = m_Driver.Main.GetPrefixFromSource(source);
                DDKMainDevice.AuditMessage(lvl, string.Format(Properties.Resources.ErrorServiceCode, (prefix + msg)));
                m_prop_ServiceCode.Update(0);
            }
            else
            {
                DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ErrorServiceCodeUnknown);
                m_prop_ServiceCode.Update(0);
            }

        }

        /// <summary>
        /// The property is reset to 0 whatever the result; only the audit message tells success
        /// from failure.
        /// </summary>
        private void OnLockServiceCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.ResultOk)
            {
                DDKMainDevice.AuditMessage(AuditLevel.Message, Properties.Resources.SwitchedToUserMode);
            }
            else
            {
                DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ErrorServiceCodeUnknown);
            }
            m_prop_ServiceCode.Update(0);
        }

        /// <summary>
        /// Runs before the value is applied; it only logs at Error level when exactly 1 is chosen,
        /// and nothing here blocks the set.
        /// </summary>
        private void m_prop_ServiceCode_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs sargs = args as SetIntPropertyEventArgs;
            if (sargs != null)
            {
                if (sargs.NewValue.HasValue)
                {
                    if (sargs.NewValue.Value == 1)
                    {
                        m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Properties.Resources.Warn_ServiceCodeRequired);
                    }
                }
            }
        }

        private void OnCalibrateLeakSensor(CommandEventArgs args)
        {
            m_CommLink.TaskSend(new VanquishCommPackage("LeakSensor.Calibrate", OnCalibrateLeakSensorCallback));
        }

        /// <summary>
        /// ResourceBusy is reported as "calibration started" rather than as a failure, and both it
        /// and ResultOk return early.
        /// </summary>
        private void OnCalibrateLeakSensorCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.ResourceBusy)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Message, Properties.Resources.Message_LeakSensorCalibrationStarted);
                return;
            }
            if (cmd.Result == ECommunicationResults.ResultOk)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Message, Properties.Resources.Message_LeakSensorCalibrationSuccess);
                return;
            }
            // A CommandFailed reply writes the parsed device error and then also falls through to
            // the generic failure message below; any other result gets only the generic message.
            if (cmd.Result == ECommunicationResults.CommandFailed)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
            }

            m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Properties.Resources.Error_LeakSensorCalibrationFailed);
        }

        #endregion -----------------------------------------------------------
    }
}
