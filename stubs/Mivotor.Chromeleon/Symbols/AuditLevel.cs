// Stand-in for the host kit's AuditLevel: the level of an audit-trail message (and of a property's own audit entries).
namespace Mivotor.Chromeleon.Symbols
{
    public enum AuditLevel
    {
        AuditOff = -1,
        Normal = 0,
        Warning = 1,
        Abort = 2,
        Emergency = 3,
        AuditMessage = 4,
        AuditWarning = 5,
        AuditWarningAudit = 6,
        AuditArchiveProtocol = 7,
        // Further levels the parts name: of messages (Error, Message, Trace, ExtraInfo), and of
        // who sees a symbol's entries (None, Advanced, Expert, Service, AuditTrail).
        Error = 8,
        Message = 9,
        Trace = 10,
        ExtraInfo = 11,
        None = 12,
        Advanced = 13,
        Expert = 14,
        Service = 15,
        AuditTrail = 16,
    }
}
