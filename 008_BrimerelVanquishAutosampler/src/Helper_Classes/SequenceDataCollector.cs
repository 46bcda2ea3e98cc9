/*
 * Turns the pending part of a sequence into injection data for each sample and passes it to an
 * IPendingMovementCalculator. The constructor looks up, once per sampler device, the Inject,
 * PrepareThisInjection and PrepareNextInjection commands and the Position property.
 * GetInjectionData then walks each sample's program steps and matches their commands and
 * properties against those lists to find the position, blank flag, equilibration time and prepare
 * times. OnSequenceChanged sends the samples from the running one onward, OnSequenceEnd sends
 * SequenceData built from null, and both do nothing without a calculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Collects the injection data of the pending samples of a sequence for the movement calculator.
    /// </summary>
    internal class SequenceDataCollector
    {
        private readonly IPendingMovementCalculator m_MovementCalculator;
        /// <summary>
        /// False when no calculator was given, and then both sequence handlers return without doing
        /// anything.
        /// </summary>
        private readonly bool m_DoWork;

        /// <summary>
        /// Each list has one entry per non-null sampler device, in sampler order. The step scan
        /// matches with Contains, so a step for any of the devices counts.
        /// </summary>
        private readonly IList<ICommand> m_InjectCommands;
        private readonly IList<ICommand> m_PrepareThisCommands;
        private readonly IList<ICommand> m_PrepareNextCommands;
        private readonly IList<IIntProperty> m_PositionProperties;

        #region Construction

        internal SequenceDataCollector(IPendingMovementCalculator calulator, IVanquishSampler_InjectionUnit[] samplers)
        {
            m_MovementCalculator = calulator;
            m_DoWork = calulator != null;

            // Null sampler entries are dropped, so they add nothing to the lists below. A null
            // array makes the List constructor throw.
            var devices = new List<IVanquishSampler_InjectionUnit>(samplers).Where(m => m != null).Select(m => m.DDKDevice).ToList();

            // GetCommandByName uses First, so construction throws InvalidOperationException if any
            // device lacks one of these commands.
            m_InjectCommands = devices.Select(m => GetCommandByName(m, "Inject")).ToList();
            m_PrepareThisCommands = devices.Select(m => GetCommandByName(m, "PrepareThisInjection")).ToList();
            m_PrepareNextCommands = devices.Select(m => GetCommandByName(m, "PrepareNextInjection")).ToList();
            // Cast throws InvalidCastException if a device's Position child is not an
            // IIntProperty.
            m_PositionProperties = devices.Select(m => m.Child("Position")).Cast<IIntProperty>().ToList();
        }

        #endregion
        #region Church of Singleton Object's Utils

        internal void OnSequenceChanged(ISequencePreflight sequencePreflight)
        {
            if (m_DoWork)
            {
                var instrumentId = sequencePreflight.InstrumentID;
                var samples = new List<InjectionData>();
                // Starts at RunningIndex so only samples not yet started are sent. If RunningIndex
                // is at or past the end, the calculator gets an empty list.
                for (int i = sequencePreflight.RunningIndex; i < sequencePreflight.Samples.Count; i++)
                {
                    var sample = sequencePreflight.Samples[i];
                    samples.Add(GetInjectionData(sample));
                }
                m_MovementCalculator.SequenceUpdate(instrumentId, new SequenceData(samples));
            }
        }

        internal void OnSequenceEnd(ISequencePreflight sequencePreflight)
        {
            if (m_DoWork)
            {
                var instrumentId = sequencePreflight.InstrumentID;
                // Sent once the sequence ends, in place of the sample list that OnSequenceChanged
                // would send.
                m_MovementCalculator.SequenceUpdate(instrumentId, new SequenceData(null));
            }
        }

        #endregion
        #region Helper

        /// <summary>
        /// Scans every program step once and lets each helper update its running value. For
        /// position and prepare times a later matching step overwrites an earlier one, while
        /// equilibration keeps the largest value seen.
        /// </summary>
        private InjectionData GetInjectionData(ISamplePreflight sample)
        {
            var position = sample.Position;
            var blankFound = false;
            var isBlank = false;
            // Maps the owning device of a Position property to its latest assignment step, so an
            // Inject step with no Position parameter can fall back to it.
            var positionAssignment = new Dictionary<ISymbol, IPropertyAssignmentStep>();
            double equilibrationDuration = 0;
            InstrumentMethodData instrumentMethod;

            double? prepareThisInjectionTime = null;
            double? prepareNextInjectionTime = null;

            // foreach step in program
            foreach (var step in sample.RunContext.ProgramSteps)
            {
                EquilibrationDuration(step, ref equilibrationDuration);
                PositionAndBlank(sample, step, positionAssignment, ref blankFound, ref isBlank, ref position);
                var commandStep = step as ICommandStep;
                PrepareThisInjectionTime(commandStep, ref prepareThisInjectionTime);
                PrepareNextInjectionTime(commandStep, ref prepareNextInjectionTime);
            }
            instrumentMethod = new InstrumentMethodData(sample.RunContext.ProgramTime.Minutes, equilibrationDuration)
            {
                PrepareThisInjectionTime = prepareThisInjectionTime,
                PrepareNextInjectionTime = prepareNextInjectionTime,
            };

            // The second argument is true when no Inject step was found or when the blank check
            // left isBlank set. The position stays sample.Position unless an Inject step supplied
            // one.
            return new InjectionData(position, !blankFound || isBlank) { InstrumentMethod = instrumentMethod };
        }

        /// <summary>
        /// Leaves the value null when no step runs a PrepareNextInjection command. If several do,
        /// the retention of the last one wins, and PrepareThisInjectionTime works the same way.
        /// </summary>
        private void PrepareNextInjectionTime(ICommandStep commandStep, ref double? prepareNextInjectionTime)
        {
            if (commandStep != null)
            {
                if (m_PrepareNextCommands.Contains(commandStep.Command))
                {
                    prepareNextInjectionTime = commandStep.Retention.Minutes;
                }
            }
        }

        private void PrepareThisInjectionTime(ICommandStep commandStep, ref double? prepareThisInjectionTime)
        {
            if (commandStep != null)
            {
                if (m_PrepareThisCommands.Contains(commandStep.Command))
                {
                    prepareThisInjectionTime = commandStep.Retention.Minutes;
                }
            }
        }

        /// <summary>
        /// injectFound is set only here, on reaching an Inject command step. Steps are handled one
        /// at a time, so an assignment is only used as the position fallback if it comes before the
        /// Inject step in program order.
        /// </summary>
        private void PositionAndBlank(ISamplePreflight sample, IProgramStep step, Dictionary<ISymbol, IPropertyAssignmentStep> positionAssignment,
                                      ref bool injectFound, ref bool isBlank, ref string position)
        {
            var commandStep = step as ICommandStep;
            var assignment = step as IPropertyAssignmentStep;
            if ((assignment != null) && m_PositionProperties.Contains(assignment.Property as IIntProperty))
            {
                positionAssignment[((IProperty) assignment.Property).Owner] = assignment;
            }

            if (commandStep != null && m_InjectCommands.Contains(commandStep.Command))
            {
                injectFound = true;

                // get blank if necessary
                if (sample.SampleType == SampleType.Blank)
                {
                    isBlank = true;
                    // Only Blank-type samples get here. A Blank parameter value of 1 gives isBlank
                    // false, 0 or 2 gives true, and a missing or empty parameter leaves it true.
                    var blankValue = commandStep.ParameterValue(commandStep.Command.FindParameter("Blank")) as IIntParameterValue;
                    if (blankValue != null)
                    {
                        if (blankValue.Value != null)
                        {
                            isBlank = blankValue.Value.Value != 1;
                        }
                    }
                }

                // get position
                var commandPosition = commandStep.ParameterValue(commandStep.Command.FindParameter("Position")) as IIntParameterValue;
                if (commandPosition != null)
                {
                    // there is a value at the command parameter Position
                    if (commandPosition.Value != null)
                    {
                        var positionParameter = commandPosition.Parameter.ValueType as ITypeInt;
                        if (positionParameter != null)
                        {
                            // The int value is 1-based into NamedValues, so a value of 3 selects
                            // NamedValues[2]. If the parameter type is not ITypeInt, position
                            // keeps its earlier value.
                            position = positionParameter.NamedValues[commandPosition.Value.Value - 1].Name;
                        }
                    }
                    else
                    {
                        // dataType: enum or value: undefined
                        position = String.Empty;
                    }
                }
                else if (positionAssignment.ContainsKey(commandStep.Command.Owner))
                {
                    // there was a position assignment
                    var assignmentStep = positionAssignment[commandStep.Command.Owner];
                    // This fallback applies only when the Inject command has no Position parameter
                    // at all. If there is no assignment for the command's owner, the position
                    // stays as it was.
                    var prop = assignmentStep.Property as IIntProperty;
                    var assignedValue = assignmentStep.Value as IIntPropertyValue;
                    if (prop != null && assignedValue != null)
                    {
                        if (assignedValue.Value != null)
                        {
                            position = prop.DataType.NamedValues[assignedValue.Value.Value - 1].Name;
                        }
                        else
                        {
                            position = String.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only steps at zero or negative retention count, and their magnitude is compared with the
        /// running maximum. For example, retentions of -5, -2 and 3 minutes give 5.
        /// </summary>
        private static void EquilibrationDuration(IProgramStep step, ref double equilibrationDuration)
        {
            var stepRetention = step.Retention.Minutes;
            if (stepRetention <= 0)
            {
                stepRetention = -1 * stepRetention;
                equilibrationDuration = equilibrationDuration < stepRetention ? stepRetention : equilibrationDuration;
            }
        }

        #endregion

        private ICommand GetCommandByName(IDevice device, string commandName)
        {
            // Matches the name exactly and case-sensitively.
            return device.Children.OfType<ICommand>().First(m => m.Name.Equals(commandName));
        }
    }
}
