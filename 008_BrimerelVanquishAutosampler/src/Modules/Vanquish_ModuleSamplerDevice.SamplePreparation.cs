/*
 * Runs sample preparation for the running or the next injection of a sampler injection unit, and
 * handles the position and volume properties that feed it. A prep command checks the shared
 * m_SamplingPrepStatus and picks a position and volume. It then audits the start, starts
 * user-defined programs and queues a FinalInjValveSwitch package. Finally it hands a
 * SamplingInformation to OnSamplingThreadFunc on a background thread. That thread waits for
 * rack-transfer locks, user-defined programs, idle volume updates, barcode scans and rack
 * transfers, then sends Inject and blocks on m_injectHasReturned until
 * OnSamplePreparationStartCallback releases it. OnWaitingForValveSwitchingThreadFunc later acts on
 * the resulting status, either switching the valve (optionally in step with a pump stroke) or
 * aborting the sample.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Modules;
internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
{
	/// <summary>
	/// Prepares the entry after the running sample, with audits sent to the next injection's trail.
	/// Work goes ahead only when m_SamplingPrepStatus equals SamplePrepInitiated. Any other status
	/// audits a warning, or an error when it is SamplePrepErrorOccurred, and returns.
	/// </summary>
	private void m_cmd_PrepNextSample_OnCommand(CommandEventArgs args)
	{
		if (m_SamplingPrepStatus != Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepInitiated)
		{
			if (m_SamplingPrepStatus != Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred)
			{
				AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Warning, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warn_SamplePrepAlreadyRunning);
			}
			else
			{
				AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_ResetSamplePrep);
			}
			return;
		}
		if (m_currentSequencePf == null || m_currentSequencePf.Samples == null)
		{
			return;
		}
		// The next entry is RunningIndex + 1. With RunningIndex 4 and 5 samples, index 5 is past
		// the end, so prep is skipped as for the last sample. A null entry is skipped the same
		// way.
		if (m_currentSequencePf.RunningIndex + 1 >= m_currentSequencePf.Samples.Count || m_currentSequencePf.Samples[m_currentSequencePf.RunningIndex + 1] == null)
		{
			((ISymbol)m_DDKSamplerDevice).AuditMessage(AuditLevel.Normal, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SkipPrep_LastSample);
		}
		else if (m_currentSequencePf.Samples[m_currentSequencePf.RunningIndex + 1].SampleType == SampleType.BlankRun && !HasBlankInjectOption(((IBatchEntryPreflight)m_currentSequencePf.Samples[m_currentSequencePf.RunningIndex + 1])!.RunContext))
		{
			// Blank runs are skipped unless HasBlankInjectOption finds an inject option in their
			// run context. The command's name is formatted into the message.
			string message = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SkipPrep_BlankRun_F, ((ISymbol)args.Command).Name);
			AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Normal, message);
		}
		else if (m_bAbortAfterThisSampleRequested)
		{
			// A pending abort-after-this-sample request skips preparation of the next entry.
			AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Normal, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SkipPrep_AbortAfterThisRun);
		}
		else if (GetPositionAndVolumeForNextInjection(out int? pos2Inject, out double? volume2Inject))
		{
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepInitiated;
			// The position number is turned into its property string only for the audit text.
			string posString = ConvertPropertyIntValueToString(m_injectHandler.PositionProperty, pos2Inject!.Value);
			string strMessage = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SamplePreparationStarted_F, posString, volume2Inject!.Value);
			AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Normal, strMessage);
			// Only firmware that reports support gets SetInjectionState=0 with the next
			// injection's GUID in quotes, queued before the sampling parameters are updated.
			if (FirmwareSupportsSetInjectionState())
			{
				VanquishCommPackage commSetInjState = new VanquishCommPackage(string.Format("{0}SetInjectionState=0,\"{1}\"", m_internalUSBId, m_NextInjectionGuid), CommonCommandCallBack);
				m_CommLink.TaskSend(commSetInjState);
			}
			// If the overlap sampling parameters cannot be updated, the error is audited and
			// nothing more is started. m_SamplingPrepStatus keeps the value just set.
			if (!UpdateSamplingParamsForNextInjection())
			{
				AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_FailedToUpdateOverlapSamplingParameters);
				return;
			}
			// User-defined programs start before the sampling thread, which blocks on
			// m_gotUDPNotRunning and checks m_lastUDPRunSucceeded before it injects.
			ExecuteUserDefinedProgram(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next);
			UpdatePressureValue();
			// The valve package is sent with value 0 and carries UDP custom data holding
			// InjectionReference.Next for OnValveModeCommandCallback.
			VanquishCommPackage packageValve = new VanquishCommPackage(m_internalUSBId + "FinalInjValveSwitch", 0, OnValveModeCommandCallback);
			packageValve.CustomData = new VanquishCommPackageCustomDataUDP(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next);
			m_CommLink.TaskSend(packageValve);
			// Sampling runs on a background thread so this handler returns at once.
			// SamplingInformation carries the position, the volume and
			// OnSamplePreparationStartCallback, which handles the Inject reply.
			new Thread(OnSamplingThreadFunc)
			{
				IsBackground = true
			}.Start(new SamplingInformation(pos2Inject!.Value, volume2Inject!.Value, OnSamplePreparationStartCallback));
		}
		else
		{
			// Reached when GetPositionAndVolumeForNextInjection returns false.
			AuditMessageToCorrectInjectionAuditTrail(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next, AuditLevel.Warning, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warn_SkipPrep_InvalidPosition);
		}
	}

	/// <summary>
	/// During a ready check of a manual run, the prep-this-sample command is rejected with an
	/// Abort-level audit.
	/// </summary>
	private void m_cmd_PrepThisSample_OnPreflightCommand(CommandEventArgs args)
	{
		if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
		{
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_No_ManualPrepSample);
		}
	}

	/// <summary>
	/// Follows the next-sample flow for the running sample, with three differences: audits go
	/// straight to the sampler device, there is no SetInjectionState or overlap parameter update,
	/// and the valve package carries no custom data.
	/// </summary>
	private void m_cmd_PrepThisSample_OnCommand(CommandEventArgs args)
	{
		if (m_SamplingPrepStatus != Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepInitiated)
		{
			if (m_SamplingPrepStatus != Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warn_SamplePrepAlreadyRunning);
			}
			else
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_ResetSamplePrep);
			}
			return;
		}
		// Without a sequence or a running sample the command returns without any audit.
		if (m_currentSequencePf == null || m_currentSequencePf.RunningSample == null)
		{
			return;
		}
		if (m_currentSequencePf.RunningSample.SampleType == SampleType.BlankRun && !HasBlankInjectOption(((IBatchEntryPreflight)m_currentSequencePf.RunningSample).RunContext))
		{
			string message = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SkipPrep_BlankRun_F, ((ISymbol)args.Command).Name);
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Normal, message);
		}
		else if (GetPositionAndVolumeForThisInjection(out int? pos2Inject, out double? volume2Inject))
		{
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepInitiated;
			string posString = ConvertPropertyIntValueToString(m_injectHandler.PositionProperty, pos2Inject!.Value);
			string strMessage = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SamplePreparationStarted_F, posString, volume2Inject!.Value);
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Normal, strMessage);
			ExecuteUserDefinedProgram(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.This);
			UpdatePressureValue();
			VanquishCommPackage packageValve = new VanquishCommPackage(m_internalUSBId + "FinalInjValveSwitch", 0, OnValveModeCommandCallback);
			m_CommLink.TaskSend(packageValve);
			new Thread(OnSamplingThreadFunc)
			{
				IsBackground = true
			}.Start(new SamplingInformation(pos2Inject!.Value, volume2Inject!.Value, OnSamplePreparationStartCallback));
		}
		else
		{
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warn_SkipPrep_InvalidPosition);
		}
	}

	/// <summary>
	/// Does nothing unless the driver exposes a UserDefinedProgramsModule. For Next, the programs
	/// must first be prepared from the current sequence; if that fails, an Abort-level download
	/// error is audited and no thread starts. For This, the execute thread starts with no prepare
	/// step.
	/// </summary>
	private void ExecuteUserDefinedProgram(Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference injectionReference)
	{
		if (m_DriverInfo == null || m_DriverInfo.Main == null || m_DriverInfo.Main.UserDefinedProgramsModule == null) {
			return;
		}
		if (injectionReference == Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.Next) {
			if (m_DriverInfo.Main.UserDefinedProgramsModule.PrepareUdpForNextInjection(m_currentSequencePf)) {
				m_DriverInfo.Main.UserDefinedProgramsModule.StartUdpExecuteThread(injectionReference);
				return;
			}
			AuditMessageToCorrectInjectionAuditTrail(injectionReference, AuditLevel.Abort, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_DownloadingUdpFailed);
		}
		else if (injectionReference == Brimerel.Vanquish.Autosampler.Helper_Classes.InjectionReference.This) {
			m_DriverInfo.Main.UserDefinedProgramsModule.StartUdpExecuteThread(injectionReference);
		}
	}

	/// <summary>
	/// Thread body that waits for preparation to end and then acts on m_SamplingPrepStatus. The
	/// argument is only used as a bool, where true asks for stroke synchronisation. Exceptions go
	/// to DumpException instead of leaving the thread.
	/// </summary>
	private void OnWaitingForValveSwitchingThreadFunc(object samplingInfo)
	{
		try
		{
			// Clears the flag that StopWaitingForValveSwitchingThread sets, before the wait
			// begins.
			m_bTriggerWaitSwitchingValveAbort = false;
			WaitingForSamplePrepFinished();
			switch (m_SamplingPrepStatus)
			{
				case Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.WaitingForInjectTime:
				case Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepFinished:
					{
						// Stroke sync applies only when the argument is a boxed true and a
						// non-virtual pump stroke port exists. Otherwise the valve switches at
						// once.
						if (samplingInfo is bool flag && flag && m_pumpStrokeSyncPort != null && !m_pumpStrokeSyncPort.IsVirtualMode())
						{
							if (m_pumpStrokeSyncPort.IsReady(out int _, out string messageSK))
							{
								m_bStrokeSyncErrorOccured = false;
								// The flags are reset before StartSyncCycle. The loop polls every
								// 10 ms and ends only when other code clears
								// m_bWaitingForStrokeSync or sets m_bStrokeSyncErrorOccured.
								// Whenever m_bMissedStrokeSync is raised, a new cycle is started.
								m_bWaitingForStrokeSync = true;
								m_bMissedStrokeSync = false;
								m_pumpStrokeSyncPort.StartSyncCycle();
								while (m_bWaitingForStrokeSync && !m_bStrokeSyncErrorOccured)
								{
									if (m_bMissedStrokeSync)
									{
										m_DDKSamplerDevice.AuditMessage(unchecked((AuditLevel)(-64)), "Start another sync cycle");
										m_pumpStrokeSyncPort.StartSyncCycle();
										m_bMissedStrokeSync = false;
									}
									Thread.Sleep(10);
								}
								// After a sync error the valve is left as it is.
								if (!m_bStrokeSyncErrorOccured)
								{
									SwitchValveToInject();
								}
							}
							else
							{
								// A port that is not ready audits an Abort with its driver name
								// and message, and the valve is not switched.
								string message = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_StrokePortNotReady_F, m_pumpStrokeSyncPort.DriverName, messageSK);
								m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, message);
							}
						}
						else
						{
							SwitchValveToInject();
						}
						break;
					}
				// Error statuses abort the sample with a matching message. Any status not listed
				// falls through with no action.
				case Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred:
					m_DDKSamplerDevice.AbortSample(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_SamplePreparationFailed);
					break;
				case Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.MissingVialErrorOccurred:
					m_DDKSamplerDevice.AbortSample(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_AbortSampleMissingVial);
					break;
			}
		}
		catch (Exception ex)
		{
			m_DriverInfo.DumpException(((ISymbol)m_DDKSamplerDevice).Name, ex);
		}
	}

	/// <summary>
	/// Sets m_bTriggerWaitSwitchingValveAbort, then polls up to 10 times at 100 ms (about one
	/// second) for the thread to exit before calling Abort. Any exception from Abort is swallowed.
	/// The field is cleared in every case, even when no thread existed.
	/// </summary>
	private void StopWaitingForValveSwitchingThread()
	{
		if (m_samplingAfterPrepThread != null && m_samplingAfterPrepThread.IsAlive)
		{
			m_bTriggerWaitSwitchingValveAbort = true;
			for (int i = 10; i > 0 && m_samplingAfterPrepThread.IsAlive; i--)
			{
				Thread.Sleep(100);
			}
			try
			{
				if (m_samplingAfterPrepThread.IsAlive)
				{
					m_samplingAfterPrepThread.Abort();
				}
			}
			catch
			{
			}
		}
		m_samplingAfterPrepThread = null;
	}

	/// <summary>
	/// When the charger is enabled, requests a rack transfer for the position by its named-value
	/// name and zero-based unit index (unit number minus one). chargerTray stays null otherwise.
	/// The result is used only for charger positions.
	/// </summary>
	private void ClarifyRackTransferActions(int pos2Inject, out Brimerel.Vanquish.Autosampler.Helper_Classes.TrayColorIndex? chargerTray)
	{
		chargerTray = null;
		if (!m_DriverInfo.Cfg.ChargerEnabled)
		{
			return;
		}
		int? chargerHotelPosition = m_trayCfg.ChargerHotelPosition(pos2Inject);
		string positionName = m_injectHandler.PositionProperty.DataType.NamedValues.Find(pos2Inject).Name;
		RackTransferResult requestPositionResult = m_DriverInfo.Main.RackTransfers.PendingMovementCalculator.RequestPosition(m_injectionUnitNumber - 1, positionName);
		if (m_trayCfg.IsChargerPosition(pos2Inject))
		{
			if (requestPositionResult.Success)
			{
				// The hotel position is one-based, so slot 3 marks reserved index 2 with the
				// transfer's tray colour.
				if (chargerHotelPosition.HasValue)
				{
					m_trayCfg.SetReservedTrayType(chargerHotelPosition.Value - 1, requestPositionResult.RackTransferInfo.TrayColor);
				}
				m_trayCfg.ChargerRackTranferUpdateCompleteCallback(requestPositionResult.RackTransferInfo.TrayZeroBasedIdx, chargerHotelPosition);
				chargerTray = requestPositionResult.RackTransferInfo.TrayColor;
				return;
			}
			// A failed request audits an Abort listing the reserved racks and clears
			// m_bSamplingThreadRunning.
			m_DDKMainDevice.AuditMessage(AuditLevel.Abort, string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_Charger_Rack_Transfer, Brimerel.Vanquish.Autosampler.Helper_Classes.LocalizedTrayName.GetReservedList(m_trayCfg.NoOfReservedRacks)));
			m_bSamplingThreadRunning = false;
		}
	}

	/// <summary>
	/// Thread body started by both prep commands. It polls every 10 ms while the unit is locked for
	/// an external rack transfer, then marks itself running and blocks on m_gotUDPNotRunning. If
	/// the last user-defined program failed, it skips injecting but still reports SamplingDone when
	/// the charger is enabled.
	/// </summary>
	private void OnSamplingThreadFunc(object samplingInfo)
	{
		try
		{
			// The do-while sleeps at least 10 ms even when the unit is not locked.
			do
			{
				Thread.Sleep(10);
			}
			while (m_bUnitLockedForExternalRackTransfer);
			m_bSamplingThreadRunning = true;
			m_abortErrorPingForSamplingThread = false;
			m_gotUDPNotRunning.WaitOne();
			if (m_lastUDPRunSucceeded.HasValue && !m_lastUDPRunSucceeded.Value)
			{
				m_bSamplingThreadRunning = false;
				if (m_DriverInfo.Cfg.ChargerEnabled)
				{
					m_DriverInfo.Main.RackTransfers.PendingMovementCalculator.SamplingDone(m_injectionUnitNumber - 1);
				}
			}
			else if (samplingInfo is SamplingInformation samplingInformation)
			{
				// Waits for an idle volume update to finish, unless the abort flag is already set.
				while (!m_abortErrorPingForSamplingThread && m_bIdleVolumeUpdateRunning)
				{
					Thread.Sleep(10);
				}
				if (m_DriverInfo.Main.LeftDoorOpen)
				{
					m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Warn_SamplingDelayed_DoorOpen);
				}
				// With no position in SamplingInformation, the thread falls back to
				// m_pendingPosition from UpdatePositionValue. If that is also null, .Value throws
				// and the catch below handles it.
				int posToUse = (samplingInformation.Position.HasValue ? samplingInformation.Position.Value : m_pendingPosition.Value);
				// When a charger transfer is in progress and WaitForTransferCompleted returns
				// false, sampling is aborted. SamplingDone is not reported on this path.
				if (m_DriverInfo.Cfg.ChargerEnabled && m_DriverInfo.Main.Charger.TransferInProgress && !m_DriverInfo.Main.Charger.WaitForTransferCompleted())
				{
					m_DDKMainDevice.AuditMessage(AuditLevel.Abort, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_CantStart_Sampling_RackTransferPending);
					m_bSamplingThreadRunning = false;
				}
				else
				{
					WaitingForBarcodeScanFinished();
					Brimerel.Vanquish.Autosampler.Helper_Classes.TrayColorIndex? chargerTray = null;
					// The chargerTray returned here selects the tray for the firmware position
					// conversion below.
					EnsureRackTransfersCompleted(posToUse, out chargerTray);
					if (!m_abortErrorPingForSamplingThread)
					{
						// The event is reset before Inject is sent so that only this Inject's
						// reply can release the wait. The callback sets it on OK and on errors,
						// but not on BUSY.
						m_injectHasReturned.Reset();
						m_bSamplingRunning = true;
						if (samplingInformation.Position.HasValue && samplingInformation.Volume.HasValue)
						{
							int pos2Inject = m_trayCfg.CMPos2FirmwarePos(samplingInformation.Position.Value, chargerTray);
							// Volume is scaled by 1000 to an integer, so 2.5 becomes 2500.
							// Convert.ToInt32 rounds to nearest, with ties going to even.
							int volume2Inject = Convert.ToInt32(samplingInformation.Volume.Value * 1000.0);
							VanquishCommPackage commInject = new VanquishCommPackage($"{m_internalUSBId}Inject={pos2Inject:d},{volume2Inject:d}", samplingInformation.CallbackFunc);
							m_CommLink.TaskSend(commInject);
							// Waits up to 2,500,000 ms (about 41.7 minutes). On timeout,
							// AbortModalCommand is sent and the abort flag is set.
							if (!m_injectHasReturned.WaitOne(2500000))
							{
								VanquishCommPackage commAbortSampling = new VanquishCommPackage(m_internalUSBId + "AbortModalCommand", OnAbortSamplingCallback);
								m_CommLink.TaskSend(commAbortSampling);
								m_abortErrorPingForSamplingThread = true;
							}
						}
						else
						{
							// Without both position and volume, a bare Inject with no parameters
							// is sent.
							VanquishCommPackage commInject2 = new VanquishCommPackage(m_internalUSBId + "Inject", samplingInformation.CallbackFunc);
							m_CommLink.TaskSend(commInject2);
							if (!m_injectHasReturned.WaitOne(2500000))
							{
								VanquishCommPackage commAbortSampling2 = new VanquishCommPackage(m_internalUSBId + "AbortModalCommand", OnAbortSamplingCallback);
								m_CommLink.TaskSend(commAbortSampling2);
								m_abortErrorPingForSamplingThread = true;
							}
						}
						m_bSamplingRunning = false;
					}
					if (m_DriverInfo.Cfg.ChargerEnabled)
					{
						m_DriverInfo.Main.RackTransfers.PendingMovementCalculator.SamplingDone(m_injectionUnitNumber - 1);
					}
				}
			}
			m_bSamplingThreadRunning = false;
		}
		catch (Exception ex)
		{
			// The message and stack trace are audited, then an Abort-level fatal error, and the
			// running flag is cleared.
			m_DDKSamplerDevice.AuditMessage(unchecked((AuditLevel)(-64)), ex.Message);
			m_DDKSamplerDevice.AuditMessage(unchecked((AuditLevel)(-64)), ex.StackTrace);
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_SamplingFatalError);
			m_bSamplingThreadRunning = false;
		}
	}
	/// <summary>
	/// The charger's one-based sampler index becomes zero-based, and the tray update callback runs
	/// with no hotel position.
	/// </summary>
	private void Charger_OnRackTransferBack(object sender, TransferRackEventArgs e) {
		int indexInSampler = (int)e.TransferInformation.IndexInSampler - 1;
		m_trayCfg.ChargerRackTranferUpdateCompleteCallback(indexInSampler, null);
	}

	/// <summary>
	/// Reply handler for Inject. OK moves the status to WaitingForInjectTime and releases the
	/// sampling thread. BUSY records SamplePrepRunning and leaves the thread waiting for a later
	/// reply. Any other result is parsed into an error number, text and audit level.
	/// </summary>
	private void OnSamplePreparationStartCallback(VanquishCommPackage cmd)
	{
		HandleBusyCommands(cmd, "SamplePrep");
		if (cmd.Result == ECommunicationResults.CR_OK)
		{
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.WaitingForInjectTime;
			m_injectHasReturned.Set();
			return;
		}
		if (cmd.Result == ECommunicationResults.CR_BUSY)
		{
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepRunning;
			return;
		}
		int iErrorNmbr = 0;
		string errorText = null;
		AuditLevel iAuditLevel = AuditLevel.Normal;
		ParseErrorMessage.GetErrorMessageInfo(cmd.Response, out iErrorNmbr, out errorText, out iAuditLevel);
		switch (iAuditLevel)
		{
		case AuditLevel.Error:
			// Only an Error-level reply numbered 5015 takes the missing-vial path, which sends a
			// Cleanup handled by OnMissingVialCleanup and leaves the status unchanged here. Every
			// other level or number sets SamplePrepErrorOccurred and runs the automatic cleanup.
			if (iErrorNmbr == 5015)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_MissingVialDetected);
				VanquishCommPackage commCleanup = new VanquishCommPackage(m_internalUSBId + "Cleanup", OnMissingVialCleanup);
				m_CommLink.TaskSend(commCleanup);
			}
			else
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_PrepCommandFailed);
				m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred;
				OnAutomaticCleanupAfterDraw();
			}
			break;
		case AuditLevel.Warning:
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_PrepCommandFailed);
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred;
			OnAutomaticCleanupAfterDraw();
			break;
		default:
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_PrepCommandFailed);
			m_SamplingPrepStatus = Brimerel.Vanquish.Autosampler.Modules.SamplePreparationStatus.SamplePrepErrorOccurred;
			OnAutomaticCleanupAfterDraw();
			break;
		}
		// Releases the sampling thread after every non-OK, non-BUSY reply.
		m_injectHasReturned.Set();
	}

	/// <summary>
	/// Valid volumes are sent scaled by 1000 (10.0 becomes 10000), and OnSetVolumeCallback writes
	/// back the firmware's answer. An invalid volume sends nothing; the property is updated to null
	/// and then back to its previous value.
	/// </summary>
	private void VolumeProperty_OnSetProperty(SetPropertyEventArgs args)
	{
		if (args is SetDoublePropertyEventArgs doublePropertyEventArgs && doublePropertyEventArgs.NewValue.HasValue)
		{
			if (IsValidVolume(doublePropertyEventArgs.NewValue.Value))
			{
				int volumeValue = Convert.ToInt32(doublePropertyEventArgs.NewValue!.Value * 1000.0);
				VanquishCommPackage commSetVolume = new VanquishCommPackage(m_internalUSBId + "Volume", volumeValue, OnSetVolumeCallback);
				m_CommLink.TaskSend(commSetVolume);
				return;
			}
			double? oldVolume = m_injectHandler.VolumeProperty.Value;
			m_injectHandler.VolumeProperty.Update(null);
			m_injectHandler.VolumeProperty.Update(oldVolume);
		}
	}

	private void OnSetVolumeCallback(VanquishCommPackage cmd)
	{
		if (cmd.Result == ECommunicationResults.CR_OK)
		{
			// The echoed integer is divided by 1000, so 2500 becomes 2.5. A reply without an
			// integer leaves the property unchanged.
			int? newVolume = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
			if (newVolume.HasValue)
			{
				m_injectHandler.VolumeProperty.Update(Convert.ToDouble((double)newVolume!.Value / 1000.0));
			}
		}
		else
		{
			IssuePropertyError(cmd, ((ISymbol)m_injectHandler.VolumeProperty).Name);
		}
	}

	/// <summary>
	/// A set with no run context only stores the value in m_posFromInjectTableUpdate. With a run
	/// context, the position is checked and sent at once.
	/// </summary>
	private void PositionProperty_OnSetProperty(SetPropertyEventArgs args)
	{
		if (args is SetIntPropertyEventArgs setIntPropertyEventArgs)
		{
			if (args!.RunContext is null)
			{
				m_posFromInjectTableUpdate = setIntPropertyEventArgs.NewValue;
			}
			else
			{
				UpdatePositionValue(setIntPropertyEventArgs.NewValue);
			}
		}
	}

	/// <summary>
	/// Null positions are ignored. An unusable position audits an Abort and rewrites the property
	/// to its previous value through a null update.
	/// </summary>
	private void UpdatePositionValue(int? newPosValue)
	{
		if (!newPosValue.HasValue)
		{
			return;
		}
		m_bValidPositionCheckAtSampleStart = false;
		if (!m_trayCfg.InjectPossibleFromThisPosition(newPosValue!.Value, m_DDKSamplerDevice, true))
		{
			m_DDKSamplerDevice.AuditMessage(AuditLevel.Abort, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_AbortSequence_VialPositionNotAvailable);
			int? posBeforeUpdate = m_injectHandler.PositionProperty.Value;
			m_injectHandler.PositionProperty.Update(null);
			m_injectHandler.PositionProperty.Update(posBeforeUpdate);
			return;
		}
		// Charger positions update the property now; other positions wait for
		// OnSetPositionCallback.
		if (m_DriverInfo.Cfg.ChargerEnabled && m_trayCfg.IsChargerPosition(newPosValue.Value))
		{
			m_injectHandler.PositionProperty.Update(newPosValue);
		}
		m_pendingPosition = newPosValue;
		((ISymbol)m_DDKSamplerDevice).AuditMessage(unchecked((AuditLevel)(-64)), $"OnSetProperty: Updated pending position: {newPosValue.Value:d}");
		// CMPos2FirmwarePos yields 0 for a position it cannot map, which raises an invalid
		// position error instead of sending a package. The requested value travels in CustomData
		// to the callback.
		int posNumber = m_trayCfg.CMPos2FirmwarePos(newPosValue!.Value);
		if (posNumber != 0)
		{
			VanquishCommPackage commSetPosition = new VanquishCommPackage(m_internalUSBId + "Position", posNumber, OnSetPositionCallback);
			commSetPosition.CustomData = newPosValue;
			m_CommLink.TaskSend(commSetPosition);
		}
		else
		{
			IssueInvalidPositionError(newPosValue!.Value);
		}
	}

	/// <summary>
	/// On OK, a firmware number that maps back to a positive position writes the requested value
	/// from CustomData, after a null update. A number that does not map is accepted only with the
	/// charger enabled and the first character of its name in m_TraysForChargerUsage; otherwise an
	/// unknown-position error is audited.
	/// </summary>
	private void OnSetPositionCallback(VanquishCommPackage cmd)
	{
		if (cmd.Result == ECommunicationResults.CR_OK)
		{
			int? newPosNumber = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
			if (newPosNumber.HasValue)
			{
				if (m_trayCfg.FirmwarePos2CMPos(newPosNumber!.Value) > 0)
				{
					int value = (int)cmd.CustomData;
					m_injectHandler.PositionProperty.Update(null);
					m_injectHandler.PositionProperty.Update(value);
				}
				else
				{
					string position = m_trayCfg.FirmwarePos2CMPositionName(newPosNumber!.Value);
					if (!m_DriverInfo.Cfg.ChargerEnabled || !m_TraysForChargerUsage.Contains(position.Substring(0, 1)))
					{
						m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_Position_Unknown, position));
					}
					else
					{
						int value2 = (int)cmd.CustomData;
						m_injectHandler.PositionProperty.Update(value2);
					}
				}
			}
		}
		else
		{
			IssuePropertyError(cmd, ((ISymbol)m_injectHandler.PositionProperty).Name);
		}
	}

	/// <summary>
	/// Runs the volume check during preflight. Its result is not used here.
	/// </summary>
	private void VolumeProperty_OnPreflightSetProperty(SetPropertyEventArgs args)
	{
		if (args is SetDoublePropertyEventArgs setDoublePropertyEventArgs && setDoublePropertyEventArgs.NewValue.HasValue)
		{
			IsValidVolume(setDoublePropertyEventArgs.NewValue!.Value);
		}
	}

	private void PositionProperty_OnPreflightSetProperty(SetPropertyEventArgs args)
	{
		if (args is SetIntPropertyEventArgs setIntPropertyEventArgs && setIntPropertyEventArgs.NewValue.HasValue)
		{
			// All trays are shown as firmware positions only for a ready check outside a sample. A
			// position that maps to 0 raises the invalid position error.
			bool showAllTraysAsFirmwarePos = args!.RunContext.IsReadyCheck && !args.RunContext.IsSample;
			m_trayCfg.InjectPossibleFromThisPosition(setIntPropertyEventArgs.NewValue!.Value, m_DDKSamplerDevice, showAllTraysAsFirmwarePos);
			if (m_trayCfg.CMPos2FirmwarePos(setIntPropertyEventArgs.NewValue!.Value) == 0)
			{
				IssueInvalidPositionError(setIntPropertyEventArgs.NewValue!.Value);
			}
		}
	}
}
