/*
 * Tracks which instruments currently run sequences on this device and checks that a set of shared
 * properties, such as a temperature, is given the same value across those instruments. Init must
 * be called once before anything else: it stores the dependencies and hooks the device's sequence
 * and batch-preflight events and each shared property's preflight-set event. The sequence start,
 * change and end handlers keep m_ActiveSequences current. When a batch preflight ends and another
 * instrument's running sequence assigns a shared property, the batch is checked first against
 * itself and then against each running sequence, with mismatches raised as audit errors or
 * warnings. Manual ready checks only raise a warning.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>Class to check, if the temperature of a shared resource is the same for every instrument</summary>
    internal class SharedTemperatureChecker
    {
        /// <summary>
        /// Running sequence preflights keyed by instrument; a later start or change for the same
        /// instrument replaces the earlier entry, so each instrument holds at most one.
        /// </summary>
        private readonly IDictionary<InstrumentID, ISequencePreflight> m_ActiveSequences;
        /// <summary>
        /// A list copied from the enumerable passed to Init; it filters assignment steps and
        /// supplies the names used in messages.
        /// </summary>
        private IList<IProperty> m_SharedProperties;
        private IDevice m_Device;
        /// <summary>
        /// Its value gates the manual ready-check warning; a null value or one of zero or less
        /// skips the check.
        /// </summary>
        private IIntProperty m_TempControl;
        private IVanquishSampler_DriverInfo m_DriverInfo;

        /// <summary>
        /// Only the dictionary is created here; every other field stays null until Init runs.
        /// </summary>
        internal SharedTemperatureChecker()
        {
            m_ActiveSequences = new Dictionary<InstrumentID, ISequencePreflight>();
        }

        /// <summary>
        /// Must be called once; calling it again adds the handlers a second time, so each event
        /// would be handled twice.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IDevice owner, IIntProperty tempControl,
            IEnumerable<IProperty> sharedProperties)
        {
            m_DriverInfo = driverInfo as IVanquishSampler_DriverInfo;
            m_Device = owner;
            m_TempControl = tempControl;
            m_SharedProperties = sharedProperties.ToList();

            m_Device.OnSequenceStart += OnSequenceStart;
            m_Device.OnSequenceChange += OnSequenceChange;
            m_Device.OnSequenceEnd += OnSequenceEnd;
            m_Device.OnBatchPreflightEnd += OnBatchPreflightEnd;

            // Every shared property reports manual preflight assignments through the same handler.
            foreach (var property in m_SharedProperties)
            {
                property.OnPreflightSetProperty += OnPreflightSetProperty;
            }
        }

        /// <summary>
        /// Preflights without a SequencePreflight are ignored; otherwise the instrument is added or
        /// its entry replaced.
        /// </summary>
        private void OnSequenceStart(SequencePreflightEventArgs args)
        {
            if (args.SequencePreflight != null)
            {
                InstrumentID instrument = args.SequencePreflight.InstrumentID;
                m_ActiveSequences[instrument] = args.SequencePreflight;
                var message = string.Format("Module {0} Device_OnSequenceStart, added {1}", m_Device.Name, instrument);
                m_DriverInfo.DumpWithSource("SharedTempChecker", message);
            }
        }

        /// <summary>
        /// A new sequence takes priority: the old one is removed only when no new preflight is
        /// given, e.g. new null and old on instrument A removes A.
        /// </summary>
        private void OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            if (newSequenceArgs != null && newSequenceArgs.SequencePreflight != null)
            {
                InstrumentID instrument = newSequenceArgs.SequencePreflight.InstrumentID;
                m_ActiveSequences[instrument] = newSequenceArgs.SequencePreflight;
                var message = string.Format("Module {0} Device_OnSequenceChange, changed {1}", m_Device.Name, instrument);
                m_DriverInfo.DumpWithSource("SharedTempChecker", message);
            }
            else if (oldSequenceArgs != null && oldSequenceArgs.SequencePreflight != null)
            {
                InstrumentID instrument = oldSequenceArgs.SequencePreflight.InstrumentID;
                // Removing an instrument that is not tracked just returns false, so repeated
                // removals are harmless.
                m_ActiveSequences.Remove(instrument);
                var message = string.Format("Module {0} Device_OnSequenceChange, removed {1}", m_Device.Name, instrument);
                m_DriverInfo.DumpWithSource("SharedTempChecker", message);
            }            
        }

        private void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            if (args.SequencePreflight != null)
            {
                InstrumentID instrument = args.SequencePreflight.InstrumentID;
                m_ActiveSequences.Remove(instrument);
                var message = string.Format("Module {0} Device_OnSequenceEnd, removed {1}", m_Device.Name, instrument);
                m_DriverInfo.DumpWithSource("SharedTempChecker", message);
            }                        
        }

        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // Set on every batch preflight end, whether or not a conflict is found below.
            args.BatchPreflight.UpdatesWanted = true;

            // Yields the first other instrument whose running sequence assigns a value to a shared
            // property, or INSTRUMENT_ID_INVALID when none does.
            InstrumentID instrumentTemp = CheckModuleIsUsedByOtherInstrument(args.BatchPreflight.InstrumentID);
            if (instrumentTemp != InstrumentID.INSTRUMENT_ID_INVALID)
            {
                var message = string.Format("Module {0} Device_OnBatchPreflightEnd, module is used already in {1}", m_Device.Name, instrumentTemp);
                m_DriverInfo.DumpWithSource("SharedTempChecker", message);
                // The batch is checked only when such an instrument exists; a batch with no other
                // instrument using the module is never checked.
                CheckSharedPropertiesAreConstant(args.BatchPreflight);
            }            
        }

        private void OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            if (args.RunContext.IsManual && args.RunContext.IsReadyCheck)
            {
                // Allow usage if temperature is off
                if (m_TempControl.Value != null && m_TempControl.Value > 0)
                {
                    // Only manual ready checks reach here, and only a warning is raised, naming
                    // the other instrument and the property being set.
                    InstrumentID instrumentTemp = CheckModuleIsUsedByOtherInstrument(args.RunContext.InstrumentID);
                    if (instrumentTemp != InstrumentID.INSTRUMENT_ID_INVALID)
                    {
                        m_Device.AuditMessage(AuditLevel.Warning, string.Format(AuditMessages.Warning_SharedTemperatureManual, m_DriverInfo.DDK.GetInstrumentName(instrumentTemp), CmHelpers.PreflightHelper.BuildQualifiedSymbolName(args.Property, m_Device)));
                    }
                }                
            }
        }

        /// <summary>
        /// Skips the checked instrument's own contexts; a step counts only when a numeric value can
        /// be read from it, so steps without a value never mark the module as used.
        /// </summary>
        private InstrumentID CheckModuleIsUsedByOtherInstrument(InstrumentID checkedInstrument)
        {
            foreach (IRunContext context in GetDistinctRunContextsOfRunningSequences().Where(context => context.InstrumentID != checkedInstrument))
            {
                bool contextIsUsingSharedProperty = CmHelpers.PreflightHelper.GetPropertyAssignmentSteps(context, m_SharedProperties).Any(
                    step => CmHelpers.PreflightHelper.GetDoubleValueFromPropertyStep(step) != null);
                if (contextIsUsingSharedProperty)
                {
                    return context.InstrumentID;
                }
            }

            return InstrumentID.INSTRUMENT_ID_INVALID;
        }

        private void CheckSharedPropertiesAreConstant(IBatchPreflight batchPreflight)
        {
            // One state per shared property, each starting with no value and no reported error.
            IList<SharedPropertyState> batchPropertyStates =
                m_SharedProperties.Select(property => new SharedPropertyState(property)).ToList();

            foreach (IRunContext context in GetDistinctRunContextsOfBatch(batchPreflight))
            {
                foreach (var step in CmHelpers.PreflightHelper.GetPropertyAssignmentSteps(context, m_SharedProperties))
                {
                    // IProperty is an interface, so == is reference equality; a step whose
                    // property is not in the shared list finds no state and is skipped.
                    SharedPropertyState state =
                        batchPropertyStates.FirstOrDefault(state1 => state1.Property == step.Property);

                    if (state != null)
                    {
                        double? valueTemp = CmHelpers.PreflightHelper.GetDoubleValueFromPropertyStep(step);
                        if (valueTemp != null)
                        {
                            if (state.Value != null)
                            {
                                // Each value is compared with the previous one stored for the same
                                // property, and only the first mismatch per property is reported,
                                // e.g. 40, 40, 35, 30 gives one error at 35.
                                if (CmHelpers.PropertyHelpers.CompareDoubles(step.Property, (double)valueTemp, (double)state.Value) != 0 &&
                                    state.HasErrorBeenReported == false)
                                {
                                    m_Device.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_SharedPropertyNotConstant,
                                        GetOtherRunningInstrumentsList(batchPreflight.InstrumentID), CmHelpers.PreflightHelper.BuildQualifiedSymbolName(step.Property, m_Device)));
                                    state.HasErrorBeenReported = true;
                                }
                            }

                            // The stored value always moves to the latest assignment, rounded, so
                            // the next step is compared with the most recent value, not the first.
                            state.Value = CmHelpers.PropertyHelpers.RoundValueAccordingToDigits(step.Property, (double)valueTemp);
                        }
                    }
                }
            }

            // If any state reported an error, then properties aren't even constant in the batch. No need to double-check error reasons.
            if (batchPropertyStates.Any(state => state.HasErrorBeenReported) == true)
            {
                return;
            }

            // Reached only when the batch is internally constant; the states logged here are those
            // compared against running sequences.
            DumpPropertyStates(batchPropertyStates);
            CheckRunningSequencesAgainstBatch(batchPropertyStates, batchPreflight.InstrumentID);
        }

        private void CheckRunningSequencesAgainstBatch(IList<SharedPropertyState> batchPropertyStates,
            InstrumentID batchInstrumentId)
        {
            // True if at least one shared property received a numeric value anywhere in the batch.
            var hasBatchTemperatureValue = batchPropertyStates.Any(state => state.Value != null);

            foreach (IRunContext context in GetDistinctRunContextsOfRunningSequences().Where(context => context.InstrumentID != batchInstrumentId))
            {
                foreach (var state in batchPropertyStates)
                {
                    // Flags are cleared for each running context so the missing-value warning can
                    // be raised once per property per context.
                    state.HasErrorBeenReported = false;
                }

                foreach (var propStep in CmHelpers.PreflightHelper.GetPropertyAssignmentSteps(context, m_SharedProperties))
                {
                    SharedPropertyState state =
                        batchPropertyStates.FirstOrDefault(state1 => state1.Property == propStep.Property);

                    if (state != null)
                    {
                        // When the batch assigns no value at all, the first matching step of a
                        // running sequence raises one warning and the whole comparison ends, so
                        // later contexts are not examined.
                        if (!hasBatchTemperatureValue)
                        {
                            string module = m_DriverInfo.DDK.GetInstrumentName(context.InstrumentID);
                            // A single shared property gets the message naming that property;
                            // several get the message listing all of them.
                            if (m_SharedProperties.Count == 1)
                            {
                                string message = string.Format(AuditMessages.Warning_SharedPropertyNoValueInBatch, module,
                                    CmHelpers.PreflightHelper.BuildQualifiedSymbolName(m_SharedProperties[0], m_Device));
                                m_Device.AuditMessage(AuditLevel.Warning, message);
                            }
                            else
                            {
                                m_Device.AuditMessage(AuditLevel.Warning, string.Format(AuditMessages.Warning_SharedPropertyNoValuesForModuleInBatch,
                                        module, GetQualifiedPropertyNamesList(m_SharedProperties)));
                            }

                            return;
                        }

                        // The first mismatch ends the check, so at most one values-differ error is
                        // raised per batch.
                        if (!BatchValueMatchesRunningSequenceValue(state, propStep, batchInstrumentId, context.InstrumentID))
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when both sides have values and they differ; a missing batch value
        /// raises a warning at most once per state and still returns true.
        /// </summary>
        private bool BatchValueMatchesRunningSequenceValue(
            SharedPropertyState batchPropertyState,
            IPropertyAssignmentStep stepOfRunningSequence,
            InstrumentID batchInstrumentId,
            InstrumentID runningSequenceInstrumentId)
        {
            double? runningSequenceTemperatureValue =
                CmHelpers.PreflightHelper.GetDoubleValueFromPropertyStep(stepOfRunningSequence);
            // A running step without a numeric value cannot conflict.
            if (runningSequenceTemperatureValue == null)
            {
                // no property assignment
                return true;
            }

            if (batchPropertyState.Value == null)
            {
                if (batchPropertyState.HasErrorBeenReported == false)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, string.Format(
                        AuditMessages.Warning_SharedPropertyNoValueInBatch,
                        m_DriverInfo.DDK.GetInstrumentName(runningSequenceInstrumentId),
                        CmHelpers.PreflightHelper.BuildQualifiedSymbolName(stepOfRunningSequence.Property, m_Device)));

                    batchPropertyState.HasErrorBeenReported = true;
                }
            }
            else if (
                CmHelpers.PropertyHelpers.CompareDoubles(stepOfRunningSequence.Property,
                    (double)runningSequenceTemperatureValue, (double)batchPropertyState.Value) != 0)
            {
                // The instrument list starts with the batch instrument, followed by every other
                // tracked instrument.
                m_Device.AuditMessage(AuditLevel.Error, string.Format(AuditMessages.Error_SharedPropertyValuesDiffer,
                    GetAllComparedInstrumentsList(batchInstrumentId),
                    CmHelpers.PreflightHelper.BuildQualifiedSymbolName(stepOfRunningSequence.Property, m_Device)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flattens the entries of all tracked sequences, drops null run contexts and removes
        /// duplicates so a context shared by entries is checked once.
        /// </summary>
        private IEnumerable<IRunContext> GetDistinctRunContextsOfRunningSequences()
        {
            return m_ActiveSequences.Values.SelectMany(seq => seq.Entries).Select(entry => entry.RunContext)
                .Where(runContext => runContext != null).Distinct();
        }

        /// <summary>
        /// Same flattening for a single batch; static because it uses no instance state.
        /// </summary>
        private static IEnumerable<IRunContext> GetDistinctRunContextsOfBatch(IBatchPreflight batchPreflight)
        {
            return
                batchPreflight.Entries.Select(entry => entry.RunContext)
                    .Where(runContext => runContext != null)
                    .Distinct();
        }

        /// <summary>
        /// Comma-separated names of every tracked instrument except the given one; empty when no
        /// other instrument is tracked.
        /// </summary>
        private string GetOtherRunningInstrumentsList(InstrumentID instrumentToCheck)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var instrument in m_ActiveSequences.Keys)
            {
                if (instrumentToCheck != instrument)
                {
                    AppendInstrumentName(sb, instrument);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Qualified names joined with ", ", no leading separator.
        /// </summary>
        private string GetQualifiedPropertyNamesList(IEnumerable<IProperty> properties)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var property in properties)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                string qualifiedPropertyName = CmHelpers.PreflightHelper.BuildQualifiedSymbolName(property, m_Device);
                sb.Append(qualifiedPropertyName);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Unlike GetOtherRunningInstrumentsList, the given instrument comes first, and skipping it
        /// in the loop keeps it from appearing twice.
        /// </summary>
        private string GetAllComparedInstrumentsList(InstrumentID instrumentToCheck)
        {
            var sb = new System.Text.StringBuilder();
            AppendInstrumentName(sb, instrumentToCheck);
            foreach (var instrument in m_ActiveSequences.Keys)
            {
                if (instrumentToCheck != instrument)
                {
                    AppendInstrumentName(sb, instrument);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Invalid IDs add nothing; a separator is written only when the builder already holds
        /// text.
        /// </summary>
        private void AppendInstrumentName(System.Text.StringBuilder builder, InstrumentID instrumentId)
        {
            if (instrumentId != InstrumentID.INSTRUMENT_ID_INVALID)
            {
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(m_DriverInfo.DDK.GetInstrumentName(instrumentId));
            }
        }

        /// <summary>
        /// Writes one log line such as "Constant settings in batch: X=40 Y=", where a property with
        /// no value prints nothing after the equals sign.
        /// </summary>
        private void DumpPropertyStates(IList<SharedPropertyState> batchPropertyStates)
        {
            var sb = new System.Text.StringBuilder("Constant settings in batch:");
            foreach (var state in batchPropertyStates)
            {
                sb.AppendFormat(" {0}={1}", state.Property.Name, state.Value);
            }

            m_DriverInfo.DumpWithSource("SharedTempChecker", sb.ToString());
        }

        /// <summary>
        /// Per-property result of one batch check; a fresh list is built on every batch preflight
        /// end.
        /// </summary>
        private class SharedPropertyState
        {
            public SharedPropertyState(IProperty property)
            {
                Property = property;
                Value = null;
                HasErrorBeenReported = false;
            }

            public IProperty Property { get; private set; }

            /// <summary>
            /// Null means no numeric assignment has been seen for this property in the batch.
            /// </summary>
            public double? Value { get; set; }

            /// <summary>
            /// Used in both passes: inside the batch it limits inconsistency errors to one per
            /// property, then it is reset for each running context.
            /// </summary>
            public bool HasErrorBeenReported { get; set; }
        }
    }
}
