// Stand-in for the host kit's command step (V2 method): a command with its parameter list.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ICommandStep : ISymbolStep
    {
        IParameterListExpression ParameterListExpression { get; }
        ICommandParameterValues Parameters { get; }
    }

    /// <summary>The whole parameter list of a command step as one expression text.</summary>
    public interface IParameterListExpression
    {
        bool IsValid { get; }
        string Text { get; }
        /// <summary>Takes the text as the parameter list; FormatException when it isn't one.</summary>
        void Parse(string text, bool bindingValues);
    }

    public interface ICommandParameterValues : IEnumerable<ICommandParameterValue>
    {
        ICommandParameterValue this[int index] { get; }
        ICommandParameterValue this[INumericParameter parameter] { get; }
    }

    public interface ICommandParameterValue
    {
        /// <summary>The value as text.</summary>
        string BindingValue { get; set; }
        /// <summary>The parameter.</summary>
        INumericParameter Symbol { get; }
        ISymbolValue SymbolValue { get; }
        IValueExpression ValueExpression { get; }
    }
}
