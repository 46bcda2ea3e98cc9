/*
 * Pairs a preflight message text with its audit level, both set once by the constructor.
 */
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    internal class PreflightAuditMessage
    {
        public PreflightAuditMessage(string message, AuditLevel level)
        {
            Message = message;
            Level = level;
        }

        /// <summary>
        /// Private setters leave both values unchanged after construction.
        /// </summary>
        public string Message { get; private set; }
        public AuditLevel Level { get; private set; }
    }
}
