// Stand-in for the host kit's value audit levels (V2 symbol table): the audit level of a symbol whose values the method does not audit.
using Mivotor.Chromeleon.DDK.V2.Driver;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public static class ValueAudit
    {
        /// <summary>The symbol's values are ignored: a method transfer drops them.</summary>
        public const AuditLevel Ignore = (AuditLevel)(-96);
    }
}
