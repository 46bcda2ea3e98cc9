/*
 * Handles the sampler's injection flow: it applies "prepare next injection" parameter changes,
 * checks loop volume, nominal loop volume, needle height, inject and prep-sample parameters during
 * preflight, and starts an injection in a way that depends on the sample preparation state.
 * Commands reach the firmware as packages queued with m_CommLink.TaskSend, each with a callback
 * that runs when the answer arrives. The callbacks set the shared state (m_SamplingPrepStatus,
 * m_bSamplingRunning, m_bValveSwitching). They also acknowledge the injection through
 * m_injectHandler.NotifyInjectResponse and signal m_injectHasReturned. Worker threads poll
 * m_SamplingPrepStatus and other flags every 10 ms, so the order in which a callback changes
 * status and flags matters to those loops.
 */
using System;
using System.Threading;
using System.Resources;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.Helper_Classes;


namespace Brimerel.Vanquish.Autosampler.Modules
{

    #region Vanquish_ModuleSamplerDevice

    internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, Interfaces.IUDPInformation
    {
        #region start-/pause-/stop-Command / Methods

        /// <summary>
        /// Pushes a changed idle volume from a "prepare next injection" step to the firmware. The
        /// step value is multiplied by 1000 and converted to int, so 1.25 becomes 1250. The actual
        /// update is handed off to UpdateIdleVolumeAsync.
        /// </summary>
        private void UpdatePreparingIdleVolume(IPropertyAssignmentStep propStep)
        {
            // From "Prepare for next injection"
            IDoublePropertyValue idleVolVal = propStep.Value as IDoublePropertyValue;
            // Nothing happens when the step is not a double value, when either side is null, or
            // when the value is unchanged. Reassigning the same volume therefore causes no
            // firmware traffic.
            if (idleVolVal != null && idleVolVal.Value != null &&
                m_prop_IdleVolume.Value != null && idleVolVal.Value != m_prop_IdleVolume.Value.Value)
            {
                // Convert.ToInt32 rounds to the nearest integer rather than truncating, so 0.0126
                // * 1000 = 12.6 becomes 13.
                int? idleVolNewVal = Convert.ToInt32(idleVolVal.Value.Value * 1000);
                UpdateIdleVolumeAsync(idleVolNewVal);
            }
        }

        /// <summary>
        /// Applies a new sampling pump name from a "prepare next injection" step and writes it to
        /// the audit trail of the next injection. Null or empty names, and names equal to the
        /// current one under a case-sensitive string.Compare, are ignored.
        /// </summary>
        private void UpdatePreparingSamplingPumpName(IPropertyAssignmentStep propStep)
        {
            // From "Prepare for next injection"
            IStringPropertyValue pumpNameVal = propStep.Value as IStringPropertyValue;
            if (pumpNameVal != null &&
                !string.IsNullOrEmpty(pumpNameVal.Value) &&
                string.Compare(pumpNameVal.Value, m_prop_PumpName.Value) != 0)
            {
                // The property is updated while holding m_PressureUpdateParamSetLock, so any code
                // locking the same object never sees a half-applied change. The audit call stays
                // outside the lock.
                lock (m_PressureUpdateParamSetLock)
                {
                    m_prop_PumpName.Update(pumpNameVal.Value);
                }

                // The name is passed in quotes with an empty unit, because a pump name has no
                // unit.
                AuditPrepParameterChanged("\"" + pumpNameVal.Value + "\"", m_prop_PumpName, "");
            }
        }

        /// <summary>
        /// Audit log the changes of a prepare next injection parameter
        /// </summary>
        /// <param name="newVal"></param>
        /// <param name="prop"></param>
        /// <param name="unit"></param>
        private void AuditPrepParameterChanged(string newVal, IProperty prop, string unit)
        {
            // The format receives the property name, the already formatted new value and the unit.
            // The message is filed under InjectionReference.Next at the property's own audit
            // level.
            string msg = String.Format(AuditMessages.Message_PrepareNextInjection_SamplingParamChanged_F,
                    prop.Name, newVal, unit);
            AuditMessageToCorrectInjectionAuditTrail(InjectionReference.Next, prop.AuditLevel, msg);
        }
        #endregion

        #region validate Commands tasks
        /// <summary>
        /// Preflight check for the loop volume. During a ready check of a non-manual run it reports
        /// an error, because this value may only be changed manually. Independently, on a non-core
        /// module it warns about loops larger than 130.
        /// </summary>
        private void m_prop_LoopVolume_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            if (args != null && args.RunContext != null)
            {
                if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_LoopVolumeManualOnly);
                }
            }

            // Example: 150 with firmware 2.3.x gives the old-firmware warning. With firmware 2.4.0
            // or newer but no hook groove, it gives the valve-design warning. Exactly 130 passes
            // without a warning.
            if (!IsCore)
            {

                ValueUpdatedEventArgsDouble castedArgs = args as ValueUpdatedEventArgsDouble;
                if (castedArgs.NewValue > 130)
                {
                    if (!m_DriverInfo.Main.IsFirmwareNewerOrEqual(2, 4, 0)) // Minimum FW to support bigger loops
                    {

                        string msg = String.Format(AuditMessages.Error_InvalidLoopSize_OldFirmware_F,
                            m_prop_LoopVolume.Property.Name,
                            castedArgs.NewValue,
                            m_prop_LoopVolume.Property.DataType.Unit);

                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    }
                    else if (!HasHookGroove)
                    {
                        string msg = String.Format(AuditMessages.Error_InvalidLoopSize_WrongValveDesign_F,
                            m_prop_LoopVolume.Property.Name,
                            castedArgs.NewValue,
                            m_prop_LoopVolume.Property.DataType.Unit);

                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Preflight check for the nominal loop volume. The first three checks form a chain, so
        /// only the first matching one is reported: firmware older than 1.22.1, then a non-manual
        /// ready check, then a negative value. The large-loop check that follows runs regardless of
        /// that chain.
        /// </summary>
        private void m_prop_NominalLoopVolume_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsDouble castedArgs = args as ValueUpdatedEventArgsDouble;
            if (!m_DriverInfo.Main.IsFirmwareNewerOrEqual(1, 22, 1)) // Minimum FW to support NominalLoopVolume
            {
                // Error if FW is too old
                string msg = String.Format(AuditMessages.Error_NominalLoopVolume_OldFirmware_F,
                    m_prop_NominalLoopVolume.Property.Name,
                    m_DriverInfo.Main.FirmwareVersionModule);

                m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
            }
            else if (args != null && args.RunContext != null && args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
            {
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_NominalLoopVolumeManualOnly);
            }
            else if (castedArgs != null && castedArgs.NewValue < 0)
            {
                // The out-of-range message reports the value together with the minimum, maximum
                // and unit of the property's data type. Only a negative value triggers it here.
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, String.Format(AuditMessages.Error_NominalLoopVolume_Out_Of_Range,
                    castedArgs.NewValue, m_prop_NominalLoopVolume.Property.DataType.Minimum.Value, m_prop_NominalLoopVolume.Property.DataType.Maximum.Value, m_prop_NominalLoopVolume.Property.DataType.Unit));
            }

            // Same large-loop rule as for the loop volume, but the threshold is 100 instead of
            // 130. For example, a nominal volume of 120 on firmware below 2.4.0 is warned about,
            // while a loop volume of 120 is not.
            if (!IsCore)
            {
                if (castedArgs.NewValue > 100)
                {
                    if (!m_DriverInfo.Main.IsFirmwareNewerOrEqual(2, 4, 0)) // Minimum FW to support bigger loops
                    {
                        string msg = String.Format(AuditMessages.Error_InvalidLoopSize_OldFirmware_F,
                            m_prop_NominalLoopVolume.Property.Name,
                            castedArgs.NewValue,
                            m_prop_NominalLoopVolume.Property.DataType.Unit);

                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    }
                    else if (!HasHookGroove)
                    {
                        string msg = String.Format(AuditMessages.Error_InvalidLoopSize_WrongValveDesign_F,
                            m_prop_NominalLoopVolume.Property.Name,
                            castedArgs.NewValue,
                            m_prop_NominalLoopVolume.Property.DataType.Unit);

                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
                    }
                }
            }
        }


        /// <summary>
        /// Preflight check for needle height. On firmware older than 1.22.2 it only warns.
        /// Otherwise it reports an error when the value is below the minimum. The name, range and
        /// unit are taken from m_prop_SampleHeight.
        /// </summary>
        private void m_prop_NeedleHeight_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt castedArgs = args as ValueUpdatedEventArgsInt;
            if (!m_DriverInfo.Main.IsFirmwareNewerOrEqual(1, 22, 2)) // Minimum FW to support NeedleHeight
            {
                string msg = String.Format(AuditMessages.Error_NeedleHeight_OldFirmware_F,
                    m_prop_SampleHeight.Property.Name,
                    m_DriverInfo.Main.FirmwareVersionModule);

                m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, msg);
            }
            else if (castedArgs != null)
            {
                if (castedArgs.NewValue < m_prop_SampleHeight.Property.DataType.Minimum.Value)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, String.Format(AuditMessages.Error_NeedleHeight_Out_Of_Range,
                        castedArgs.NewValue, m_prop_SampleHeight.Property.DataType.Minimum.Value,
                        m_prop_SampleHeight.Property.DataType.Maximum.Value,
                        m_prop_SampleHeight.Property.DataType.Unit));
                }
            }
        }

        /// <summary>
        /// Only integer set-requests change the inject mode. Arguments of any other type are
        /// ignored without a message.
        /// </summary>
        private void OnSetPropertyInjectMode(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs casted = args as SetIntPropertyEventArgs;
            if (casted != null)
            {
                m_prop_InjectMode.Update(casted.NewValue);
            }
        }
        #endregion

        #region injection command methods
        /// <summary>
        /// Starts an injection. First it decides whether the valve switch is synchronized with the
        /// pump stroke, then it sends a stroke link ID if one is configured. Finally it branches on
        /// m_SamplingPrepStatus: a full injection, waiting for a running prep, or aborting after a
        /// prep failure.
        /// </summary>
        private void InjectCommand_OnCommand(CommandEventArgs args)
        {
            // True only when a stroke sync port exists and SyncWithPump holds ESyncState.SyncPump.
            // Every other case yields false rather than null, so the later (bool) casts cannot
            // meet null.
            bool? bEnableInjSync = m_pumpStrokeSyncPort != null &&
                m_prop_SyncWithPump != null && m_prop_SyncWithPump.Value != null ?
                m_prop_SyncWithPump.Value == (int)ESyncState.SyncPump : false as bool?;

            if (m_bNominalHPGSyncVal)
            {
                //  Get the instrument that contains this sampler
                string instrumentName = m_DriverInfo.DDK.GetInstrumentName(args.RunContext.InstrumentID);
                int pumpStrokeLinkID;
                // The link ID is sent only when the linked pump supports stroke sync and the ID
                // lies between 1 and 65535. The command text is also written to the audit trail as
                // an extended user action.
                if (CheckLinkedPumpSupportHPGStrokeSync(instrumentName, null, out pumpStrokeLinkID)
                    && pumpStrokeLinkID > 0 && pumpStrokeLinkID < 65536) // Also check the range for the ID
                {
                    VanquishCommPackage cmdLink = new VanquishCommPackage(m_internalUSBId + "LinkID.StrokeSync"
                        , pumpStrokeLinkID, OnSetStrokeLinkIDCallback);
                    m_DDKSamplerDevice.AuditMessage(AuditLevel_Additional.ExtendedUserAction, cmdLink.SendString);
                    m_CommLink.TaskSend(cmdLink);
                }
            }

            switch (m_SamplingPrepStatus)
            {
                case SamplePreparationStatus.Idle:
                    // Set valve mode before running inject command. Even when the pump is synced 
                    // the valve switch is done immediately after the prep process.
                    VanquishCommPackage valveCmdPackage = new VanquishCommPackage(m_internalUSBId + "FinalInjValveSwitch", (bool)bEnableInjSync ? 0 : 1, OnValveModeCommandCallback);
                    m_CommLink.TaskSend(valveCmdPackage);

                    PerformFullInjection(args, bEnableInjSync);
                    break;

                // A preparation is still in progress. Any earlier waiting thread is stopped, and a
                // new one waits for the valve switch and then continues sampling, using the sync
                // flag as its argument.
                case SamplePreparationStatus.SamplePrepInitiated:
                case SamplePreparationStatus.SamplePrepRunning:
                case SamplePreparationStatus.WaitingForInjectTime:
                    // We are in the middle of the sample prep process.
                    // Trigger waiting for sample flush finished->start sampling
                    StopWaitingForValveSwitchingThread();
                    ParameterizedThreadStart threadStart = new ParameterizedThreadStart(OnWaitingForValveSwitchingThreadFunc);
                    m_samplingAfterPrepThread = new Thread(threadStart);
                    if (m_samplingAfterPrepThread != null)
                    {
                        m_samplingAfterPrepThread.Start(bEnableInjSync);
                    }
                    break;

                // A failed preparation aborts the sample with a reason that matches the failure.
                // Any other status, such as WaitingForInjectResponse, is left alone here.
                case SamplePreparationStatus.MissingVialErrorOccurred:
                    m_DDKSamplerDevice.AbortSample(AuditMessages.Error_AbortSampleMissingVial);
                    break;
                case SamplePreparationStatus.SamplePrepErrorOccurred:
                    m_DDKSamplerDevice.AbortSample(AuditMessages.Error_SamplePreparationFailed);
                    break;
            }
        }

        /// <summary>
        /// Wait until the sample preparation process is finshed.
        /// Polling method for sample prep state.
        /// </summary>
        private void WaitingForSamplePrepFinished()
        {
            // Blocks the calling thread, polling every 10 ms, while preparation is initiated or
            // running. It returns as soon as the status moves elsewhere, for example to Idle or to
            // an error state, or when m_bTriggerWaitSwitchingValveAbort is set.
            while ((m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepInitiated ||
                    m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepRunning) &&
                   !m_bTriggerWaitSwitchingValveAbort)
            {
                Thread.Sleep(10);
            }
        }

        private void WaitingForBarcodeScanFinished()
        {
            // Polls every 10 ms while a barcode scan runs or the left door is open. It returns
            // right away when m_samplerStatus is null or m_abortErrorPingForSamplingThread is set.
            while(m_samplerStatus != null && !m_abortErrorPingForSamplingThread && 
                (m_samplerStatus.BarcodeScanRunning || m_DriverInfo.Main.LeftDoorOpen))
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// After finished sampling position, when device is ready again. Last thing to
        /// be done is the acknowledge inject action.
        /// </summary>
        /// <param name="args"></param>
        private void PerformFullInjection(CommandEventArgs args, bool? bStrokeSync)
        {
            #region Update reference data

            // Reads the Position and Volume parameters of the inject command. The position is kept
            // in m_pendingPosition, and the volume goes to the firmware at once. A background
            // thread then runs the sampling, and the callback handed to it depends on stroke sync.
            int? position = null;
            double? volume = null;
            // retrieve current selected position parameter for sampling
            IIntParameter millionthPosParam = args.Command.FindParameter("Position") as IIntParameter;
            if (millionthPosParam != null)
            {
                IIntParameterValue valPositionTmpValue = args.ParameterValue(millionthPosParam) as IIntParameterValue;
                if (valPositionTmpValue != null && valPositionTmpValue.Value != null)
                {
                    position = (int)valPositionTmpValue.Value;
                    m_pendingPosition = position;
                    m_DDKSamplerDevice.AuditMessage(AuditLevel_Additional.ExtendedUserAction, "PerformFullInjection: Updated pending position: " + position.Value);
                }
            }

            // Store the volume now since we can set this directly after the sampling point is reached 
            // without influencing the current sampling procedure we can set the parameter directly to the firmware
            IDoubleParameter volumeParam = args.Command.FindParameter("Volume") as IDoubleParameter;
            if (volumeParam != null)
            {
                IDoubleParameterValue valVolumeTmpValue = args.ParameterValue(volumeParam) as IDoubleParameterValue;
                if (valVolumeTmpValue != null && valVolumeTmpValue.Value != null)
                {
                    volume = (double)valVolumeTmpValue.Value;
                }
            }

            // The volume is sent as soon as it is known, ahead of sampling. For example, 2.5
            // becomes 2500 in the command.
            if (volume != null)
            {
                int nVolumeForCorrespondeVanquish = Convert.ToInt32(volume * 1000); // float => int, mL => µL
                // Set the volume as fast as possible
                VanquishCommPackage cmdPackage = new VanquishCommPackage(m_internalUSBId + "Volume", nVolumeForCorrespondeVanquish, OnSetVolumeCallback);
                m_CommLink.TaskSend(cmdPackage);
            }
            #endregion

            // Check "DebugInjectResponseMode"
            if (position != null && position.Value > 0 && m_prop_DebugInjectResponseMode != null &&
                m_prop_DebugInjectResponseMode.Value != null && (int)m_prop_DebugInjectResponseMode.Value == 1)
            {
                m_injectHandler.NotifyInjectResponse();
            }

            UpdatePressureValue();


            // A background thread does not keep the process alive on shutdown. The thread receives
            // only the callback; position and volume are passed as null.
            Thread samplingThread = new Thread(OnSamplingThreadFunc);
            // Make the thread a BackGround thread, so that it won't keep the executable open.
            samplingThread.IsBackground = true;

            VanquishCommandCallback callBack = null;
            // With stroke sync the OK answer does not acknowledge the injection right away.
            // Instead it starts the thread that waits for the synchronized valve switch.
            if (bStrokeSync != null && (bool)bStrokeSync)
            {
                callBack = OnInjectCommandCallbackSyncValveSwitch;
            }
            else
            {
                callBack = OnInjectCommandCallback;
            }
            samplingThread.Start(new SamplingInformation(null, null, callBack));
        }


        /// <summary>
        /// Handles the answer to the final valve-mode command. An OK answer causes no action. An
        /// error or corrupt answer is written to the audit trail of the injection the package
        /// refers to.
        /// </summary>
        private void OnValveModeCommandCallback(VanquishCommPackage cmd)
        {
            // Value is the mode that was sent, read back as an int. It tells whether sampling was
            // set to run before the valve switch.
            bool bIsSamplingBeforeValveSwitch = int.Parse(cmd.Value) == (int)ERunModeStates.RunBeforeValve;


            InjectionReference reference = Vanquish_ModuleUserDefinedPrograms.InjectionReferenceFromVanquishCommPackage(cmd);
            if (cmd.Result == ECommunicationResults.Error)
            {
                // Error texts from the firmware are turned into a title through the
                // DriverErrorCodes resources of this assembly. Only the title appears in the audit
                // message.
                ResourceManager rm = new ResourceManager("Brimerel.Vanquish.Autosampler.Properties.DriverErrorCodes", this.GetType().Assembly);
                string title;
                string message;
                AuditLevel level;
                ParseErrorMessage.ParseMessage(cmd.Response, rm, out title, out message, out level);
                string msg = String.Format(AuditMessages.Error_Inject_Failed, title);
                AuditMessageToCorrectInjectionAuditTrail(reference, AuditLevel.Error, msg);

                // A failure during a just-initiated preparation is recorded as
                // SamplePrepErrorOccurred. A later inject command then aborts the sample.
                if (bIsSamplingBeforeValveSwitch &&
                    m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepInitiated)
                {
                    m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
                }
            }
            else if (cmd.Result == ECommunicationResults.CommunicationError)
            {
                string msg = String.Format(AuditMessages.Error_Inject_Failed, AuditMessages.Error_Communication_Corrupt);
                AuditMessageToCorrectInjectionAuditTrail(reference, AuditLevel.Error, msg);

                if (bIsSamplingBeforeValveSwitch &&
                    m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepInitiated)
                {
                    m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
                }
            }
        }

        /// <summary>
        /// Inject answer callback for unsynced injections. It acknowledges directly on OK.
        /// </summary>
        private void OnInjectCommandCallback(VanquishCommPackage cmd)
        {
            InjectCommandCallbackHandler(cmd, false);
        }

        /// <summary>
        /// Inject answer callback for stroke-synced injections. On OK it defers the acknowledgement
        /// to the valve-switch waiting thread.
        /// </summary>
        private void OnInjectCommandCallbackSyncValveSwitch(VanquishCommPackage cmd)
        {
            InjectCommandCallbackHandler(cmd, true);
        }

        /// <summary>
        /// Handles the sample command callback responses
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="bTriggerSyncedValveSwitch"></param>
        private void InjectCommandCallbackHandler(VanquishCommPackage cmd, bool bTriggerSyncedValveSwitch)
        {
            // Busy handling runs first for every answer. The switch below then decides what the
            // answer means for the injection.
            HandleBusyCommands(cmd, "Inject");

            switch (cmd.Result)
            {
                // m_bSamplingRunning is cleared on OK, Error and CommunicationError, but not on
                // Busy. m_injectHasReturned is set only for OK and Error.
                case ECommunicationResults.OK:
                    {
                        m_bSamplingRunning = false;
                        m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                            "Received ok answer from Sampling command: {0}", cmd.Response);

                        // Acknowledging happens only when the debug response mode is null or 0. In
                        // mode 1, PerformFullInjection has already acknowledged.
                        if (m_prop_DebugInjectResponseMode == null ||
                            m_prop_DebugInjectResponseMode.Value == null || (int)m_prop_DebugInjectResponseMode.Value == 0)
                        {
                            if (!bTriggerSyncedValveSwitch)
                            {
                                m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name, "NotifyInjectResponse");
                                m_injectHandler.NotifyInjectResponse();
                                m_SamplingPrepStatus = SamplePreparationStatus.Idle;

                                // When the firmware supports it, the module is told that the
                                // injection has ended. The command carries the sample GUID in
                                // quotes.
                                if (FirmwareSupportsSetInjectionState())
                                {
                                    VanquishCommPackage cmdPackage = new VanquishCommPackage($"{m_internalUSBId}SetInjectionState={(int)EInjectionState.InjectionEnded},\"{SampleGuid()}\"", CommonCommandCallBack);
                                    m_CommLink.TaskSend(cmdPackage);
                                }
                            }
                            else
                            {
                                m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                                    "Sampling ended, initiate waiting for synchronized valve switch");
                                // Any earlier waiting thread is stopped first, so only one thread
                                // waits for the synced valve switch. It receives true as its sync
                                // argument.
                                StopWaitingForValveSwitchingThread();
                                ParameterizedThreadStart threadStart = new ParameterizedThreadStart(OnWaitingForValveSwitchingThreadFunc);
                                m_samplingAfterPrepThread = new Thread(threadStart);
                                if (m_samplingAfterPrepThread != null)
                                {
                                    m_samplingAfterPrepThread.Start(true);
                                }
                            }
                        }
                        else
                        {
                            m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                                    "No NotifyInjectResponse because DebugInjectResponse is 'True'");
                        }
                        m_injectHasReturned.Set();
                    }
                    break;
                case ECommunicationResults.Busy:
                    // A Busy answer only marks the status as WaitingForInjectResponse. The final
                    // answer arrives later through this same handler.
                    m_SamplingPrepStatus = SamplePreparationStatus.WaitingForInjectResponse;
                    m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                        "Received Busy answer from Sampling command: {0}", cmd.Response);
                    break;
                case ECommunicationResults.Error:
                    {
                        m_bSamplingRunning = false;
                        m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                            "Received Error answer from Sampling command: {0}", cmd.Response);

                        // The firmware sent a message, parse it and send the resulting report
                        int errorID;
                        string errorMessage;
                        AuditLevel errorLevel;
                        ParseErrorMessage.GetErrorMessageInfo(cmd.Response, out errorID, out errorMessage, out errorLevel);

                        // A warning with ID 5015 is treated as a missed vial. It is logged as a
                        // generic warning, and a Cleanup command removes the vial. No
                        // inject-failed message and no automatic cleanup follow.
                        if (errorLevel == AuditLevel.Warning && errorID == 5015) // Missed vial
                        {
                            // This is a specific error which needs some additional assembling
                            // Audit the generic error for the report
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Error_MissingVialDetected);
                            // Remove the vial and set the CM into idle state
                            VanquishCommPackage cmdClear = new VanquishCommPackage(m_internalUSBId + "Cleanup", OnMissingVialCleanup);
                            m_CommLink.TaskSend(cmdClear);
                        }
                        else
                        {
                            string title;
                            string message;
                            AuditLevel level;
                            ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out title, out message, out level);

                            // Firmware warnings are promoted to errors, so a failed draw is never
                            // reported below error level. Only levels other than Warning and Error
                            // still allow the injection to be acknowledged.
                            if (level == AuditLevel.Warning)
                            {
                                level = AuditLevel.Error;
                            }

                            m_DDKSamplerDevice.AuditMessage(level, String.Format(AuditMessages.Error_Inject_Failed, title));
                            if (level != AuditLevel.Error)
                            {
                                // Sampling was considered successfull, we can initiate last step of acknowledge
                                if (m_prop_DebugInjectResponseMode == null ||
                                    m_prop_DebugInjectResponseMode.Value == null || (int)m_prop_DebugInjectResponseMode.Value == 0)
                                {
                                    m_injectHandler.NotifyInjectResponse();
                                    m_SamplingPrepStatus = SamplePreparationStatus.Idle;
                                }
                            }
                            // Automatic cleanup runs for every non-missed-vial error, whether or
                            // not the injection was acknowledged.
                            OnAutomaticCleanupAfterDraw();
                        }
                        m_injectHasReturned.Set();
                    }
                    break;
                // A corrupt answer is logged as a failed injection. The status is not changed and
                // m_injectHasReturned is not set.
                case ECommunicationResults.CommunicationError:
                    m_DriverInfo.DumpWithSource((m_DDKSamplerDevice as ISymbol).Name,
                        "Received corrupt answer from Sampling command: {0}", cmd.Response);
                    m_bSamplingRunning = false;

                    m_DDKSamplerDevice.AuditMessage(AuditLevel.Error,
                        String.Format(AuditMessages.Error_Inject_Failed, AuditMessages.Error_Communication_Corrupt));
                    break;
            }
        }

        

        /// <summary>
        /// Preflight for the inject command. It warns when the position has no firmware mapping and
        /// validates the volume. For a manual ready check without a volume argument, the inject
        /// handler's volume property is checked instead.
        /// </summary>
        private void InjectCommand_OnPreflightCommand(CommandEventArgs args)
        {

            // retrieve current selected position parameter for sampling
            IIntParameter millionthPosParam = args.Command.FindParameter("Position") as IIntParameter;
            if (millionthPosParam != null)
            {
                IIntParameterValue valPositionTmpValue = args.ParameterValue(millionthPosParam) as IIntParameterValue;
                if (valPositionTmpValue != null)
                {
                    if (valPositionTmpValue.Value != null)
                    {
                        int nTrayPosition = (int)valPositionTmpValue.Value;
                        // A result of 0 from CMPos2FirmwarePos means the position has no firmware
                        // counterpart. The warning then shows the position name that
                        // FirmwarePos2CMPositionName produces.
                        if (m_trayCfg.CMPos2FirmwarePos(nTrayPosition, null) == 0)
                        {
                            string sPositionString = m_trayCfg.FirmwarePos2CMPositionName(nTrayPosition);
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, String.Format(AuditMessages.Error_Position_Unknown, sPositionString));
                        }
                    }
                }
            }

            IDoubleParameter volumeParam = args.Command.FindParameter("Volume") as IDoubleParameter;
            if (volumeParam != null)
            {
                IDoubleParameterValue valVolumeTmpValue = args.ParameterValue(volumeParam) as IDoubleParameterValue;
                if (valVolumeTmpValue != null && valVolumeTmpValue.Value != null)
                {
                    IsValidVolume((double)valVolumeTmpValue.Value);
                }
                else if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
                {
                    if (m_injectHandler.VolumeProperty.Value != null)
                    {
                        IsValidVolume(m_injectHandler.VolumeProperty.Value.Value);
                    }
                }
            }
        }

        #endregion
        #region valve

        /// <summary>
        /// Switches the injection valve to Inject. The calling thread is blocked, polling every 10
        /// ms, while the carousel rotates, and the delay is audited only once. m_bValveSwitching is
        /// set before the wait begins.
        /// </summary>
        private void SwitchValveToInject()
        {
            m_bValveSwitching = true;
            VanquishCommPackage cmdPackage = new VanquishCommPackage(m_internalUSBId + "Valve", (int)SetModuleValve_Mode.Inject, OnSwitchValveCommandCallback);

            bool bWaitingAuditWritten = false;
            while (m_DriverInfo.Main.CarouselIsRotating)
            {
                if(!bWaitingAuditWritten)
                {
                    m_DDKSamplerDevice.AuditMessage(AuditLevel_Additional.SystemInformation, "Delayed valve switch due to rotating carousel");
                    bWaitingAuditWritten = true;
                }

                Thread.Sleep(10);
            }

            m_CommLink.TaskSend(cmdPackage);
        }

        /// <summary>
        /// OK clears the switching flag, acknowledges the injection, sets the status to Idle and
        /// reports that the injection ended. Busy only logs and keeps the flag set. An error clears
        /// the flag and logs it without acknowledging or changing the status. Any other result only
        /// clears the flag.
        /// </summary>
        private void OnSwitchValveCommandCallback(VanquishCommPackage cmd)
        {
             if (cmd.Result == ECommunicationResults.OK)
             {
                 m_bValveSwitching = false;
                 m_injectHandler.NotifyInjectResponse();
                 m_SamplingPrepStatus = SamplePreparationStatus.Idle;

                if (FirmwareSupportsSetInjectionState())
                {
                    VanquishCommPackage cmdPackage = new VanquishCommPackage($"{m_internalUSBId}SetInjectionState={(int)EInjectionState.InjectionEnded},\"{SampleGuid()}\"", CommonCommandCallBack);
                    m_CommLink.TaskSend(cmdPackage);
                }
             }
             // Handle errors in a fundamentaly different manner than the inject function does.
             // This function is usually ignored by the timingplot and therefore can not be 
             // canceled after error is issued, for example because CDS is locked.
             else if (cmd.Result == ECommunicationResults.Busy)
             {
                 m_DDKSamplerDevice.AuditMessage(AuditLevel_Additional.ExtendedUserAction, String.Format("Busy response for {0}={1} received",
                     cmd.ID, cmd.Value));
             }
             else if (cmd.Result == ECommunicationResults.Error)
             {
                 m_bValveSwitching = false;
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, String.Format("Error response {2} for {0}={1} received",
                     cmd.ID, cmd.Value, cmd.Response));
             }
             else
             {
                 m_bValveSwitching = false;
             }
        }
        #endregion

        /// <summary>
        /// Preparing the next sample is rejected with an error during a manual ready check.
        /// Non-manual runs are not checked here.
        /// </summary>
        private void m_cmd_PrepNextSample_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_No_ManualPrepSample);
            }
        }
    }
    #endregion //Vanquish_ModuleSamplerDevice
}
