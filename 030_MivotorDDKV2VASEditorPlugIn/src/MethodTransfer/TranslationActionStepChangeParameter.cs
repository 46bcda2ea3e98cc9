/*
 * Records a pending change to one numeric parameter of a command in a transferred method, and
 * applies it later. The constructor captures the step's stage name and time, the command's path,
 * and which occurrence of that command in the time step to target. It also builds the display text
 * once. Execute finds that same occurrence again in an edited method by stage name, time and path,
 * then writes the new value into the command step's parameter expression.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{

    /// <summary>
    /// Inserts or Updates ICommand from ISymbolStep. Stores ICommand.
    /// </summary>
    public class TranslationActionStepChangeParameter : IMethodTransferAction
    {
        #region Members

        readonly string m_StageName;
        readonly MethodTime m_Time;
        /// <summary>
        /// Zero-based index among the steps of one time step whose symbol path equals SymbolPath.
        /// It tells apart repeated uses of the same command at the same time.
        /// </summary>
        readonly int m_NumOccurrenceInTimeStep;
        readonly string m_Parameter;
        internal readonly string SymbolPath;   // the path of the command for which this step was created
        /// <summary>
        /// Null means there is no value to set: Execute then returns false, and NewStepToString
        /// appends no value.
        /// </summary>
        public readonly double? Value;
        readonly string m_Description;
        readonly string m_Description2;

        public readonly ICommand Symbol;

        #endregion

        #region Constructors

        internal TranslationActionStepChangeParameter(ISymbolStep step, ICommand symbol, string parameter, double? numericValueToSet, int numOccurrenceInTimeStep)
        {
            m_StageName = step.TimeStep.Stage.Name;
            m_Time = step.TimeStep.Time;
            SymbolPath = symbol.Path;
            Symbol = symbol;
            Value = numericValueToSet;
            m_NumOccurrenceInTimeStep = numOccurrenceInTimeStep;
            m_Parameter = parameter;
            m_Description = string.Format(Resources.Command, step.Symbol.Name);
            // Built from the command passed in, not from step.Symbol, so the shown text names the
            // command whose parameter changes.
            m_Description2 = NewStepToString(Symbol, parameter, Value);
        }
        #endregion

        #region IMethodTransferAction Implementation

        /// <summary>
        /// Get the activity description.
        /// </summary>
        public string Description
        {
            get
            {
                return string.Format(Resources.TranslateAssignment, m_Time, m_Description, m_Description2);
            }
        }

        // return true if the edited method actually changed
        internal bool Execute(IEditMethod editMethod)
        {
            foreach (IStage stage in editMethod.Stages)
            {
                if (stage.Name == m_StageName)
                {
                    foreach (ITimeStep ts in stage.TimeSteps)
                    {
                        // Reset for each time step, so the occurrence count covers only the time
                        // step whose time matches.
                        int occurrenceInTimeStep = 0;
                        if (ts.Time == m_Time)
                        {
                            foreach (ISymbolStep symbolStep in ts.SymbolSteps)
                            {
                                if (symbolStep.Symbol.Path == this.SymbolPath)
                                {
                                    // Example: with m_NumOccurrenceInTimeStep 1, the first
                                    // matching step only raises the counter to 1, and the second
                                    // matching step is changed.
                                    if (occurrenceInTimeStep == m_NumOccurrenceInTimeStep)
                                    {
                                        double? oldValue = MethodTranslationHelper.ExtractDoubleValue(symbolStep);
                                        // Nullable comparison. If the old value already equals
                                        // Value, nothing is written and the counter still
                                        // advances. No later step can then match the index, so the
                                        // call ends by returning false.
                                        if (oldValue != this.Value)
                                        {
                                            // The value goes to the command's parameter; a command step is no property step.
                                            var parameter = (symbolStep.Symbol as ICommand)?.FindParameter(m_Parameter) as INumericParameter;
                                            var commandStep = symbolStep as ICommandStep;
                                            // Returns false without changing anything if the named
                                            // parameter is not numeric or absent, the step is not
                                            // a command step, or no value was given.
                                            if (parameter == null || commandStep == null || !this.Value.HasValue)
                                                return false;
                                            // Invariant culture gives a '.' decimal separator
                                            // whatever the user's locale, so 2.5 is parsed as
                                            // "2.5" and not "2,5".
                                            commandStep.Parameters[parameter].ValueExpression.Parse(this.Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                            return true;
                                        }
                                        // this value was already correct, no need to do anything
                                    }
                                    occurrenceInTimeStep++;
                                }
                            }
                            // this timestep is the right one, theres no other chance of a match
                        }
                    }
                    // with CC/VAS: this stage is the right one, theres no other chance of a match
                }
            }
            // Reached when no stage, time and occurrence match, or when the value was already
            // equal.
            return false;
        }

        #endregion

        /// <summary>
        /// Return the text that needs to be displayed for a symbol with a changed value.
        /// </summary>
        private string NewStepToString(ICommand command, string parameter, double? value)
        {
            string newValueStr = command.Name + " " + parameter + "=";
            INumericParameter symbolParameter = command.FindParameter(parameter) as INumericParameter;
            if (value != null)
            {
                // A value that matches a discrete value of the parameter's data type is shown by
                // that entry instead of as a raw number.
                IDiscreteValue<double> discreteValue = symbolParameter.DataType.DiscreteValues.Find((double)value);
                if (discreteValue == null)
                {
                    newValueStr += value.ToString() + " [" + symbolParameter.DataType.DefaultUnit + "]";
                }
                else
                {
                    // A named discrete value is shown by its name alone, with no unit.
                    if (!string.IsNullOrEmpty(discreteValue.Name))
                    {
                        newValueStr += discreteValue.Name;
                    }
                    else
                    {
                        newValueStr += discreteValue.Value.ToString();
                        if (!string.IsNullOrEmpty(symbolParameter.DataType.DefaultUnit))
                        {
                            newValueStr += " [" + symbolParameter.DataType.DefaultUnit + "]";
                        }
                    }
                }
            }
            return newValueStr;
        }
    }
}
