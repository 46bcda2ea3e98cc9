// Stand-in for the host kit's ISymbol: a named symbol of the symbol table, with the symbol it belongs to.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ISymbol
    {
        string Name { get; }
        /// <summary>The symbol this one belongs to (a property's device or struct; null for a device).</summary>
        ISymbol Owner { get; }
        SymbolType Type { get; }
        /// <summary>Writes to the audit trail of the symbol's device.</summary>
        void AuditMessage(AuditLevel level, string text);
    }
}
