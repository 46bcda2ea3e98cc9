// Stand-in for the host program's symbol step (V2 method): a command, or a property with its value, in a time step.
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolStep : IPropertyStep
    {
        public SymbolStep(ISymbol symbol)
        {
            Symbol = symbol;
        }

        public ISymbol Symbol { get; private set; }
        /// <summary>The value of a property step; null when none is given.</summary>
        public double? Value { get; set; }
        /// <summary>The time step holding this step, or null.</summary>
        public TimeStep Owner { get; internal set; }
        public ISymbolValue SymbolValue { get { return new StepValue(this); } }

        public void Remove()
        {
            if (Owner != null)
                Owner.SymbolSteps.Remove(this);
        }

        public override string ToString()
        {
            var property = Symbol as NumericProperty;
            if (property == null)
                return Symbol.Path;
            return Symbol.Path + " = " + (Value.HasValue
                ? (property.DataType.ToString(Value.Value, null) + " " + property.DataType.Unit).TrimEnd()
                : "(no value)");
        }
    }
}
