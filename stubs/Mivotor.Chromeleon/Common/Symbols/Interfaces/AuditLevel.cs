// Stand-in for the host's audit levels (Mivotor.Chromeleon.Common.Symbols.Interfaces): how severe an audit trail message is.
namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public enum AuditLevel
    {
        Normal,
        Info,
        Warning,
        Error,
    }
}
