// Stand-in for the host kit's minimum/maximum plausibility check (V2 shared components): the maximum property must exceed the minimum by a span.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.PlausibilityCheck
{
    /// <summary>
    /// Whenever either value is validated, both get LimitConstraintErrorMessage as their constraint
    /// error while maximum - minimum is below MinimumValueSpan, and lose it otherwise; the page's
    /// validation fails while they have it.
    /// </summary>
    public class MinMaxController
    {
        private readonly PropertyStepController m_Minimum;
        private readonly PropertyStepController m_Maximum;

        public MinMaxController(IEditorComponent component, ISymbol symbol, PropertyStepController minimum, PropertyStepController maximum)
        {
            m_Minimum = minimum;
            m_Maximum = maximum;
            minimum.SymbolValue.OnValidation += (s, e) => Check();
            maximum.SymbolValue.OnValidation += (s, e) => Check();
            component.PageValidationEvent += (s, e) =>
            {
                if (Check() != null)
                    e.Fail(LimitConstraintErrorMessage);
            };
        }

        public double MinimumValueSpan { get; set; }
        public string LimitConstraintErrorMessage { get; set; }

        /// <summary>The error set, or null.</summary>
        private string Check()
        {
            var minimum = m_Minimum.SymbolValue as INumericSymbolValue;
            var maximum = m_Maximum.SymbolValue as INumericSymbolValue;
            if (minimum == null || maximum == null)
                return null;
            bool failed = minimum.Value.HasValue && maximum.Value.HasValue && maximum.Value.Value - minimum.Value.Value < MinimumValueSpan;
            foreach (var value in new[] { minimum, maximum })
                if (failed)
                    value.ConstraintError.SetError(LimitConstraintErrorMessage);
                else
                    value.ConstraintError.ResetError();
            return failed ? LimitConstraintErrorMessage : null;
        }
    }
}
