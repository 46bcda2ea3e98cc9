// Stand-in for the host program's value of a property step (V2 method): the step's own value as text.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class StepValue : ISymbolValue
    {
        private readonly SymbolStep m_Step;
        private readonly ConstraintError m_Error = new ConstraintError();

        public StepValue(SymbolStep step)
        {
            m_Step = step;
        }

        public event EventHandler<ValidationEventArgs> OnValidation;

        public IConstraintError ConstraintError { get { return m_Error; } }

        /// <summary>Setting it parses the text with the property's type (FormatException when it is no value); empty text clears the value.</summary>
        public string BindingValue
        {
            get
            {
                var property = m_Step.Symbol as NumericProperty;
                return m_Step.Value.HasValue && property != null ? property.DataType.ToString(m_Step.Value.Value, null) : string.Empty;
            }
            set
            {
                var property = m_Step.Symbol as NumericProperty;
                if (property == null)
                    throw new FormatException(m_Step.Symbol.Path + " takes no value.");
                m_Step.Value = string.IsNullOrWhiteSpace(value) ? (double?)null : property.DataType.Parse(value.Trim());
                OnValidation?.Invoke(this, new ValidationEventArgs());
            }
        }
    }
}
