/*
 * Builds a service sub-device under the autosampler's main device and exposes on it debug command
 * sending, service-access handling, leak sensor calibration and cabin temperature and regulation
 * values. Init must run first: it creates the device and its symbols, and registers the leak and
 * cabin values through the driver's AttachVanquishProperty, pairing each with a device parameter
 * name and the shared m_PropertyQueue. Incoming status packages arrive in OnStatusChange, which
 * can log them and hands each to the first queued property whose name matches. Commands and
 * property writes send text packages through the communication link with TaskSend; their callbacks
 * turn the reply into audit messages or property updates. Service access is a challenge and code
 * exchange: GetServiceCode sends a random challenge, and writing ServiceCode sends either a code
 * or a lock request.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Security.Cryptography;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using CmHelpers;
using AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal class Vanquish_ModuleServiceMainDevice : IVanquish_Module
    {
        private IDriverInfo m_DriverInfo;
        private IDevice m_DDKMainDevice;
        private IDevice m_DDKServiceDevice;

        private IVanquish_CommunicationLink m_CommLink;
        /// <summary>
        /// Filled during Init by AttachVanquishProperty; its order decides which property wins when
        /// OnStatusChange looks for a match.
        /// </summary>
        private Queue<IVanquish_Property> m_PropertyQueue;
        /// <summary>
        /// No child modules are added in this class, so ChildModules yields an empty sequence.
        /// </summary>
        private List<IVanquish_Module> m_subModules;

        private ICommand m_cmd_SendCommand;
        private IStringProperty m_prop_CmdString;

        private ICommand m_cmd_CalibrateLeakSensor;

        /// <summary>
        /// Holds 0 (No) or 1 (Yes); OnStatusChange logs received packages only when it is 1.
        /// </summary>
        private IIntProperty m_logAudit;
        private Vanquish_PropertyInt m_prop_RegulationMode;
        private Vanquish_PropertyInt m_prop_LeakCalibrationValue;
        private Vanquish_PropertyDouble m_prop_RightSinkTemp;
        private Vanquish_PropertyDouble m_prop_LeftSinkTemp;
        private Vanquish_PropertyDouble m_prop_AmbientSinkTemp;

        private ICommand m_cmd_GetServiceCode;
        private IIntProperty m_prop_ServiceCode;

        private IIntProperty m_prop_TableHomeDeviation;

        /// <summary>
        /// Null until Init has stored the driver info.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_DriverInfo == null) return null;
                return m_DriverInfo.DDK;
            }
        }

        // Main main device of the autosampler (includes all device)
        private IDevice DDKMainDevice
        {
            get { return m_DDKMainDevice; }
        }

        internal Vanquish_ModuleServiceMainDevice()
        {
            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_subModules = new List<IVanquish_Module>();
        }

        public void Init(IDriverInfo driver, IVanquish_CommunicationLink link, IDevice owner)
        {
            m_DriverInfo = driver;
            m_CommLink = link;
            m_DDKMainDevice = owner;

            // Init needs the driver to be a VanquishSampler_Driver, because sampler is used below
            // for every AttachVanquishProperty call without a null check.
            VanquishSampler_Driver sampler = driver as VanquishSampler_Driver;
            #region Create device
            // The service device is named after the owner with a "_Service" suffix and attached
            // beneath it.
            m_DDKServiceDevice = m_DriverInfo.DDK.CreateDevice(owner.Name + "_Service", "");
            m_DDKServiceDevice.SetOwner(owner);
            m_DDKServiceDevice.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;
            #endregion
            #region added for error messages
            // The raw command parameter is limited to 65 characters, while the CmdString property
            // below accepts 128.
            ITypeString strType = DDK.CreateString(65);
            m_cmd_SendCommand = m_DDKServiceDevice.CreateCommand("_SendCommand", "Sends an arbitrary command");
            m_cmd_SendCommand.AddParameter("CommandString", "", strType).Required = true;
            m_cmd_SendCommand.OnCommand += new CommandEventHandler(OnSendDebugCommand);
            m_cmd_SendCommand.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;

            m_logAudit = m_DDKServiceDevice.CreateBooleanProperty("LogInAuditTrail", "Logging communication into audit trail?", "No", "Yes");
            if (m_logAudit != null)
            {
                m_logAudit.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;
                m_logAudit.OnSetProperty += m_logAudit_OnSetProperty;
                // Logging starts off; the set handler stores whatever value is written.
                m_logAudit.Update(0); // No
            }
            
            m_prop_CmdString = m_DDKServiceDevice.CreateProperty("CmdString", "Sends an arbitrary command to the device", m_DriverInfo.DDK.CreateString(128));
            m_prop_CmdString.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;
            m_prop_CmdString.OnSetProperty += new SetPropertyEventHandler(m_prop_CmdString_OnSetProperty);
            #endregion

            #region Service Code
            m_cmd_GetServiceCode = m_DDKServiceDevice.CreateCommand("GetServiceCode", Resources.HID_GetServiceCode);
            m_cmd_GetServiceCode.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;
            m_cmd_GetServiceCode.OnCommand += new CommandEventHandler(OnGetServiceCode);

            // Of this range, only 0 ("NoService") and 1 ("Service") carry names; other values are
            // codes that the set handler sends to the device.
            ITypeInt serviceCodeType = m_DriverInfo.DDK.CreateInt(1 - Int32.MaxValue, Int32.MaxValue - 2);
            serviceCodeType.AddNamedValue("NoService", 0);
            serviceCodeType.AddNamedValue("Service", 1);
            m_prop_ServiceCode = m_DDKServiceDevice.CreateProperty("ServiceCode", Resources.HID_ServiceCode, serviceCodeType);
            m_prop_ServiceCode.Writeable = true;
            m_prop_ServiceCode.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;
            // The preflight handler only audits; the set handler sends the code or lock request
            // and leaves the final value to the callbacks.
            m_prop_ServiceCode.OnPreflightSetProperty += m_prop_ServiceCode_OnPreflightSetProperty;
            m_prop_ServiceCode.OnSetProperty += new SetPropertyEventHandler(m_prop_ServiceCode_OnSetProperty);
            #endregion
            #region Leak sensor
            m_cmd_CalibrateLeakSensor = m_DDKServiceDevice.CreateCommand("LeakSensorCalibrate", Resources.HID_LeakSensorCalibrate);
            m_cmd_CalibrateLeakSensor.OnCommand += new CommandEventHandler(OnCalibrateLeakSensor);
            m_cmd_CalibrateLeakSensor.AuditLevel = AuditLevel.MessageLevel_Privileged_Debug;

            IIntProperty intProperty;
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "LeakCalibrationValue", Resources.HID_LeakCalibrationValue, AuditLevel.MessageLevel_Privileged_Debug, -2048, 2048, "", false);
            // The returned wrapper links this property to the device parameter
            // "LeakSensor.CalibOffset" so matching status replies update it.
            m_prop_LeakCalibrationValue = sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "LeakSensor.CalibOffset");
            #endregion
            #region Cabin settings 
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "TempRegulationMode", Resources.HID_CabinRegulationMode, AuditLevel.MessageLevel_Privileged, 0, 3, "", typeof(CabinRegulationMode), true);
            m_prop_RegulationMode = sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.RegulationMode");
            IDoubleProperty doubleProperty;
            doubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKServiceDevice, "Temperature_LeftSink", Resources.HID_TemperatureLeftSink, AuditLevel.MessageLevel_Privileged_Debug, -100, 1000, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius), false);
            m_prop_LeftSinkTemp = sampler.AttachVanquishProperty(m_PropertyQueue, doubleProperty, "Cabin.TempLeftSink", 1000 /* mdeg -> deg */);
            doubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKServiceDevice, "Temperature_RightSink", Resources.HID_TemperatureRightSink, AuditLevel.MessageLevel_Privileged_Debug, -100, 1000, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius), false);
            m_prop_RightSinkTemp = sampler.AttachVanquishProperty(m_PropertyQueue, doubleProperty, "Cabin.TempRightSink", 1000 /* mdeg -> deg */);
            doubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKServiceDevice, "Temperature_AmbientSink", Resources.HID_TemperatureAmbientSink, AuditLevel.MessageLevel_Privileged_Debug, -100, 1000, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius), false);
            m_prop_AmbientSinkTemp = sampler.AttachVanquishProperty(m_PropertyQueue, doubleProperty, "Cabin.TempAmbientSink", 1000 /* mdeg -> deg */);
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "FanPWM", Resources.HID_FanPower, AuditLevel.MessageLevel_Privileged_Debug, 0, 100, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Percent), true);
            // The returned wrapper is not stored; this class can reach it only through the queue
            // that was passed in, like the regulation values below.
            sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.FanPwm");

            // Regulation parameter
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "Regulation_KP", "", AuditLevel.MessageLevel_Privileged_Debug, 0, 100000, "", true);
            sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.KP");
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "Regulation_KI", "", AuditLevel.MessageLevel_Privileged_Debug, 0, 100000, "", true);
            sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.KI");
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "Regulation_ErrP", "", AuditLevel.MessageLevel_Privileged_Debug, 0, 100000, "", false);
            sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.ErrP");
            intProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "Regulation_ErrI", "", AuditLevel.MessageLevel_Privileged_Debug, 0, 100000, "", false);
            sampler.AttachVanquishProperty(m_PropertyQueue, intProperty, "Cabin.ErrI");
            #endregion

            // Not attached to the queue; only ParseForFOQMessages updates it.
            m_prop_TableHomeDeviation = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "TableHomeDeviation", Resources.HID_TableHomeDeviation, AuditLevel.MessageLevel_Privileged_Debug, -100000, 100000, "", false);
        }

        void m_logAudit_OnSetProperty(SetPropertyEventArgs args)
        {
            // Writes of other argument types are ignored, leaving the value unchanged.
            SetIntPropertyEventArgs ev = args as SetIntPropertyEventArgs;
            if (ev != null)
            {
                m_logAudit.Update(ev.NewValue);
            }
        }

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

        #region IVanquish_Module
        /// <summary>
        /// This module reports an empty name.
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                // The service device, not the main device, is this module's device, so DDKDevice
                // audit messages appear there.
                return m_DDKServiceDevice; // Root device of this driver object
            }
        }


        public void OnStatusChange(VanquishCommPackage package)
        {
            #region Log into audit?
            if (m_logAudit != null)
            {
                // A null value counts as "No".
                if (m_logAudit.Value != null && m_logAudit.Value == 1)
                {
                    m_DDKServiceDevice.AuditMessage((AuditLevel)(-48), String.Format("Received: '{0}'", package.Response));
                }
            }
            #endregion
            #region Search for matching property; use it, and return
            // Stops at the first match, so a package updates at most one property, and unmatched
            // packages are dropped silently.
            foreach (IVanquish_Property prop in m_PropertyQueue)
            {
                if (package.IsStatusFromProperty(prop.InternalSymbolName))
                {
                    prop.UpdateParameter(package);
                    return;
                }
            }
            #endregion
        }


        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_subModules; }
        }

        #endregion

        #region Extended commands

        #region Debug commands

        private void OnSendDebugCommand(CommandEventArgs args)
        {
            // A missing or empty command string sends nothing.
            IParameterValue param = args.ParameterValue(m_cmd_SendCommand.FindParameter("CommandString")) as IParameterValue;
            IStringParameterValue sParam = param as IStringParameterValue;

            if (sParam != null && !String.IsNullOrEmpty(sParam.Value))
            {
                // The text goes to the device unchanged; the reply is reported by
                // OnSendDebugCommandCallback.
                m_CommLink.TaskSend(new VanquishCommPackage(sParam.Value,
                            new VanquishCommandCallback(OnSendDebugCommandCallback)));
            }
        }

        private void m_prop_CmdString_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs ev = args as SetStringPropertyEventArgs;
            // Uses the same send path and callback as the _SendCommand command, so both ways of
            // sending produce the same audit output.
            if ((ev != null) && (!String.IsNullOrEmpty(ev.NewValue)))
            {
                m_CommLink.TaskSend(new VanquishCommPackage(ev.NewValue,
                        new VanquishCommandCallback(OnSendDebugCommandCallback)));
            }
        }

        #region Service code
        private void OnGetServiceCode(CommandEventArgs args)
        {
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            // The mask clears the sign bit and the modulo maps Int32.MaxValue to 0, so the
            // challenge lies in 0..2147483646. Example: bytes reading as -5 give 0x7FFFFFFB, which
            // is 2147483643.
            int challenge = (BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue) % Int32.MaxValue;
            string str = string.Format("Service.Challenge={0:d}", challenge);
            m_CommLink.TaskSend(new VanquishCommPackage(str,
                        new VanquishCommandCallback(OnGetServiceCodeCallback)));
        }
        #endregion

        #endregion

        #region Commuication handling
        /// <summary>
        /// Will be called after a command finished (which was not waiting for a finish e.g.: "Service=123" and CondFinish is set to 
        /// e.g.: "Ack"). Use it to display errors.
        /// </summary>
        private void OnSendDebugCommandCallback(VanquishCommPackage cmd)
        {
            // Packages without a response produce no audit message.
            if (cmd.HasResponse)
            {
                if (cmd.Result == ECommunicationResults.HasError)
                {
                    // Error replies are parsed and written out through the communication link
                    // instead of being echoed here.
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }
                else if (cmd.Result == ECommunicationResults.Busy)
                {
                    DDKDevice.AuditMessage(AuditLevel.MessageLevel_Privileged_Debug, String.Format("Send '{0}': Response 'Busy'", cmd.SendString));
                }
                else
                {
                    string result = String.Format("Send '{0}': Response '{1}'", cmd.SendString, cmd.Response);
                    DDKDevice.AuditMessage(AuditLevel.MessageLevel_Privileged_Debug, result);
                }
            }
        }

        /// <summary>
        /// Callback for "Service.Challenge"
        /// </summary>
        private void OnGetServiceCodeCallback(VanquishCommPackage cmd)
        {
            // Starts from the generic error text and level, which stay in place unless a branch
            // below replaces them.
            string sResult = AuditMessages.GetServiceCodeError;
            AuditLevel level = AuditLevel.MessageLevel_Error;
            if (cmd.Result == ECommunicationResults.Success || cmd.Result == ECommunicationResults.CallbackCalled)
            {
                // Success needs an integer parameter in the reply; without one the generic error
                // is audited.
                int? serviceCode = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                if (serviceCode != null)
                {
                    sResult = String.Format(AuditMessages.GetServiceCodeResult, serviceCode);
                    level = AuditLevel.MessageLevel_Event;
                }
            }
            else if (cmd.Result == ECommunicationResults.HasError)
            {
                #region parse error message
                string strError = null, strFix = null;
                ResourceManager rM = new System.Resources.ResourceManager("Brimerel.Vanquish.Autosampler.Properties.DriverErrorCodes", GetType().Assembly);
                // ParseMessage assigns level through its out parameter even when it returns false,
                // so an unparsed error is audited with the generic text at whatever level it left.
                if (ParseErrorMessage.ParseMessage(cmd.Response, rM, out strError, out strFix, out level))
                {
                    sResult = AuditMessages.GetServiceCodeErrorWithResult + strError;
                    // A parsed error is always audited at error level, whatever level the parser
                    // returned.
                    level = AuditLevel.MessageLevel_Error;
                }
                #endregion
            }
            DDKDevice.AuditMessage(level, sResult);
        }
        #endregion

        private void OnCalibrateLeakSensor(CommandEventArgs args)
        {
            // The result is handled in OnCalibrateLeakSensorCallback.
            m_CommLink.TaskSend(new VanquishCommPackage("LeakSensor.Calibrate", new VanquishCommandCallback(OnCalibrateLeakSensorCallback)));
        }

        private void OnCalibrateLeakSensorCallback(VanquishCommPackage cmd)
        {
            // A Busy reply is treated as calibration having started, not as a failure.
            if (cmd.Result == ECommunicationResults.Busy)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.MessageLevel_Event, AuditMessages.Message_LeakSensorCalibrationStarted);
                return;
            }
            else if (cmd.Result == ECommunicationResults.Success)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.MessageLevel_Event, AuditMessages.Message_LeakSensorCalibrationSuccess);
                return;
            }
            else if (cmd.Result == ECommunicationResults.HasError)
            {
                // After the parsed device error is written, the generic failure message below is
                // audited as well; any other result gives only the failure message.
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
            }

            m_DDKServiceDevice.AuditMessage(AuditLevel.MessageLevel_Error, AuditMessages.Error_LeakSensorCalibrationFailed);
        }

        /// <summary>
        /// Check if the error-message is a FOQ message that should be reported to the user.
        /// </summary>
        /// <param name="errorMsg"></param>
        internal void ParseForFOQMessages(string errorMsg)
        {
            // Null or empty messages are ignored.
            if (String.IsNullOrEmpty(errorMsg))
            {
                return;
            }
            // Example "Error,1023,"LC","#65536[0]","Ready","S","2020-06-10",
            //              "<Source>VIM_MotorDevice_Base.cpp(1462)</Source><Desc>Triggering the dynamic limit of the axis (17.000000 mm).</Desc>
            //              <Log>Devicename=VIM_MotorDevice_Base
            //                <Error>VIM_MotorDevice_Base.cpp(1462)-Desc-Triggering the dynamic limit of the axis (17.000000 mm).</Error>
            //                <Log>SrcURL = LC:0#Vanquish_16_Pump\Vanquish_16_Pump_Device_mix_1.TrendLogMirror[0].0
            //                       Unit = mm
            //                       Type = Position
            //                       Property = Position
            //                       RequestedValue = 17.000000
            //                       ClampedValue = 0.000000</Log></Log>",
            //              "S","2020-06-10","I","Table home deviation warning of 3000 step","""
            char[] delimiterChars = { ',' };
            // The plain comma split ignores quoting, so a comma inside a quoted field adds fields
            // and the message then fails the count check below.
            string[] words = errorMsg.Split(delimiterChars);

            // Needs exactly ten fields, with field 6 exactly "S", field 8 exactly "I", a non-empty
            // text in field 7 and an integer in field 9; anything else is ignored.
            if (words == null ||
                words.Length != 10 ||
                string.IsNullOrEmpty(words[7]) ||
                words[6].CompareTo("S") != 0 ||
                words[8].CompareTo("I") != 0)
            {
                return;
            }

            Int32 val;
            if (!Int32.TryParse(words[9], out val))
            {
                return;
            }

            // Only texts containing "Table home deviation" update the property; other messages
            // that pass the checks are dropped.
            if (words[7].Contains("Table home deviation"))
            {
                m_prop_TableHomeDeviation.Update(val);
            }
        }

        #region service code
        private void m_prop_ServiceCode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs ev = args as SetIntPropertyEventArgs;
            // A null new value sends nothing.
            if (ev != null && ev.NewValue != null)
            {
                VanquishCommPackage pkg;
                // Non-zero values are sent as a code, for example 1234 becomes
                // "Service.Code=1234"; 0 sends "Service.Lock". The property itself is set later by
                // the callback.
                if (ev.NewValue.Value != 0)
                {
                    pkg = new VanquishCommPackage(String.Format("Service.Code={0:d}", ev.NewValue.Value),
                                            new VanquishCommandCallback(OnSetServiceCodeCallback));
                }
                else
                {
                    pkg = new VanquishCommPackage("Service.Lock",
                            new VanquishCommandCallback(OnLockServiceCallback));
                }
                m_CommLink.TaskSend(pkg);
            }
        }
        private void OnSetServiceCodeCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success || cmd.Result == ECommunicationResults.CallbackCalled)
            {
                int? serviceCode = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                // Only a returned level of 1, 2 or 3 grants access, and the property then shows 1
                // instead of the code that was written; any other or missing value reverts it to
                // 0.
                if (serviceCode != null && (serviceCode.Value == 1 || serviceCode.Value == 2 || serviceCode.Value == 3))
                {
                    m_prop_ServiceCode.Update(1); /* Access rights granted */
                    DDKMainDevice.AuditMessage(AuditLevel.MessageLevel_Event, AuditMessages.Message_SwitchedToServiceMode);
                }
                else
                {
                    DDKMainDevice.AuditMessage(AuditLevel.MessageLevel_Event, AuditMessages.Message_SwitchedToUserMode);
                    m_prop_ServiceCode.Update(0); /* Access rights not granted - revert value */
                }
            }
            else if (cmd.Result == ECommunicationResults.HasError)
            {
                string strError = null, strFix = null;
                AuditLevel auditLevel = default(AuditLevel);
                ResourceManager rM = new System.Resources.ResourceManager("Brimerel.Vanquish.Autosampler.Properties.DriverErrorCodes", GetType().Assembly);
                // The parsed level is used as is for the audit, and the return value of
                // ParseMessage is not checked.
                ParseErrorMessage.ParseMessage(cmd.Response, rM, out strError, out strFix, out auditLevel);
                DDKMainDevice.AuditMessage(auditLevel, String.Format(AuditMessages.Error_ServiceCode, strError));
                m_prop_ServiceCode.Update(0); /* Access rights not granted - revert value */
            }
            else
            {
                DDKMainDevice.AuditMessage(AuditLevel.MessageLevel_Error, AuditMessages.Error_ServiceCodeUnknown);
                m_prop_ServiceCode.Update(0); /* Access rights not granted - revert value */
            }
        }
        private void OnLockServiceCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
            {
                DDKMainDevice.AuditMessage(AuditLevel.MessageLevel_Event, AuditMessages.Message_SwitchedToUserMode);
            }
            else
            {
                DDKMainDevice.AuditMessage(AuditLevel.MessageLevel_Error, AuditMessages.Error_ServiceCodeUnknown);
            }
            // The property is reset to 0 whether or not the lock succeeded.
            m_prop_ServiceCode.Update(0); /* Access rights not granted - revert value */
        }

        private void m_prop_ServiceCode_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs ev = args as SetIntPropertyEventArgs;
            if (ev != null && ev.NewValue != null)
            {
                // Writing 1, the "Service" named value, audits the code-required warning at error
                // level before the set handler runs.
                if (ev.NewValue.Value == 1)
                {
                    m_DDKServiceDevice.AuditMessage(AuditLevel.MessageLevel_Error, AuditMessages.Warning_ServiceCodeRequired);
                }
            }
        }
        #endregion
        #endregion
    }
}
