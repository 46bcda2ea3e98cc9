/*
 * Connects the device's state-machine proxy to the DDK symbol tree in both directions. Initialize
 * builds the device and its properties in the configured pressure unit, then subscribes to DDK
 * device, property and command events and to state-machine status, state, error, purge, injection
 * and barcode events. Status snapshots from the state machine become property updates and audit
 * messages. Preflight events pass the user's settings into a per-run IPreflightHandler kept in the
 * run context's CustomData, which later events and the transfer to run read back. A dedicated lock
 * guards the cached device state and the DDK DelayTermination flag: inject commands raise the
 * flag, and several handlers lower it through StopDelayTermination.
 */
namespace Brimerel.TriPlus300HS.Device.SymbolsHandler {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.Globalization;
    using System.Diagnostics;
    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.Symbols;
    using System.Timers;
    using Brimerel.TriPlus300HS.Device.DeviceControl;
    using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;
    using Brimerel.TriPlus300HS.Device.StatusParameters;
    using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
    using Brimerel.TriPlus300HS.Configuration;
    using Brimerel.Drivers.Libraries;
    using Brimerel.Drivers.Libraries.Units;

    /// <summary>
    /// This class is a bridge between the internal tree of symbols and the UI tree of symbols
    /// </summary>
    internal class TriPlus300HSSymbolsHandler : ITriPlus300HSSymbolsHandler, IDisposable {
        #region Attribute
        /// <summary>
        /// Set by Dispose(true), so DisconnectEvents runs at most once however often Dispose is
        /// called.
        /// </summary>
        private bool m_disposed;
        private readonly ITriPlus300HSStateMachineProxy m_StateMachineProxy;
        private readonly ParametersProvider<ConfigurationParameters> m_Configuration;
        /// <summary>
        /// Null until CreateSymbolsTree runs inside Initialize. Most handlers use it without a null
        /// check, so Initialize must complete before the DDK or the state machine raises any
        /// subscribed event.
        /// </summary>
        private ITriPlus300HSAllProperties m_AllProperties;
        private readonly SequenceManager m_SequenceManager;
        private readonly IDDK m_DDK;
        /// <summary>
        /// Created by m_DDK.CreateDevice in Initialize. It is the owner that
        /// CheckIfSymbolBelongsToSampler looks for and the target of every audit message written
        /// here.
        /// </summary>
        private IDevice m_Device;
        /// <summary>
        /// Maps the configured pressure unit to a DDK Unit. The constructor adds three entries
        /// (Kpa, Psi, Bar), and CreateSymbolsTree looks the unit up with the indexer, so any other
        /// configured value throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<PressureUnitType, Unit> m_UnitDictionary;
        /// <summary>
        /// Starts as kilopascal in the constructor and is replaced by the configured unit before
        /// the property tree is built with it.
        /// </summary>
        private Unit m_PressureUnit;
        /// <summary>
        /// Last analysis status seen in a status snapshot. A message is generated only when a new
        /// snapshot reports a different status. Because it starts at Idle, the first snapshot that
        /// reports Idle produces no message.
        /// </summary>
        private AnalysisStatus m_CurrentAnalysisStatus;
        /// <summary>
        /// Dispatch table from analysis status to its message generator, filled in the constructor.
        /// The lookup uses the indexer, so each status the state machine can report needs an entry
        /// here.
        /// </summary>
        private readonly Dictionary<AnalysisStatus, GenerateAnalysisMessage> m_AnalysisStatusMessage;
        /// <summary>
        /// A generator returns the message to log. Some generators also change state: the Skip
        /// branches set m_SkippedInjection and mark the vial as in error in the sequence manager.
        /// </summary>
        private delegate ErrorLogEventArgs GenerateAnalysisMessage(ConfigurationParameters configurationParameters, TriPlus300HSStatusParameters statusParameter);

        // lock on device by a dedicated lock object
        private readonly Object m_DeviceStateLock;
        // state, protected by the dedicated lock object
        private TriPlusStateType m_DeviceState;
        // to be locked too when access to m_DeviceState
        private volatile bool m_SkippedInjection = false;
        /// <summary>
        /// Used only to copy the run message from the inject command into the device's debug log.
        /// It is null-checked before use.
        /// </summary>
        private readonly ITriPlus300HSDevice m_TriPlus300HsDevice;
        /// <summary>
        /// True while a grace-period timer started by StopDelayTermination is running. While it is
        /// set, every further StopDelayTermination call, including ones with zero grace, does
        /// nothing until the timer clears it.
        /// </summary>
        private volatile bool m_StopDelayTerminationPending;
        /// <summary>
        /// Symbols whose preflight value may be empty, meaning a UDC or formula, outside a
        /// pre-execution check. IsUdcOrFormula rejects empty values for any symbol not in this
        /// list.
        /// </summary>
        private List<ISymbol> m_SymbolsSupportingUdcAndFormulas;
        #endregion

        #region ITriPlus300HSTraysHandler Members

        /// <summary>
        /// Must run after m_Device exists and before ConnectEvents, because every subscription goes
        /// through the properties created here.
        /// </summary>
        private void CreateSymbolsTree() {
            // get the current configuration
            PressureUnitType pressureUnit;
            // The configuration lock is held only while the accessor lives; the unit is copied out
            // so the property tree is built after the lock is released.
            using (var accessor = m_Configuration.Lock) {
                pressureUnit = accessor.Parameters.PressureUnit;
            }

            // For example, a configured PressureUnitType.Psi selects Unit.PSI, and every pressure
            // property in the new tree uses PSI.
            m_PressureUnit = m_UnitDictionary[pressureUnit];
            m_AllProperties = new TriPlus300HSAllProperties(m_DDK, m_Device, m_Configuration, m_PressureUnit);
        }

        /// <summary>
        /// Every subscription made here has a matching unsubscription in DisconnectEvents. Adding a
        /// handler in one method without the other leaves it attached after Dispose.
        /// </summary>
        private void ConnectEvents() {
            // Clears the update flag on every vial-in-oven entry before status events can arrive,
            // so no preparation message is logged until a sequence start sets the flags again.
            SetRequiresUpdateFlagForVialsInOven(false);

            // The nominal temperature handlers act on the real set, not the preflight, and send a
            // direct-control command only in manual contexts.
            m_AllProperties.OvenTemperatureNominalProperty.OnSetProperty += ovenTemperatureNominalProperty_OnSetProperty;
            m_AllProperties.ManifoldTemperatureNominalProperty.OnSetProperty += manifoldTemperatureNominalProperty_OnSetProperty;
            m_AllProperties.TransferLineTemperatureNominalProperty.OnSetProperty += transferLineTemperatureNominalProperty_OnSetProperty;
            // The controller switches are handled during preflight. A manual change is therefore
            // sent to the instrument at preflight time, in addition to passing through the generic
            // preflight handler attached below.
            m_AllProperties.ManifoldTemperatureControlProperty.OnPreflightSetProperty += ManifoldTemperatureControlProperty_OnPreflightSetProperty;
            m_AllProperties.OvenTemperatureControlProperty.OnPreflightSetProperty += OvenTemperatureControlProperty_OnPreflightSetProperty;
            m_AllProperties.TransferLineTemperatureControlProperty.OnPreflightSetProperty += TransferLineTemperatureControlProperty_OnPreflightSetProperty;
            // A DDK-level disconnect during preflight is forwarded to the run's preflight handler
            // together with the retention time in minutes.
            m_DDK.OnPreflightDisconnect += mDDK_OnPreflightDisconnect;
            m_Device.OnPreflightBegin += mDevice_OnPreflightBegin;
            m_Device.OnPreflightEnd += mDevice_OnPreflightEnd;
            m_Device.OnPreflightBroadcast += mDevice_OnPreflightBroadcast;
            m_Device.OnTransferPreflightToRun += mDevice_OnTransferPreflightToRun;
            m_Device.OnBatchPreflightBegin += mDevice_OnBatchPreflightBegin;
            m_Device.OnSequenceStart += mDevice_OnSequenceStart;
            m_Device.OnSequenceChange += mDevice_OnSequenceChange;
            m_Device.OnSequenceEnd += mDevice_OnSequenceEnd;
            m_Device.OnBroadcast += mDevice_OnBroadcast;
            // Called for each sample of a batch preflight to check the vial position and to warn
            // about blank samples.
            m_Device.OnBatchPreflightSample += mDevice_OnBatchPreflightSample;

            // attach to preflight SetProperty event to temporary store the setting in a global variable
            // or raise an error message
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.OvenTemperatureControlProperty);
            // Each of these properties routes both plain and ramp preflight sets through
            // mProperty_OnPreflightSetProperty. That handler rejects UDC or formula values where
            // they are not allowed and records accepted values in the run's preflight handler.
            // Properties that were not created are skipped by the null check inside the helper.
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.OvenTemperatureNominalProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.ManifoldTemperatureControlProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.ManifoldTemperatureNominalProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.TransferLineTemperatureControlProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.TransferLineTemperatureNominalProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.LoopFillModeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.LoopPressureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.LoopRateProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.LoopFillTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.LoopEquilibrationTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.VialEquilibrationTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.ShakingProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.InjectTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.InjectionModeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.VialVentingProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.PunctureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.InjectionNumberProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.PurgeTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.PurgeFlowProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.GCCycleTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.VialSizeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.PressurizationModeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.AuxVolumeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.AuxTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.AuxPressureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.AuxFlowProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.PressureEquilibrationTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.GCNotReadyActionProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierCtrlProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.GCNominalTemperatureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierGasProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierColumnTypeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierColumnOutputProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.ColumnDiameterProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.ColumnLengthProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.FilmThicknessProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.MaxPressureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.FlowModeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.InjectionFlowProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.InjectionTimeProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierNominalFlowProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.CarrierNominalPressureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.GCFlowProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.GCPressureProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.BarcodeReadingProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.BarcodeReadErrorActionProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.WaitForManifoldTempReadyProperty);
            ConnectToPropertyOnPreflightSetProperty(m_AllProperties.WaitForTransferLineTempReadyProperty);

            // attach to events to get status parameters
            m_StateMachineProxy.StatusChanged += mStateMachineProxy_StatusChanged;
            // Status snapshots, error logs, state transitions, purge completion, injection
            // completion and barcode reads all arrive from the state-machine proxy, possibly on
            // its own thread. This is why the device state and DelayTermination are read and
            // written under m_DeviceStateLock.
            m_StateMachineProxy.ErrorLog += mStateMachineProxy_ErrorLog;
            m_StateMachineProxy.StateChanged += mStateMachineProxy_StateChanged;
            m_StateMachineProxy.PurgeFinished += mStateMachineProxy_PurgeFinished;
            m_StateMachineProxy.InjectionDone += mStateMachineProxy_InjectionDone;
            m_StateMachineProxy.BarcodeRead += mStateMachineProxy_BarcodeRead;

            // The inject command raises DelayTermination when executed and validates its Position
            // and Volume parameters in preflight. AbortAnalysis forwards the abort and, in
            // preflight, warns when the instrument is not connected.
            m_AllProperties.Inject.InjectCommand.OnCommand += InjectCommand_OnCommand;
            m_AllProperties.Inject.InjectCommand.OnPreflightCommand += InjectCommand_OnPreflightCommand;
            m_AllProperties.AbortAnalysis.OnCommand += AbortAnalysis_OnCommand;
            m_AllProperties.AbortAnalysis.OnPreflightCommand += AbortAnalysis_OnPreflightCommand;

