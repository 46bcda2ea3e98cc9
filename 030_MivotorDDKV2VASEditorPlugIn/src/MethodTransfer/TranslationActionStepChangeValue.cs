/*
 * Records one planned change to the value of a numeric symbol step in an instrument method, and
 * applies it later to an editable method. The constructor stores where the step lives: the stage
 * name, the time, and which occurrence of the symbol path it is within that time step. Execute
 * uses these keys to find the same step again, rather than keeping the step object. The
 * constructor also builds text for the old and new values, and Description joins that text with
 * the time for display.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
    public class TranslationActionStepChangeValue : IMethodTransferAction
    {
        readonly string m_StageName;
        readonly MethodTime m_Time;
        /// <summary>
        /// This index is zero-based and counts only the steps whose symbol path equals SymbolPath,
        /// so 1 means the second such step in the time step.
        /// </summary>
        readonly int m_NumOccurrenceInTimeStep; // to find same symbol steps in time step
        internal readonly string SymbolPath;
        public readonly double? Value;
        private readonly string m_Description;
        private readonly string m_Description2;
        public readonly INumericProperty Symbol;

        internal TranslationActionStepChangeValue(ISymbolStep step, INumericProperty symbol, double? numericValueToSet, int numOccurrenceInTimeStep)
        {
            m_StageName = step.TimeStep.Stage.Name;
            m_Time = step.TimeStep.Time;
            SymbolPath = symbol.Path;
            Symbol = symbol;
            Value = numericValueToSet;
            m_NumOccurrenceInTimeStep = numOccurrenceInTimeStep;



            // The old text uses the step's own symbol and its current value, and the new text uses
            // the target symbol and Value, so the two texts can differ in path as well as in
            // value.
            var symbolFound = step.Symbol as INumericProperty;
            var valueSource = MethodTranslationHelper.ExtractDoubleValue(step);
            m_Description = PropertyAndValueToString(symbolFound, valueSource);
            m_Description2 = PropertyAndValueToString(Symbol, Value);

        }

        public string Description => string.Format(Resources.TranslateAssignment, m_Time, m_Description, m_Description2);

        internal bool Execute(IEditMethod editMethod)
        {
            foreach (var stage in editMethod.Stages)
            {
                if (stage.Name == m_StageName)
                {
                    foreach (var timeStep in stage.TimeSteps)
                    {
                        // The counter starts again for each time step, so the occurrence index
                        // only counts within a time step whose time matches.
                        int i = 0;
                        if (timeStep.Time == m_Time)
                        {
                            foreach (var symbolStep in timeStep.SymbolSteps)
                            {
                                if (symbolStep.Symbol.Path == SymbolPath)
                                {
                                    if (i == m_NumOccurrenceInTimeStep)
                                    {
                                        var source = MethodTranslationHelper.ExtractDoubleValue(symbolStep);
                                        // An equal value is not written again. The search then
                                        // goes on and, unless another time step with the same time
                                        // matches, ends in false.
                                        if (source != Value)
                                        {
                                            MethodTranslationHelper.SetDoubleValue(symbolStep, Value);
                                            return true;
                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private string PropertyAndValueToString(INumericProperty numericProperty, double? value)
        {
            // Formats the value through the property's data type with units enabled, and gives the
            // quoted path, a space and the value text.
            var numInfo = new NumericFormatInfo { UseUnits = true };

            var displayVauleStr = numericProperty.DataType.ToString(value, numInfo);
            return $"'{numericProperty.Path}' {displayVauleStr}";
        }
    }
}
