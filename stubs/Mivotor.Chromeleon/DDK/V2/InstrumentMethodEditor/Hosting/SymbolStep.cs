// Stand-in for the host program's symbol step (V2 method): a command with its parameters, or a property with its value, in a time step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolStep : IPropertyStep, ICommandStep, IParameterListExpression, ICommandParameterValues
    {
        private readonly StepExpression m_Expression;

        public SymbolStep(ISymbol symbol)
        {
            Symbol = symbol;
            m_Expression = symbol is IStringProperty ? new StringStepExpression(this) : symbol is ICommand ? new CommandStepExpression(this) : (StepExpression)new NumericStepExpression(this, (symbol as NumericProperty)?.DataType);
        }

        public ISymbol Symbol { get; private set; }
        /// <summary>The value of a numeric property step when it is a constant; null when none is given.</summary>
        public double? Value { get; set; }
        /// <summary>
        /// The value when it is no number: a string property's text, an expression, or the
        /// parameter list of a command step; null when none is given.
        /// </summary>
        public string Text { get; set; }
        /// <summary>The time step holding this step, or null.</summary>
        public TimeStep Owner { get; internal set; }
        public ITimeStep TimeStep { get { return Owner; } }
        public bool Removed { get { return Owner == null; } }
        public ISymbolValue SymbolValue { get { return m_Expression; } }
        public IValueExpression ValueExpression { get { return m_Expression; } }
        public IParameterListExpression ParameterListExpression { get { return this; } }
        public ICommandParameterValues Parameters { get { return this; } }

        bool IParameterListExpression.IsValid { get { return Text != null; } }

        void IParameterListExpression.Parse(string text, bool bindingValues)
        {
            Text = text;
        }

        /// <summary>The parameter values of a command step stand in its one parameter list.</summary>
        /// <summary>The first parameter is the whole list until a later one is given; then each is one word of it.</summary>
        ICommandParameterValue ICommandParameterValues.this[int index] { get { return index == 0 ? (ICommandParameterValue)m_Expression : new ListParameter(this, index); } }
        ICommandParameterValue ICommandParameterValues.this[INumericParameter parameter] { get { return m_Expression; } }

        /// <summary>One view per parameter of the command; all of them stand in the step's one parameter list.</summary>
        public IEnumerator<ICommandParameterValue> GetEnumerator()
        {
            var command = Symbol as Symbol;
            var parameters = command == null ? Enumerable.Empty<INumericParameter>() : command.Children.OfType<INumericParameter>();
            return parameters.Select(p => (ICommandParameterValue)new ParameterView(m_Expression, p)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Remove()
        {
            if (Owner != null)
                Owner.SymbolSteps.Remove(this);
        }

        public override string ToString()
        {
            var property = Symbol as NumericProperty;
            if (Symbol is ICommand)
                return Text == null ? Symbol.Path : Symbol.Path + " " + Text;
            if (property == null && !(Symbol is IProperty))
                return Symbol.Path;
            string value = Value.HasValue && property != null ? (property.DataType.ToString(Value.Value, null) + " " + property.DataType.Unit).TrimEnd()
                : Text ?? "(no value)";
            return Symbol.Path + " = " + value;
        }

        /// <summary>The step's value as a symbol value and as an expression: a number is kept as Value, other text as Text.</summary>
        /// <summary>A text property's value: its text.</summary>
        private class StringStepExpression : StepExpression, IStringSymbolValue
        {
            public StringStepExpression(SymbolStep step) : base(step, null)
            {
            }

            string IStringSymbolValue.Value { get { return BindingValue; } }
        }

        /// <summary>A command's parameters: no value of a property.</summary>
        private class CommandStepExpression : StepExpression
        {
            public CommandStepExpression(SymbolStep step) : base(step, null)
            {
            }
        }

        private class NumericStepExpression : StepExpression, INumericSymbolValue
        {
            public NumericStepExpression(SymbolStep step, NumericType type) : base(step, type)
            {
            }
        }

        private abstract class StepExpression : ISymbolValue, IValueExpression, ICommandParameterValue
        {
            private readonly SymbolStep m_Step;
            private readonly NumericType m_Type;
            private readonly ConstraintError m_Error = new ConstraintError();

            protected StepExpression(SymbolStep step, NumericType type)
            {
                m_Step = step;
                m_Type = type;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler<ValidationEventArgs> OnValidation;

            public IConstraintError ConstraintError { get { return m_Error; } }
            public ValidationState ValidationState { get; private set; }
            public bool AllowNullValue { get; set; } = true;
            public ISymbol Symbol { get { return m_Step.Symbol; } }
            public ISymbolValue SymbolValue { get { return this; } }
            /// <summary>The command's first parameter, or null.</summary>
            INumericParameter ICommandParameterValue.Symbol { get { return (m_Step.Symbol as Symbol)?.Children.OfType<INumericParameter>().FirstOrDefault(); } }
            public IValueExpression ValueExpression { get { return this; } }

            public double? Value
            {
                get { return m_Step.Value; }
                set { m_Step.Value = value; m_Step.Text = null; Changed(); }
            }

            public ParseResult ValidateValue(string text)
            {
                return NumericType.Check(m_Type, text);
            }

            public string BindingValue
            {
                get { return m_Step.Value.HasValue && m_Type != null ? m_Type.ToString(m_Step.Value, new FormatInfo(true)) : m_Step.Text ?? string.Empty; }
                set { Parse(value, ExpressionParseOptions.BindingValues); }
            }

            public double? ValueAsConstantDouble
            {
                get { return m_Step.Value; }
                set { Value = value; }
            }

            public string ValueAsConstantString
            {
                get { return m_Step.Value.HasValue ? m_Step.Value.Value.ToString(CultureInfo.InvariantCulture) : m_Step.Text; }
            }

            public string Format(ExpressionFormatOptions options)
            {
                return m_Step.Value.HasValue
                    ? (options == ExpressionFormatOptions.UseFormat && m_Type != null ? m_Type.ToString(m_Step.Value, null) : m_Step.Value.Value.ToString(CultureInfo.InvariantCulture))
                    : m_Step.Text ?? string.Empty;
            }

            public void Parse(string text)
            {
                Parse(text, ExpressionParseOptions.None);
            }

            /// <summary>A number in range (or a named value) of a numeric property becomes its value; any other text is kept as an expression.</summary>
            public void Parse(string text, ExpressionParseOptions options)
            {
                double number;
                if (m_Type != null && text != null && m_Type.FindByName(text) == null
                    && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    try
                    {
                        m_Step.Value = m_Type.Parse(text);
                        m_Step.Text = null;
                    }
                    catch (FormatException ex)
                    {
                        ValidationState = new ValidationState(true);
                        m_Error.SetError(ex.Message);
                        return;
                    }
                }
                else if (m_Type != null && text != null && m_Type.FindByName(text).HasValue)
                {
                    m_Step.Value = m_Type.FindByName(text);
                    m_Step.Text = null;
                }
                else if (m_Type != null && (options & ExpressionParseOptions.CheckForLegalValue) != 0)
                    throw new FormatException("'" + text + "' is no value of " + Symbol.Path + ".");
                else
                {
                    m_Step.Value = null;
                    m_Step.Text = text;
                }
                Changed();
            }

            private void Changed()
            {
                ValidationState = new ValidationState(false);
                m_Error.ResetError();
                OnValidation?.Invoke(this, new ValidationEventArgs());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BindingValue"));
            }
        }
    
        /// <summary>A parameter of a command step, its value the step's parameter list.</summary>
        private class ParameterView : ICommandParameterValue
        {
            private readonly StepExpression m_Expression;

            public ParameterView(StepExpression expression, INumericParameter parameter)
            {
                m_Expression = expression;
                Symbol = parameter;
            }

            public INumericParameter Symbol { get; private set; }
            public ISymbolValue SymbolValue { get { return m_Expression; } }
            public IValueExpression ValueExpression { get { return m_Expression; } }

            /// <summary>Setting null leaves the list as it is.</summary>
            public string BindingValue
            {
                get { return m_Expression.BindingValue; }
                set { if (value != null) m_Expression.BindingValue = value; }
            }
        }
    
        /// <summary>A later parameter of a command step: its word of the step's parameter list.</summary>
        private class ListParameter : ICommandParameterValue, IValueExpression
        {
            private readonly SymbolStep m_Step;
            private readonly int m_Index;

            public ListParameter(SymbolStep step, int index)
            {
                m_Step = step;
                m_Index = index;
            }

            public INumericParameter Symbol { get { return (m_Step.Symbol as Symbol)?.Children.OfType<INumericParameter>().ElementAtOrDefault(m_Index); } }
            public ISymbolValue SymbolValue { get { return m_Step.m_Expression; } }
            public IValueExpression ValueExpression { get { return this; } }
            public double? ValueAsConstantDouble
            {
                get { double value; return double.TryParse(ValueAsConstantString, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null; }
                set { Parse(value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : ""); }
            }

            public string ValueAsConstantString { get { var words = Words(); return m_Index < words.Count ? words[m_Index] : null; } }

            public string BindingValue
            {
                get { return ValueAsConstantString ?? string.Empty; }
                set { if (value != null) Parse(value); }
            }

            public string Format(ExpressionFormatOptions options)
            {
                return BindingValue;
            }

            public void Parse(string text)
            {
                Parse(text, ExpressionParseOptions.None);
            }

            /// <summary>Puts the text in its place of the list (empty places before it stay empty).</summary>
            public void Parse(string text, ExpressionParseOptions options)
            {
                var words = Words();
                while (words.Count <= m_Index)
                    words.Add(string.Empty);
                words[m_Index] = text;
                m_Step.Text = string.Join(" ", words);
            }

            private List<string> Words()
            {
                return string.IsNullOrEmpty(m_Step.Text) ? new List<string>() : m_Step.Text.Split(' ').ToList();
            }
        }
    }
}