            // The inject position and volume get dedicated preflight handlers. These reject manual
            // sets and forward sample-run values to the preflight handler.
            m_AllProperties.Inject.PositionProperty.OnPreflightSetProperty += PositionProperty_OnPreflightSetProperty;
            m_AllProperties.Inject.VolumeProperty.OnPreflightSetProperty += VolumeProperty_OnPreflightSetProperty;
        }

        /// <summary>
        /// Skips properties that do not exist in the current tree, so optional symbols need no
        /// special handling in ConnectEvents or DisconnectEvents.
        /// </summary>
        private void ConnectToPropertyOnPreflightSetProperty(IProperty property) {
            if (property != null) {
                property.OnPreflightSetProperty += this.mProperty_OnPreflightSetProperty;
                property.OnPreflightSetRamp += this.mProperty_OnPreflightSetRampProperty;
            }
        }

        /// <summary>
        /// Mirrors ConnectToPropertyOnPreflightSetProperty. Removing a delegate that was never
        /// added is a no-op for .NET events.
        /// </summary>
        private void DisconnectFromPropertyOnPreflightSetProperty(IProperty property) {
            if (property != null) {
                property.OnPreflightSetProperty -= this.mProperty_OnPreflightSetProperty;
                property.OnPreflightSetRamp -= this.mProperty_OnPreflightSetRampProperty;
            }
        }

        /// <summary>
        /// Nothing happens when the injection mode is null or 0. In other modes, each repetition on
        /// a vial signals InjectionDone. With three repetitions, the first two call
        /// StopDelayTermination(0) and the third sets DelayTermination to true, so the run waits
        /// for the last repetition's completion signal.
        /// </summary>
        private void mStateMachineProxy_InjectionDone(object sender, EventArgs e) {
            // handle only injection done in 
            if (m_AllProperties.InjectionModeProperty.Value != null && m_AllProperties.InjectionModeProperty.Value != 0) {
                // in Grob 2State+SLIM Mode the state machine signal an injectionDone after each 
                // injection. Therefore we delay the termination if only if last injection.
                if (m_SequenceManager.IsLastRepetitionForTheCurrentVial()) {
                    // DelayTermination is written under the same lock that StopDelayTermination
                    // and the error-log handler use, so a pending grace timer and this write
                    // cannot interleave.
                    lock (m_DeviceStateLock) {
                        m_Device.DelayTermination = true;
                    }
                }
                else {
                    // while executing multiple injection in 2State+SLIM mode, if one injection goes wrong
                    // we have to be sure to get a chance to close the delayTermination flag. DDK hang otherwise.
                    StopDelayTermination(0);
                }
            }
        }

        /// <summary>
        /// Ignores events that are not BarcodeEventArgs and trees without a barcode value symbol.
        /// Otherwise it shows the barcode and writes the value to the audit trail.
        /// </summary>
        private void mStateMachineProxy_BarcodeRead(object sender, EventArgs e) {
            BarcodeEventArgs args = e as BarcodeEventArgs;
            if (args != null && m_AllProperties.BarcodeValueProperty != null) {
                m_AllProperties.BarcodeValueProperty.Update(args.Barcode);
                m_AllProperties.BarcodeValueProperty.LogValue();
            }
        }

        /// <summary>
        /// Abort, AbortRun and PowerFail first release any pending termination delay. They then
        /// abort the subsequence and the state machine's analysis, unless an injection was skipped
        /// and the subsequence still has entries left after the current one.
        /// </summary>
        private void mDevice_OnBroadcast(BroadcastEventArgs args) {
            if (args.Broadcast == Broadcast.Abort
                || args.Broadcast == Broadcast.AbortRun
                || args.Broadcast == Broadcast.PowerFail) {
                // Wo might still have been waiting for the injection to be ready
                StopDelayTermination(0);

                // When a vial error occurred, the state machine skip the injection. In this particular case,
                // the injection is in the FIFO queue but won't be popped. Therefore the next injection will
                // be injected in place of the one skiped. To fix this problem the two following lines are added.
                // If we are not doing a subsequence we need execute the statemachine abort to avoid the FIFO queu to fill.
                if (!m_SkippedInjection) {
                    // Without a skipped injection, the pending injection in the state machine's
                    // queue is cleared by aborting both the subsequence and the analysis.
                    m_SequenceManager.AbortSubsequence();
                    m_StateMachineProxy.AbortAnalysis();
                }
                else {
                    // if last injection still has to abort the transaction.
                    if (m_SequenceManager.IsLastIndexOfSubsequence()) {
                        // With a skipped injection, the abort is sent only at the last subsequence
                        // index. Earlier indices leave the subsequence running.
                        m_SequenceManager.AbortSubsequence();
                        m_StateMachineProxy.AbortAnalysis();
                    }
                }
                // Cleared after every abort-type broadcast, so the next abort decision starts from
                // a run with no skip recorded.
                m_SkippedInjection = false;
            }
            else if (args.Broadcast == Broadcast.Stop) {
                // Stop lets the current sample finish in the state machine before the sequence
                // stops, rather than aborting it.
                this.m_StateMachineProxy.StopSequenceAfterCurrentSample();
            }
            else if (args.Broadcast == Broadcast.ReadBarCode) {
                // Simulating the behavior of the device when reading a barcode.
                mStateMachineProxy_BarcodeRead(this, new BarcodeEventArgs(string.Empty));
            }
        }

        /// <summary>
        /// The position is compared with the dictionary values, which are the vial numbers written
        /// as invariant strings. On a 60-vial tray, position "61" is not found and produces a
        /// warning. Valid positions on blank samples are checked for blank injections.
        /// </summary>
        private void mDevice_OnBatchPreflightSample(SamplePreflightEventArgs args) {
            if (args.SamplePreflight != null && m_AllProperties != null) {
                if (!m_AllProperties.SupportedVialPositions.ContainsValue(args.SamplePreflight.Position)) {
                    this.m_Device.AuditMessage(AuditLevel.Warning, string.Format(CultureInfo.InvariantCulture, Properties.Resources.InvalidSamplePosition, args.SamplePreflight.Position));
                }
                else if (args.SamplePreflight.SampleType == SampleType.Blank) {
                    CheckForBlankRun(args.SamplePreflight.RunContext);
                }
            }
        }

        /// <summary>
        /// Only the new sequence preflight is kept; the old one is discarded.
        /// </summary>
        private void mDevice_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs) {
            m_SequenceManager.SetSequencePreflight(newSequenceArgs.SequencePreflight);
        }

        /// <summary>
        /// Order matters: the state machine gets the inject handler first, then the sequence
        /// manager is initialized with the same inject symbol, and only then receives the sequence
        /// preflight.
        /// </summary>
        private void mDevice_OnSequenceStart(SequencePreflightEventArgs args) {
            m_StateMachineProxy.ProvideInjectHandler(m_AllProperties.Inject);
            m_SequenceManager.InitializeSequencePreflight(m_AllProperties.Inject);
            m_SequenceManager.SetSequencePreflight(args.SequencePreflight);
            // Requests follow-up preflight updates so later sequence changes reach
            // mDevice_OnSequenceChange.
            args.SequencePreflight.UpdatesWanted = true;
            // Enables vial-in-oven preparation messages for the whole sequence.
            // mDevice_OnSequenceEnd disables them again.
            SetRequiresUpdateFlagForVialsInOven(true);
        }

        /// <summary>
        /// Ending a sequence always aborts the state machine's analysis and resets the sequence
        /// manager, whether the sequence finished normally or not.
        /// </summary>
        private void mDevice_OnSequenceEnd(SequencePreflightEventArgs args) {
            m_StateMachineProxy.AbortAnalysis();
            m_SequenceManager.SetSequencePreflight(null);
            m_SequenceManager.SequenceEnded();
            SetRequiresUpdateFlagForVialsInOven(false);
        }

        /// <summary>
        /// Asks for update notifications on the batch preflight, which leads to the per-sample
        /// calls handled in mDevice_OnBatchPreflightSample.
        /// </summary>
        private void mDevice_OnBatchPreflightBegin(BatchPreflightEventArgs args) {
            if (args != null && args.BatchPreflight != null) {
                args.BatchPreflight.UpdatesWanted = true;
            }
        }

        /// <summary>
        /// Resets the skip flag and prepares the sequence manager before the run starts. It then
        /// copies the position and volume gathered during preflight into the Inject symbol so the
        /// run uses them.
        /// </summary>
        private void mDevice_OnTransferPreflightToRun(PreflightEventArgs args) {
            m_SkippedInjection = false;
            m_SequenceManager.PrepareForRun();

            // CustomData is set by mDevice_OnPreflightBegin only for the run-context kinds it
            // recognizes. For other kinds nothing is copied.
            if (args.RunContext.CustomData != null) {
                IPreflightHandler preflightHandler = args.RunContext.CustomData as IPreflightHandler;
                preflightHandler.OnTransferPreflightToRun();
                // A null position or volume means preflight never accepted one, so the Inject
                // symbol keeps its current value.
                if (preflightHandler.InjectPosition != null) {
                    m_AllProperties.Inject.PositionProperty.Update(preflightHandler.InjectPosition);
                }
                if (preflightHandler.InjectVolume != null) {
                    m_AllProperties.Inject.VolumeProperty.Update(preflightHandler.InjectVolume);
                }
            }
        }

        /// <summary>
        /// Undoes ConnectEvents in full. It dereferences m_AllProperties, so it is only reached
        /// from Dispose after Initialize has built the tree.
        /// </summary>
        private void DisconnectEvents() {
            // detach from control on UI side
            m_AllProperties.OvenTemperatureNominalProperty.OnSetProperty -= ovenTemperatureNominalProperty_OnSetProperty;
            m_AllProperties.ManifoldTemperatureNominalProperty.OnSetProperty -= manifoldTemperatureNominalProperty_OnSetProperty;
            m_AllProperties.TransferLineTemperatureNominalProperty.OnSetProperty -= transferLineTemperatureNominalProperty_OnSetProperty;
            m_AllProperties.ManifoldTemperatureControlProperty.OnPreflightSetProperty -= ManifoldTemperatureControlProperty_OnPreflightSetProperty;
            m_AllProperties.OvenTemperatureControlProperty.OnPreflightSetProperty -= OvenTemperatureControlProperty_OnPreflightSetProperty;
            m_AllProperties.TransferLineTemperatureControlProperty.OnPreflightSetProperty -= TransferLineTemperatureControlProperty_OnPreflightSetProperty;
            m_DDK.OnPreflightDisconnect -= mDDK_OnPreflightDisconnect;
            m_Device.OnPreflightBegin -= mDevice_OnPreflightBegin;
            m_Device.OnPreflightEnd -= mDevice_OnPreflightEnd;
            m_Device.OnPreflightBroadcast -= mDevice_OnPreflightBroadcast;
            m_Device.OnTransferPreflightToRun -= mDevice_OnTransferPreflightToRun;
            m_Device.OnBatchPreflightBegin -= mDevice_OnBatchPreflightBegin;
            m_Device.OnSequenceStart -= mDevice_OnSequenceStart;
            m_Device.OnSequenceChange -= mDevice_OnSequenceChange;
            m_Device.OnSequenceEnd -= mDevice_OnSequenceEnd;
            m_Device.OnBroadcast -= mDevice_OnBroadcast;
            m_Device.OnBatchPreflightSample -= mDevice_OnBatchPreflightSample;

            // The order of removal differs from ConnectEvents but covers the same properties, and
            // event removal does not depend on order.
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.OvenTemperatureControlProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.OvenTemperatureNominalProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.ManifoldTemperatureNominalProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.ManifoldTemperatureControlProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.TransferLineTemperatureControlProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.TransferLineTemperatureNominalProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.LoopFillModeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.LoopPressureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.LoopRateProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.LoopFillTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.LoopEquilibrationTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.VialEquilibrationTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.ShakingProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.InjectTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.InjectionModeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.VialVentingProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.PunctureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.InjectionNumberProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.PurgeTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.PurgeFlowProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.GCCycleTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.VialSizeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.PressurizationModeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.AuxVolumeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.AuxTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.AuxPressureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.AuxFlowProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.PressureEquilibrationTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.GCNotReadyActionProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierCtrlProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.GCNominalTemperatureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierGasProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierColumnTypeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierColumnOutputProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.ColumnDiameterProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.ColumnLengthProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.FilmThicknessProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.MaxPressureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.FlowModeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.InjectionFlowProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.InjectionTimeProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierNominalFlowProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.CarrierNominalPressureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.GCFlowProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.GCPressureProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.BarcodeReadingProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.BarcodeReadErrorActionProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.WaitForManifoldTempReadyProperty);
            DisconnectFromPropertyOnPreflightSetProperty(m_AllProperties.WaitForTransferLineTempReadyProperty);

            m_StateMachineProxy.StatusChanged -= mStateMachineProxy_StatusChanged;
            m_StateMachineProxy.ErrorLog -= mStateMachineProxy_ErrorLog;
            m_StateMachineProxy.StateChanged -= mStateMachineProxy_StateChanged;
            m_StateMachineProxy.PurgeFinished -= mStateMachineProxy_PurgeFinished;
            m_StateMachineProxy.InjectionDone -= mStateMachineProxy_InjectionDone;
            m_StateMachineProxy.BarcodeRead -= mStateMachineProxy_BarcodeRead;

            m_AllProperties.Inject.InjectCommand.OnCommand -= InjectCommand_OnCommand;
            m_AllProperties.Inject.InjectCommand.OnPreflightCommand -= InjectCommand_OnPreflightCommand;
            m_AllProperties.AbortAnalysis.OnCommand -= AbortAnalysis_OnCommand;
            m_AllProperties.AbortAnalysis.OnPreflightCommand -= AbortAnalysis_OnPreflightCommand;
            m_AllProperties.Inject.PositionProperty.OnPreflightSetProperty -= PositionProperty_OnPreflightSetProperty;
            m_AllProperties.Inject.VolumeProperty.OnPreflightSetProperty -= VolumeProperty_OnPreflightSetProperty;
        }

        /// <summary>
        /// Attached to a preflight handler in mDevice_OnPreflightBegin and detached in
        /// mDevice_OnPreflightEnd. Handler messages reach the audit trail only during that window.
        /// </summary>
        private void handler_PreflightMessage(object sender, PreflightMessageEventArgs e) {
            m_Device.AuditMessage(e.Level, e.Message);
        }

        /// <summary>
        /// Trace-level messages for plain state changes do not count as warnings or errors, so they
        /// never touch DelayTermination when routed through mStateMachineProxy_ErrorLog.
        /// </summary>
        private ErrorLogEventArgs GenerateIdleMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Trace,
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.TheAnalysisStateChangesTo, Properties.Resources.Idle));
        }

        /// <summary>
        /// Same shape as the Idle message with the Running text. The parameters are unused but
        /// required by the GenerateAnalysisMessage signature.
        /// </summary>
        private ErrorLogEventArgs GenerateRunningMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Trace,
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.TheAnalysisStateChangesTo, Properties.Resources.Running));
        }

        /// <summary>
        /// The configured MissingVial action sets the level. Abort returns Error, which lowers a
        /// raised DelayTermination in mStateMachineProxy_ErrorLog. Skip also records the skip and
        /// marks the vial in the sequence manager. Any other action only logs the message.
        /// </summary>
        private ErrorLogEventArgs GenerateVialMissingMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VialMissingInTheTray, statusParameter.ErrorVialNumber);
            switch (configurationParameters.MissingVial) {
                case MissingVialInRun.Abort:
                    return new ErrorLogEventArgs(AuditLevel.Error, message);

                // Marking the vial in error lets the sequence manager handle it.
                // m_SkippedInjection later changes how mDevice_OnBroadcast handles an abort.
                case MissingVialInRun.Skip:
                    m_SkippedInjection = true;
                    m_SequenceManager.SetVialInErrorAndErrorMessage(statusParameter.ErrorVialNumber, message);
                    return new ErrorLogEventArgs(AuditLevel.Message, message);

                default:
                    return new ErrorLogEventArgs(AuditLevel.Message, message);
            }
        }

        /// <summary>
        /// Abort returns Error, Ignore and Skip return Message, and Skip also marks the vial.
        /// Unlisted actions fall back to the text used for an ignored wrong vial size.
        /// </summary>
        private ErrorLogEventArgs GenerateWrongVialSizeMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VialWrongVialSize, statusParameter.ErrorVialNumber);
            switch (configurationParameters.WrongVialSize) {
                case WrongVialSizeInRun.Abort:
                    return new ErrorLogEventArgs(AuditLevel.Error, message);

                case WrongVialSizeInRun.Ignore:
                    return new ErrorLogEventArgs(AuditLevel.Message, message);

                case WrongVialSizeInRun.Skip:
                    m_SkippedInjection = true;
                    m_SequenceManager.SetVialInErrorAndErrorMessage(statusParameter.ErrorVialNumber, message);
                    return new ErrorLogEventArgs(AuditLevel.Message, message);

                default:
                    return GenerateVialWrongVialSizeIgnoredMessage(configurationParameters, statusParameter);
            }
        }

        private ErrorLogEventArgs GenerateVialWrongVialSizeIgnoredMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VialWrongVialSizeIgnored, statusParameter.ErrorVialNumber);
            return new ErrorLogEventArgs(AuditLevel.Message, message);
        }

        /// <summary>
        /// Unlike the vial checks, the action comes from the status snapshot reported by the state
        /// machine, not from the configuration. Anything other than Abort or Skip falls back to the
        /// ignored-barcode text.
        /// </summary>
        private ErrorLogEventArgs GenerateBarcodeReadErrorMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.UnableToReadBarcode, statusParameter.ErrorVialNumber);
            // For example, a reported Skip action logs at Message level, sets m_SkippedInjection
            // and flags the vial number from the snapshot.
            switch (statusParameter.BarcodeReadErrorAction) {
                case BarcodeErrorActionFromDriver.Abort:
                    return new ErrorLogEventArgs(AuditLevel.Error, message);

                case BarcodeErrorActionFromDriver.Skip:
                    m_SkippedInjection = true;
                    m_SequenceManager.SetVialInErrorAndErrorMessage(statusParameter.ErrorVialNumber, message);
                    return new ErrorLogEventArgs(AuditLevel.Message, message);

                default:
                    return GenerateBarcodeReadErrorIgnoredMessage(configurationParameters, statusParameter);
            }
        }

        private ErrorLogEventArgs GenerateBarcodeReadErrorIgnoredMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.UnableToReadBarcodeButItWasIgnored, statusParameter.ErrorVialNumber);
            return new ErrorLogEventArgs(AuditLevel.Message, message);
        }

        /// <summary>
        /// Uses the configured LeakTest action with the same Abort, Skip and default pattern as the
        /// missing-vial case.
        /// </summary>
        private ErrorLogEventArgs GenerateLeakCheckFailedMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.LeakTestCheckFailed, statusParameter.ErrorVialNumber);
            switch (configurationParameters.LeakTest) {
                case LeakTestInRun.Abort:
                    return new ErrorLogEventArgs(AuditLevel.Error, message);

                case LeakTestInRun.Skip:
                    m_SkippedInjection = true;
                    m_SequenceManager.SetVialInErrorAndErrorMessage(statusParameter.ErrorVialNumber, message);
                    return new ErrorLogEventArgs(AuditLevel.Message, message);

                default:
                    return GenerateLeakCheckFailedIgnoredMessage(configurationParameters, statusParameter);
            }
        }

        /// <summary>
        /// Also reached as the default branch of GenerateLeakCheckFailedMessage for actions other
        /// than Abort or Skip.
        /// </summary>
        private ErrorLogEventArgs GenerateLeakCheckFailedIgnoredMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Message,
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.LeakTestCheckFailedButItWasIgnored, statusParameter.ErrorVialNumber));
        }

        /// <summary>
        /// Trace-level message for the transition into the starting state.
        /// </summary>
        private ErrorLogEventArgs GenerateStartingMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Trace,
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.TheAnalysisStateChangesTo, Properties.Resources.Starting));
        }

        /// <summary>
        /// Message level only, so a GC-not-ready skip never aborts the sample through the error-log
        /// path.
        /// </summary>
        private ErrorLogEventArgs GenerateGCNotReadyVialSkippedMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Message, string.Format(CultureInfo.CurrentCulture, Properties.Resources.GCNotReadyVialSkipped, statusParameter.ErrorVialNumber));
        }

        /// <summary>
        /// Message level, with the vial number from the snapshot.
        /// </summary>
        private ErrorLogEventArgs GenerateGCNotReadyIgnoredMessage(
            ConfigurationParameters configurationParameters,
            TriPlus300HSStatusParameters statusParameter) {
            return new ErrorLogEventArgs(
                AuditLevel.Message, string.Format(CultureInfo.CurrentCulture, Properties.Resources.GCNotReadyIgnored, statusParameter.ErrorVialNumber));
        }


        /// <summary>
        /// Outside a subsequence, only Ready counts as ready. Inside one, any active phase counts,
        /// so the ready symbol stays 1 between the injections of a multi-injection vial. For
        /// example, Equilibration gives true during a subsequence and false otherwise.
        /// </summary>
        private bool IsReadyForRun(Status status) {
            if (!m_SequenceManager.SubsequenceInProgress) {
                return status == Status.Ready;
            }
            else {
                // States not listed, such as an error or not-connected status, fall through to
                // false even during a subsequence.
                switch (status) {
                    case Status.Ready:
                    case Status.Running:
                    case Status.Waiting:
                    case Status.Equilibration:
                    case Status.Pressurization:
                    case Status.LoopTime:
                        // we are doing a SimpleMultiPoint => the return value is true
                        // even if the status of the TriPlus300HS is diffrent than Running
                        // because the device is still running from the user point of view.
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Indexes VialsInOvenProperties from 0 to MaxOvenPosition - 1, so that collection must
        /// hold at least MaxOvenPosition entries.
        /// </summary>
        private void SetRequiresUpdateFlagForVialsInOven(bool newValue) {
            for (int i = 0; i < DriverConstants.MaxOvenPosition; i++) {
                m_AllProperties.VialsInOvenProperties[i].UpdateStatus = newValue;
            }
        }

        /// <summary>
        /// Called before the vial's symbols are updated, so the vial's properties still hold the
        /// previous snapshot while vialUpdate holds the new one. A change of vial number or oven
        /// step counts as printed and re-enables updates. Both nulls return without effect.
        /// </summary>
        private void PrintVialStatusUpdateToAuditTrail(VialInOvenProperties vialInOvenProperties, VialInOven vialUpdate, int ovenPosition, TriPlus300HSStatusParameters statusParameters) {
            if (vialInOvenProperties == null || vialUpdate == null) {
                return;
            }

            bool printed = false;
            // Without status parameters the limit is Double.MaxValue, so the equilibration-overrun
            // test below can never pass.
            double vialEquilibrationTime = statusParameters != null ? statusParameters.VialEquilibrationTime : Double.MaxValue;

            // A vial number that was empty before does not count as a change. Only a different,
            // non-empty previous number does.
            if (vialInOvenProperties.VialNumberProperty.Value != null) {
                if (vialInOvenProperties.VialNumberProperty.Value.Value != vialUpdate.VialNumber) {
                    printed = true;
                    vialInOvenProperties.UpdateStatus = true;
                }
            }

            // CurrentOvenStep is the step stored at the end of the previous snapshot, so this
            // fires on the first snapshot with a new step.
            if (vialInOvenProperties.CurrentOvenStep != vialUpdate.StepConstant) {
                printed = true;
                vialInOvenProperties.UpdateStatus = true;

                // Leaving VialEquilibration logs the measured incubation: the vial number, the
                // one-based oven position (index 0 is shown as 1) and the elapsed time reported
                // with the new step.
                if (vialInOvenProperties.CurrentOvenStep == CarouselSlotStep.VialEquilibration) {
                    m_Device.AuditMessage(AuditLevel.ExtraInfo, string.Format(CultureInfo.CurrentCulture, Properties.Resources.InfoRealIncubationTime, vialUpdate.VialNumber, ovenPosition + 1, vialUpdate.ElapsedTime));
                }
            }

            // Workaround for the 'chromeleon' problem.  In some cases this driver just seems to hang and
            // never receive a call to DevicePreRun.  In this case we have all the values for the vials in
            // the oven, but it never gets to update the UI symbols to say so.
            // It's really not clear what initiates calls to DevicePreRun.
            if (!printed && vialInOvenProperties.UpdateStatus && vialUpdate.StepConstant == CarouselSlotStep.VialEquilibration) {
                // Runs only while the vial is still equilibrating and nothing else changed. An
                // empty previous elapsed time skips the check.
                if (vialInOvenProperties.ElapsedTimeProperty.Value != null) {
                    // For example, with an equilibration time of 10, a previous elapsed value of
                    // 10.0 and a new one of 10.06, the change exceeds 0.005 and 10.06 exceeds
                    // 10.05, so the warning is logged and UpdateStatus is cleared. The warning
                    // therefore appears once until the vial's step or number changes.
                    if (Math.Abs(vialUpdate.ElapsedTime - vialInOvenProperties.ElapsedTimeProperty.Value.Value) > 0.005
                         && vialUpdate.ElapsedTime > vialEquilibrationTime + 0.05) {
                        vialInOvenProperties.UpdateStatus = false;
                        m_Device.AuditMessage(AuditLevel.Message, string.Format(CultureInfo.CurrentCulture, Properties.Resources.WarningTimeExceededForEquilibration, vialUpdate.VialNumber, ovenPosition + 1));
                    }
                }
            }

            // Both conditions are needed: a change must have been seen and updates must be
            // enabled. This is why the sequence start and end handlers set the flag for all vials.
            if (printed && vialInOvenProperties.UpdateStatus) {
                // A vial number of 0 or less shows " - " instead of a number. Positions are shown
                // one-based.
                string preparingMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.SamplePrepareMessage,
                    (vialUpdate.VialNumber > 0) ? vialUpdate.VialNumber.ToString(CultureInfo.CurrentCulture) : " - ",
                    (ovenPosition + 1).ToString(CultureInfo.CurrentCulture),
                    vialUpdate.Step);

                // The index -1 selects the branch that logs without switching the audit context to
                // a sample.
                LogOverlappingMessageForSample(-1, preparingMessage);
            }
        }

        /// <summary>
        /// A positive sampleIdx attributes the message to that sample and then resets the context
        /// to 0. If that fails, the message is still logged without a sample context. Zero or
        /// negative indices log directly.
        /// </summary>
        private void LogOverlappingMessageForSample(int sampleIdx, string preparingMessage) {
            if (sampleIdx > 0) {
                try {
                    m_Device.SetAuditContextSample(sampleIdx);
                    m_Device.AuditMessage(AuditLevel.None, preparingMessage);
                    m_Device.SetAuditContextSample(0);
                }
                catch (Exception) {
                    // A failed context switch still writes the message, so the text is not lost.
                    if (m_Device != null) {
                        m_Device.AuditMessage(AuditLevel.None, preparingMessage);
                    }
                }
            }
            else {
                m_Device.AuditMessage(AuditLevel.None, preparingMessage);
            }
        }

        /// <summary>
        /// Passes only the Minutes component of the retention time to the preflight handler.
        /// </summary>
        private void mDDK_OnPreflightDisconnect(CommandEventArgs args) {
            if (args.RunContext.CustomData != null) {
                (args.RunContext.CustomData as IPreflightHandler).OnDisconnect(args.RetentionTime.Minutes);
            }
        }

        /// <summary>
        /// Chooses the preflight handler by run-context kind. Semantic checks, and sample or
        /// emergency ready checks, get SemanticAndReadyCheckPreflightHandler. Manual pre-execution
        /// checks get ManualPreExecPreflightHandler. Sample or emergency pre-execution checks get
        /// SamplePreExecPreflightHandler with access to the state machine. Any other kind gets no
        /// handler, and the later handlers skip handler-specific work because their as casts return
        /// null.
        /// </summary>
        private void mDevice_OnPreflightBegin(PreflightEventArgs args) {
            IPreflightHandler preflightHandler = null;

            // The semantic check is tested first, so a context that is both semantic and sample
            // uses the semantic handler.
            if (args.RunContext.IsSemanticCheck) {
                preflightHandler = new SemanticAndReadyCheckPreflightHandler(this.m_AllProperties, this.m_Configuration, args.RunContext);
            }
            else if (args.RunContext.IsManual && args.RunContext.IsPreExecCheck) {
                preflightHandler = new ManualPreExecPreflightHandler(this.m_AllProperties);
            }
            else if (args.RunContext.IsSample || args.RunContext.IsEmergency) {
                // A sample or emergency context that is neither a pre-execution nor a ready check
                // leaves preflightHandler null.
                if (args.RunContext.IsPreExecCheck) {
                    preflightHandler = new SamplePreExecPreflightHandler(this.m_AllProperties, this.m_StateMachineProxy);
                }
                else if (args.RunContext.IsReadyCheck) {
                    preflightHandler = new SemanticAndReadyCheckPreflightHandler(this.m_AllProperties, this.m_Configuration, args.RunContext);
                }
            }

            // The message subscription made here is removed in mDevice_OnPreflightEnd.
            if (preflightHandler != null) {
                preflightHandler.PreflightMessage += this.handler_PreflightMessage;
                // CustomData carries the handler to every later preflight event of this run
                // context and to mDevice_OnTransferPreflightToRun.
                args.RunContext.CustomData = preflightHandler;
            }
        }

        /// <summary>
        /// A null argument returns early. Otherwise the broadcast is passed to the run's handler,
        /// if there is one, and is then checked for Hold and StopFlow.
        /// </summary>
        private void mDevice_OnPreflightBroadcast(BroadcastEventArgs args) {
            if (args == null) {
                return;
            }

            // The as cast gives null for contexts that mDevice_OnPreflightBegin did not equip with
            // a handler.
            var preflightHandler = args.RunContext.CustomData as IPreflightHandler;

            if (preflightHandler != null) {
                preflightHandler.OnBroadcast(args.Broadcast);
            }

            // This runs even without a preflight handler, so Hold and StopFlow warnings appear in
            // every preflight kind.
            this.IsHoldAndStopFlowAllowed(args);
        }

        /// <summary>
        /// StopFlow always produces a warning. Hold produces one unless it is allowed, which
        /// requires a semantic or sample context, a program time of zero or less and no Inject
        /// broadcast anywhere in the program. Other broadcasts produce nothing.
        /// </summary>
        private void IsHoldAndStopFlowAllowed(BroadcastEventArgs args) {
            var holdAllowed = false;
            // To know easily if the given injectCommand is the first command
            // of the method
            var sawInject = ContainsInject(args.RunContext.ProgramSteps);

            // holdAllowed enters as false and comes back true only when IsHoldAllowed finds every
            // condition met.
            holdAllowed = IsHoldAllowed(args, holdAllowed, sawInject);

            // Only the two listed broadcasts are checked. The hold decision is computed for every
            // broadcast but used only for Hold.
            switch (args.Broadcast) {
                 case Broadcast.Hold:
                     this.RaiseAMessageWhenHoldIsNotAllowed(args, holdAllowed);
                     break;
                 case Broadcast.StopFlow:
                     this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.StopFlowNotAllowed);
                     break;
            }
        }

        //This violates the CHROM-15224 req since due to a bug in CM we do not receive events for
        // disabled Injects therefore we do manual injection check here
        // However due to another bug (CHROM-15320) we lose events when an allowed Hold happens together
        // with a disabled Inject so we accept that we won't figure out that Blank runs are used 
        // in this case we can rely on the State machine behavior.

        private void CheckForBlankRun(IRunContext runContext) {
            // Scans the program steps for the device's inject command and warns once per preflight
            // handler when an injection is marked as a blank. An empty Blank value and a value of
            // 1 are accepted. Any other value, or a Blank value that is not an integer parameter
            // value, produces the warning. Without a preflight handler, nothing stops the warning
            // from repeating for each matching step.
            if (runContext == null) {
                return;
            }

            // The BlankRunErrorReported flag stored in the handler suppresses repeated warnings
            // across the calls for the samples of one run context.
            bool errorReported = false;
            IPreflightHandler preflightHandler = runContext.CustomData as IPreflightHandler;

            if (preflightHandler != null) {
                errorReported = preflightHandler.BlankRunErrorReported;
            }

            if (errorReported) {
                return;
            }

            // Only command steps can match. Property assignments and broadcasts are ignored.
            foreach (object programStepObject in runContext.ProgramSteps) {
                var commandStep = programStepObject as ICommandStep;
                if (commandStep != null) {
                    if (commandStep.Command == this.m_AllProperties.Inject.InjectCommand) {
                        //We know there are two Blank parameters, the second one is for compatibility
                        //with Mivotor OntimeinjectCommand (From fist PV)
                        var blankParameter = commandStep.Command.FindParameter("Blank");
                        // The first parameter named Blank is used. For example, Blank = 0 gives a
                        // non-empty value other than 1, so the warning is logged.
                        var blankParameterValue = commandStep.ParameterValue(blankParameter) as IIntParameterValue;
                        if (blankParameterValue != null) {
                            if (!blankParameterValue.Value.HasValue || blankParameterValue.Value.Value == 1) {
                                continue;
                            }
                        }
                        // The loop continues after a warning, but the handler flag ensures later
                        // calls for this run return early.
                        this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.BlanksAreNotSupported);
                        if (preflightHandler != null) {
                            preflightHandler.BlankRunErrorReported = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A manual context always gets the warning, even when the timing rules would allow the
        /// hold.
        /// </summary>
        private void RaiseAMessageWhenHoldIsNotAllowed(BroadcastEventArgs args, bool holdAllowed) {
            if (!holdAllowed || (args.RunContext != null && args.RunContext.IsManual)) {
                this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.HoldNotAllowed);
            }
        }

        /// <summary>
        /// For example, a sample run at ProgramTime.HundredthSeconds 0 with no Inject step returns
        /// true. The same run at 3000 hundredths (30 s), or with an Inject step anywhere in its
        /// program, returns the value passed in, which is false from the only caller.
        /// </summary>
        private static bool IsHoldAllowed(BroadcastEventArgs args, bool holdAllowed, bool sawInject) {
            if (args.RunContext.IsSemanticCheck || args.RunContext.IsSample) {
                // Program time is compared in hundredths of a second, so only holds at or before
                // the start of the program pass.
                if (args.RunContext.ProgramTime.HundredthSeconds <= 0 && !sawInject) {
                    holdAllowed = true;
                }
            }
            return holdAllowed;
        }

        /// <summary>
        /// Returns at the first broadcast step equal to Inject. Command steps, including the inject
        /// command, do not count.
        /// </summary>
        private static bool ContainsInject(IProgramSteps iProgramSteps) {
            foreach (IProgramStep ips in iProgramSteps) {
                var broadcast = ips as IBroadcastStep;
                if (broadcast != null) {
                    if (broadcast.Broadcast == Broadcast.Inject) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ends the handler's preflight and detaches its message forwarding, then runs the manual
        /// pre-execution readiness checks. Abort-only and connect/disconnect-only programs skip
        /// those checks. Otherwise a Sampling state, an Offline state or a disconnected proxy, or a
        /// defined status other than Ready or Waiting, each log a warning instead of blocking.
        /// </summary>
        private void mDevice_OnPreflightEnd(PreflightEventArgs args) {
            IPreflightHandler preflightHandler = args.RunContext.CustomData as IPreflightHandler;

            if (preflightHandler != null) {
                preflightHandler.OnPreflightEnd();
                preflightHandler.PreflightMessage -= this.handler_PreflightMessage;
            }

            // Only manual pre-execution checks reach the readiness tests. Sample runs rely on the
            // preflight handlers instead.
            if (args.RunContext.IsManual && args.RunContext.IsPreExecCheck) {
                if (IsOnlyAbortCommand(args.RunContext) || IsOnlyManualConnectDisconnect(args.RunContext)) {
                    return;
                }

                // The state is copied under the lock and tested afterwards, so the state machine
                // thread can change m_DeviceState without waiting for the audit calls below.
                TriPlusStateType deviceState;
                lock (m_DeviceStateLock) {
                    deviceState = m_DeviceState;
                }

                // Sampling is checked before connectivity, so a sampling device reports "not
                // ready" rather than "not connected".
                if (deviceState == TriPlusStateType.Sampling) {
                    m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.PreExecutionCheckFailedBecauseDeviceIsNotReady);
                }
                else if (deviceState == TriPlusStateType.Offline || !m_StateMachineProxy.IsConnected()) {
                    m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.PropertyChangeNotAllowedDeviceNotConnected);
                }
                else if (m_AllProperties != null && m_AllProperties.StatusProperty != null) {
                    // check if state is running to raise a warning.
                    if (m_AllProperties.StatusProperty.Value != null) {
                        // The status symbol holds a raw integer. Enum.IsDefined keeps an unknown
                        // value from being cast to Status and compared.
                        if (Enum.IsDefined(typeof(Status), m_AllProperties.StatusProperty.Value.Value)) {
                            Status currentDeviceStatus = (Status)m_AllProperties.StatusProperty.Value.Value;
                            if (currentDeviceStatus != Status.Ready
                                && currentDeviceStatus != Status.Waiting
                                && m_StateMachineProxy.IsConnected()) {
                                // if the current state is whatever other than Idle we raise a message to warn the user that
                                // a change of OvenFlushTime will not be visible until the instrument remains in that state.
                                m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.PreExecutionCheckFailedBecauseDeviceIsNotReady);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles every property attached through ConnectToPropertyOnPreflightSetProperty. It acts
        /// only when the run has a preflight handler and the value is not a rejected UDC or formula
        /// (IsUdcOrFormula logs the warning). It then records inject, controller and mode values in
        /// the handler before letting the handler process the set itself.
        /// </summary>
        private void mProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            var preflightHandler = args.RunContext.CustomData as IPreflightHandler;

            if (preflightHandler != null && !this.IsUdcOrFormula(args)) {
                this.SetInjectPositionProperty(args, preflightHandler);
                this.SetInjectVolumeProperty(args, preflightHandler);
                this.SetControlPreflightProperties(args, preflightHandler);
                this.SetModePreflightProperties(args, preflightHandler);
                preflightHandler.OnSetProperty(args);
            }
        }

        /// <summary>
        /// Handler Preflight SetRampProperty in case it comes from IProperty mProperty_OnPreflightSetProperty method call
        /// </summary>
        /// <param name="args"></param>
        private void mProperty_OnPreflightSetRampProperty(SetRampEventArgs args) {
            // SetRampEventArgs is passed where SetPropertyEventArgs is expected, so ramp settings
            // go through the same validation and recording as plain sets.
            this.mProperty_OnPreflightSetProperty(args);
        }

        /// <summary>
        /// Set PreflightHandler temperature control properties
        /// </summary>
        /// <param name="args">Event Arguments</param>
        /// <param name="preflightHandler">Current preflight handler</param>
        private void SetControlPreflightProperties(SetPropertyEventArgs args, IPreflightHandler preflightHandler) {
            // Reading NewValue.Value directly relies on the caller. The controller properties are
            // not in m_SymbolsSupportingUdcAndFormulas, so an empty value already made
            // IsUdcOrFormula return true and this method was never reached.
            var intPropertyArguments = args as SetIntPropertyEventArgs;

            if (args.Property == m_AllProperties.OvenTemperatureControlProperty) {
                preflightHandler.OvenControl = intPropertyArguments.NewValue.Value;
            }
            else if (args.Property == m_AllProperties.ManifoldTemperatureControlProperty) {
                preflightHandler.ManifoldControl = intPropertyArguments.NewValue.Value;
            }
            else if (args.Property == m_AllProperties.TransferLineTemperatureControlProperty) {
                preflightHandler.TransferLineControl = intPropertyArguments.NewValue.Value;
            }
        }

        /// <summary>
        /// Set preflight handler modes property
        /// </summary>
        /// <param name="args">Event argument</param>
        /// <param name="preflightHandler">Current preflight handler</param>
        private void SetModePreflightProperties(SetPropertyEventArgs args, IPreflightHandler preflightHandler) {
            var intPropertyArguments = args as SetIntPropertyEventArgs;

            if (args.Property == m_AllProperties.InjectionModeProperty) {
                preflightHandler.InjectionMode = intPropertyArguments.NewValue.Value;
            }
            else if (args.Property == m_AllProperties.LoopFillModeProperty) {
                preflightHandler.LoopFillMode = intPropertyArguments.NewValue.Value;
            }
            else if (args.Property == m_AllProperties.PressurizationModeProperty) {
                preflightHandler.PressurizationMode = intPropertyArguments.NewValue.Value;
            }
        }

        /// <summary>
        /// Set PreflightHandler InjectPosition corresponding property
        /// </summary>
        /// <param name="args">Event Arguments</param>
        /// <param name="preflightHandler">Current preflight handler</param>
        private void SetInjectPositionProperty(SetPropertyEventArgs args, IPreflightHandler preflightHandler) {
            // A position is accepted only if it is a key of SupportedVialPositions, which holds 1
            // to the tray size. On a 60-vial tray, 61 logs InvalidSamplePosition and leaves the
            // handler's InjectPosition unchanged. An empty value is left alone.
            if (args != null && args.Property == m_AllProperties.Inject.PositionProperty) {
                if (!IsUdcOrFormula(args)) {
                    SetIntPropertyEventArgs injectPropertyArguments = (SetIntPropertyEventArgs)args;
                    if (injectPropertyArguments.NewValue != null) {
                        if (m_AllProperties.SupportedVialPositions != null) {
                            // Keys are checked here, whereas the batch sample check compares
                            // string values. Both describe the same 1 to N range built in
                            // UpdateTrayConfiguration.
                            if (!m_AllProperties.SupportedVialPositions.ContainsKey(injectPropertyArguments.NewValue.Value)) {
                                this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.InvalidSamplePosition);
                                return;
                            }
                        }
                        if (preflightHandler != null) {
                            preflightHandler.InjectPosition = injectPropertyArguments.NewValue.Value;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Set PreflightHandler InjectVolume corresponding property
        /// </summary>
        /// <param name="args">Event Arguments</param>
        /// <param name="preflightHandler">Current preflight handler</param>
        private void SetInjectVolumeProperty(SetPropertyEventArgs args, IPreflightHandler preflightHandler) {
            // The volume has no range check here. Any non-empty value is stored in the handler and
            // later copied into the Inject volume by mDevice_OnTransferPreflightToRun.
            if (args != null && args.Property == m_AllProperties.Inject.VolumeProperty) {
                if (!IsUdcOrFormula(args)) {
                    SetDoublePropertyEventArgs injectPropertyArguments = (SetDoublePropertyEventArgs)args;
                    if (injectPropertyArguments.NewValue != null && preflightHandler != null) {
                        preflightHandler.InjectVolume = injectPropertyArguments.NewValue.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the termination timeout from the purge time and raises DelayTermination, so the DDK
        /// waits for the instrument after the inject. The flag is lowered later by InjectionDone,
        /// PurgeFinished, leaving the Sampling state, warning or error logs, or a skipped vial. It
        /// then starts the run in the sequence manager and logs the returned text.
        /// </summary>
        private void InjectCommand_OnCommand(CommandEventArgs args) {
            // Adjusting the TerminationTimeOut to be PurgeTime + 100s 
            int terminationTimeOutInSec = (int)(m_AllProperties.PurgeTimeProperty.Value * 60) + 100;
            // The purge time is taken as minutes and converted to seconds with a 100 s margin. For
            // example, a purge time of 2.5 gives (int)(150) + 100 = 250 s.
            m_Device.TerminationTimeout = terminationTimeOutInSec;

            // Raised under the same lock that StopDelayTermination holds, so it cannot race with a
            // grace timer clearing it.
            lock (m_DeviceStateLock) {
                m_Device.DelayTermination = true;
            }

            // The message returned by DoRun goes to the audit trail at Trace level and, when a
            // device is present, to its debug log.
            string msg = m_SequenceManager.DoRun();
            m_Device.AuditMessage(AuditLevel.Trace, msg);
            if (m_TriPlus300HsDevice != null) {
                m_TriPlus300HsDevice.LogDebugMessage(msg);
            }
        }

        /// <summary>
        /// Manual injections are always rejected with a warning. Otherwise it marks that the inject
        /// command was seen and stores the Position and Volume parameters in the handler. An empty
        /// parameter value, meaning a UDC or formula, produces a warning instead.
        /// </summary>
        private void InjectCommand_OnPreflightCommand(CommandEventArgs args) {
            if (args != null && args.RunContext != null) {
                if (args.RunContext.IsManual) {
                    this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.ManualInjectionIsNotSupported);
                }
                else {
                    var preflightHandler = args.RunContext.CustomData as IPreflightHandler;
                    if (preflightHandler != null) {
                        preflightHandler.SawInjectCmd = true;
                        var positionParameter = args.Command.FindParameter("Position");
                        if (positionParameter != null) {
                            var positionParameterValue = args.ParameterValue(positionParameter) as IIntParameterValue;
                            if (positionParameterValue != null) {
                                if (positionParameterValue.Value != null) {
                                    // The position must be a key of SupportedVialPositions. A
                                    // value outside 1 to the tray size logs InvalidSamplePosition
                                    // and is not stored.
                                    if (this.m_AllProperties != null && this.m_AllProperties.SupportedVialPositions.ContainsKey(positionParameterValue.Value.Value)) {
                                        preflightHandler.InjectPosition = positionParameterValue.Value.Value;
                                    }
                                    else {
                                        this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.InvalidSamplePosition);
                                    }
                                }
                                else {
                                    // An integer parameter with no value can only come from a UDC
                                    // or formula, which the inject position does not accept.
                                    this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.NoUdcOrFormulaAllowed);
                                }
                            }
                        }
                        var volumeParameter = args.Command.FindParameter("Volume");
                        if (volumeParameter != null) {
                            var volumeParameterValue = args.ParameterValue(volumeParameter) as IDoubleParameterValue;
                            if (volumeParameterValue != null) {
                                if (volumeParameterValue.Value != null) {
                                    preflightHandler.InjectVolume = volumeParameterValue.Value.Value;
                                }
                                else {
                                    this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.NoUdcOrFormulaAllowed);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A manual set of the inject volume is refused with a warning naming the property. Sample
        /// contexts store the value through SetInjectVolumeProperty, and other contexts are
        /// ignored.
        /// </summary>
        private void VolumeProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            if (args != null && args.RunContext != null) {
                if (args.RunContext.IsManual) {
                    this.m_Device.AuditMessage(AuditLevel.Warning,
                        string.Format(CultureInfo.InvariantCulture, Properties.Resources.XXXCanNotBeSetManually, TriPlus300HSAllProperties.GeneratePropertyName(args.Property))
                    );
                }
                else if (args.RunContext.IsSample) {
                    var preflightHandler = args.RunContext.CustomData as IPreflightHandler;
                    SetInjectVolumeProperty(args, preflightHandler);
                }
            }
        }

        /// <summary>
        /// Same pattern as the volume handler: manual sets are refused with a warning, sample
        /// contexts store the position through SetInjectPositionProperty, and other contexts are
        /// ignored.
        /// </summary>
        private void PositionProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            if (args != null && args.RunContext != null) {
                if (args.RunContext.IsManual) {
                    this.m_Device.AuditMessage(AuditLevel.Warning,
                        string.Format(CultureInfo.InvariantCulture, Properties.Resources.XXXCanNotBeSetManually, TriPlus300HSAllProperties.GeneratePropertyName(args.Property))
                    );
                }
                else if (args.RunContext.IsSample) {
                    var preflightHandler = args.RunContext.CustomData as IPreflightHandler;
                    SetInjectPositionProperty(args, preflightHandler);
                }
            }
        }

        /// <summary>
        /// Acts only in manual contexts with a non-empty value, and sends the new oven set point
        /// straight to the state machine as a direct-control command.
        /// </summary>
        private void ovenTemperatureNominalProperty_OnSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetOvenTemperature, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Same manual-only direct control as the oven handler, for the manifold set point.
        /// </summary>
        private void manifoldTemperatureNominalProperty_OnSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetManifoldTemperature, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Same manual-only direct control, for the transfer-line set point.
        /// </summary>
        private void transferLineTemperatureNominalProperty_OnSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetTransferLineTemperature, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Runs during preflight, so a manual controller switch reaches the instrument before the
        /// command is executed. An empty value sends nothing.
        /// </summary>
        private void ManifoldTemperatureControlProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetManifoldTemperatureController, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Oven controller switch, sent in preflight for manual contexts only.
        /// </summary>
        private void OvenTemperatureControlProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetOvenTemperatureController, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Transfer-line controller switch, sent in preflight for manual contexts only.
        /// </summary>
        private void TransferLineTemperatureControlProperty_OnPreflightSetProperty(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intPropertyArguments = args as SetIntPropertyEventArgs;
            if (args.RunContext.IsManual) {
                if (intPropertyArguments.NewValue != null) {
                    m_StateMachineProxy.DoDirectControl(DirectControlCommand.SetTransferLineTemperatureController, intPropertyArguments.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Only warns. The abort is not blocked when the proxy is disconnected or in the Offline or
        /// Connecting state.
        /// </summary>
        private void AbortAnalysis_OnPreflightCommand(CommandEventArgs args) {
            if (!m_StateMachineProxy.IsConnected() || m_StateMachineProxy.StateType == TriPlusStateType.Offline || m_StateMachineProxy.StateType == TriPlusStateType.Connecting) {
                this.m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.AbortNotAllowedSinceDriverNotConnected);
            }
        }

        /// <summary>
        /// Forwards the abort to the state machine, then always logs an Error-level audit entry
        /// stating that the user aborted.
        /// </summary>
        private void AbortAnalysis_OnCommand(CommandEventArgs args) {
            if (m_StateMachineProxy != null) {
                m_StateMachineProxy.AbortAnalysis();
            }
            m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.AbortDueToUser);
        }

        /// <summary>
        /// Applies one state-machine status snapshot to the symbol tree. A lost connection while
        /// Idle or Sampling disconnects everything and skips the updates. Otherwise every status
        /// field is copied into its property. The vial audit runs before the vial symbols are
        /// overwritten. Carrier-gas fields are copied according to the configured control type. A
        /// change in analysis status is logged last.
        /// </summary>
        private void mStateMachineProxy_StatusChanged(object sender, StatusChangedEventArgs e) {
            CarrierGasControlType carrierGasControlType;
            bool barcodeActivated;
            // The barcode switch and carrier gas control type are read under the configuration
            // lock and used after it is released.
            using (var accessor = m_Configuration.Lock) {
                barcodeActivated = accessor.Parameters.Barcode;
                carrierGasControlType = accessor.Parameters.CarrierGasControl;
            }

            // Force disconnect if connection lost : better no data shown than wrong data. (and a disconnect)
            if (e.StatusParameters.Status == Status.NotConnected) {
                // here we do not need to lock on the internalState since we are querying for the physfical state
                // of the instrument, so this value will not be set by the statemachine thread.
                var currentInternalState = TriPlusStateType.Offline;
                // The cached state is copied under the lock, and the decision below uses the copy.
                lock (m_DeviceStateLock) {
                    currentInternalState = m_DeviceState;
                }
                // Only Idle and Sampling trigger the forced disconnect. In other internal states a
                // NotConnected snapshot falls through and is shown like any other status.
                if (currentInternalState == TriPlusStateType.Idle || currentInternalState == TriPlusStateType.Sampling) {
                    // Setting the cached state to Offline means a repeated NotConnected snapshot
                    // no longer matches Idle or Sampling, so the disconnect sequence runs once.
                    m_DeviceState = TriPlusStateType.Offline;
                    m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.ConnectionToInstrumentLost);
                    m_StateMachineProxy.Disconnect();
                    // After both disconnects the method returns, so the symbols keep their last
                    // values instead of showing the disconnected snapshot.
                    m_DDK.Disconnect();
                    return;
                }
            }

            // Enum-valued status fields are cast to Int32 because the symbols store integers. The
            // StatusProperty and GCNotReadyActionProperty values read elsewhere are these casts.
            m_AllProperties.CarrierGasControlProperty.Update(((Int32)e.StatusParameters.CarrierGasControl));
            m_AllProperties.AuxiliaryGasProperty.Update(e.StatusParameters.AuxiliaryGas.GetText());
            m_AllProperties.TemperatureConditioningProperty.Update(e.StatusParameters.TempConditioning);
            m_AllProperties.OvenTemperatureNominalProperty.Update(e.StatusParameters.OvenTemperatureNominal);
            m_AllProperties.OvenTemperatureReadyProperty.Update(e.StatusParameters.OvenTemperatureReady);
            m_AllProperties.OvenTemperatureValueProperty.Update(e.StatusParameters.OvenTemperatureValue);
            m_AllProperties.OvenTemperatureControlProperty.Update(e.StatusParameters.OvenTemperatureControl);

            m_AllProperties.ManifoldTemperatureNominalProperty.Update(e.StatusParameters.ManifoldTemperatureNominal);
            m_AllProperties.ManifoldTemperatureReadyProperty.Update(e.StatusParameters.ManifoldTemperatureReady);
            m_AllProperties.ManifoldTemperatureValueProperty.Update(e.StatusParameters.ManifoldTemperatureValue);
            m_AllProperties.ManifoldTemperatureControlProperty.Update(e.StatusParameters.ManifoldTemperatureControl);
            m_AllProperties.TransferLineTemperatureNominalProperty.Update(e.StatusParameters.TransferLineTemperatureNominal);
            m_AllProperties.TransferLineTemperatureReadyProperty.Update(e.StatusParameters.TransferLineTemperatureReady);
            m_AllProperties.TransferLineTemperatureValueProperty.Update(e.StatusParameters.TransferLineTemperatureValue);
            m_AllProperties.TransferLineTemperatureControlProperty.Update(e.StatusParameters.TransferLineTemperatureControl);
            m_AllProperties.LoopFillModeProperty.Update(e.StatusParameters.LoopFillMode);
            m_AllProperties.LoopPressureProperty.Update(e.StatusParameters.LoopPressure);
            m_AllProperties.LoopRateProperty.Update(e.StatusParameters.LoopRate);
            m_AllProperties.LoopFillTimeProperty.Update(e.StatusParameters.LoopFillTime);
            m_AllProperties.LoopEquilibrationTimeProperty.Update(e.StatusParameters.LoopEquilibrationTime);
            m_AllProperties.VialEquilibrationTimeProperty.Update(e.StatusParameters.VialEquilibrationTime);
            m_AllProperties.ShakingProperty.Update((Int32)e.StatusParameters.Shaking);
            m_AllProperties.InjectTimeProperty.Update(e.StatusParameters.InjectTime);
            m_AllProperties.InjectionModeProperty.Update(e.StatusParameters.InjectionMode);
            m_AllProperties.IsVialVentingProperty.Update(e.StatusParameters.IsVialVenting);
            m_AllProperties.VialVentingProperty.Update(e.StatusParameters.VialVenting);
            m_AllProperties.PunctureProperty.Update(e.StatusParameters.Puncture);
            m_AllProperties.InjectionNumberProperty.Update(e.StatusParameters.InjectionNumber);
            m_AllProperties.PurgeTimeProperty.Update(e.StatusParameters.PurgeTime);
            m_AllProperties.PurgeFlowProperty.Update(e.StatusParameters.PurgeFlow);
            m_AllProperties.GCCycleTimeProperty.Update(e.StatusParameters.GCCycleTime);
            // Barcode settings are copied only when barcode reading is enabled in the
            // configuration. Otherwise those symbols keep their previous values.
            if (barcodeActivated) {
                m_AllProperties.BarcodeReadingProperty.Update(e.StatusParameters.BarcodeReading);
                m_AllProperties.BarcodeReadErrorActionProperty.Update((Int32)e.StatusParameters.BarcodeReadErrorAction);
            }
            m_AllProperties.WaitForManifoldTempReadyProperty.Update(e.StatusParameters.WaitForManifoldTempReady);
            m_AllProperties.WaitForTransferLineTempReadyProperty.Update(e.StatusParameters.WaitForTransferLineTempReady);
            m_AllProperties.VialSizeProperty.Update((Int32)e.StatusParameters.VialSize);
            m_AllProperties.PressurizationModeProperty.Update(e.StatusParameters.PressurizationMode);
            m_AllProperties.AuxVolumeProperty.Update(e.StatusParameters.AuxVolume);
            m_AllProperties.AuxTimeProperty.Update(e.StatusParameters.AuxTime);
            m_AllProperties.AuxPressureProperty.Update(e.StatusParameters.AuxPressure);
            m_AllProperties.AuxFlowProperty.Update(e.StatusParameters.AuxFlow);
            m_AllProperties.PressureEquilibrationTimeProperty.Update(e.StatusParameters.PressureEquilibrationTime);
            m_AllProperties.GCNotReadyActionProperty.Update((Int32)e.StatusParameters.GCNotReady);
            m_AllProperties.StatusProperty.Update((Int32)e.StatusParameters.Status);
            // The ready symbol is derived rather than copied. Inside a subsequence, active phases
            // still report 1, as decided by IsReadyForRun.
            m_AllProperties.ReadyProperty.Update(IsReadyForRun(e.StatusParameters.Status) ? 1 : 0);
            // The carrier pressure and flow readings exist only in some trees, so they are
            // null-checked, unlike most properties here.
            if (m_AllProperties.CarrierPressureProperty != null) {
                m_AllProperties.CarrierPressureProperty.Update(e.StatusParameters.CarrierPressure);
            }
            if (m_AllProperties.CarrierFlowProperty != null) {
                m_AllProperties.CarrierFlowProperty.Update(e.StatusParameters.CarrierFlow);
            }
            m_AllProperties.SamplingPositionProperty.Update(e.StatusParameters.SamplingPosition);
            m_AllProperties.SHSCycleTimeProperty.Update(e.StatusParameters.SHSCycleTime);
            m_AllProperties.PiiTimeProperty.Update(e.StatusParameters.PiiTime);

            // Update Vials Status
            for (int ovenPosition = 0; ovenPosition < DriverConstants.MaxOvenPosition; ovenPosition++) {
                // The audit step must see the vial's old number, step and elapsed time, so it runs
                // before the Update calls that follow.
                var istatusUpdate = e.StatusParameters.VialInOven[ovenPosition];
                var vialStatus = m_AllProperties.VialsInOvenProperties[ovenPosition];
                PrintVialStatusUpdateToAuditTrail(vialStatus, istatusUpdate, ovenPosition, e.StatusParameters);
                vialStatus.VialNumberProperty.Update(istatusUpdate.VialNumber);
                vialStatus.StepProperty.Update(istatusUpdate.Step);
                vialStatus.TotalTimeProperty.Update(istatusUpdate.TotalTime);
                vialStatus.ElapsedTimeProperty.Update(istatusUpdate.ElapsedTime);
                // The new step is stored last, and the next snapshot's
                // PrintVialStatusUpdateToAuditTrail compares against it.
                vialStatus.CurrentOvenStep = istatusUpdate.StepConstant;
            }

            // Update Progression
            m_AllProperties.CycleTimeProperty.Update(e.StatusParameters.TimeProgression.CycleTime);
            // Progress times are copied one-to-one from the snapshot's time progression.
            m_AllProperties.TotalCycleTimeProperty.Update(e.StatusParameters.TimeProgression.TotalCycleTime);
            m_AllProperties.ActualActionElapsedTimeProperty.Update(e.StatusParameters.TimeProgression.CurrentActionElapsedTime);
            m_AllProperties.TotalEquilibrationTimeProperty.Update(e.StatusParameters.TimeProgression.TotalEquilibrationTime);
            m_AllProperties.TotalPressurizationTimeProperty.Update(e.StatusParameters.TimeProgression.TotalPressurizationTime);
            m_AllProperties.TotalPressEquilibrationTimeProperty.Update(e.StatusParameters.TimeProgression.TotalPressEquilibrationTime);
            m_AllProperties.TotalLoopFillTimeProperty.Update(e.StatusParameters.TimeProgression.TotalLoopFillTime);
            m_AllProperties.TotalLoopEquilibrationTimeProperty.Update(e.StatusParameters.TimeProgression.TotalLoopEquilibrationTime);
            m_AllProperties.TotalInjectionTimeProperty.Update(e.StatusParameters.TimeProgression.TotalInjectionTime);
            m_AllProperties.TotalVialVentingTimeProperty.Update(e.StatusParameters.TimeProgression.TotalVialVentingTime);
            m_AllProperties.TotalPurgeTimeProperty.Update(e.StatusParameters.TimeProgression.TotalPurgeTime);

            m_AllProperties.CurrentVialPressureProperty.Update(e.StatusParameters.CurrentVialPressure);
            m_AllProperties.CurrentAuxFlowProperty.Update(e.StatusParameters.CurrentAuxFlow);

            // With no carrier gas control, none of the carrier symbols are updated. Flow mode
            // updates the flow-only symbols and pressure mode the column symbols, with shared
            // carrier fields updated in both.
            if (carrierGasControlType != CarrierGasControlType.None) {
                m_AllProperties.CarrierCtrlProperty.Update(e.StatusParameters.CarrierCtrl ? 1 : 0);
                m_AllProperties.CarrierGasProperty.Update((Int32)e.StatusParameters.CarrierGas);
                m_AllProperties.CarrierColumnTypeProperty.Update(e.StatusParameters.CarrierColumnType);
                m_AllProperties.CarrierFlowModePropertyValue = e.StatusParameters.FlowMode;
                // The reported flow is raised to the data type's minimum when it is lower. For
                // example, with a minimum of 1 and a reported SHSFlow of 0, the symbol shows 1.
                m_AllProperties.CarrierNominalFlowProperty.Update(e.StatusParameters.SHSFlow < m_AllProperties.CarrierNominalFlowProperty.DataType.Minimum
                    ? m_AllProperties.CarrierNominalFlowProperty.DataType.Minimum
                    : e.StatusParameters.SHSFlow);
            }
            // Flow-controlled carrier gas updates injection flow, injection time, GC flow, GC
            // pressure and maximum pressure.
            if ((carrierGasControlType == CarrierGasControlType.Flow)) {
                m_AllProperties.InjectionFlowProperty.Update(e.StatusParameters.InjectionFlow);
                m_AllProperties.InjectionTimeProperty.Update(e.StatusParameters.InjectionTime);
                m_AllProperties.GCFlowProperty.Update(e.StatusParameters.GCFlow);
                m_AllProperties.GCPressureProperty.Update(e.StatusParameters.GCPressure);
                m_AllProperties.MaxPressureProperty.Update(e.StatusParameters.MaxPressure);
            }
            // Pressure control updates the column geometry and clamps the nominal pressure to its
            // data type minimum, in the same way as the nominal flow.
            if (carrierGasControlType == CarrierGasControlType.Pressure) {
                m_AllProperties.CarrierColumnOutputProperty.Update(e.StatusParameters.CarrierColumnOutput);
                m_AllProperties.ColumnDiameterProperty.Update(e.StatusParameters.ColumnDiameter);
                m_AllProperties.ColumnLengthProperty.Update(e.StatusParameters.ColumnLength);
                m_AllProperties.FilmThicknessProperty.Update(e.StatusParameters.FilmThickness);
                m_AllProperties.CarrierNominalPressureProperty.Update(e.StatusParameters.SHSPressure < m_AllProperties.CarrierNominalPressureProperty.DataType.Minimum ? m_AllProperties.CarrierNominalPressureProperty.DataType.Minimum : e.StatusParameters.SHSPressure);
            }

            // Runs after all symbols are updated, so a message that aborts the sample is logged
            // after the UI reflects the snapshot.
            RaiseAMessageAccordingToTheAnalysisStatus(e.StatusParameters);
        }

        /// <summary>
        /// Generates a message only when the analysis status differs from the last one seen, and
        /// routes it through the error-log handler so Warning and Error levels also manage
        /// DelayTermination. For example, Running followed by VialMissing with MissingVial set to
        /// Abort logs an Error and releases a raised termination delay.
        /// </summary>
        private void RaiseAMessageAccordingToTheAnalysisStatus(TriPlus300HSStatusParameters statusParameter) {
            ErrorLogEventArgs message = null;

            // Raise a message for any change of the Analysis Status
            if (m_CurrentAnalysisStatus != statusParameter.AnalysisStatus) {
                // The generator runs under the configuration lock because it reads the
                // missing-vial, wrong-size or leak-test settings from the accessor.
                using (var accessor = m_Configuration.Lock) {
                    message = m_AnalysisStatusMessage[statusParameter.AnalysisStatus].Invoke(accessor.Parameters, statusParameter);
                }
                // The status is stored after the generator returns, so a generator that throws
                // leaves the old status in place and the change is retried on the next snapshot.
                m_CurrentAnalysisStatus = statusParameter.AnalysisStatus;
                if (message != null) {
                    // A null sender marks the call as internal. mStateMachineProxy_ErrorLog does
                    // not use the sender.
                    this.mStateMachineProxy_ErrorLog(null, message);
                }
            }
        }

        /// <summary>
        /// The cached state is written under the lock because mDevice_OnPreflightEnd and the status
        /// handler read it from other threads. Leaving Sampling, for any new state, releases the
        /// termination delay at once.
        /// </summary>
        private void mStateMachineProxy_StateChanged(object sender, StateChangedEventArgs e) {
            lock (m_DeviceStateLock) {
                m_DeviceState = e.NewState;
            }
            if (e.OldState == TriPlusStateType.Sampling) {
                StopDelayTermination(0);
            }
        }

        /// <summary>
        /// The end of the purge is the normal point at which the inject command's termination delay
        /// is released.
        /// </summary>
        private void mStateMachineProxy_PurgeFinished(object sender, EventArgs e) {
            // Purge Finished: reset the delay termination flag
            StopDelayTermination(0);
        }

        /// <summary>
        /// If the DDK is waiting on DelayTermination, a Warning aborts the current sample with the
        /// message and then releases the delay, while an Error only releases it. Both are needed so
        /// the run does not wait for a ready signal that will not come. Every message is then
        /// logged at its own level.
        /// </summary>
        private void mStateMachineProxy_ErrorLog(object sender, ErrorLogEventArgs e) {
            bool waitingForTermination;
            lock (m_DeviceStateLock) {
                waitingForTermination = m_Device.DelayTermination;
            }
            // The flag is copied under the lock and acted on outside it. StopDelayTermination
            // takes the lock again itself.
            if (waitingForTermination) {
                // for Abort and Error avoid Chrom to hang while waiting the instrument to be Ready to terminate.
                if (e.Level == AuditLevel.Warning || e.Level == AuditLevel.Error) {
                    if (e.Level == AuditLevel.Warning) {
                        m_Device.AbortSample(e.Message);
                    }
                    StopDelayTermination(0);
                }
            }
            // Logging happens whether or not a delay was pending, so Message and Trace entries
            // from the generators reach the audit trail unchanged.
            m_Device.AuditMessage(e.Level, e.Message);
        }

        /// <summary>
        /// Only wires dependencies and lookup tables. The DDK device, the symbol tree and all event
        /// subscriptions are created in Initialize, which must be called before the handler
        /// receives any events.
        /// </summary>
        public TriPlus300HSSymbolsHandler(IDDK ddk, ParametersProvider<ConfigurationParameters> configuration, ITriPlus300HSStateMachineProxy stateMachineProxy, ITriPlus300HSDevice triPlus300HsDevice) {
            this.m_DDK = ddk;
            this.m_Configuration = configuration;
            this.m_StateMachineProxy = stateMachineProxy;
            this.m_TriPlus300HsDevice = triPlus300HsDevice;
            this.m_DeviceStateLock = new object();

            // Covers the three pressure units the configuration can select. CreateSymbolsTree
            // depends on every configured unit having an entry.
            this.m_UnitDictionary = new Dictionary<PressureUnitType, Unit>();
            this.m_UnitDictionary.Add(PressureUnitType.Kpa, Unit.KPascal);
            this.m_UnitDictionary.Add(PressureUnitType.Psi, Unit.PSI);
            this.m_UnitDictionary.Add(PressureUnitType.Bar, Unit.Bar);
            // Placeholder unit until CreateSymbolsTree reads the configured one.
            this.m_PressureUnit = this.m_UnitDictionary[PressureUnitType.Kpa];

            // The sequence manager is created here, shares the state-machine proxy and is used by
            // the run, broadcast and analysis-status handlers.
            this.m_SequenceManager = new SequenceManager(m_StateMachineProxy);
            // Subscribed for the lifetime of this object. DisconnectEvents does not remove this
            // handler.
            this.m_SequenceManager.SkipVialInError += mSequenceManager_SkipVialInError;

            // Matches the initial Idle expectation, so the first Idle snapshot is not logged as a
            // change.
            this.m_CurrentAnalysisStatus = AnalysisStatus.Idle;
            // Each analysis status maps to its generator. A status without an entry cannot be
            // looked up in RaiseAMessageAccordingToTheAnalysisStatus.
            this.m_AnalysisStatusMessage = new Dictionary<AnalysisStatus, GenerateAnalysisMessage>();
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.Idle, GenerateIdleMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.BarcodeReadError, GenerateBarcodeReadErrorMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.BarcodeReadErrorIgnored, GenerateBarcodeReadErrorIgnoredMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.LeakCheckFailed, GenerateLeakCheckFailedMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.LeakCheckFailedIgnored, GenerateLeakCheckFailedIgnoredMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.Running, GenerateRunningMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.Starting, GenerateStartingMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.VialMissing, GenerateVialMissingMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.VialWrongVialSize, GenerateWrongVialSizeMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.VialWrongVialSizeIgnored, GenerateVialWrongVialSizeIgnoredMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.GcNotReadyVialSkipped, GenerateGCNotReadyVialSkippedMessage);
            this.m_AnalysisStatusMessage.Add(AnalysisStatus.GcNotReadyIgnored, GenerateGCNotReadyIgnoredMessage);
        }

        /// <summary>
        /// Called when the sequence manager decides to skip a vial in error. A follow-up
        /// missing-vial error releases the termination delay at once; any other error releases it
        /// after a 10 s grace timer. It then records the skip, aborts the DDK sample with the error
        /// text and aborts the current sample in the state machine.
        /// </summary>
        private void mSequenceManager_SkipVialInError(object sender, VialInErrorEventArgs e) {
            // The grace delay uses a one-shot timer. While it runs, other StopDelayTermination
            // calls are ignored, so DelayTermination stays raised for the full 10 s.
            StopDelayTermination(e.FollowUpMissingVialError ? 0 : 10);
            // this flag prevent from entering it again in case the server mis an abort.
            m_SkippedInjection = true;
            // calling this method to abort e.g.: happend when trying to inject a vial in the SLIM.
            m_Device.AbortSample(e.ErrorMessage);

            // The state-machine abort comes after the DDK sample abort, so the audit trail shows
            // the error before the instrument is told to stop.
            m_StateMachineProxy.AbortCurrentSample();

        }
        #endregion

        #region ITriPlus300HSTraysHandler Members

        /// <summary>
        /// Order matters: the device name is read under the configuration lock, the DDK device is
        /// created, the symbol tree is built on it, events are connected, tray positions are
        /// filled, vial update flags are cleared, and the list of symbols accepting UDCs or
        /// formulas is built.
        /// </summary>
        public void Initialize() {
            // get the current configuration
            string deviceName;
            // The device name is copied out so the lock is not held while the DDK creates the
            // device.
            using (var accessor = m_Configuration.Lock) {
                deviceName = accessor.Parameters.DeviceName;
            }

            // create the top level device symbol
            m_Device = m_DDK.CreateDevice(deviceName, string.Empty);
            // Setting ImmediateNotReady on the new device before any symbol exists means it is in
            // place before the first status update.
            m_Device.ImmediateNotReady = true;
            // Needs m_Device, which was just created, as the owner of all properties.
            CreateSymbolsTree();
            // Subscriptions need the properties built by CreateSymbolsTree.
            ConnectEvents();

            // Fills the tray description and SupportedVialPositions that the position checks in
            // preflight depend on.
            UpdateTrayConfiguration(m_Configuration);

            // ConnectEvents already cleared these flags; clearing them again after the tray update
            // ensures they start disabled before any sequence begins.
            SetRequiresUpdateFlagForVialsInOven(false);

            // IsUdcOrFormula calls Contains on this list, so it must exist before any preflight
            // set is validated.
            FillListOfSymbolsSupportingUdcAndFormulas();
        }

        /// <summary>
        /// Without a property tree an empty list is created, so IsUdcOrFormula still works and
        /// rejects every empty value.
        /// </summary>
        private void FillListOfSymbolsSupportingUdcAndFormulas() {
            if (m_AllProperties == null) {
                m_SymbolsSupportingUdcAndFormulas = new List<ISymbol>();
                return;
            }

            // Only the listed numeric symbols may carry UDC or formula values outside
            // pre-execution checks. Mode, controller, carrier and inject symbols are not listed,
            // so their setters can assume a value is present.
            this.m_SymbolsSupportingUdcAndFormulas = new List<ISymbol> {
                this.m_AllProperties.TransferLineTemperatureNominalProperty,
                this.m_AllProperties.ManifoldTemperatureNominalProperty,
                this.m_AllProperties.OvenTemperatureNominalProperty,
                this.m_AllProperties.LoopPressureProperty,
                this.m_AllProperties.LoopRateProperty,
                this.m_AllProperties.LoopFillTimeProperty,
                this.m_AllProperties.TotalLoopEquilibrationTimeProperty,
                this.m_AllProperties.VialEquilibrationTimeProperty,
                this.m_AllProperties.InjectTimeProperty,
                this.m_AllProperties.PurgeTimeProperty,
                this.m_AllProperties.PurgeFlowProperty,
                this.m_AllProperties.AuxFlowProperty,
                this.m_AllProperties.AuxPressureProperty,
                this.m_AllProperties.AuxTimeProperty,
                this.m_AllProperties.AuxVolumeProperty,
                this.m_AllProperties.PressureEquilibrationTimeProperty,
                this.m_AllProperties.InjectionNumberProperty
            };
        }

        /// <summary>
        /// Passes configuration messages straight to the device audit trail, so it needs Initialize
        /// to have created m_Device.
        /// </summary>
        public void LogConfigurationMessage(AuditLevel level, string message) {
            m_Device.AuditMessage(level, message);
        }

        /// <summary>
        /// Derives the number of vial positions from the configuration, publishes a matching tray
        /// drawing, and rebuilds SupportedVialPositions as keys 1 to N with invariant string
        /// values. For example, SixtyVials gives keys 1 to 60 with values "1" to "60". A null
        /// provider changes nothing.
        /// </summary>
        public void UpdateTrayConfiguration(ParametersProvider<ConfigurationParameters> configuration) {
            if (configuration == null) {
                return;
            }

            // Without an autosampler, and outside demo mode, only the oven positions are used, and
            // neither tray drawing branch applies.
            var vialsPerSlice = DriverConstants.MaxOvenPosition;

            using (var accessor = configuration.Lock) {
                // Any capacity other than SixtyVials is treated as 120 vials.
                if (accessor.Parameters.SamplerType != ASSamplerType.None || accessor.Parameters.IsDemoModeActive) {
                    vialsPerSlice = accessor.Parameters.TrayCapacity == TrayCapacityType.SixtyVials ? 60 : 120;
                }
            }

            // The 120-vial layout has six slices of 20 vials in six levels of 1, 2, 3, 4, 5 and 5,
            // with slices starting at vials 1, 21, 41, 61, 81 and 101.
            if (vialsPerSlice == 120) {
                // These geometry values feed CreateOrUpdateTrayDescription. The angle offset and
                // vials-per-level arrays must have the same length, or only the tray outline is
                // written.
                var properties = new TrayDescriptionProperties() {
                    AngelOffsetPerLevel = new double[] { 0, 14, 16, 18, 20, 21 },
                    Diameter = 44,
                    NumberOfVialsPerLevel = new int[] { 1, 2, 3, 4, 5, 5 },
                    NumberOfVialsPerSlice = 20,
                    RadiusIncrement = 3,
                    StartingVialNumberPerSlice = new int[] { 1, 21, 41, 61, 81, 101 }
                };

                CreateOrUpdateTrayDescription(properties);

                // Update the tray design property for the AS Symbol.
                if (m_AllProperties.AsTrayCapacityProperty != null) {
                    // The AS symbol's tray capacity text is updated only when that symbol exists
                    // in the tree.
                    m_AllProperties.AsTrayCapacityProperty.Update(TrayCapacityType.OneTwentyVials.GetText());
                }
            }
            else {
                // The 60-vial layout has six slices of 10 vials in four levels of 1, 2, 3 and 4,
                // with slices starting at vials 1, 11, 21, 31, 41 and 51.
                if (vialsPerSlice == 60) {
                    // A smaller diameter and larger radius increment than the 120-vial tray. The
                    // four entries in each per-level array match the four levels.
                    var properties = new TrayDescriptionProperties() {
                        AngelOffsetPerLevel = new double[] { 0, 14, 16, 18 },
                        Diameter = 38,
                        NumberOfVialsPerLevel = new int[] { 1, 2, 3, 4 },
                        NumberOfVialsPerSlice = 10,
                        RadiusIncrement = 4,
                        StartingVialNumberPerSlice = new int[] { 1, 11, 21, 31, 41, 51 }
                    };

                    CreateOrUpdateTrayDescription(properties);

                    // Update the tray design property for the AS Symbol.
                    if (m_AllProperties.AsTrayCapacityProperty != null) {
                        m_AllProperties.AsTrayCapacityProperty.Update(TrayCapacityType.SixtyVials.GetText());
                    }
                }
            }

            // Without a positions dictionary the previous tray layout is kept and no positions are
            // validated against the new size.
            if (m_AllProperties.SupportedVialPositions != null) {
                Dictionary<int, string> positions = m_AllProperties.SupportedVialPositions;
                // The same dictionary instance is cleared and refilled, so every holder of the
                // reference sees the new range. Clearing first removes positions 61 to 120 when
                // switching from 120 to 60 vials.
                positions.Clear();
                // Vial numbers start at 1. Keys are used by the inject position checks and string
                // values by the batch sample position check.
                for (int vialNumber = 1; vialNumber <= vialsPerSlice; vialNumber++) {
                    positions.Add(vialNumber, vialNumber.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// An integer or double set with no value means the user entered a UDC or formula. It is
        /// accepted only for symbols in m_SymbolsSupportingUdcAndFormulas and only outside
        /// pre-execution checks. For example, an empty loop pressure passes in a semantic check but
        /// is rejected with a warning in a pre-execution check. Other argument types, and sets with
        /// a value, return false.
        /// </summary>
        private bool IsUdcOrFormula(SetPropertyEventArgs args) {
            SetIntPropertyEventArgs intArgument = args as SetIntPropertyEventArgs;
            SetDoublePropertyEventArgs doubleArgument = args as SetDoublePropertyEventArgs;
            if (((intArgument != null) && (intArgument.NewValue == null))
                || ((doubleArgument != null) && (doubleArgument.NewValue == null))) {
                // no value => formula or udc => error/warning

                // Precheck can evaluate udc/formula errors
                if (!m_SymbolsSupportingUdcAndFormulas.Contains(args.Property)
                    || args.RunContext.IsPreExecCheck) {
                    // The warning is logged here, so callers only skip their own processing when
                    // this returns true.
                    m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.NoUdcOrFormulaAllowed);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the tray description string: an ellipse of the given diameter followed by six
        /// slices. Each slice is a tubes block with one arc per level, listing vial count, radius,
        /// height, start angle, angular step and first vial number. The result replaces the
        /// TrayDescriptionProperty value when that symbol exists.
        /// </summary>
        private void CreateOrUpdateTrayDescription(TrayDescriptionProperties properties) {
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            var tray = new StringBuilder();
            tray.Append("tray{\"\";pos{0;0};form{elli;");
            // Formatted with the invariant culture, so a diameter of 44 appears as 44.00 whatever
            // the user's locale.
            tray.AppendFormat(cultureInfo, "{0:f};{1:f}", properties.Diameter, properties.Diameter);
            tray.Append("};");

            var numberOfSlice = 6;
            // The arc radius sits 1.25 inside the edge: for diameter 44 it is 44 / 2 - 1.25 =
            // 20.75, and for 38 it is 17.75.
            var externalArcRadius = properties.Diameter / 2.0 - 1.25;
            var startAngle = 90.0;
            var sliceAngle = 360.0 / numberOfSlice;
            var arcHeight = 4.5;
            // Will hold, for each level, the one-based offset of its first vial within a slice.
            int[] numberOfVialsPerLevel = null;

            var numberOfVialsPerLevelDict = new Dictionary<int, int>();

            if (properties.NumberOfVialsPerLevel != null) {
                numberOfVialsPerLevel = new int[properties.NumberOfVialsPerLevel.Length];
                for (int i = 0; i < properties.NumberOfVialsPerLevel.Length; i++) {
                    numberOfVialsPerLevelDict.Add(i, properties.NumberOfVialsPerLevel[i]);
                    // Running sum of the previous levels' counts. For the 120-vial counts 1, 2, 3,
                    // 4, 5 and 5, the offsets are 1, 2, 4, 7, 11 and 16.
                    numberOfVialsPerLevel[i] = (i == 0) ? 1 : (numberOfVialsPerLevel[i - 1] + properties.NumberOfVialsPerLevel[i - 1]);
                }
            }

            // The slices are written only when every array is present and the offsets match the
            // angle offsets in length. Otherwise the string holds just the tray header.
            if (properties.StartingVialNumberPerSlice != null && numberOfVialsPerLevel != null
                && properties.AngelOffsetPerLevel != null
                && numberOfVialsPerLevel.Length == properties.AngelOffsetPerLevel.Length) {
                // Six slices of 60 degrees each, starting at 90 degrees and moving clockwise by
                // one slice per index.
                for (int index = 0; index < numberOfSlice; index++) {
                    // The doubled braces are format escapes, so each tubes block opens with single
                    // literal braces.
                    tray.AppendFormat(cultureInfo, "tubes{{form{{elli;3;3}};");
                    // Dictionary order follows insertion, so levels are emitted from 0 outward,
                    // matching the height and angle arrays indexed by item.Key.
                    foreach (var item in numberOfVialsPerLevelDict) {
                        // For example, on the 120-vial tray, slice index 1 at level 2 gives count
                        // 3, height 4.5 + 2 × 3 = 10.5, start angle 90 - 60 + 16 = 46, step -60 /
                        // 3 = -20, and first vial 21 + 4 - 1 = 24. Level 0 always uses a zero
                        // step, since it holds a single vial.
                        tray.AppendFormat(cultureInfo, "arc{{{0:f};{1:f};{2:f};{3:f};{4:f};{5:f};" +
                                                       "enum{{\"%p%\";{6:d} }};name{{\"%p%\";{7:d} }}}};",
                            (double)item.Value, externalArcRadius, externalArcRadius, arcHeight + item.Key * properties.RadiusIncrement,

                            (startAngle - sliceAngle * index + properties.AngelOffsetPerLevel[item.Key]),

                            (item.Key == 0 || item.Value == 0) ? 0.0 : -sliceAngle / item.Value,

                            properties.StartingVialNumberPerSlice[index] + numberOfVialsPerLevel[item.Key] - 1,

                            properties.StartingVialNumberPerSlice[index] + numberOfVialsPerLevel[item.Key] - 1);
                    }

                    // Closes the tubes block of the current slice.
                    tray.Append("};");
                }

                // Closes the outer tray block opened by the header.
                tray.Append("};");
            }

            var vialTray = tray.ToString();

            // Trees without a tray description symbol get no update, but the string is still
            // built.
            if (m_AllProperties.TrayDescriptionProperty != null) {
                m_AllProperties.TrayDescriptionProperty.Update(vialTray);
            }
        }

        /// <summary>
        /// It's not possible to know which symbol has be originaly editted by the user
        /// (because bindings switch back and forth the property and the CommandStep)
        /// This function return true if we are leaving Preflight if there is only an abort command.
        /// </summary>
        private bool IsOnlyAbortCommand(IRunContext context) {
            //We make sure we are in a manual mode, otherwise return false!
            if (!context.IsManual) {
                // The loop below never runs for non-manual contexts.
                return false;
            }

            // Any sampler property assignment returns false at once. Sampler commands set sawAbort
            // if named AbortAnalysis and anotherSymbol otherwise. Commands of other devices are
            // ignored, latch and sync steps are ignored, and any other step kind counts as another
            // symbol. For example, [latch, AbortAnalysis] gives true, and a program with only a
            // latch step also gives true.
            bool sawAbort = false;
            bool anotherSymbol = false;

            foreach (object item in context.ProgramSteps) {
                IPropertyAssignmentStep property = item as IPropertyAssignmentStep;
                ICommandStep command = item as ICommandStep;

                if (property != null) {
                    // A property of this device in the program means the user changed a setting,
                    // so the readiness checks must run.
                    if (CheckIfSymbolBelongsToSampler(property.Property)) {
                        return false;
                    }
                }
                else if (command != null) {
                    if (CheckIfSymbolBelongsToSampler(command.Command)) {
                        // Compared by exact command name with the invariant culture.
                        if (String.Compare(command.Command.Name, "AbortAnalysis", StringComparison.InvariantCulture) == 0) {
                            sawAbort = true;
                        }
                        else {
                            anotherSymbol = true;
                        }
                    }
                }
                else {
                    // Latch and sync steps are structural and do not count as user edits.
                    if (!(item is ILatchStep) && !(item is ISyncStep)) {
                        anotherSymbol = true;
                    }
                }
            }

            // True when an abort was seen, even alongside other sampler commands, or when nothing
            // but ignorable steps was found.
            return sawAbort || !anotherSymbol;
        }

        /// <summary>
        /// It's not possible to know which symbol has be originaly editted by the user
        /// (because bindings switch back and forth the property and the CommandStep)
        /// This function return true if we are leaving Preflight if there only is a connect or disconnect command
        /// or a change of the property Connected.
        /// </summary>
        private bool IsOnlyManualConnectDisconnect(IRunContext context) {
            //We make sure we are in a manual mode, otherwise return false!
            if (!context.IsManual) {
                // Non-manual contexts never count as connect or disconnect only.
                return false;
            }

            // sawConnectDisconnect is overwritten by each matching step, so the last Connected,
            // Connect or Disconnect step decides it. That step counts only if it belongs to this
            // device. Steps with other names, whether properties, commands or other kinds except
            // latch and sync, count as another symbol.
            bool sawConnectDisconnect = false;
            bool anotherSymbol = false;

            foreach (IProgramStep p in context.ProgramSteps) {
                IPropertyAssignmentStep property = p as IPropertyAssignmentStep;
                ICommandStep command = p as ICommandStep;

                // A Connected property of another device still matches by name and sets the flag
                // to false rather than counting as another symbol.
                if ((property != null) && (String.Compare(property.Property.Name, "Connected", StringComparison.InvariantCulture) == 0)) {
                    sawConnectDisconnect = CheckIfSymbolBelongsToSampler(property.Property);
                }
                else {
                    // Connect and Disconnect commands are matched by exact name. Ownership then
                    // decides the flag.
                    if ((command != null) && ((String.Compare(command.Command.Name, "Connect", StringComparison.InvariantCulture) == 0)
                        || (String.Compare(command.Command.Name, "Disconnect", StringComparison.InvariantCulture) == 0))) {
                        sawConnectDisconnect = CheckIfSymbolBelongsToSampler(command.Command);
                    }
                    else {
                        // Latch and sync steps are ignored, as in IsOnlyAbortCommand.
                        if (!(p is ILatchStep) && !(p is ISyncStep)) {
                            anotherSymbol = true;
                        }
                    }
                }
            }

            // True for a sampler connect change, or for a program with nothing but latch and sync
            // steps.
            return sawConnectDisconnect || !anotherSymbol;
        }

        /// <summary>
        /// Walks up the owner chain and returns true as soon as an ancestor is the device created
        /// in Initialize. The symbol itself is never compared, and a null symbol or a symbol
        /// without an owner returns false.
        /// </summary>
        private bool CheckIfSymbolBelongsToSampler(ISymbol symbol) {
            while (symbol != null && symbol.Owner != null) {
                if (symbol.Owner == this.m_Device) {
                    return true;
                }

                symbol = symbol.Owner;
            } // end while
            return false;
        }

        /// <summary>
        /// Lowers DelayTermination, at once for a zero or negative grace period or after a one-shot
        /// timer otherwise. For example, 10 gives a 10000 ms timer. While a timer is pending, all
        /// calls, including immediate ones, do nothing until it fires.
        /// </summary>
        private void StopDelayTermination(int gracePeriodInSec) {
            lock (m_DeviceStateLock) {
                // This check and the timer callback both run under the same lock, so exactly one
                // pending release can exist at a time.
                if (!m_StopDelayTerminationPending) {
                    // The pending flag is set before the timer starts, so a call arriving during
                    // the grace period sees it and returns.
                    if (gracePeriodInSec > 0) {
                        m_StopDelayTerminationPending = true;
                        System.Timers.Timer timer = new System.Timers.Timer(gracePeriodInSec * 1000);
                        // The Elapsed callback runs on a thread-pool thread and takes the
                        // device-state lock before clearing both the pending flag and
                        // DelayTermination.
                        timer.Elapsed += (sender, args) => {
                            lock (m_DeviceStateLock) {
                                m_StopDelayTerminationPending = false;
                                this.m_Device.DelayTermination = false;
                            }
                        };
                        // AutoReset false makes the timer fire once, so the release is not
                        // repeated.
                        timer.AutoReset = false;
                        timer.Start();
                    }
                    else {
                        // Immediate release applies only when no timer is pending, because of the
                        // enclosing check.
                        this.m_Device.DelayTermination = false;
                    }
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The finalizer does nothing: Dispose(false) skips the managed cleanup, which is all that
        /// Dispose(bool) performs.
        /// </summary>
        ~TriPlus300HSSymbolsHandler() {
            Dispose(false);
        }

        /// <summary>
        /// Detaches all events, then suppresses finalization because nothing is left for the
        /// finalizer to do.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Events are detached only on an explicit Dispose and only the first time, guarded by
        /// m_disposed.
        /// </summary>
        private void Dispose(bool cleanManaged) {
            if (cleanManaged && !this.m_disposed) {
                this.DisconnectEvents();
                this.m_disposed = true;
            }
        }
        #endregion
    }
}
