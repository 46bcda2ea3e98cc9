// Stand-in for the host program's symbol value (V2): a property's value in the method's DeviceCommands stage, as a page edits it.
using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolValue : INumericSymbolValue
    {
        private readonly EditMethod m_Method;
        private readonly ConstraintError m_Error = new ConstraintError();

        internal SymbolValue(EditMethod method, ISymbol symbol)
        {
            m_Method = method;
            Symbol = symbol;
        }

        public event EventHandler<ValidationEventArgs> OnValidation;

        public event PropertyChangedEventHandler PropertyChanged;

        public ISymbol Symbol { get; private set; }
        public ConstraintError ConstraintError { get { return m_Error; } }
        IConstraintError ISupportConstraintError.ConstraintError { get { return m_Error; } }
        public ValidationState ValidationState { get; private set; }
        public bool AllowNullValue { get; set; } = true;

        public ParseResult ValidateValue(string text)
        {
            var property = Symbol as NumericProperty;
            if (string.IsNullOrWhiteSpace(text))
                return new ParseResult(AllowNullValue, AllowNullValue ? string.Empty : Symbol.Path + " needs a value.");
            if (Symbol is IStringProperty)
                return new ParseResult(true, string.Empty);
            if (property == null)
                return new ParseResult(false, Symbol.Path + " takes no value.");
            double? value;
            return property.DataType.TryParse(text, out value, null);
        }

        /// <summary>Checks text typed for the value without writing it; the validation state says how it went.</summary>
        public ParseResult Check(string text)
        {
            var result = ValidateValue(text);
            ValidationState = new ValidationState(!result.Success, result.Success ? null : result.ErrorMessage);
            return result;
        }

        public SymbolStep Step
        {
            get
            {
                var time = m_Method.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
                return time == null ? null : time.SymbolSteps.OfType<SymbolStep>().FirstOrDefault(s => s.Symbol == Symbol);
            }
        }

        public double? Value
        {
            get { return Step?.Value; }
            set { BindingValue = value.HasValue && Symbol is NumericProperty ? ((NumericProperty)Symbol).DataType.ToString(value, null) : string.Empty; }
        }

        /// <summary>Setting text writes the step (empty text removes it); FormatException when the text is no value of the property.</summary>
        public string BindingValue
        {
            get
            {
                var property = Symbol as NumericProperty;
                double? value = Value;
                if (Symbol is IStringProperty)
                    return Step?.Text ?? string.Empty;
                return value.HasValue && property != null ? property.DataType.ToString(value.Value, null) : string.Empty;
            }
            set
            {
                var step = Step;
                if (string.IsNullOrWhiteSpace(value))
                {
                    if (!AllowNullValue)
                        throw new FormatException(Symbol.Path + " needs a value.");
                    if (step == null)
                        return;
                    step.Remove();
                }
                else if (Symbol is IStringProperty)
                {
                    // A text property keeps the text as it is given.
                    if (step == null)
                        m_Method.PutStep(new SymbolStep(Symbol) { Text = value }, SeparationMethodStage.DeviceCommands, 0);
                    else
                    {
                        step.Text = value;
                        m_Method.OnChanged();
                    }
                }
                else
                {
                    var property = Symbol as NumericProperty;
                    if (property == null)
                        throw new FormatException(Symbol.Path + " takes no value.");
                    double number;
                    try
                    {
                        number = property.DataType.Parse(value.Trim());
                    }
                    catch (FormatException)
                    {
                        ValidationState = new ValidationState(true);
                        throw;
                    }
                    if (step == null)
                        m_Method.PutStep(new SymbolStep(Symbol) { Value = number }, SeparationMethodStage.DeviceCommands, 0);
                    else if (step.Value != number)
                    {
                        step.Value = number;
                        m_Method.OnChanged();
                    }
                }
                ValidationState = new ValidationState(false);
                OnValidation?.Invoke(this, new ValidationEventArgs());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BindingValue"));
            }
        }
    }
}
