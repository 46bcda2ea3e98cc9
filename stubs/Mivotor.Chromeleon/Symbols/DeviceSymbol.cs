// Stand-in for the host kit's audit flags of a symbol (DeviceSymbol.AL_*): where a property's changes are logged.
// They combine with an AuditLevel.
namespace Mivotor.Chromeleon.Symbols
{
    public static class DeviceSymbol
    {
        public const int AL_Log = (int)AuditLevel.OperationalStatus;
        public const int AL_InstrumentLog = (int)AuditLevel.InformationalStatus;
        public const int AL_InstrumentFile = (int)AuditLevel.SequenceStatus;
        public const int AL_TraceFile = (int)AuditLevel.Debug;
    }
}
