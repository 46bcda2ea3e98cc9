// Stand-in for the host program's command step (V2 method): a command in a time step, one value expression per parameter.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class CommandStep : SymbolStep, ICommandStep
    {
        public CommandStep(Command command, SymbolTable symbolTable)
            : base(command)
        {
            Parameters = command.Parameters.Select(p => (ICommandParameter)new Parameter(symbolTable)).ToList();
        }

        public IList<ICommandParameter> Parameters { get; private set; }

        /// <summary>The command's path, then its parameters' texts.</summary>
        public override string ToString()
        {
            return (Symbol.Path + " " + string.Join(", ", Parameters.Select(p => p.ValueExpression))).TrimEnd();
        }

        private class Parameter : ICommandParameter, IValueExpression
        {
            private readonly SymbolTable m_SymbolTable;
            private string m_Text = string.Empty;

            public Parameter(SymbolTable symbolTable)
            {
                m_SymbolTable = symbolTable;
            }

            public IValueExpression ValueExpression { get { return this; } }

            public void Parse(string text, ExpressionParseOptions options)
            {
                if (options == ExpressionParseOptions.Validate && m_SymbolTable.Find(text) == null)
                    throw new System.FormatException("'" + text + "' is no symbol of the method.");
                m_Text = text;
            }

            public override string ToString()
            {
                return m_Text;
            }
        }
    }
}
