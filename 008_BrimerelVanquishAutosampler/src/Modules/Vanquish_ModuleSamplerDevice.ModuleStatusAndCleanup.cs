/*
 * Runs the sampler injection unit's connection lifecycle, its ready-for-inject check, the routing
 * of firmware status packages, and its abort, cleanup and valve commands. Connect resets the
 * per-session flags and sends setup packages that depend on the firmware version, and Disconnect
 * reports the unit not ready. Commands and background actions send packages through
 * m_CommLink.TaskSend, and the callbacks later clear the matching flags and move
 * m_SamplingPrepStatus. ReadyForInject reads those flags and the busy-task counter, and it updates
 * the not-ready causes property with the reasons it finds.
 */
using System.Collections.Generic;
using System.Text;
using System.Timers;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Modules;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System;

namespace Brimerel.Vanquish.Autosampler.Modules
{
	internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
	{
		/// <summary>
		/// Clears every runtime flag and the busy counter, so state left from an earlier session
		/// cannot keep the unit busy or not ready. Setup packages are queued and their replies come
		/// back through callbacks, so this method always returns true whether or not they succeed.
		/// </summary>
		public bool Connect()
		{
			m_DDKSamplerDevice.TerminationTimeout = 600;
			m_prop_TrayDescription.Update(m_trayCfg.TrayDescription);
			m_getPressureValueTimer.Enabled = true;
			m_bIsConnected = true;
			m_noBusyTasks = 0;
			// Starts the pending position from the position the inject handler already shows.
			m_pendingPosition = m_injectHandler.PositionProperty.Value;
			m_bCleanupRunning = false;
			m_bIdleVolumeUpdateRunning = false;
			m_bIdleVolumeUpdateReady = true;
			m_bAutomaticCleanupRunning = false;
			m_lastReadyUpdate = DateTime.Now;
			m_bValveSwitching = false;
			// Leaves the UDP wait handle signalled, so nothing waits on a UDP run at connect time;
			// the UDPRunning setter resets it later.
			m_gotUDPNotRunning.Set();
			bool enabled = ((ConfigurationParser)m_DriverInfo.Cfg).RelayEnabled("sampler_relay_2");
			// Unit 2 reads its configured response mode, default 1. The property shows 2 while the
			// "sampler_relay_2" relay is enabled, but the channel package always carries the
			// configured value. For example, with a configured 3 and the relay enabled, the
			// property shows 2 and the firmware is sent 3.
			if (m_injectionUnitNumber == 2)
			{
				int num = ((ConfigurationParser)m_DriverInfo.Cfg).IntDeviceParameter(m_cfgDeviceName, "InjectResponseMode", 1);
				m_prop_InjectResponseLink.Update((!enabled) ? num : 2);
				VanquishCommPackage package = new VanquishCommPackage("Sampler2.RelayChannel", num, OnSetInjectResponseLink);
				m_CommLink.TaskSend(package);
			}
			else
			{
				// Other units have no configured mode, so the property is just 1 or, with the
				// relay enabled, 2.
				m_prop_InjectResponseLink.Update((!enabled) ? 1 : 2);
			}
			if (m_DriverInfo.Main.IsFirmwareNewerOrEqual(1, 19))
			{
				// The injection sync id is the instrument map only when more than one injection
				// unit is configured, otherwise 0.
				int initialValue = ((m_DriverInfo.Cfg.NumberOfInjectionUnits > 1) ? Convert.ToInt32(m_DDKSamplerDevice.InstrumentMap) : 0);
				VanquishCommPackage package2 = new VanquishCommPackage(m_internalUSBId + "LinkID.Tx.InjSync", initialValue, OnSetInstrumentID);
				m_CommLink.TaskSend(package2);
			}
			if (m_DriverInfo.Main.IsFirmwareNewerOrEqual(1, 20))
			{
				// Without HPG sync support the setting is sent disabled. With support, the nominal
				// value is true only when the property holds exactly 1, and a null property counts
				// as false.
				if (!m_bSupportHPGSync)
				{
					SendHPGStrokeSyncSetting(0, true);
					m_bNominalHPGSyncVal = false;
				}
				else
				{
					m_bNominalHPGSyncVal = m_prop_HPGSyncWithPump.Property.Value.HasValue && m_prop_HPGSyncWithPump.Property.Value == 1;
					VanquishCommPackage package3 = new VanquishCommPackage(m_internalUSBId + "LinkID.StrokeSync", 1, OnSetStrokeLinkIDCallback);
					m_CommLink.TaskSend(package3);
				}
			}
			else
			{
				// Firmware older than 1.20 never gets stroke sync, so the nominal value is forced
				// to false.
				m_bNominalHPGSyncVal = false;
			}
			m_prop_Fluidics.Update(GetFluidicDescription(isCheckForLength: false));
			return true;
		}

		public bool Disconnect()
		{
			// Stops the pressure polling timer and clears busy tasks, so a later Connect starts
			// from a count of zero.
			m_getPressureValueTimer.Enabled = false;
			m_bIsConnected = false;
			m_noBusyTasks = 0;
			m_prop_Ready.Update(0);
			m_prop_NotReadyCauses.Update("Disonnected");
			m_lastReadyUpdate = DateTime.Now;
			return true;
		}

		/// <summary>
		/// Combines local status, the busy-task count, the main module, the idle-volume flag and
		/// the submodules into one result. It also rebuilds the not-ready text and writes it back
		/// only when it changed.
		/// </summary>
		public bool ReadyForInject()
		{
			StringBuilder stringBuilder = new StringBuilder();
			bool b = m_samplerStatus.ReadyForInject() && m_noBusyTasks == 0;
			if (m_noBusyTasks > 0)
			{
				stringBuilder.Append("BUSY [");
				stringBuilder.Append(BusyReasons);
				stringBuilder.Append("]");
			}
			// These checks are ANDed in, so one false input makes the unit not ready even if the
			// sampler status says otherwise.
			b &= m_DriverInfo.Main.ReadyForInject;
			b &= m_bIdleVolumeUpdateReady;
			// The pending-idle-volume reason is added only when nothing is busy, so a busy list is
			// not cluttered with it.
			if (m_noBusyTasks == 0 && !m_bIdleVolumeUpdateReady)
			{
				stringBuilder.Append(" | IdleVolume Setting Pending");
			}
			// Submodules are asked only when everything else is already ready, which avoids their
			// checks when the answer is already false.
			if (b)
			{
				foreach (IVanquish_Module subModule in m_subModules)
				{
					b &= subModule.ReadyForInject();
				}
			}
			// Causes are gathered from every submodule, including ones never asked above because
			// an earlier check failed.
			if (!b)
			{
				string notReadyCause = m_DriverInfo.Main.NotReadyCause;
				if (!string.IsNullOrEmpty(notReadyCause))
				{
					stringBuilder.Append(" | " + notReadyCause);
				}
				foreach (IVanquish_Module subModule2 in m_subModules)
				{
					IVanquish_ModReadyCause vanquish_ModReadyCause = subModule2 as IVanquish_ModReadyCause;
					if (vanquish_ModReadyCause != null)
					{
						string notReadyCause2 = vanquish_ModReadyCause.NotReadyCause;
						if (!string.IsNullOrEmpty(notReadyCause2))
						{
							stringBuilder.Append(" | " + notReadyCause2);
						}
					}
					VanquishModule_LockingSupport vanquishModule_LockingSupport = subModule2 as VanquishModule_LockingSupport;
					// The locked cause is added for each locking submodule that is not ready,
					// unless the main cause already contains it. With several such submodules the
					// text can repeat.
					if (vanquishModule_LockingSupport != null && !vanquishModule_LockingSupport.ReadyForInject() && (string.IsNullOrEmpty(notReadyCause) || !notReadyCause.Contains(Brimerel.Vanquish.Autosampler.Properties.Resources.NotReadyCauseLocked)))
					{
						stringBuilder.Append(" | " + Brimerel.Vanquish.Autosampler.Properties.Resources.NotReadyCauseLocked);
					}
				}
			}
			string text = stringBuilder.ToString();
			char[] trimChars = new char[2] { '|', ' ' };
			// Strips the leading separator left by the " | " prefixes. For example, " | IdleVolume
			// Setting Pending | X" becomes "IdleVolume Setting Pending | X".
			text = text.TrimStart(trimChars);
			if (string.Compare(text, m_prop_NotReadyCauses.Value) != 0)
			{
				m_prop_NotReadyCauses.Update(text);
			}
			return b;
		}

		public string ModuleName()
		{
			return ((ConfigurationParser)m_DriverInfo.Cfg).GetDeviceName(m_cfgDeviceName);
		}

		public IDevice DDKDevice => m_DDKSamplerDevice;

		/// <summary>
		/// Routes one status package. Volume, position, shake cycles and shake amplitude return
		/// early, so for them the queued properties, the ready update and the wash-speed check are
		/// skipped. IdleVol falls through to everything below.
		/// </summary>
		public void OnStatusChange(VanquishCommPackage package)
		{
			if (package.IsStatusFromProperty(m_internalUSBId + "Volume"))
			{
				// The firmware reports volume in thousandths, so 2500 becomes 2.5.
				double? value = Convert.ToDouble(VanquishUtilities.GetIntParameterFromResponse(package.Response)) / 1000.0;
				m_injectHandler.VolumeProperty.Update(value);
				return;
			}
			else if (package.IsStatusFromProperty(m_internalUSBId + "Position"))
			{
				int? intParameterFromResponse = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				int? num = (intParameterFromResponse.HasValue ? new int?(m_trayCfg.FirmwarePos2CMPos(intParameterFromResponse.Value)) : ((int?)null));
				// Only positive converted positions are applied, so a conversion giving zero or
				// less leaves the last position in place.
				if (num.HasValue && num.Value > 0)
				{
					m_injectHandler.PositionProperty.Update(num);
				}
				return;
			}
			else if (package.IsStatusFromProperty(m_internalUSBId + "InjectShakeCycles"))
			{
				int? intParameterFromResponse2 = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				if (intParameterFromResponse2.HasValue)
				{
					m_prop_TrayShakeCycles.Update(intParameterFromResponse2);
				}
				return;
			}
			else if (package.IsStatusFromProperty(m_internalUSBId + "InjectShakeAmpl"))
			{
				int? intParameterFromResponse3 = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				if (intParameterFromResponse3.HasValue)
				{
					m_prop_TrayShakeAmplitude.Update(intParameterFromResponse3);
				}
				return;
			}
			else if (package.IsStatusFromProperty(m_internalUSBId + "IdleVol"))
			{
				int? intParameterFromResponse4 = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				if (intParameterFromResponse4.HasValue)
				{
					double value2 = Convert.ToDouble(intParameterFromResponse4.Value) / 1000.0;
					m_prop_IdleVolume.Update(value2);
				}
				else
				{
					// A response without an integer clears the idle volume instead of leaving the
					// old value.
					m_prop_IdleVolume.Update(null);
				}
			}
			if (package.IsStatusFromProperty(m_internalUSBId + "DefaultIdleVol"))
			{
				int? intParameterFromResponse5 = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				if (intParameterFromResponse5.HasValue)
				{
					double value3 = Convert.ToDouble(intParameterFromResponse5.Value) / 1000.0;
					m_prop_DefaultIdleVolumeFirmware.Update(value3);
				}
				else
				{
					m_prop_DefaultIdleVolumeFirmware.Update(null);
				}
			}
			// Only the first queued property whose symbol matches is updated.
			foreach (IVanquish_Property property in m_PropertyQueue)
			{
				if (package.IsStatusFromProperty(property.InternalSymbolName))
				{
					property.UpdateParameter(package);
					break;
				}
			}
			// Runs for every status that did not return early above, so readiness follows each of
			// those updates.
			UpdateReadyProperty(false);
			CheckWashSpeedProperties(package);
		}

		public void OnRevoked(IPort_User port)
		{
			// Drops the stroke sync port reference, so HasPumpStrokeSyncPort turns false.
			if (HasPumpStrokeSyncPort)
			{
				m_pumpStrokeSyncPort = null;
			}
		}

		public IEnumerable<IVanquish_Module> ChildModules => m_subModules;

		public Vanquish_ModuleSamplerStatus SamplerStatus => m_samplerStatus;

		private bool HasPumpStrokeSyncPort => m_pumpStrokeSyncPort != null;

		public bool SequenceRunning
		{
			get
			{
				// Reads the current sequence under m_spfSyncObject. Any exception is swallowed and
				// counts as no sequence running.
				Monitor.Enter(m_spfSyncObject);
				try
				{
					return m_currentSequencePf != null;
				}
				catch
				{
				}
				finally
				{
					Monitor.Exit(m_spfSyncObject);
				}
				return false;
			}
		}

		public bool ValveSwitching => m_bValveSwitching;

		public InstrumentID Instrument => (InstrumentID)m_DDKSamplerDevice.InstrumentMap;

		internal Vanquish_PropertyInt SampleHeight => m_prop_SampleHeight;

		internal ICommand InjectCommand => m_injectHandler.InjectCommand;

		public ITypeDouble TypeSampleVolume
		{
			get
			{
				IProperty volumeProperty = m_injectHandler.VolumeProperty;
				return (ITypeDouble)(volumeProperty.ValueType as ITypeDouble);
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "Removing vars makes it more difficult to understand the logic.")]
		public ITypeInt TypeSamplePosition(PositionGenerationType ePositionGenerationType)
		{
			// The range starts at -1 (Wash), or at -2 when UDP draw also allows Air. Waste (0) is
			// named only for automatic generation, and the tray configuration then adds its own
			// positions.
			int minValue = -1;
			if (PositionGenerationType.UdpDraw == ePositionGenerationType)
			{
				minValue = -2;
			}
			ITypeInt typeInt = m_DriverInfo.DDK.CreateInt(minValue, 10000);
			if (PositionGenerationType.UdpDraw == ePositionGenerationType)
			{
				typeInt.AddNamedValue("Air", -2);
			}
			typeInt.AddNamedValue("Wash", -1);
			if (ePositionGenerationType == PositionGenerationType.AutomaticGeneration)
			{
				typeInt.AddNamedValue("Waste", 0);
			}
			m_trayCfg.SetTrayEnumeration(typeInt);
			return typeInt;
		}

		public bool UDPSuccess
		{
			set
			{
				m_lastUDPRunSucceeded = value;
			}
		}

		public bool UDPRunning
		{
			set
			{
				// Resetting the event while a UDP run is active makes anyone waiting on
				// m_gotUDPNotRunning block until false is set.
				if (value)
				{
					m_gotUDPNotRunning.Reset();
				}
				else
				{
					m_gotUDPNotRunning.Set();
				}
			}
		}

		public SamplePreparationStatus SamplePreparationStatus => m_SamplingPrepStatus;

		public void InitiatePressureUpdate()
		{
			UpdatePressureValue();
		}

		/// <summary>
		/// The charger tray found by ClarifyRackTransferActions goes into the firmware position
		/// conversion. The original position rides along as CustomData for OnSetPositionCallback.
		/// </summary>
		public void EnsureRackTransfersCompleted(int position, out TrayColorIndex? chargerTray)
		{
			chargerTray = null;
			ClarifyRackTransferActions(position, out chargerTray);
			int firmwarePosition = m_trayCfg.CMPos2FirmwarePos(position, chargerTray);
			VanquishCommPackage package = new VanquishCommPackage(m_internalUSBId + "Position", firmwarePosition, OnSetPositionCallback)
			{
				CustomData = position
			};
			m_CommLink.TaskSend(package);
		}

		public bool IdleVolumeUpdateRunning => m_bIdleVolumeUpdateRunning;

		public VanquishModule_LockingSupport LockingSupport { get; private set; }

		private void m_cmd_AbortInject_OnCommand(CommandEventArgs args)
		{
			// An abort is sent when the unit is not idle or sample preparation has a nonzero
			// status; otherwise only a nothing-to-do message is audited.
			if (!m_samplerStatus.InjectionUnitIsIdle || m_SamplingPrepStatus != 0)
			{
				VanquishCommPackage package = new VanquishCommPackage(m_internalUSBId + "AbortModalCommand", OnAbortSamplingCallback);
				m_CommLink.TaskSend(package);
			}
			else
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Message, AuditMessages.Warning_AbortInject_NothingToDo);
			}
		}

		[SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "bool", Justification = "Otherwise args named variables too subtle to read.")]
		private void m_cmd_AbortInject_OnPreflightCommand(CommandEventArgs args)
		{
			// Checks run only during a ready check. There the nothing-to-do note and the
			// manual-only error are separate, so both can be audited.
			if (args != null && args.RunContext != null && args.RunContext.IsReadyCheck)
			{
				if (m_samplerStatus.InjectionUnitIsIdle && m_SamplingPrepStatus == SamplePreparationStatus.Idle)
				{
					m_DDKSamplerDevice.AuditMessage(AuditLevel.Message, AuditMessages.Warning_AbortInject_NothingToDo);
				}
				if (!args.RunContext.IsManual)
				{
					m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_OnlyManual_F, args.Command.Name));
				}
			}
		}

		private void m_cmd_Cleanup_OnCommand(CommandEventArgs args)
		{
			// The flag is set before sending, so the preflight check warns about a second cleanup
			// until the callback clears it.
			m_bCleanupRunning = true;
			VanquishCommPackage package = new VanquishCommPackage(m_internalUSBId + "CleanupAfterDraw", OnCleanupAfterDrawCallback);
			m_CommLink.TaskSend(package);
		}

		private void m_cmd_Cleanup_OnPreflightCommand(CommandEventArgs args)
		{
			// A non-manual ready check gives an error and skips the already-running warning.
			// Otherwise a manual or an automatic cleanup in progress gives a warning.
			if (args != null && args.RunContext != null && args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_OnlyManual_F, args.Command.Name));
			}
			else if (m_bCleanupRunning || m_bAutomaticCleanupRunning)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, string.Format(AuditMessages.Error_CleanupAlreadyRunning, args.Command.Name));
			}
		}

		internal void OnAbortSamplingCallback(VanquishCommPackage package)
		{
			AuditLevel filterLevel = AuditLevel.Information;
			string text;
			string text2;
			if (package.Result == ECommunicationResults.Error)
			{
				ParseErrorMessage.ParseMessage(package.Response, m_CommLink.FirmwareErrorList, out text, out text2, out filterLevel);
				// Parsed errors at Information level or below are not audited.
				if (filterLevel > AuditLevel.Information)
				{
					m_DDKSamplerDevice.AuditMessage(filterLevel, string.Format(AuditMessages.Error_CantStopSampling_F, text));
				}
			}
			else if (package.Result == ECommunicationResults.Success && (m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepInitiated || m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepRunning))
			{
				m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
			}
			// Cleared for every result, including errors.
			m_bSamplingRunning = false;
		}

		internal void OnCleanupAfterDrawCallback(VanquishCommPackage package)
		{
			// Busy bookkeeping runs first, for every result.
			HandleBusyCommands(package, "Cleanup");
			if (package.Result == ECommunicationResults.Error)
			{
				m_bCleanupRunning = false;
				ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
			}
			else if (package.Result == ECommunicationResults.TimeOut)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_PerformCleanup);
			}
			else if (package.Result == ECommunicationResults.Success)
			{
				m_bCleanupRunning = false;
				// A finished cleanup returns any nonzero preparation status to Idle.
				if (m_SamplingPrepStatus != 0)
				{
					m_SamplingPrepStatus = SamplePreparationStatus.Idle;
				}
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_FinishedCleanup);
			}
		}

		public void OnAutomaticCleanupAfterDraw()
		{
			// The lock and flag together let only one automatic cleanup be in flight; later calls
			// are dropped until the callback clears the flag.
			lock (m_automaticCleanupSync)
			{
				if (!m_bAutomaticCleanupRunning)
				{
					m_bAutomaticCleanupRunning = true;
					VanquishCommPackage package = new VanquishCommPackage(m_internalUSBId + "CleanupAfterDraw", OnAutomaticCleanupAfterDrawCallback);
					m_CommLink.TaskSend(package);
				}
			}
		}

		internal void OnAutomaticCleanupAfterDrawCallback(VanquishCommPackage package)
		{
			HandleBusyCommands(package, "Cleanup");
			if (package.Result == ECommunicationResults.Error)
			{
				m_bAutomaticCleanupRunning = false;
				ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
			}
			else if (package.Result == ECommunicationResults.TimeOut)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_PerformAutomaticCleaning);
			}
			else if (package.Result == ECommunicationResults.Success)
			{
				m_bAutomaticCleanupRunning = false;
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_FinishedAutomaticCleaning);
			}
			else
			{
				m_bAutomaticCleanupRunning = false;
			}
		}

		internal void OnMissingVialCleanup(VanquishCommPackage package)
		{
			HandleBusyCommands(package, "Cleanup");
			if (package.Result == ECommunicationResults.Error)
			{
				// An error during active preparation or while waiting for inject time marks
				// preparation as failed.
				if (m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepInitiated || m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepRunning || m_SamplingPrepStatus == SamplePreparationStatus.WaitingForInjectTime)
				{
					m_SamplingPrepStatus = SamplePreparationStatus.SamplePrepErrorOccurred;
				}
				ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
			}
			else if (package.Result == ECommunicationResults.TimeOut)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_PerformAutomaticCleaningMissingVial);
			}
			else
			{
				// Results other than error, timeout and success are ignored here.
				if (package.Result != ECommunicationResults.Success)
				{
					return;
				}
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Information, AuditMessages.Message_FinishedAutomaticCleaningMissingVial);
				// During active preparation or waiting, the status becomes
				// MissingVialErrorOccurred for the preparation flow to handle. In any other state
				// the current sample is aborted directly.
				if (m_SamplingPrepStatus != SamplePreparationStatus.SamplePrepInitiated && m_SamplingPrepStatus != SamplePreparationStatus.SamplePrepRunning)
				{
					if (m_SamplingPrepStatus != SamplePreparationStatus.WaitingForInjectTime)
					{
						m_DDKSamplerDevice.AbortSample(AuditMessages.Error_AbortSampleMissingVial);
					}
					else
					{
						m_SamplingPrepStatus = SamplePreparationStatus.MissingVialErrorOccurred;
					}
				}
				else
				{
					m_SamplingPrepStatus = SamplePreparationStatus.MissingVialErrorOccurred;
				}
			}
		}

		private void m_cmd_SwitchValve_OnPreflightCommand(CommandEventArgs args)
		{
			// During a sample's ready check only a warning is audited; the command itself is not
			// blocked.
			if (args.RunContext.IsReadyCheck && args.RunContext.IsSample)
			{
				m_DDKSamplerDevice.AuditMessage(AuditLevel.Message, AuditMessages.Warn_SwitchValveOnlyManual);
			}
		}

		private void m_cmd_SwitchValve_OnCommand(CommandEventArgs args)
		{
			IIntParameterValue intParameterValue = args.ParameterValue(m_cmd_SwitchValve.FindParameter("Position")) as IIntParameterValue;
			// Nothing is sent unless the Position parameter is present and has a value.
			if (intParameterValue != null && intParameterValue.Value.HasValue)
			{
				VanquishCommPackage package = new VanquishCommPackage(m_internalUSBId + "Valve", intParameterValue.Value.Value, OnManualSwitchValveCommandCallback);
				m_CommLink.TaskSend(package);
			}
		}

		private void OnManualSwitchValveCommandCallback(VanquishCommPackage cmd)
		{
			if (cmd.Result == ECommunicationResults.Error)
			{
				ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
			}
		}

		public void HandleAbortError()
		{
			if (!m_samplerStatus.InjectionUnitIsIdle)
			{
				// Builds the symbol from the unit number rather than m_internalUSBId: "Sampler"
				// for unit 1, "Sampler2" otherwise. It is sent only when the unit is not idle.
				VanquishCommPackage package = new VanquishCommPackage(string.Format("Sampler{0}.AbortModalCommand", (m_injectionUnitNumber == 1 ? "" : "2")), OnAbortSamplingCallback);
				m_CommLink.TaskSend(package);
			}
		}

		private string SampleGuid()
		{
			// Any exception while reading the running id, such as one caused by having no current
			// sequence, yields the fallback guid.
			try
			{
				return m_currentSequencePf.RunningID;
			}
			catch (Exception)
			{
				return m_FallbackSampleGuid;
			}
		}

		private bool FirmwareSupportsSetInjectionState()
		{
			return m_DriverInfo.Main.IsFirmwareNewerOrEqual(2, 4, 8);
		}

		private void CommonCommandCallBack(VanquishCommPackage cmd)
		{
			// Timeouts count as normal, like success; only other results are reported as errors.
			if (cmd.Result != ECommunicationResults.TimeOut && cmd.Result != ECommunicationResults.Success)
			{
				IssueErrorMessage(cmd, cmd.ID, AuditMessages.Error_CouldNotExecute_F);
			}
		}
	}
}
