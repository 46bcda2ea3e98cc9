/*
 * Event data pairing an audit level with a message text; both are set once in the constructor and
 * are read-only afterwards.
 */
using System;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    public class ErrorLogEventArgs : EventArgs
    {
        public ErrorLogEventArgs(AuditLevel auditLevel, string message)
        {
            Level = auditLevel;
            Message = message;
        }

        public AuditLevel Level { get; private set; }
        public string Message { get; private set; }
    }
}
