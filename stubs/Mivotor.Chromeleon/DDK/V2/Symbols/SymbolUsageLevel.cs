// Stand-in for the host kit's usage levels of a symbol (V2): the audit levels from which a symbol serves a use.
using Mivotor.Chromeleon.DDK.V2.Driver;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public static class SymbolUsageLevel
    {
        /// <summary>Channels at or above this level are monitored (acquired) by the method.</summary>
        public const AuditLevel Monitoring = AuditLevel.MethodInfo;
    }
}
