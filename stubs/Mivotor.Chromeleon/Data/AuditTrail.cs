// Stand-in for the host's audit trail of an injection (Mivotor.Chromeleon.Data): its messages, a read-only list.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Data
{
    public interface IAuditTrail
    {
        AuditTrailMessageList Messages { get; }
    }

    public class AuditTrailMessageList : ReadOnlyCollection<AuditTrailMessage>
    {
        public AuditTrailMessageList(IList<AuditTrailMessage> messages) : base(messages)
        {
        }
    }
}
