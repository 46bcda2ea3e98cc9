using System;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    /// additional functionality for vanquish_modulesdevice
    /// </summary>
    partial class Vanquish_ModuleSamplerDevice
    {
        #region property changes
        /// <summary>
        /// create fluidic description property
        /// </summary>
        private void CreateFluidicProperty()
        {
            string fluidicDescription = GetFluidicDescription(true);
            // The string capacity is the full description length plus 10. The property starts with
            // an empty element and gets the real description when the loop volume changes.
            m_prop_Fluidics = m_DDKSamplerDevice.CreateStandardProperty(StandardPropertyID.Fluidics, m_DriverInfo.DDK.CreateString(fluidicDescription.Length + 10));
            m_prop_Fluidics.AuditLevel = AuditLevel.Debug;
            m_prop_Fluidics.Update("<Fluidics />");
        }

        /// <summary>
        /// handle new fluidic description if loop volume have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void m_prop_LoopVolume_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // The sender must be a Vanquish_PropertyDouble; a null value clears the default idle
            // volume.
            double? newValue = (sender as Vanquish_PropertyDouble).Property.Value;

            if (newValue.HasValue)
            {
                m_prop_Fluidics.Update(GetFluidicDescription(false));

                // Loop volume goes from µL to nL with rounding, e.g. 25.0 µL gives 25000.
                int? newDefaultFlushVolume = Helper_Classes.DefaultIdleVolumeCalculation.CalculateDefaultIdleVolumeInNanoLiter(
                                                                    (int)Math.Round(1000.0 * newValue.Value), this.m_cfgModelID);

                if (newDefaultFlushVolume.HasValue)
                {
                    // Floating-point division keeps fractions of a µL, e.g. 12500 nL gives 12.5.
                    m_prop_DefaultIdleVolumeDriver.Update( (double)newDefaultFlushVolume.Value / 1000.0);
                }
                else
                    m_prop_DefaultIdleVolumeDriver.Update(null);
            }
            else
                m_prop_DefaultIdleVolumeDriver.Update(null);
        }

        /// <summary>
        /// on script call inject
        /// </summary>
        /// <param name="args"></param>
        void m_cmd_MyInject_OnCommand(CommandEventArgs args)
        {
            // Handler values are defaults; script parameters that carry a value override them.
            int? position = m_injectHandler.PositionProperty.Value;
            double? vol = m_injectHandler.VolumeProperty.Value;

            // special handling for InjectHandler within standalone vials
            IIntParameter paramPosition = args.Command.FindParameter("Position") as IIntParameter;
            if (paramPosition != null)
            {
                IIntParameterValue ipValue = args.ParameterValue(paramPosition) as IIntParameterValue;
                if (ipValue != null && ipValue.Value.HasValue)
                    position = ipValue.Value.Value;
            }

            IDoubleParameter paramVolume = args.Command.FindParameter("Volume") as IDoubleParameter;
            if (paramVolume != null)
            {
                IDoubleParameterValue ipValue = args.ParameterValue(paramVolume) as IDoubleParameterValue;
                if (ipValue != null && ipValue.Value.HasValue)
                    vol = ipValue.Value.Value;
            }

            // Nothing is sent without a volume, or when the position is 0 or less. Volume goes
            // from µL to nL, e.g. 2.5 gives 2500.
            if(vol.HasValue && position.HasValue && position.Value > 0)
            {
                // The status is set only when the commands get sent.
                m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepInitiated;

                // set volume
                VanquishCommPackage newCmdVol = new VanquishCommPackage(m_internalUSBId + "Volume",
                                                                        Convert.ToInt32(vol.Value * 1000.0),
                                                                        this.OnSetVolumeCallback);
                m_CommLink.TaskSend(newCmdVol);

                // set position
                int pos = m_trayCfg.CMPos2FirmwarePos(position.Value);
                // The firmware position comes from the tray configuration; CustomData keeps the
                // original position for the callback.
                VanquishCommPackage newCmdPos = new VanquishCommPackage(m_internalUSBId + "Position", pos, OnSetPositionCallback);
                newCmdPos.CustomData = position;
                m_CommLink.TaskSend(newCmdPos);

                
                UpdatePressureValue();

                // A background thread, so a pending injection does not keep the process alive. The
                // inject result arrives in OnMyInjectCommandCallback.
                Thread injectThread = new Thread(OnSamplingThreadFunc);
                injectThread.IsBackground = true;
                injectThread.Start(new SamplingInformation(null, null, OnMyInjectCommandCallback));
            }
        }

        /// <summary>
        /// result of inject command
        /// </summary>
        /// <param name="cmd"></param>
        void OnMyInjectCommandCallback(VanquishCommPackage cmd)
        {
            this.HandleBusyCommands(cmd, "Inject");

            switch (cmd.Result)
            {
                // Only OK and ERROR set m_injectHasReturned, which releases a waiter.
                case Utils.ECommunicationResults.RESULT_OK:
                    m_bSamplingRunning = false;
                    m_SamplingPrepStatus = SamplePreparationStatus.Idle;
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Normal, "Injection via MyInject completed");
                    this.m_injectHasReturned.Set();
                    break;

                // An intermediate answer; the injection is still running.
                case Utils.ECommunicationResults.RESULT_SEND_WITH_ANSWER:
                    m_SamplingPrepStatus = SamplePreparationStatus.WaitingForInjectResponse;
                    break;
                case Utils.ECommunicationResults.RESULT_ERROR:
                    m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
                    m_bSamplingRunning = false;
                    m_injectHasReturned.Set();
                    IssueErrorMessage(cmd, "Inject", AuditMessages.Error_Inject_Failed);

                    // The automatic cleanup runs after the error has been reported.
                    this.OnAutomaticCleanupAfterDraw();
                    
                    break;

                case Utils.ECommunicationResults.RESULT_FAILED:
                    m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
                    m_bSamplingRunning = false;
                    IssueErrorMessage(cmd, "Inject", AuditMessages.Error_Inject_Failed);
                    break;
            }
        }

        /// <summary>
        /// new value for rack shake amplitude
        /// </summary>
        /// <param name="args"></param>
        void m_prop_TrayShakeAmplitude_OnSetProperty(Mivotor.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            this.HandleShakeCommand(m_internalUSBId + "InjectShakeAmpl", args);
        }

        /// <summary>
        /// new value for rack shake cycles
        /// </summary>
        /// <param name="args"></param>
        void m_prop_TrayShakeCycles_OnSetProperty(Mivotor.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            this.HandleShakeCommand(m_internalUSBId + "InjectShakeCycles", args);
        }

        /// <summary>
        /// preflight for set shake property
        /// </summary>
        /// <param name="args"></param>
        void OnPreflightSetRackShakeProperty(Mivotor.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            // Preflight only warns and does not reject the request.
            if (!this.HasRackShakeFeature)
            {
                // not configured, ignore setting or set to 0 
                string msg = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warning_RackShake_OldFirmware_F, args.Property.Name, m_DriverInfo.Main.FirmwareVersionModule);
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
            }
        }

        /// <summary>
        /// send new rack shake amplitude and last cycle numbers to ucbii
        /// </summary>
        /// <param name="commandString">"InjectShakeCycles" or "InjectShakeAmpl"</param>
        /// <param name="args"></param>
        private void HandleShakeCommand(string commandString, SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyArgs != null)
            {
                // A null value is ignored without a message.
                if (setIntPropertyArgs.NewValue.HasValue)
                {
                    if (this.HasRackShakeFeature)
                    {
                        VanquishCommPackage cmd = new VanquishCommPackage(commandString,
                                                    setIntPropertyArgs.NewValue.Value,
                                                    OnHandleShakeCommandCallback);
                        m_CommLink.TaskSend(cmd);
                    }
                    else
                    {
                        // not configured, ignore setting or set to 0 
                        string msg = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warning_RackShake_OldFirmware_F, args.Property.Name, m_DriverInfo.Main.FirmwareVersionModule);
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    }
                }
            }
        }

        /// <summary>
        /// handle result of command InjectShakeAmpl/Cycles
        /// </summary>
        /// <param name="cmd"></param>
        private void OnHandleShakeCommandCallback(VanquishCommPackage cmd)
        {
            // The property is updated only after the device confirms, using the value that was
            // sent. The command string tells which property it belongs to.
            if (cmd.Result == Utils.ECommunicationResults.RESULT_OK)
            {
                // success
                Int32 iValue = Convert.ToInt32(cmd.Value);

                if (cmd.SendString.Contains("InjectShakeCycles"))
                {
                    m_prop_TrayShakeCycles.Update(iValue);
                }
                else if (cmd.SendString.Contains("InjectShakeAmpl"))
                {
                    m_prop_TrayShakeAmplitude.Update(iValue);
                }
            }
            else
            {
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    Utils.ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }

                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, AuditMessages.Error_SetShakeParameterFailed);
            }
        }

        /// <summary>
        /// check if current firmware version has RackShake support (1.3.7 +)
        /// </summary>
        private bool HasRackShakeFeature
        {
            get
            {
                bool hasFeature = false;
                // "1.3.7" and "1.4" support shaking, "1.3.6" does not, and "2" does. A missing
                // main part counts as 1 and other missing parts as 0; a non-numeric part makes
                // int.Parse throw.
                string[] verValues = m_DriverInfo.Main.FirmwareVersionModule.Split('.');

                if (verValues != null)
                {
                    int intMain = (verValues.Length > 0 && !String.IsNullOrEmpty(verValues[0])) ? int.Parse(verValues[0]) : 1;
                    int intMajor = (verValues.Length > 1 && !String.IsNullOrEmpty(verValues[1])) ? int.Parse(verValues[1]) : 0;
                    int intMinor = (verValues.Length > 2 && !String.IsNullOrEmpty(verValues[2])) ? int.Parse(verValues[2]) : 0;

                    if (intMain > 1)
                    {
                        hasFeature = true;
                    }
                    else if (intMain == 1 && intMajor >= 4)
                    {
                        hasFeature = true;
                    }
                    else if (intMain == 1 && intMajor == 3 && intMinor >= 7)
                    {
                        hasFeature = true;
                    }
                }
                return hasFeature;
            }
        }


        /// <summary>
        /// preflight for set idle volume property (reject request)
        /// </summary>
        /// <param name="args"></param>
        void m_prop_IdleVolume_OnPreflightSetProperty(Mivotor.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            // Checked only during a ready check. A non-manual run aborts unless this is a core
            // device with a default idle volume.
            if ((args != null) && (args.RunContext != null) && args.RunContext.IsReadyCheck)
            {
                if (!(IsCore && DefaultIdleVolume != null))
                {
                    if (!args.RunContext.IsManual)
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_IdleVolumeSet_Manual);
                    }
                }
            }
        }

        /// <summary>
        /// new value for idle volume - set it to HW
        /// </summary>
        /// <param name="args"></param>
        void m_prop_IdleVolume_OnSetProperty(Mivotor.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            // While sampling preparation is not idle, the new value is dropped and not sent.
            if (m_SamplingPrepStatus != SamplePreparationStatus.Idle)
                return;

            SetDoublePropertyEventArgs setIntPropertyArgs = args as SetDoublePropertyEventArgs;

            if (setIntPropertyArgs != null)
            {
                if (setIntPropertyArgs.NewValue.HasValue)
                {
                    // µL to nL, e.g. 1.5 µL gives 1500.
                    int? newIdleVol = Convert.ToInt32(setIntPropertyArgs.NewValue.Value * 1000.0); // Computing in µl -> nL

                    UpdateIdleVolumeAsync(newIdleVol);
                }
            }
        }

        /// <summary>
        /// kickstart thread func for idle volume update
        /// </summary>
        /// <param name="newIdleVol">new idle volume</param>
        void UpdateIdleVolumeAsync(int? newIdleVol) 
        {
            // Set again when the thread fails to start, when the thread gets no value, and when
            // the update ends with OK, ERROR or FAILED.
            m_bIdleVolumeUpdateReady = false;

            try
            {
                Thread newSetIdleVolThreadFunc = new Thread(OnSetIdleVolumeThreadFunc);
                newSetIdleVolThreadFunc.IsBackground = true;
                newSetIdleVolThreadFunc.Start(newIdleVol);
            }
            catch (Exception ex)
            {
                m_bIdleVolumeUpdateReady = true;
                m_DriverInfo.DDK.Logger.LogException(this.m_DDKSamplerDevice.Name, ex);
            }
        }

        /// <summary>
        /// thread function for set idle vol if not busy, if this is set, some user interface communications are blocked with busy state due to
        /// HW restrictions
        /// </summary>
        /// <param name="idleVolumeInfo">contains "int?" typed value for idle vol </param>
        void OnSetIdleVolumeThreadFunc(object idleVolumeInfo)
        {
            try
            {
                // A boxed null or a non-int argument ends the thread at once with the ready flag
                // set.
                int? newIdleVol = idleVolumeInfo as int?;

                if (!newIdleVol.HasValue)
                {
                    m_bIdleVolumeUpdateReady = true;
                    return;
                }

                // Only one update runs at a time. The flag is cleared in the callback on OK,
                // ERROR or FAILED, and later threads poll under the lock until then.
                lock (m_syncIdleVolumeSettingCalls)
                {
                    while (m_bIdleVolumeUpdateRunning)
                    {
                        Thread.Sleep(10);
                    }

                    m_bIdleVolumeUpdateRunning = true;
                }

                // wait until idle, as the command can be denied, if the injection unit is still performing a reset
                bool bIdleVolumeSettingWaitMsgWritten = false;
                // Waits without a time limit, polling every 10 ms; the wait message is written
                // only once.
                while ( (!this.SamplerStatus.InjectionUnitIsIdle) ||
                        m_trayCfg.IsBusyWithBarcodeScan)
                {
                    if (!bIdleVolumeSettingWaitMsgWritten)
                    {
                        m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Normal, AuditMessages.Message_WaitIdleVolumeSetting);
                        bIdleVolumeSettingWaitMsgWritten = true;
                    }

                    System.Threading.Thread.Sleep(10);
                }

                VanquishCommPackage cmd = new VanquishCommPackage(m_internalUSBId + "SetIdleVolume",
                                                                    newIdleVol.Value,
                                                                    OnSetIdleVolumeCallbackCallback);
                m_CommLink.TaskSend(cmd);
            }
            catch (Exception ex)
            {
                m_bIdleVolumeUpdateReady = true;
                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Debug, "Exception in thread to set new idle volume: " + ex.Message);
                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// callback for set idle volume
        /// </summary>
        /// <param name="package"></param>
        void OnSetIdleVolumeCallbackCallback(VanquishCommPackage package)
        {
            // RESULT_SEND_WITH_ANSWER is an intermediate answer; both flags are reset only on OK,
            // ERROR or FAILED.
            this.HandleBusyCommands(package, "MoveIdleVolume");
            
            if (package.Result == Utils.ECommunicationResults.RESULT_ERROR)
            {
                m_bIdleVolumeUpdateReady = true;
                m_bIdleVolumeUpdateRunning = false;
                Utils.ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
            }
            else if (package.Result == Utils.ECommunicationResults.RESULT_FAILED)
            {
                m_bIdleVolumeUpdateReady = true;
                m_bIdleVolumeUpdateRunning = false;
            }
            else if (package.Result == Utils.ECommunicationResults.RESULT_SEND_WITH_ANSWER)
            {
                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Normal, AuditMessages.Message_PerformIdleVolumeUpdate);
            }
            else if (package.Result == Utils.ECommunicationResults.RESULT_OK)
            {
                m_bIdleVolumeUpdateRunning = false;
                m_bIdleVolumeUpdateReady = true;
                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Normal, AuditMessages.Message_IdleVolumeUpdateCompleted);
            }
        }

   


        #endregion

        #region More globally used function to get sequence pf and add audite for prepare step to the next line in the processed sequence.
        /// <summary>
        /// prepare audit message for next line in preflight list
        /// </summary>
        /// <param name="dev">message initiator</param>
        /// <param name="level">message level</param>
        /// <param name="msg">message</param>
        void PrepareNextAuditMessage(IDevice dev, AuditLevel level, string msg)
        {
            if (dev == null || string.IsNullOrEmpty(msg))
                return;

            // try to write audit to next line for correct inject section
            Monitor.Enter(m_spfSyncObject);
            try
            {
                if (m_currentSequencePf != null)
                {
                    // LastPreparingIndex is used when set and below the entry count, otherwise
                    // RunningIndex. For example, with 5 entries an index of 5 falls back to
                    // RunningIndex.
                    int iLineNumber = m_currentSequencePf.LastPreparingIndex == null || m_currentSequencePf.LastPreparingIndex.Value >= m_currentSequencePf.Entries.Count ? m_currentSequencePf.RunningIndex : m_currentSequencePf.LastPreparingIndex.Value;
                    dev.SetAuditContextSample(iLineNumber);
                    dev.AuditMessage(level, msg);
                    // Reset to 0 so later messages are not tied to that sample.
                    dev.SetAuditContextSample(0);
                }
                else
                {
                    dev.AuditMessage(level, msg);
                }
            }
            catch { }
            finally
            {
                // Released in finally so the lock is freed even if auditing throws.
                Monitor.Exit(m_spfSyncObject);
            }
        }

        /// <summary>
        /// write to audit trail in case of injection path open, send message to next preflight line item, and not already sent messages during preflight, prepared for then next injected sample
        /// </summary>
        /// <param name="injectionReference">""(empty string) or "Next" reference on which sample do we refer to</param>
        /// <param name="auditLevel"></param>
        /// <param name="auditMessage"></param>
        internal void AuditMessageToCorrectInjectionAuditTrail(Helper_Classes.InjectionReference injectionReference, AuditLevel auditLevel, string auditMessage)
        {
            // Any other reference writes nothing.
            if (injectionReference == Helper_Classes.InjectionReference.InjectPathOpen)
            {
                m_DDKSamplerDevice.AuditMessage(auditLevel, auditMessage);
            }
            else if (injectionReference == Helper_Classes.InjectionReference.Next)
            {
                // find out next line
                PrepareNextAuditMessage(m_DDKSamplerDevice, auditLevel, auditMessage);
            }
        }

        /// <summary>
        /// on script call that blank injection starts now
        /// </summary>
        /// <param name="cmd"></param>
        private void OnBlankRunStartSignalResponse(VanquishCommPackage cmd)
        {
            if (cmd.Result != Utils.ECommunicationResults.RESULT_OK)
            {
                string src = null, msg = null;
                // RealtimeDisplay remains when the response cannot be parsed. An unparsed ERROR
                // then gets no generic message, while any non-ERROR failure always does.
                AuditLevel auditLevel = AuditLevel.RealtimeDisplay;
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    if (Utils.ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out msg, out src, out auditLevel))
                    {
                        IDevice dev = m_CommLink.GetDeviceFromSource(src);
                        if (dev != null)
                            dev.AuditMessage(auditLevel, msg);
                    }
                }

                if (cmd.Result != Utils.ECommunicationResults.RESULT_ERROR || auditLevel == AuditLevel.Error || auditLevel == AuditLevel.Abort)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_BlankRunRelayStart);
                }
            }
        }
        #endregion

        #region set injection response link for scripts
        private void OnSetInjectResponseLink(VanquishCommPackage cmd)
        {
            if (cmd.Result != Utils.ECommunicationResults.RESULT_OK)
            {
                string msg = null;
                string src = null;
                AuditLevel auditLevel = AuditLevel.RealtimeDisplay;
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    if (Utils.ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out src, out msg, out auditLevel))
                        m_DDKSamplerDevice.AuditMessage(auditLevel, src);
                }

                // The same rule as for the blank run signal decides whether the generic error is
                // written.
                if (cmd.Result != Utils.ECommunicationResults.RESULT_ERROR || auditLevel == AuditLevel.Error || auditLevel == AuditLevel.Abort)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_InjectResponseLinkSet);

                    m_prop_InjectResponseLink.Update(3);
                }
            }
        }
         #endregion

        #region set instrument ID
        /// <summary>
        /// result of setting the instrument ID
        /// </summary>
        /// <param name="cmd"></param>
        private void OnSetInstrumentID(VanquishCommPackage cmd)
        {
            if (cmd.Result != Utils.ECommunicationResults.RESULT_OK)
            {
                string src = null, msg = null;
                AuditLevel auditLevel = AuditLevel.RealtimeDisplay;
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    if (Utils.ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out msg, out src, out auditLevel))
                    {
                        m_DDKSamplerDevice.AuditMessage(auditLevel, msg);
                    }
                }

                // The same rule as for the blank run signal decides whether the generic error is
                // written.
                if (cmd.Result != Utils.ECommunicationResults.RESULT_ERROR || auditLevel == AuditLevel.Error || auditLevel == AuditLevel.Abort)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_InstrumentAssignmentSet);
                }
            }
        }
        #endregion

    }
}
