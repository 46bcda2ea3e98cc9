/*
 * Describes one planned change of a numeric step value during method translation and applies it
 * later. The constructor fixes where the step lives: stage name, time, symbol path and which
 * same-path step in that time step it is. It also builds the old and new value texts for the user
 * at that point. Execute later walks an IEditMethod, finds the step by matching those values and
 * writes the new value only if it differs.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// An IMethodTransferAction which changes the value setting of a step
    /// during a conversion job.
    /// </summary>
    internal class TranslationActionStepChangeValue : IMethodTransferAction
    {
        #region Private Fields

        private readonly string m_StageName;

        private readonly MethodTime m_Time;

        /// <summary>
        /// Zero-based index among the steps that share SymbolPath within one time step, so Execute
        /// can pick one of several repeated entries.
        /// </summary>
        private readonly int m_NumOccurrenceInTimeStep;

        private readonly string m_Description;

        private readonly string m_Description2;

        /// <summary>
        /// When false, Description returns an empty string, so the action shows no text.
        /// </summary>
        private readonly bool m_bShowUiDescription;

        #endregion

        #region Internal Fields

        /// <summary>
        /// The symbol path of the property to be changed.
        /// </summary>
        internal readonly string SymbolPath;

        /// <summary>
        /// The value which is to be set.
        /// </summary>
        internal readonly double? Value;

        /// <summary>
        /// A refererence to the target instrument's symbol.
        /// </summary>
        internal readonly INumericProperty Symbol;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslationActionStepChangeValue"/> class.
        /// </summary>
        internal TranslationActionStepChangeValue(
            ISymbolStep step
            , INumericProperty symbol
            , double? numericValueToSet
            , int numOccurrenceInTimeStep
            , bool bShowUiDescription = true)
        {
            // Stage name and time are stored as values so Execute can find the step again in
            // whatever IEditMethod it receives by comparing names and times.
            m_StageName = step.TimeStep.Stage.Name;
            m_Time = step.TimeStep.Time;
            this.SymbolPath = symbol.Path;
            this.Symbol = symbol;
            this.Value = numericValueToSet;
            m_NumOccurrenceInTimeStep = numOccurrenceInTimeStep;
            var numericProperty = step.Symbol as INumericProperty;
            // The old value is formatted with the source step's own symbol and the new value with
            // the target symbol. Each text therefore follows its own data type's formatting and
            // units.
            double? oldValue = MethodTranslationHelper.ExtractDoubleValue(step);
            m_Description = PropertyAndValueToString(numericProperty, oldValue);
            m_Description2 = PropertyAndValueToString(this.Symbol, Value);
            m_bShowUiDescription = bShowUiDescription;
        }

        #endregion

        #region IMethodTransferAction Members

        /// <summary>
        /// Gets a description.
        /// </summary>
        public string Description
        {
            get
            {
                if (m_bShowUiDescription)
                {
                    // The TranslateAssignment resource receives the time, the old description and
                    // the new description as arguments 0, 1 and 2.
                    return string.Format(Resources.TranslateAssignment, m_Time, m_Description, m_Description2);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets a value indicating whether [execute].
        /// </summary>
        internal bool Execute(IEditMethod editMethod)
        {
            foreach (var stage in editMethod.Stages)
            {
                if (stage.Name == m_StageName)
                {
                    foreach (var timeStep in stage.TimeSteps)
                    {
                        // The counter restarts for each time step, so the occurrence index only
                        // counts steps within one time step.
                        int occurrenceCounter = 0;
                        if (timeStep.Time == m_Time)
                        {
                            foreach (var symbolStep in timeStep.SymbolSteps)
                            {
                                if (symbolStep.Symbol.Path == this.SymbolPath)
                                {
                                    if (occurrenceCounter == m_NumOccurrenceInTimeStep)
                                    {
                                        var oldValue = MethodTranslationHelper.ExtractDoubleValue(symbolStep);
                                        // If the chosen step already holds Value, nothing is
                                        // written. The counter then moves past the index, so no
                                        // later step in this time step can match.
                                        if (oldValue != this.Value)
                                        {
                                            MethodTranslationHelper.SetDoubleValue(symbolStep, this.Value);
                                            return true;
                                        }
                                    }
                                    occurrenceCounter++;
                                }
                            }
                        }
                    }
                }
            }
            // False means nothing was changed: the stage, time or occurrence was not found, or the
            // step already held Value.
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gives the symbol path in single quotes, then a space, then the value as formatted by the
        /// property's data type with units enabled.
        /// </summary>
        private string PropertyAndValueToString(INumericProperty numericProperty, double? value)
        {
            var formatInfo = new NumericFormatInfo();
            formatInfo.UseUnits = true;
            var valueString = numericProperty.DataType.ToString(value, formatInfo);
            return ("'" + numericProperty.Path + "'" + " " + valueString);
        }

        #endregion
    }
}
