// Stand-in for the host kit's symbol (V2 symbol table): one node of a device's tree of systems, properties and commands.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Driver;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ISymbol
    {
        string Name { get; }
        /// <summary>Dotted path from the device, e.g. "DET2487.UV_VIS_1.Autozero".</summary>
        string Path { get; }
        ISymbol Parent { get; }
        SymbolType Type { get; }
        /// <summary>The driver's additional information on the symbol (XML), or an empty string.</summary>
        string GetAdditionalInformation();
        AuditLevel AuditLevel { get; }
        ISymbolCollection Children { get; }
        string HelpText { get; }
        /// <summary>The child of that name (a dotted name reaches further down), or null.</summary>
        ISymbol Child(string name);
        ISymbolCollection ChildrenOfType(SymbolType type);
    }
}
