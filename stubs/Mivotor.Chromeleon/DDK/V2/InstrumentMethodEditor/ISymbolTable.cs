// Stand-in for the host kit's symbol table of an instrument (V2): its devices and the system commands (Wait, Delay, Message, Log).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ISymbolTable
    {
        /// <summary>The symbol of that (dotted) name, or null.</summary>
        ISymbol Child(string name);
    }
}
