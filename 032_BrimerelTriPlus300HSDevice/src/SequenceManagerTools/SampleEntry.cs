/*
 * Holds the data for one sample sequence line, and compares two sets of instrument program steps
 * to decide whether they are equivalent. SampleEntry copies a line's carousel position, sequence
 * index, custom data, local URL and program steps from a preflight object. Update can later
 * replace all of those except the URL. MethodComparer filters and sorts a benchmark step set once,
 * when it is built. Matches then filters and sorts another set the same way and compares the two
 * lists pair by pair, so the order in which the steps were supplied does not matter.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;

namespace Brimerel.TriPlus300HS.Device.SequenceManagerTools
{
    /// <summary>
    /// class for sample entries data.
    /// </summary>
    public class SampleEntry
    {
        /// <summary>
        /// Initializes a new instance of the SampleEntry class.
        /// </summary>
        public SampleEntry(int position, ISamplePreflight samplePreflight)
        {
            // With a null preflight the position argument is ignored as well: Position and
            // SequenceLineIndex stay 0 and the reference properties stay null.
            if (samplePreflight != null)
            {
                Position = position;
                SequenceLineIndex = samplePreflight.Number;
                CustomData = samplePreflight.RunContext.CustomData;
                // The local URL is set only here; Update does not touch it.
                localSampleUrl = samplePreflight.LocalUrl;
                ProgramSteps = samplePreflight.RunContext.ProgramSteps;
            }
        }

        /// <summary>Gets the carousel position for the current sample sequence line.</summary>
        public int Position { get; private set; }

        /// <summary>Gets the sequence line index for the sample sequence line</summary>
        public int SequenceLineIndex { get; private set; }

        /// <summary> Gets the custom data.</summary>
        public object CustomData { get; private set; }

        /// <summary>Gets the local sample url for the current sample sequence line</summary>
        public string localSampleUrl { get; private set; }

        /// <summary> Gets the program steps for the current sample sequence line</summary>
        public IProgramSteps ProgramSteps { get; private set; }

        /// <summary>Updates Sample Entry data</summary>
        /// <param name="sequenceLineIndex">the sequece line index</param>
        /// <param name="position">the position number</param>
        /// <param name="customData">the custom data</param>
        /// <param name="programSteps">the program steps</param>
        public void Update(int sequenceLineIndex, int position, object customData, IProgramSteps programSteps)
        {
            SequenceLineIndex = sequenceLineIndex;
            Position = position;
            CustomData = customData;
            ProgramSteps = programSteps;
        }
    }

    /// <summary>
    /// comparer for method programs
    /// </summary>
    internal class MethodComparer
    {
        /// <summary>
        /// The benchmark is filtered and sorted once, in the constructor, and never changed
        /// afterwards, so Matches can be called any number of times against it.
        /// </summary>
        private readonly List<IProgramStep> m_Benchmark;

        /// <summary>
        /// Initializes a new instance of the MethodComparer class, which will compare against the specified steps.
        /// </summary>
        /// <param name="benchmark">the benchmark</param>
        public MethodComparer(IProgramSteps benchmark)
        {
            m_Benchmark = ToList(benchmark);
            m_Benchmark.Sort(ProgramStepSorter);
        }

        /// <summary>
        /// Determines whether or not the steps in this collection are equivalent to the specified steps.
        /// </summary>
        /// <param name="steps">The steps to compare this collection against.</param>
        /// <returns>True if the steps are equivalent; false otherwise.</returns>
        public bool Matches(IProgramSteps steps)
        {
            var list = ToList(steps);
            // The counts are taken after filtering, so steps that are not property assignments,
            // commands or ramps never affect the result on either side.
            if (m_Benchmark.Count == list.Count)
            {
                list.Sort(ProgramStepSorter);
                var thisIter = m_Benchmark.GetEnumerator();
                var thatIter = list.GetEnumerator();
                while (thisIter.MoveNext())
                {
                    // Both lists have the same count, so this enumerator always advances in step
                    // with the benchmark enumerator.
                    thatIter.MoveNext();

                    // Each overload returns false unless both casts succeed, so a pair passes only
                    // when both steps are the same kind and match as that kind. For example, a
                    // property assignment paired with a command at the same sorted index makes all
                    // three calls false, and the method returns false.
                    if (!StepsMatch(thisIter.Current as IPropertyAssignmentStep, thatIter.Current as IPropertyAssignmentStep) &&
                        !StepsMatch(thisIter.Current as ICommandStep, thatIter.Current as ICommandStep) &&
                        !StepsMatch(thisIter.Current as IRampStep, thatIter.Current as IRampStep))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
        
        // This method filters out the unsupported steps.
        private List<IProgramStep> ToList(IProgramSteps steps)
        {
            // The steps argument must not be null, because Count is read first.
            var list = new List<IProgramStep>(steps.Count);
            foreach (IProgramStep step in steps)
            {
                if (step is IPropertyAssignmentStep || step is ICommandStep || step is IRampStep)
                {
                    list.Add(step);
                }
            }

            return list;
        }

        /// <summary>
        /// Sorts by retention in hundredths of a second, ascending. At equal retention, steps of
        /// the same runtime type are ordered by property or command hash. Steps of different types
        /// are ordered property assignment (-1), then ramp (0), then command (1). Example: a
        /// command and a property assignment, both at 150, put the assignment first. Two steps with
        /// the same type, hash and retention compare equal, and List.Sort leaves their relative
        /// order undefined.
        /// </summary>
        private static int ProgramStepSorter(IProgramStep stepA, IProgramStep stepB)
        {
            int result;

            if (stepA.Retention.HundredthSeconds == stepB.Retention.HundredthSeconds)
            {
                if (stepA.GetType() == stepB.GetType())
                {
                    result = GetPropertyHashCode(stepA).CompareTo(GetPropertyHashCode(stepB));
                }
                else
                {
                    result = ProgramStepOrder(stepA).CompareTo(ProgramStepOrder(stepB));
                }
            }
            else
            {
                result = stepA.Retention.HundredthSeconds.CompareTo(stepB.Retention.HundredthSeconds);
            }

            return result;
        }

        private static int ProgramStepOrder(IProgramStep step)
        {
            // 10 is the fallback for any other step type; it places such steps after the three
            // known kinds.
            int order = 10;
            if (step is IPropertyAssignmentStep)
            {
                order = -1;
            }
            else if (step is IRampStep)
            {
                order = 0;
            }
            else if (step is ICommandStep)
            {
                order = 1;
            }

            return order;
        }

        /// <summary>
        /// The hash is used only for ordering; equality is checked separately in StepsMatch.
        /// </summary>
        private static int GetPropertyHashCode(IProgramStep step)
        {
            int? hashCode = null;
            var stepAsPropAssign = step as IPropertyAssignmentStep;
            var stepAsRampStep = step as IRampStep;
            var stepAsCommandStep = step as ICommandStep;

            if (stepAsPropAssign != null)
            {
                hashCode = stepAsPropAssign.Property.GetHashCode();
            }
            else if (stepAsRampStep != null)
            {
                // A ramp is keyed by the property of its start value.
                hashCode = stepAsRampStep.StartValue.Property.GetHashCode();
            }
            else if (stepAsCommandStep != null)
            {
                hashCode = stepAsCommandStep.Command.GetHashCode();
            }

            return hashCode ?? 0;
        }

        /// <summary>
        /// Returns true only when the property and retention match and both values are int, double
        /// or string values of the same kind with equal contents. Any other combination of value
        /// kinds leaves the result false.
        /// </summary>
        private bool StepsMatch(IPropertyAssignmentStep step1, IPropertyAssignmentStep step2)
        {
            var result = false;

            // If both are null....then we've reached the end of iteration.
            if (step1 != null && step2 != null)
            {
                if (step1.Property == step2.Property &&
                    step1.Retention.HundredthSeconds == step2.Retention.HundredthSeconds)
                {
                    var intProp1 = step1.Value as IIntPropertyValue;
                    var intProp2 = step2.Value as IIntPropertyValue;
                    if (intProp1 != null && intProp2 != null)
                    {
                        // The later type checks can overwrite this result, so a value implementing
                        // several of these interfaces is decided by the last check that applies.
                        result = intProp1.Value == intProp2.Value;
                    }

                    var doubleProp1 = step1.Value as IDoublePropertyValue;
                    var doubleProp2 = step2.Value as IDoublePropertyValue;
                    if (doubleProp1 != null && doubleProp2 != null)
                    {
                        // This is an exact floating-point comparison, so values differing by any
                        // rounding amount do not match.
                        result = doubleProp1.Value == doubleProp2.Value;
                    }

                    var stringProp1 = step1.Value as IStringPropertyValue;
                    var stringProp2 = step2.Value as IStringPropertyValue;
                    if (stringProp1 != null && stringProp2 != null)
                    {
                        result = stringProp1.Value == stringProp2.Value;
                    }
                }
            }

            return result;

        }

        private bool StepsMatch(ICommandStep step1, ICommandStep step2)
        {
            var result = false;

            if (step1 != null && step2 != null)
            {
                if (step1.Command == step2.Command &&
                    step1.Retention.HundredthSeconds == step2.Retention.HundredthSeconds)
                {
                    // Of the command's parameters, only the one named Position is compared.
                    var positionParameter1 = step1.Command.FindParameter("Position") as IIntParameter;
                    var positionParameter2 = step2.Command.FindParameter("Position") as IIntParameter;
                    if (positionParameter1 != null && positionParameter2 != null)
                    {
                        var position1 = step1.ParameterValue(positionParameter1) as IIntParameterValue;
                        var position2 = step2.ParameterValue(positionParameter2) as IIntParameterValue;
                        // Both values being absent counts as a match; one absent and one present
                        // does not, because the next check then requires both.
                        result = position1 == null && position2 == null;
                        if (!result && position1 != null && position2?.Value != null && position1.Value != null)
                        {
                            result = position1.Value == position2.Value;
                        }
                    }
                    else
                    {
                        // When only one side's command has a Position parameter, the steps do not
                        // match; when neither does, the command and retention alone decide.
                        result = positionParameter1 == null && positionParameter2 == null;
                    }
                }
            }

            return result;
        }

        private bool StepsMatch(IRampStep step1, IRampStep step2)
        {
            var result = false;

            if (step1 != null && step2 != null)
            {
                // Ramps must agree on start property, retention, duration in hundredths, and both
                // the end and start values.
                result =
                    step1.StartValue.Property == step2.StartValue.Property &&
                    step1.Retention.HundredthSeconds == step2.Retention.HundredthSeconds &&
                    step1.Duration.HundredthSeconds == step2.Duration.HundredthSeconds &&
                    ValuesMatch(step1.EndValue, step2.EndValue) &&
                    ValuesMatch(step1.StartValue, step2.StartValue);
            }

            return result;
        }

        private static bool ValuesMatch(object value1, object value2)
        {
            var intValue1 = value1 as IIntPropertyValue;
            var intValue2 = value2 as IIntPropertyValue;
            if (intValue1 != null && intValue2 != null)
            {
                return intValue1.Value == intValue2.Value;
            }

            var doubleValue1 = value1 as IDoublePropertyValue;
            var doubleValue2 = value2 as IDoublePropertyValue;
            if (doubleValue1 != null && doubleValue2 != null)
            {
                return doubleValue1.Value == doubleValue2.Value;
            }

            var stringValue1 = value1 as IStringPropertyValue;
            var stringValue2 = value2 as IStringPropertyValue;
            if (stringValue1 != null && stringValue2 != null)
            {
                return stringValue1.Value == stringValue2.Value;
            }

            // Used when the two values are not a matching int, double or string pair: the result
            // is true only for the same object or for two nulls.
            return ReferenceEquals(value1, value2);
        }
    }
}
