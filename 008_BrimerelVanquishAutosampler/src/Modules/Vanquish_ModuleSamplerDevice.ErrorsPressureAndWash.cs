/*
 * Checks injection volumes and positions, turns failed device command packages into audit
 * messages, and relays a pump's pressure from another instrument to the sampler firmware. Pressure
 * is read by asking the DDK for the pump's "Pressure" property and blocking on an AutoResetEvent
 * until a callback stores the value converted to bar. Timed and preflight requests each have their
 * own event and result field, so the two paths don't take each other's answers. Wash speed
 * properties are mapped to and from a firmware integer by a pair of inverse formulas. Busy command
 * results keep a shared counter and reason table that drive the Busy property.
 */
#region Using directives

using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Timers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Properties;
using CmHelpers;
using System.Globalization;
using static CmHelpers.UnitConversion;

#endregion

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
    {
        /// <summary>
        /// Runs three checks in order: the volume property's range (only when both limits exist),
        /// the loop volume, and the nominal loop volume. A range or loop failure writes a Critical
        /// audit and returns false. For example, with a loop volume of 10 a request of 12 is
        /// rejected at the second check.
        /// </summary>
        private bool IsValidVolume(double newVol)
        {
            if (m_injectHandler.VolumeProperty != null
                && m_injectHandler.VolumeProperty.DataType.Maximum != null
                && m_injectHandler.VolumeProperty.DataType.Minimum != null)
            {
                // Both limits are inclusive, so a volume equal to the maximum or minimum passes.
                if (m_injectHandler.VolumeProperty.DataType.Maximum.Value < newVol
                    ||
                    m_injectHandler.VolumeProperty.DataType.Minimum.Value > newVol
                    )
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, String.Format(AuditMessages.Error_Volume_Out_Of_Range, newVol,
                        m_injectHandler.VolumeProperty.DataType.Minimum.Value,
                        m_injectHandler.VolumeProperty.DataType.Maximum.Value,
                        m_injectHandler.VolumeProperty.DataType.Unit)
                    );
                    return false;
                }
            }

            if (m_prop_LoopVolume != null && m_prop_LoopVolume.Property != null && m_prop_LoopVolume.Property.Value != null)
            {
                if (m_prop_LoopVolume.Property.Value.Value < newVol)
                {
                    string msg = string.Format(AuditMessages.Error_Volume_LargerThan_LoopVolume_F, newVol, m_prop_LoopVolume.Property.Value.Value);
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, msg);
                    return false;
                }
            }

            // The nominal loop volume check runs only when IsFirmwareNewerOrEqual(1, 22, 0x1)
            // holds and the property has a value.
            if (m_DriverInfo.Main.IsFirmwareNewerOrEqual(1, 22, 0x1) && m_prop_NominalLoopVolume != null && m_prop_NominalLoopVolume.Property != null && m_prop_NominalLoopVolume.Property.Value != null)
            {
                if (m_prop_NominalLoopVolume.Property.Value.Value < newVol)
                {
                    string msg = string.Format(AuditMessages.Warning_Volume_LargerThan_NominalLoopVolume_F, newVol, m_prop_NominalLoopVolume.Property.Value.Value);
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    // Going over the nominal loop volume only warns, so the volume is still
                    // accepted.
                    return true;
                }
            }

            return true;
        }

        private void IssueInvalidPositionError(int newCMPos)
        {
            // The position is looked up among the position property's named values; a position
            // with no name produces no audit message.
            INamedInt namedInt = ((ITypeInt)m_injectHandler.PositionProperty.ValueType).NamedValues.Find(newCMPos);
            if( namedInt != null)
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, String.Format(AuditMessages.Error_Set_Position_Unknown, namedInt.Name));
        }

        /// <summary>
        /// Issue a property specific message for critical errors only.
        /// Accepted String formats: AuditMessages.Error_CouldNotSet_F
        /// </summary>
        /// <param name="cmd">The executed commpackage</param>
        /// <param name="propertyName">e.g. "Temperature"</param>
        private void IssuePropertyError(VanquishCommPackage cmd, string propertyName)
        {
            IssueErrorMessage(cmd, propertyName, AuditMessages.Error_CouldNotSet_F);
        }

        /// <summary>
        /// Issue an error message to the user. If it is a property set or some other syste setting the name will be the parameter name e.g "Temperature".
        /// In the case of reporting an error or warning it will be something like "Column not present".
        /// </summary>
        /// <param name="cmd">The executed command-package</param>
        /// <param name="name">Either the name of the setting percived by the user or the error description itself</param>
        /// <param name="formatString">The strin format e.g. AuditMessages.Error_XYZ_F</param>
        private void IssueErrorMessage(VanquishCommPackage cmd, string name, string formatString)
        {
            // The format string receives the setting name as {0} and the reason text as {1} in
            // every branch.
            string errorMsg;
            string deviceErrorDescription = null;
            
            // Issue error/warning
            switch (cmd.Result)
            {
                case ECommunicationResults.Warning:
                    AuditLevel warningLevel = AuditLevel.Critical;
                    errorMsg = AuditMessages.Error_Unknown;
                    // ParseMessage supplies both the text and the audit level from the firmware
                    // error list, so a parsed warning may be reported below Critical. If parsing
                    // fails, nothing is reported for this result.
                    if (ParseErrorMessage.ParseMessage(cmd.Response, this.m_CommLink.FirmwareErrorList, out errorMsg,
                        out deviceErrorDescription, out warningLevel))
                    {
                        // It is a preset error, issue that message
                        m_DDKSamplerDevice.AuditMessage(warningLevel, String.Format(formatString, name, errorMsg));
                    }
                    break;

                // No response from the device is reported with the corrupt-communication text.
                case ECommunicationResults.ErrorNoResponse:
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, String.Format(formatString, name, AuditMessages.Error_Communication_Corrupt));
                    break;

                // Every other result is reported as Critical with the unknown-error text.
                default:
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, String.Format(formatString, name, AuditMessages.Error_Unknown));
                    break;
            }
        }        
        
        /// <summary>
        /// Checks a new pump name by making a real pressure request to that pump, which can block
        /// this thread for up to 15 s. A null result means the pump could not be read and gives an
        /// error. An empty name is rejected without any request.
        /// </summary>
        void m_prop_PumpName_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs castArgs = args as SetStringPropertyEventArgs;
            if (castArgs != null)
            {
                if (!string.IsNullOrEmpty(castArgs.NewValue))
                {
                    DateTime start = DateTime.Now;

                    string instrumentName = m_DriverInfo.DDK.GetInstrumentName(args.RunContext.InstrumentID);
                    // Passing both the pump name and the instrument name makes
                    // RequestPumpPressureValue use its preflight event and result slot instead of
                    // the timed ones.
                    double? result = RequestPumpPressureValue(castArgs.NewValue, instrumentName);

                    TimeSpan dur = (DateTime.Now - start);                    

                    if (result == null)
                    {
                        // Add a warning if the request duration was high
                        if (dur.TotalMilliseconds > 1000.0)
                        {
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, string.Format("Request Duration {0:f} ms", dur.TotalMilliseconds));
                        }

                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_PumpDeviceNotFound_F, castArgs.NewValue));
                    }
                }
                else
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_PumpNameMayNotEmpty);
                }
            }
        }

        void m_prop_PumpName_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs castArgs = args as SetStringPropertyEventArgs;
            if (castArgs != null && !string.IsNullOrEmpty(castArgs.NewValue))
            {                
                string instrumentName = m_DriverInfo.DDK.GetInstrumentName(args.RunContext.InstrumentID);
                // The stored values change only if the pump name differs or a non-empty instrument
                // name differs; an empty instrument name from the run context never replaces the
                // stored one.
                if (castArgs.NewValue.CompareTo(m_prop_PumpName.Value) != 0 || 
                    (!string.IsNullOrEmpty(instrumentName) && instrumentName.CompareTo(m_PressureUpdateInstrumentName) != 0))
                {
                    // Name and instrument are written together under this lock, because the timer
                    // thread reads them as a pair in RequestPumpPressureValue.
                    lock (m_PressureUpdateParamSetLock)
                    {
                        m_prop_PumpName.Update(castArgs.NewValue);
                        m_PressureUpdateInstrumentName = instrumentName;
                    }
                }
            }
        }

        void m_getPressureValueTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Passing nulls makes the request use the stored pump and instrument names. A failed
            // request leaves the last good pressure in place.
            double? pumpPressureValue = RequestPumpPressureValue(null, null);
            if (pumpPressureValue != null)
            {
                lock (m_currentPressureLock)
                {
                    m_currentPressure = pumpPressureValue;
                }
            }

            // re-enable timer if system is ready, open cpmm. port, available device ...
            m_getPressureValueTimer.Enabled = m_bIsConnected;
        }

        private void UpdatePressureValue()
        {
            lock(m_currentPressureLock)
            {
                if (m_currentPressure != null)
                {
                    // Convert.ToInt32 rounds half to even, so 152.5 bar is sent as 152 and 153.5
                    // bar as 154. Nothing is sent until a first pressure has arrived.
                    VanquishCommPackage cpack_Pressure = new VanquishCommPackage(m_internalUSBId + "Pressure", Convert.ToInt32(m_currentPressure.Value), OnSetPressureCallback);
                    m_CommLink.TaskSend(cpack_Pressure);
                }
            }
        }

        /// <summary>
        /// Sends an asynchronous DDK property request and waits on an event that the matching
        /// callback sets. It returns the bar value the callback stored, or null if the names are
        /// missing, the value could not be parsed, or no answer came within 15 s.
        /// </summary>
        private double? RequestPumpPressureValue(string pumpDevice, string instrumentName)
        {
            // It is a preflight request only when both arguments are non-empty; otherwise both are
            // replaced with the stored module settings.
            bool isPreflight = !string.IsNullOrEmpty(pumpDevice) && 
                               !string.IsNullOrEmpty(instrumentName);

            // No valid instrument specified, use module settings
            if (isPreflight == false)
            {
                lock (m_PressureUpdateParamSetLock)
                {
                    pumpDevice = m_prop_PumpName.Value;
                    instrumentName = m_PressureUpdateInstrumentName;
                }
            }

            if (string.IsNullOrEmpty(pumpDevice) || string.IsNullOrEmpty(instrumentName))
                return null;

            // The slot is cleared first so that an answer without a usable value leaves the result
            // null rather than a previous reading.
            double? result = null;
            if(isPreflight)
                m_lastPFPressureResult = null;
            else
                m_lastPressureResult = null;

            AutoResetEvent waitHandleCopy = isPreflight == true ? m_gotPreflightPressureResponse : m_gotPressureResponse;

            // The event is reset before the request goes out, so a Set left over from an earlier
            // late callback can't release this wait at once.
            waitHandleCopy.Reset();
            DateTime start = DateTime.Now;

            if (isPreflight)
                m_DriverInfo.DDK.RequestPropertyValue(instrumentName, pumpDevice, "Pressure", RequestPreflightPumpPressureValueCallback); 
            else
                m_DriverInfo.DDK.RequestPropertyValue(instrumentName, pumpDevice, "Pressure", RequestTimedPumpPressureValueCallback);

            // If this wait times out, the result stays null and a warning is audited.
            if (waitHandleCopy.WaitOne(15000)) // 15s timeout in case there is no CM response
            {
                TimeSpan elapsed = DateTime.Now - start;

                if (isPreflight)
                    result = m_lastPFPressureResult;
                else
                    result = m_lastPressureResult;
                
                this.m_DriverInfo.DumpWithSource(m_DDKSamplerDevice.Name, "Received new pressure ({2}): {0:f} bar ({1:f} ms)", result, elapsed.TotalMilliseconds, isPreflight == true ? "preflight" : "timed");
            }
            else
            {
                this.m_DriverInfo.DumpWithSource(m_DDKSamplerDevice.Name, "({0}) Failed to receive pump pressure value, timeout after 15 s.", isPreflight == true ? "preflight" : "timed");
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, "No pressure update after 15 seconds, skip call");
            }

            return result;            
        }


        /// <summary>
        /// Routes the answer into the preflight slot and event.
        /// </summary>
        internal void RequestPreflightPumpPressureValueCallback(RequestPropertyValueArgs args)
        {
            RequestPumpPressureValueCallback(args, true);
        }

        /// <summary>
        /// Routes the answer into the timed slot and event.
        /// </summary>
        internal void RequestTimedPumpPressureValueCallback(RequestPropertyValueArgs args)
        {
            RequestPumpPressureValueCallback(args, false);
        }

        /// <summary>
        /// Parses the value with the invariant culture and converts it from the reported unit to
        /// bar. The result is stored in the slot chosen by isPreflight.
        /// </summary>
        internal void RequestPumpPressureValueCallback(RequestPropertyValueArgs args, bool isPreflight)
        {
            AutoResetEvent waitHandleCopy = isPreflight == true ? m_gotPreflightPressureResponse : m_gotPressureResponse;

            try
            {
                if (args != null && args.Found)
                {
                    string pressureUnit = args.Unit;
                    double dPressureValue;
                    bool bConversionSuccesful = Double.TryParse(args.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dPressureValue);

                    // A reading is kept only when the number parses and a unit is given. If the
                    // value is the text INSTRUMENT_NOT_EXIST instead, the stored instrument name
                    // is refreshed from the sampler's InstrumentMap so later timed requests reach
                    // the renamed instrument, and the result stays null.
                    if (bConversionSuccesful && !string.IsNullOrEmpty(pressureUnit))
                    {
                        PhysUnitEnum unit = pressureUnit.PhysUnitFindLatin();
                        if (isPreflight)
                            m_lastPFPressureResult = UnitConversionEx.PhysUnitConvert(unit, PhysUnitEnum.bar, dPressureValue);
                        else
                            m_lastPressureResult = UnitConversionEx.PhysUnitConvert(unit, PhysUnitEnum.bar, dPressureValue);
                    }
                    else if(!bConversionSuccesful && args.Value.CompareTo("INSTRUMENT_NOT_EXIST") == 0)
                    {
                        // The instrument name has changed, need to dynamically update pressure (other cm commands update, too)
                        // m_PressureUpdateInstrumentName may be not thread safe, but as long as it is only write on this thread and read on this thread it should be okay
                        this.m_PressureUpdateInstrumentName = m_DriverInfo.DDK.GetInstrumentName((InstrumentID)Convert.ToInt32(m_DDKSamplerDevice.InstrumentMap));
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Setting the event in finally releases the waiting RequestPumpPressureValue call
                // even when parsing threw.
                waitHandleCopy.Set();
            }
        }

        void OnSetPressureCallback(VanquishCommPackage cmd)
        {
            // Any result other than Success is reported as Critical.
            if (cmd.Result != ECommunicationResults.Success)
            {
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, AuditMessages.Error_Cant_Set_Pressure);
            }
        }


        private void m_prop_SyncWithPump_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs castArgs = args as SetIntPropertyEventArgs;
            if (castArgs != null)
            {
                // The port is checked only during a ready check, only when synchronisation is
                // being turned on (value 1), and only for a real, non-virtual stroke port.
                if (castArgs.RunContext != null && castArgs.RunContext.IsReadyCheck)
                {
                    if (castArgs.NewValue != null)
                    {
                        if ((castArgs.NewValue.Value == 1) && (m_pumpStrokeSyncPort != null) && !this.m_pumpStrokeSyncPort.IsVirtualMode())
                        {
                            String debugText;
                            int errorNumber;
                            if (!this.m_pumpStrokeSyncPort.IsReady(out errorNumber, out debugText)) //low level error
                            {
                                // The port's error number and debug text are passed into the audit
                                // message.
                                string msg = String.Format(AuditMessages.Error_SyncWithPump_PumpStrokePortNotReady, errorNumber, debugText);
                                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, msg);
                            }
                        }
                    }
                }
            }
        }

        private void m_prop_SyncWithPump_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs castArgs = args as SetIntPropertyEventArgs;
            if (castArgs != null)
            {
                if (castArgs.NewValue != null)
                {
                    // Only the stored property value changes here; no device command is sent.
                    m_prop_SyncWithPump.Update(castArgs.NewValue);
                }
            }
        }

        void m_trayCfg_TrayDescriptionUpdateAvailable(object sender, TrayDescriptionUpdateEventArgs args)
        {
            m_prop_TrayDescription.Update(args.NewTrayDescription);
        }
        
        private void m_cmd_Wash_OnCommand(CommandEventArgs args)
        {
            int? dNeedleWashTime_ms;
            // The wash time is held in seconds and sent in milliseconds, so 2.5 s becomes 2500.
            // When the time has no value, 2000 ms is used.
            if ((m_prop_InjectWashTime != null) && (m_prop_InjectWashTime.Property.Value != null))
            {
                dNeedleWashTime_ms = Convert.ToInt32(m_prop_InjectWashTime.Property.Value.Value * 1000);
            }
            else
            {
                dNeedleWashTime_ms = 2000;
            }

            string sCommand = string.Format(m_internalUSBId + "NeedleWash={0:d}", dNeedleWashTime_ms);
            // The reply goes to OnNeedleWashCB, which also keeps the busy state.
            m_CommLink.TaskSend(new VanquishCommPackage(sCommand, OnNeedleWashCB));
        }


        private void OnNeedleWashCB(VanquishCommPackage cmd)
        {
            // Called before the result switch so the Busy property is current when the message is
            // written. A Busy reply adds the "Wash" reason and a later non-busy reply removes it.
            this.HandleBusyCommands(cmd, "Wash");
            switch (cmd.Result)
            {
                case ECommunicationResults.Success:
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_WashEnded);
                    break;

                case ECommunicationResults.Busy:
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_WashStarted);
                    break;

                case ECommunicationResults.Warning:
                    // The firmware warning text is written out first, then the wash failure is
                    // reported.
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_WashFailed);
                    break;

                default:
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_WashFailed);
                    break;
            }
        }

        private bool IsPreExecCheckWithFirmwareOlderThan(int major, int minor, IRunContext ctx)
        {
            // True only during a pre-execution check on firmware older than the given major.minor.
            // A null context is never treated as a check.
            return ctx != null && ctx.IsPreExecCheck && !this.m_DriverInfo.Main.IsFirmwareNewerOrEqual(major, minor);
        }

        void m_prop_InjectWashUpMode_OnPreflightSetProperty(object sender, ValueUpdatedEventArgs args)
        {
            if (args != null && IsPreExecCheckWithFirmwareOlderThan(2, 4, args.RunContext))
            {
                ValueUpdatedEventArgsInt castArgs = args as ValueUpdatedEventArgsInt;
                // Only mode values above 1 need the newer firmware.
                if (castArgs != null && castArgs.NewValue > 1)
                {
                    string msg = string.Format(AuditMessages.Error_WashUp_FirmwareTooOld, "InjectWashUpMode", ReduceWashCycleTimeMinFW.AsString);
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, msg);
                }
            }
        }

        private void m_prop_WashPortPurgeSpeed_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs castArgs = args as SetDoublePropertyEventArgs;
            if (castArgs != null)
            {
                if (castArgs.NewValue != null && castArgs.Property is IDoubleProperty)
                {
                    // The firmware name is fixed here; the property is updated only after the
                    // device accepts the value.
                    SendNewWashSpeedPropertyValue(castArgs.Property as IDoubleProperty, "WashPortPurgeSpeed", castArgs.NewValue.Value);
                }
            }
        }

        private void m_prop_WashPumpSpeed_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs castArgs = args as SetDoublePropertyEventArgs;
            if (castArgs != null)
            {
                if (castArgs.NewValue != null && castArgs.Property is IDoubleProperty)
                {
                    SendNewWashSpeedPropertyValue(castArgs.Property as IDoubleProperty, "WashPumpSpeed", castArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Rejects a speed that can't be converted, or a speed below 17.0 during a pre-execution
        /// check on firmware older than 2.4. Both cases give the same message, which quotes 17.0
        /// with the property's unit.
        /// </summary>
        private void m_prop_WashPumpSpeed_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs castArgs = args as SetDoublePropertyEventArgs;
            if (castArgs != null)
            {
                if (castArgs.NewValue != null)
                {
                    double dVal = castArgs.NewValue.Value;
                    if (SpeedToPropertyUpdate(castArgs.NewValue.Value) == null ||
                        (IsPreExecCheckWithFirmwareOlderThan(2, 4, castArgs.RunContext) && dVal < 17.0))
                    {
                        string msg = String.Format(AuditMessages.Error_WashSpeedValueProperty_FirmwareTooOld,
                                                   args.Property.Name,
                                                   string.Format("{0:N1}{1}", 17.0, m_prop_WashPumpSpeed.DataType.Unit),
                                                   ReduceWashCycleTimeMinFW.AsString);
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, msg);
                    }
                }
            }
        }

        void m_prop_InjectWashUpSpeed_OnPreflightSetProperty(object sender, ValueUpdatedEventArgs args)
        {
            // On older firmware any value of this property is reported, whatever it is.
            if (args != null && IsPreExecCheckWithFirmwareOlderThan(2, 4, args.RunContext))
            {
                string msg = String.Format(AuditMessages.Error_WashSpeedProperty_FirmwareTooOld, "InjectWashUpSpeed", ReduceWashCycleTimeMinFW.AsString);
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, msg);
            }
        }

        void m_prop_WashPortPurgeSpeed_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            if (args != null && IsPreExecCheckWithFirmwareOlderThan(2, 4, args.RunContext))
            {
                string msg = String.Format(AuditMessages.Error_WashSpeedProperty_FirmwareTooOld, args.Property.Name, ReduceWashCycleTimeMinFW.AsString);
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Critical, msg);
            }
        }

        void SendNewWashSpeedPropertyValue(IDoubleProperty washSpeedProperty, string firmwarePropName, double newDVal)
        {
            // A null conversion result means nothing is sent and the property is left unchanged.
            int? propVal = SpeedToPropertyUpdate(newDVal);
            if (propVal != null)
            {
                this.m_CommLink.TaskSend(new VanquishCommPackage(m_internalUSBId + firmwarePropName,
                    propVal.Value,
                    delegate(VanquishCommPackage cmd)
                        {
                            if (cmd.Result == ECommunicationResults.Success)
                            {
                                // The property receives the speed as requested, not the value
                                // back-converted from the integer that was sent. A request of 200,
                                // for example, sends 30 and the property shows 200.
                                washSpeedProperty.Update(newDVal);
                            }
                            else
                            {
                                // A failed reply is reported under the property's own name.
                                IssueErrorMessage(cmd, washSpeedProperty.Name, AuditMessages.Error_CouldNotSet_F);
                            }
                        })
                );
            }
        }

        void CheckWashSpeedProperties(VanquishCommPackage cmd)
        {
            // The two arrays are matched by index, so a property and its firmware name must stay
            // at the same position.
            IDoubleProperty[] arTestProperties = new IDoubleProperty[] { m_prop_WashPumpSpeed, m_prop_WashPortPurgeSpeed };
            string[] arPropNames = new string[] { "WashPumpSpeed", "WashPortPurgeSpeed" };
            for (int propName = 0; propName < arTestProperties.Length; propName++)
            {
                IDoubleProperty prop = arTestProperties[propName];
                string strPropName = arPropNames[propName];
                // Only the first property whose name matches the response is handled.
                if (cmd.IsStatusFromProperty(m_internalUSBId + strPropName))
                {
                    int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                    if (value == null)
                    {
                        // An unreadable integer ends the search without updating any property.
                        break;
                    }

                    prop.Update(PropertyUpdateToSpeed(value.Value));
                    return;
                }
            }
        }

        private double PropertyUpdateToSpeed(int newVal)
        {
            // Inverse of SpeedToPropertyUpdate, clamped to the range 4.3 to 140. For example, 55
            // gives 8500/85 = 100, 30 gives 141.7 and is clamped to 140, and 1970 gives 4.25 and
            // is raised to 4.3.
            return Math.Max(Math.Min((8500.0 / (newVal + 30.0)), 140.0), 4.3);
        }

        private int? SpeedToPropertyUpdate(double newVal)
        {
            int? retVal = null;
            try
            {
                // Speeds of 140 or more map to the fixed lower integer 30, and speeds of 4.3 or
                // less map to the fixed upper integer 1970.
                if (newVal >= 140.0)
                {
                    retVal = 30;
                }
                else if (newVal <= 4.3)
                {
                    retVal = 1970;
                }
                else
                {
                    // For example, 100 gives 8500/100 - 30 = 55, and 17.0 gives 500 - 30 = 470.
                    // Math.Round rounds halves to even.
                    double propVal = (8500.0 / newVal) - 30.0;
                    retVal = Convert.ToInt32(Math.Round(propVal));
                }
            }
            catch
            {
            }
            return retVal;
        }

        public void HandleBusyCommands(VanquishCommPackage cmd, string busyReason)
        {
            // Each Busy result increases the count, but a reason name is stored only once.
            if (cmd.Result == ECommunicationResults.Busy)
            {
                m_noBusyTasks += 1;
                lock (m_busyReasons.SyncRoot)
                {
                    if (!m_busyReasons.ContainsKey(busyReason)) m_busyReasons.Add(busyReason, busyReason);
                }
            }
            else if (m_noBusyTasks > 0)
            {
                m_noBusyTasks -= 1;
                lock (m_busyReasons.SyncRoot)
                {
                    if (m_busyReasons.ContainsKey(busyReason)) m_busyReasons.Remove(busyReason);
                }
            }
            // The Busy property is 1 while at least one task is counted, otherwise 0.
            m_prop_Busy.Update(m_noBusyTasks > 0 ? 1 : 0);
        }
        
        private string BusyReasons
        {
            get
            {
                // Joins the stored reasons with "|" in the table's enumeration order; two reasons
                // give "A|B", and an empty table gives an empty string.
                StringBuilder sb = new StringBuilder();
                lock (m_busyReasons.SyncRoot)
                {
                    foreach (DictionaryEntry de in m_busyReasons)
                    {
                        if (sb.Length > 0) sb.Append("|");
                        sb.Append(de.Value.ToString());
                    }
                }
                return sb.ToString();
            }
        }
        

        #region Blank injections

        /// <summary>
        /// Returns true as soon as any step that runs the inject command has its Blank parameter
        /// set to 1. A null context or no such step gives false.
        /// </summary>
        internal bool HasBlankInjectOption(IRunContext rc)
        {
            bool bBlankInjectOption = false;
            if (rc != null)
            {
                foreach (IProgramStep step in rc.ProgramSteps)
                {
                    ICommandStep castStep = step as ICommandStep;
                    if (castStep != null && castStep.Command == m_injectHandler.InjectCommand)
                    {
                        IParameter param = castStep.Command.FindParameter("Blank");
                        IIntParameterValue cmdValue = castStep.ParameterValue(param) as IIntParameterValue;
                        if (cmdValue != null && cmdValue.Value != null && cmdValue.Value.Value == 1)
                        {
                            bBlankInjectOption = true;
                            break;
                        }
                    }
                }
            }
            return bBlankInjectOption;
        }
        #endregion        

        /// <summary>
        /// Converts the given value to the associated named value of the property. If no named value is present the value as string is returned.
        /// </summary>
        /// <param name="intProperty">the ptroperty</param>
        /// <param name="value">the numeric value</param>
        /// <returns>the named value or the numeric value as string if the named value could not be found</returns>
        private string ConvertPropertyIntValueToString(IIntProperty intProperty, int value)
        {
            // A null property gives an empty string. Otherwise the named value's name is returned
            // if one exists, or else the number as text.
            string strValue = string.Empty;
            if ( intProperty != null)
            {
                INamedInt namedInt = intProperty.DataType.NamedValues.Find(value);
                strValue = namedInt == null ? value.ToString() : namedInt.Name;
            }
            return strValue;
        }

        #region Initialize

        void InitDebug()
        {
            /// Add debug command "MyInject" 
            m_cmd_MyInject = this.m_DDKSamplerDevice.CreateCommand("MyInject", "Inject routine without Hold and sending inject response");
            // The debug command takes its parameter types from the injection handler's position
            // and volume properties, so it accepts the same values as a normal inject.
            m_cmd_MyInject.AddParameter("Position", "The sampling position", (ITypeInt)m_injectHandler.PositionProperty.ValueType);
            m_cmd_MyInject.AddParameter("Volume", "The sampling volume", (ITypeDouble)m_injectHandler.VolumeProperty.ValueType);
            m_cmd_MyInject.AuditLevel = AuditLevel.Debug;

            /// A property to inject response even before the injection has been billed
            ITypeInt injectResponseModeType = this.m_DriverInfo.DDK.CreateInt(0, 1);
            injectResponseModeType.AddNamedValue("Normal", 0);
            injectResponseModeType.AddNamedValue("Anticipated", 1);
            m_prop_DebugInjectResponseMode = this.m_DDKSamplerDevice.CreateProperty("InjectResponseMode", "Specifies when inject response is to be sent", injectResponseModeType);
            m_prop_DebugInjectResponseMode.OnSetProperty += new SetPropertyEventHandler(m_prop_DebugInjectResponseMode_OnSetProperty);
            m_prop_DebugInjectResponseMode.Update(0);
            m_prop_DebugInjectResponseMode.AuditLevel = AuditLevel.Debug;

            // The command handler is attached last, after both parameters and the mode property
            // exist.
            m_cmd_MyInject.OnCommand += new CommandEventHandler(m_cmd_MyInject_OnCommand);
        }

        void m_prop_DebugInjectResponseMode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs castArgs = args as SetIntPropertyEventArgs;
            if (castArgs != null)
            {
                // Stores the requested mode without sending anything to the device.
                m_prop_DebugInjectResponseMode.Update(castArgs.NewValue);
            }
        }

        #endregion

        #region IVanquishSampler_DriverModule Members 

        public void Reset()
        {
            // Only the sampling and automatic-cleanup flags are cleared; the busy counter and
            // pressure state stay as they are.
            m_bSamplingRunning = false;
            m_bAutomaticCleanupRunning = false;
        }

        #endregion
    }
}
