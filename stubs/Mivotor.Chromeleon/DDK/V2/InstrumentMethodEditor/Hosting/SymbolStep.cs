// Stand-in for the host program's symbol step (V2 method): a command with its parameters, or a property with its value, in a time step.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolStep : IPropertyStep, ICommandStep
    {
        public SymbolStep(ISymbol symbol)
        {
            Symbol = symbol;
            ValueExpression = new PropertyValue(this);
            var command = symbol as Symbol;
            Parameters = command == null || command.Type != SymbolType.Command ? new List<IParameterStep>()
                : command.Children.Where(c => c.Type == SymbolType.Parameter).Select(p => (IParameterStep)new ParameterStep(p)).ToList();
        }

        public ISymbol Symbol { get; private set; }
        /// <summary>The value of a property step; null when none is given.</summary>
        public double? Value { get; set; }
        /// <summary>The time step holding this step, or null.</summary>
        public TimeStep Owner { get; internal set; }
        public IValueExpression ValueExpression { get; private set; }
        public IList<IParameterStep> Parameters { get; private set; }

        public void Remove()
        {
            if (Owner != null)
                Owner.SymbolSteps.Remove(this);
        }

        public override string ToString()
        {
            var property = Symbol as NumericProperty;
            if (property == null)
                return Symbol.Path + (Parameters.Count == 0 ? "" : "(" + string.Join(", ", Parameters.Cast<ParameterStep>()) + ")");
            return Symbol.Path + " = " + (Value.HasValue
                ? (property.DataType.ToString(Value.Value, null) + " " + property.DataType.Unit).TrimEnd()
                : "(no value)");
        }

        /// <summary>A property step's value: parsed by the property's type.</summary>
        private class PropertyValue : IValueExpression
        {
            private readonly SymbolStep m_Step;

            public PropertyValue(SymbolStep step)
            {
                m_Step = step;
            }

            public double? ValueAsConstantDouble { get { return m_Step.Value; } }

            public void Parse(string text, ExpressionParseOptions options)
            {
                var property = m_Step.Symbol as NumericProperty;
                if (property == null)
                    throw new System.FormatException(m_Step.Symbol.Path + " takes no value.");
                m_Step.Value = property.DataType.Parse(text.Trim());
            }
        }

        /// <summary>A command parameter: its text as given (a symbol path, a name or a number).</summary>
        private class ParameterStep : IParameterStep, IValueExpression
        {
            public ParameterStep(ISymbol symbol)
            {
                Symbol = symbol;
            }

            public ISymbol Symbol { get; private set; }
            public IValueExpression ValueExpression { get { return this; } }
            public string Text { get; private set; }

            public double? ValueAsConstantDouble
            {
                get
                {
                    double value;
                    return double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
                }
            }

            public void Parse(string text, ExpressionParseOptions options)
            {
                Text = text;
            }

            public override string ToString()
            {
                return Symbol.Name + "=" + (Text ?? "");
            }
        }
    }
}
