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
    }
}
