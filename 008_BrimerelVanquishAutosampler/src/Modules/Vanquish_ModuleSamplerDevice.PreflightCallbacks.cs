/*
 * Reacts to the sampler device's run-life-cycle events: instrument broadcasts, the end of a single
 * run's preflight, the hand-over of a preflighted run to execution, and the start of a batch
 * preflight. Broadcast handling sets and resets shared per-injection flags (hold,
 * abort-after-sample, inject response, preparation status) and sends injection-state commands to
 * the firmware over m_CommLink. A locator start asks the DDK for the NextInjection GUID, and a
 * callback stores the answer later. Preflight end walks the program steps in order so it can
 * report commands that appear in the wrong order. Transfer-to-run applies a barcode position
 * exchange, records the next preparing index and then checks the remaining and current injections
 * for absolute positions on unavailable racks under m_spfSyncObject, while batch preflight begin
 * reports conditions that block a start and checks injections that follow a PrepareNextInjection
 * in the same sequence.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Utils;
#endregion

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
    {
        #region Callbacks

        /// <summary>
        ///     handles callbacks of Instrument Broadcasts and StartSampling replies, refer to CmFrameDDK.chm
        ///     and supplied documents for more information
        /// </summary>
        /// <param name="args"> broadcast data, identifier </param>
        private void m_DDKSamplerDevice_OnBroadcast(BroadcastEventArgs args)
        {
            // Only args.Broadcast selects the branch; any broadcast without a case returns without
            // touching state.
            switch (args.Broadcast)
            {
                case Broadcast.UserStart:
                {
                    // The fallback GUID is created anew on every user start and emptied on user
                    // end, and it is assigned before SampleGuid() is called just below.
                    m_FallbackSampleGuid = Guid.NewGuid().ToString(); // to ensure the right guid is used on the cert files even if the NextInjection table is not checkable because of bad C/D connection

                    if (FirmwareSupportsSetInjectionState())
                    { // the guid, to be set to the siginfo files, is to be outfound differently in User and Locator runs. So the right guid is already todays part of siginfo files, ready to be written for a locator run. So here we set the state while the sample is being prepared. The state injecting will be set once the time of possibly preceding draw is over.
                        // The command is prefixed with m_internalUSBId and carries state 1 and the
                        // sample GUID in quotes; the matching state 3 is sent on UserEnd, and both
                        // replies go to CommonCommandCallBack.
                        var cmdSetInjState = new VanquishCommPackage(string.Format("{0}SetInjectionState=1,\"{1}\"", m_internalUSBId, SampleGuid()), CommonCommandCallBack);
                        m_CommLink.TaskSend(cmdSetInjState);
                    }

                    // Per-injection flags are reset so values from the previous injection do not
                    // leak into this one; null in m_lastUDPRunSucceeded means no result yet.
                    m_bAbortAfterThisSampleRequested = false;
                    m_GotInjectResponse = false;
                    m_OnHold = false;
                    m_lastUDPRunSucceeded = null;

                    // The position check runs at most once per sample: the flag is cleared after
                    // it runs and set again on UserEnd while a sequence runs. A null position
                    // skips the check and leaves the flag set.
                    if (SequenceRunning && 
                        m_bValidPositionCheckAtSampleStart &&
                        m_injectHandler.PositionProperty.Value != null)
                    {
                        // The cast assumes the position property holds an integer; an unusable
                        // position produces an Abort-level audit message, which stops the
                        // sequence.
                        if (!m_trayCfg.InjectPossibleFromThisPosition((int)m_injectHandler.PositionProperty.Value, m_DDKSamplerDevice, true))
                        {
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort,
                                                            AuditMessages.Error_AbortSequence_VialPositionNotAvailable);
                        }
                        m_bValidPositionCheckAtSampleStart = false;
                    }
                    break;
                }
                // The GUID comes from the NextInjection device asynchronously, so
                // m_NextInjectionGuid keeps its old value (empty after a UserEnd) until
                // CallbackNextInjectionGuid runs.
                case Broadcast.LocatorStart:
                {
                    // find out the name of the instrument providing the NextInjection device
                    var instrumentName = m_DriverInfo.DDK.GetInstrumentName(args.InstrumentID);

                    // request the value of the property GUID in the device NextInjection (symbol NextInjection.GUID)
                    m_DriverInfo.DDK.RequestPropertyValue(instrumentName, "NextInjection", "GUID", CallbackNextInjectionGuid);
                    break;
                }
                // The state-3 command is built before m_FallbackSampleGuid and m_NextInjectionGuid
                // are emptied below.
                case Broadcast.UserEnd:
                {
                    if (FirmwareSupportsSetInjectionState())
                    {
                        var cmdSetInjState = new VanquishCommPackage(string.Format("{0}SetInjectionState=3,\"{1}\"", m_internalUSBId, SampleGuid()), CommonCommandCallBack);
                        m_CommLink.TaskSend(cmdSetInjState);
                    }

                    m_FallbackSampleGuid = string.Empty;
                    m_NextInjectionGuid = string.Empty;
                    StopWaitingForValveSwitchingThread();
                    m_bAbortAfterThisSampleRequested = false;
                    m_GotInjectResponse = false;
                    m_OnHold = false;
                    m_posFromInjectTableUpdate = null;

                    // Arms the start-of-sample position check for the next UserStart, but only
                    // while a sequence runs.
                    if (SequenceRunning)
                    {
                        m_bValidPositionCheckAtSampleStart = true;
                    }
                    break;
                }
                // Hold and Start only toggle m_OnHold; UserStart, UserEnd and UserFinish clear it
                // as well.
                case Broadcast.Hold:
                {
                    m_OnHold = true;
                    break;
                }
                case Broadcast.Start:
                {
                    m_OnHold = false;
                    break;
                }

                // A preparation still waiting for inject time triggers the automatic cleanup after
                // draw; any non-idle preparation is then forced back to Idle.
                case Broadcast.Abort:
                {
                    if (m_SamplingPrepStatus != SamplePreparationStatus.Idle)
                    {
                        if(m_SamplingPrepStatus == SamplePreparationStatus.WaitingForInjectTime)
                        {
                            OnAutomaticCleanupAfterDraw();
                        }

                        m_SamplingPrepStatus = SamplePreparationStatus.Idle;
                    }

                    // The sampling thread is signalled through m_abortErrorPingForSamplingThread;
                    // HandleAbortError runs only while sampling is active, and m_bSamplingRunning
                    // is cleared afterwards.
                    if (m_bSamplingThreadRunning)
                    {
                        m_abortErrorPingForSamplingThread = true;
                        if (m_bSamplingRunning)
                        {
                            HandleAbortError();
                            m_bSamplingRunning = false;
                        }
                    }
                    break;
                }

                case Broadcast.MethodProgStart:
                {
                    // The cast requires m_DriverInfo.Cfg to be a ConfigurationParser. The relay
                    // command is sent only when RelayEnabled returns false, and unlike
                    // SetInjectionState it carries no m_internalUSBId prefix.
                    var bSimulationMode = ((ConfigurationParser)m_DriverInfo.Cfg).RelayEnabled("sampler_relay_2");
                    if (!bSimulationMode)
                    {
                        var cmdBlankRunStart = new VanquishCommPackage("Sampler.Relay2=1", OnBlankRunStartSignalResponse);
                        m_CommLink.TaskSend(cmdBlankRunStart);
                    }
                    break;
                } 
                case Broadcast.UserFinish:
                {
                    // Recording the inject response here lets the AbortAfterThisSample case tell
                    // whether the injection already took place.
                    m_GotInjectResponse = true;
                    m_OnHold = false;
                    break;
                }
                case Broadcast.AbortAfterThisSample:
                {
                    m_bAbortAfterThisSampleRequested = true;

                    // An error is reported only when the inject response has arrived and a
                    // preparation is still active; unlike Abort, the preparation status is not
                    // reset here.
                    if(m_GotInjectResponse && m_SamplingPrepStatus != SamplePreparationStatus.Idle)
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error,
                            AuditMessages.Error_AbortAfterCurrentSample_SamplePrep);

                        if(m_SamplingPrepStatus == SamplePreparationStatus.WaitingForInjectTime)
                        {
                            OnAutomaticCleanupAfterDraw();
                        }
                    }

                    break;
                }

                // Handled like Abort: the sampling thread first, then the preparation status, with
                // one more condition for starting the cleanup.
                case Broadcast.PowerOn:
                case Broadcast.PowerOff:
                case Broadcast.NetworkStartup:
                {


                    if (m_bSamplingThreadRunning)
                    {
                        m_abortErrorPingForSamplingThread = true;
                        if (m_bSamplingRunning)
                        {
                            HandleAbortError();
                            m_bSamplingRunning = false;
                        }
                    }

                    if (m_SamplingPrepStatus != SamplePreparationStatus.Idle)
                    {

                        // Cleanup also starts when the valve position is known and differs from 2,
                        // even if the preparation is in another non-idle state.
                        if (m_SamplingPrepStatus == SamplePreparationStatus.WaitingForInjectTime
                            || (m_prop_ValvePosition.Property.Value != null && m_prop_ValvePosition.Property.Value != 2))
                        {
                            OnAutomaticCleanupAfterDraw();
                        }

                        m_SamplingPrepStatus = SamplePreparationStatus.Idle;
                    }
                    break;
                }
                default:
                    {
                        // For a void method this return has the same effect as break.
                        return;
                    }
            }
        }

        /// <summary>
        /// Completes the request made on LocatorStart; if the property is not found, a random GUID
        /// is stored, so every such locator run gets an identifier.
        /// </summary>
        private void CallbackNextInjectionGuid(RequestPropertyValueArgs args)
        {
            m_NextInjectionGuid = args.Found ? args.Value : Guid.NewGuid().ToString(); // a random ID on every locator run if it's not known
        }

        /// <summary>
        /// Non-sample runs are ignored. The flags below record only commands already seen, so each
        /// check depends on step order: for PrepareNext then Inject the Inject step aborts, while
        /// for Inject then PrepareNext nothing is reported.
        /// </summary>
        private void m_DDKSamplerDevice_OnPreflightEnd(PreflightEventArgs args)
		{
			if (args == null || args.RunContext == null || !args.RunContext.IsSample)
			{
				// nothing to do.
				return;
			}

			bool bPrepThisCommand = false;
			bool bPrepNextCommand = false;
			bool bInjectCommand = false;
			bool bUDViCommand = false;
		    string scriptStepPumpName = null;
		    bool startSyncWithInject = false;
		    // Each step is tested once as a property assignment and then, separately, as a command
		    // step; an assignment can match only one of the property branches.
		    foreach (IProgramStep step in args.RunContext.ProgramSteps)
		    {
		        IPropertyAssignmentStep propAssignmentStep = step as IPropertyAssignmentStep;
		        if (propAssignmentStep != null && m_prop_HPGSyncWithPump != null &&
		            propAssignmentStep.Property == m_prop_HPGSyncWithPump.Property)
		        {
		            IIntPropertyValue intPropValue = propAssignmentStep.Value as IIntPropertyValue;
		            // Only assignments before the Inject command count, and the last one wins;
		            // value 1 turns sync on and any other value turns it off.
		            if (intPropValue != null && intPropValue.Value != null && !bInjectCommand)
		            {
		                startSyncWithInject = (int) intPropValue.Value == 1;
		            }
		        }
                else if (propAssignmentStep != null && propAssignmentStep.Property == m_prop_PumpName)
                {
                    IStringPropertyValue strPropValue = propAssignmentStep.Value as IStringPropertyValue;
                    // Like the sync setting, only a non-empty pump name set before the Inject
                    // command is kept.
                    if (strPropValue != null && !string.IsNullOrEmpty(strPropValue.Value) && !bInjectCommand)
                    {
                        scriptStepPumpName = strPropValue.Value;
                    }
                }
                else if (propAssignmentStep != null && propAssignmentStep.Property == m_prop_IdleVolume && IsCore)
                {
                    // Checked only on core devices with DefaultIdleVolume set; only one message is
                    // written, chosen in the order inject, prepare-this, UDP_Execute among the
                    // commands already seen.
                    if(DefaultIdleVolume != null)// new idle volume concept
                    {
                        if(bInjectCommand)
                        {
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_IdleVolumeSet_Inject);
                        }
                        else if(bPrepThisCommand)
                        {
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_IdleVolumeSet_PrepareThisInjection);
                        }
                        else if(bUDViCommand)
                        {
                            m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_IdleVolumeSet_UdpExecute);
                        }
                    }
                }

		        ICommandStep commandStep = step as ICommandStep;
				
				// Any second prepare command of either kind reports TwoPrepCommands; for example
				// PrepareNext followed by PrepareThis reports it when PrepareThis is reached.
				if (commandStep != null && commandStep.Command == m_cmd_PrepNextSample)
				{ 
					if (bPrepThisCommand || bPrepNextCommand)
					{ 
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_TwoPrepCommands);
					}
					bPrepNextCommand	= true;
				}
				else if (commandStep != null && commandStep.Command == m_cmd_PrepThisSample)
				{
					if (bPrepThisCommand || bPrepNextCommand)
					{ 
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_TwoPrepCommands);
					}
					bPrepThisCommand	= true;

					// PrepareThis placed after the Inject command aborts, because the inject flag
					// is already set by then.
					if (bInjectCommand) 
					{
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_PrepThisAfterInject);
					}

					// don't allow unknown parameters
					if (HasUnknownSamplingParameter(args.RunContext.ProgramSteps))
					{
						// HasUnknownSamplingParameter gets the whole step list, so parameters
						// anywhere in the program count, and it is called once for each
						// PrepareThis command.
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_PrepareThisInjection_UnknownSamplingParams);
					}
				}
				else if (commandStep != null && commandStep.Command == m_injectHandler.InjectCommand)
				{ 
					bInjectCommand = true;

					if (bPrepNextCommand) 
					{
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_PrepNextBeforeInject);
					}
				    // The pump name may still be null when no pump-name assignment came before the
				    // Inject command; the pumpSyncSupport result is not used here.
				    if (startSyncWithInject)
				    {
				        var instrumentName = m_DriverInfo.DDK.GetInstrumentName(args.RunContext.InstrumentID);
				        int pumpSyncSupport;
				        CheckLinkedPumpSupportHPGStrokeSync(instrumentName, scriptStepPumpName, out pumpSyncSupport);
				    }
				}
					
				else if (commandStep != null && commandStep.Command != null && commandStep.Command.Device == m_DDKSamplerDevice && 
					((ISymbol)commandStep.Command).Name == "UDP_Execute") 
				{
					// UDP_Execute is matched by symbol name on this device and only feeds the
					// idle-volume check above.
					bUDViCommand = true;
				}
			}
        }

        /// <summary>
        /// </summary>
        /// <param name="args"></param>
        private void m_DDKSamplerDevice_OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // With null args this block is skipped and the later null check returns.
            if (args != null && args.RunContext != null)
            {
                if (args.RunContext.IsSample)//scripts may contain different commands
                {
                    // Passing false to CheckForUserBarcodePositionExchange; a non-null result is
                    // the exchanged vial position.
                    var newPosition = CheckForUserBarcodePositionExchange(false);
                    if (newPosition != null)
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Debug, "RunningSample is: " + m_currentSequencePf.RunningSample.Name + 
                            ", Index " + m_currentSequencePf.RunningSample.Position + ", Running Index " + m_currentSequencePf.RunningIndex);

                        // write audit message with barcode and initial position
                        var strMessage = m_trayCfg.GetTrayString((int)newPosition) + ":" + m_trayCfg.GetVialString((int)newPosition);
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Normal, string.Format(AuditMessages.Message_RackGuid_PositionExchange_F, strMessage));
                    }
                    // The barcode position takes precedence over the inject-table position, and
                    // the inject-table value is cleared after every sample so it applies only
                    // once.
                    if (m_posFromInjectTableUpdate != null  || newPosition != null)
                    {
                        UpdatePositionValue(newPosition ?? m_posFromInjectTableUpdate);
                    }
                    m_posFromInjectTableUpdate = null;
                }

                // Without a running sequence, or on its last sample, both the preparing-index
                // update and the rack checks below are skipped.
                if (!SequenceRunning || IsLastSampleOfSequence)
                {
                    return;
                }
				
				foreach (var step in args.RunContext.ProgramSteps)
				{
					var commandStep = step as ICommandStep;

					// For example, RunningIndex 3 with a PrepareNextInjection step sets
					// LastPreparingIndex to 4.
					if (commandStep != null && commandStep.Command == m_cmd_PrepNextSample)
					{ 
						m_currentSequencePf.LastPreparingIndex = m_currentSequencePf.RunningIndex + 1;
					}
				}
            }

		    // Emergency runs skip the absolute-position rack checks.
		    if (args == null || args.RunContext == null || args.RunContext.IsEmergency)
		    {
		        return; //required check for abs pos values in script commands no supported for emergency runs
		    }
            // The remaining injections are checked first at Warning level, then the current one at
            // Abort level.
            CheckRemainingInjections_IsUdpAbsPositionRackAvailable();
		    var currentInjectionIndex = m_currentSequencePf.RunningIndex;
		    // RunningIndex and Samples are read here outside m_spfSyncObject; the sample name
		    // becomes the message prefix.
		    var currentInjectionName = m_currentSequencePf.Samples[currentInjectionIndex].Name;
            CheckCurrentInjection_IsUdpAbsPositionRackAvailable(currentInjectionName);
        }

        private void CheckCurrentInjection_IsUdpAbsPositionRackAvailable(string prefix)
        {
            lock (m_spfSyncObject)
            {
                // Any exception inside the check is caught and discarded, so only audit messages
                // report problems.
                try
                {
                    if (m_currentSequencePf != null)
                    {
                        var currentInjectionIndex = m_currentSequencePf.RunningIndex;
                        var futureInjectionCount = m_currentSequencePf.Entries.Count;
                        var trayConfiguration = m_trayCfg.CurrentRackTypeDefinitionsFromCarousel();
                        // Blank samples are skipped, so the first argument passed to the
                        // consistency check is false whenever it is reached.
                        if (currentInjectionIndex <= futureInjectionCount && futureInjectionCount >= currentInjectionIndex &&
                            m_currentSequencePf.Samples[currentInjectionIndex] != null && m_currentSequencePf.Samples[currentInjectionIndex].SampleType != SampleType.Blank)
                        {
                            List<string> wrongPosMessages;
                            UDPConsistencyChecks.UDPAbsPositionRackAvailableConsistency(m_currentSequencePf.Samples[currentInjectionIndex].SampleType == SampleType.Blank, m_currentSequencePf.Samples[currentInjectionIndex].RunContext.ProgramSteps, trayConfiguration,
                            m_DriverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out wrongPosMessages);
                            if (wrongPosMessages.Count > 0)
                            {
                                var counter = 0;
                                foreach (var strMessage in wrongPosMessages)
                                {
                                    string prefixedError = string.Format(AuditMessages.Error_SampleInfoWithError_F, prefix, strMessage);
                                    // At most 20 messages are written individually, then one
                                    // summary message; with 25 messages the audit trail gets 20
                                    // plus the summary and the last 4 are dropped.
                                    if (counter < 20)
                                    {
                                        DDKDevice.AuditMessage(AuditLevel.Abort, prefixedError);
                                    }
                                    else if (counter == 20)
                                    {
                                        DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_UDP_MorePosErrors);
                                    }
                                    counter++;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Checks every injection after the running one while the index is at most Entries.Count,
        /// at Warning level, so problems in later injections are announced without aborting the
        /// current one.
        /// </summary>
        private void CheckRemainingInjections_IsUdpAbsPositionRackAvailable()
        {
            lock (m_spfSyncObject)
            {
                try
                {
                    if (m_currentSequencePf != null)
                    {
                        var futureInjectionIndex = m_currentSequencePf.RunningIndex + 1;
                        var futureInjectionCount = m_currentSequencePf.Entries.Count;
                        var trayConfiguration = m_trayCfg.CurrentRackTypeDefinitionsFromCarousel();
                        while (futureInjectionIndex <= futureInjectionCount)
                        {
                            if (futureInjectionCount >= futureInjectionIndex &&
                                m_currentSequencePf.Samples[futureInjectionIndex] != null && m_currentSequencePf.Samples[futureInjectionIndex].SampleType != SampleType.Blank)
                            {
                                List<string> wrongPosMessages;
                                UDPConsistencyChecks.UDPAbsPositionRackAvailableConsistency(m_currentSequencePf.Samples[futureInjectionIndex].SampleType == SampleType.Blank, m_currentSequencePf.Samples[futureInjectionIndex].RunContext.ProgramSteps,  trayConfiguration,
                                    m_DriverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out wrongPosMessages);
                                if (wrongPosMessages.Count > 0)
                                {
                                    var counter = 0;
                                    foreach (var strMessage in wrongPosMessages)
                                    {
                                        // Each message is prefixed with the name of the future
                                        // sample it concerns, not the current one.
                                        string prefixedError = string.Format(AuditMessages.Error_SampleInfoWithError_F, m_currentSequencePf.Samples[futureInjectionIndex].Name, strMessage);
                                        if (counter < 20)
                                        {
                                            DDKDevice.AuditMessage(AuditLevel.Warning, prefixedError);
                                        }
                                        else if (counter == 20)
                                        {
                                            DDKDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Error_UDP_MorePosErrors);
                                        }
                                        counter++;
                                    }
                                }
                            }
                            futureInjectionIndex++;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void m_DDKSamplerDevice_OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            if(args != null && args.BatchPreflight != null)
            {
                // Requests further preflight updates for this batch from the DDK.
                args.BatchPreflight.UpdatesWanted = true;
                var samplePfs = new List<ISamplePreflight>();
                // The start-readiness checks run only when the first entry is a ready check that
                // is not a pre-execution check and no sequence is running.
                if (args.BatchPreflight.Entries != null && args.BatchPreflight.Entries.Count > 0 &&
                    args.BatchPreflight.Entries[0] != null && args.BatchPreflight.Entries[0].RunContext != null &&
                    args.BatchPreflight.Entries[0].RunContext.IsReadyCheck &&
                    !args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck &&
                    !m_DriverInfo.Main.IsSequenceRunning)
                {
                    // The else-if chain reports at most one of: cleanup running, injection unit
                    // not idle (preparation active or valve known and not 2), idle-volume update
                    // running.
                    if(m_bCleanupRunning || m_bAutomaticCleanupRunning)
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_WaitForCleanupFinished);
                    }
                    else if(m_SamplingPrepStatus != SamplePreparationStatus.Idle || 
                        (m_prop_ValvePosition != null && m_prop_ValvePosition.Property != null && 
                        m_prop_ValvePosition.Property.Value != null && m_prop_ValvePosition.Property.Value != 2))
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_InjectionUnitNotIdle);
                    }
                    else if(m_bIdleVolumeUpdateRunning)
                    {
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_BatchStart_IdleVolume);
                    }

                    // Reported only when both volumes are known and the nominal loop volume is the
                    // larger one.
                    if (m_prop_NominalLoopVolume != null && m_prop_NominalLoopVolume.Property != null && m_prop_NominalLoopVolume.Property.Value != null &&
                        m_prop_LoopVolume != null && m_prop_LoopVolume.Property != null && m_prop_LoopVolume.Property.Value != null &&
                        m_prop_NominalLoopVolume.Property.Value > m_prop_LoopVolume.Property.Value)
                    {
                        var strWarning = string.Format(AuditMessages.Error_NominalLoopVolume_LargerThan_LoopVolume_F,
                                                       m_prop_NominalLoopVolume.Property.Value, m_prop_LoopVolume.Property.Value);
                        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, strWarning);
                    }

					// The door and error-state messages go through the main device; the other
					// messages here go through the sampler device.
					if (m_DriverInfo.Main.LeftDoorOpen)
					{
						m_DDKMainDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Warn_SamplingDelayed_DoorOpen);
					}

					if (m_samplerStatus.InErrorState)
					{
						m_DDKMainDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_BatchStart_InErrorState);
					}

					if (m_samplerStatus.InjectionUnitInServicePos)
					{
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_CantStartSequence_ServicePosition);
					}
				}

                // Runs even when the readiness checks were skipped; only sample entries are kept,
                // in their batch order.
                foreach (var batchPreflight in args.BatchPreflight.Entries)
                {
                    var prep = batchPreflight as ISamplePreflight;
                    if (prep != null)
                    {
                        samplePfs.Add(prep);
                    }
                }
                // Compares each sample with the next one; for samples A, B, C the pairs are A–B
                // and B–C, and B is checked when A prepares the next injection in the same
                // sequence.
                for (var i = 0; i < samplePfs.Count - 1; i++)
                {
                    var prep = samplePfs[i];
                    var nextPrep = samplePfs[i + 1];
                    if (InjectionsAreInSameSequence(prep, nextPrep) && MethodUtils.MethodContainsCommand(prep.RunContext.ProgramSteps, "PrepareNextInjection"))
                    {
                        CheckInjectionForUnspecifiedProperties(nextPrep);    
                    }
                }
            }
        }

        /// <summary>
        /// Takes the segment just before the last one in LocalUrl; for "x/seq1/7" the parent is
        /// "x/seq1" and the result is "seq1".
        /// </summary>
        private string GetSimpleSequenceName(ISamplePreflight injectionPreflight)
        {
            var index = injectionPreflight.LocalUrl.LastIndexOf('/');
            string parentUrl = injectionPreflight.LocalUrl.Substring(0, index);
            index = parentUrl.LastIndexOf('/');
            return parentUrl.Substring(index+1);
        }

        /// <summary>
        /// Two injections share a sequence when their LocalUrl parts before the last '/' match, for
        /// example "x/seq/1" and "x/seq/2"; a URL with no '/' after its first character gives
        /// false.
        /// </summary>
        private bool InjectionsAreInSameSequence(ISamplePreflight samplePreflight1, ISamplePreflight samplePreflight2)
        {
            var index1 = samplePreflight1.LocalUrl.LastIndexOf('/');
            var index2 = samplePreflight2.LocalUrl.LastIndexOf('/');
            if (index1 > 0 && index2 > 0)
            {   
                string parentUrl1 = samplePreflight1.LocalUrl.Substring(0, index1);
                string parentUrl2 = samplePreflight2.LocalUrl.Substring(0, index2);
                return parentUrl1.Equals(parentUrl2, StringComparison.InvariantCulture);
            }
            return false;
        }

        private void CheckInjectionForUnspecifiedProperties(ISamplePreflight injectionPreflight)
        {
            // Blank injections are skipped unless their program has the blank inject option.
            if (injectionPreflight.SampleType == SampleType.Blank
                && !MethodUtils.HasBlankInjectOption(((IBatchEntryPreflight) injectionPreflight).RunContext.ProgramSteps))
            {
                return;
            }

            List<String> messageProps;
            List<String> messageList = new List<string>();
            MethodUtils.UnspecifiedSamplingPropertyConsistency(((IBatchEntryPreflight) injectionPreflight).RunContext.ProgramSteps, out messageProps);
            foreach(var strMessage in messageProps)
            {
                string seqId = GetSimpleSequenceName(injectionPreflight);
                // Each message is prefixed with the injection number and the sequence name.
                messageList.Add(string.Format(AuditMessages.Error_InjectionInSequence_F, injectionPreflight.Number, seqId) + strMessage);
            }
            StateErrorMessagesInPreflightAuditTrail(messageList);
        }

        /// <summary>
        /// Null or empty lists write nothing; otherwise messages go out at Abort level with the
        /// same limit of 20 plus one summary message.
        /// </summary>
        private void StateErrorMessagesInPreflightAuditTrail(List<String> messageList)
        {
            if (messageList != null && messageList.Count > 0)
            {
                var counter = 0;
                foreach (var strMessage in messageList)
                {
                    var errorMessage = strMessage;
                    if (counter < 20)
                    {
                        DDKDevice.AuditMessage(AuditLevel.Abort, errorMessage);
                    }
                    else if (counter == 20)
                    {
                        DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_UDP_MoreErrors);
                    }
                    counter++;
                }
            }
        }

        #endregion

    }
}
