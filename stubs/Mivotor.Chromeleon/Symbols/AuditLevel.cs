// Stand-in for the host kit's AuditLevel: the level of an audit-trail message (and of a property's own audit entries).
// The parts spell the same level in many ways; the aliases share its value. The *Status flags say in which views a
// property's changes are audited and combine with a level.
namespace Mivotor.Chromeleon.Symbols
{
    public enum AuditLevel
    {
        AuditOff = -1,
        Normal = 0,
        Message = Normal, Information = Normal, Info = Normal, Informational = Normal, AuditInformational = Normal, InformationalExtended = Normal,
        Note = Normal, Status = Normal, Audit = Normal, AuditTrail = Normal, AuditLight = Normal, Action = Normal, Activity = Normal,
        UserOperation = Normal, NormalOperation = Normal, SignificantEvent = Normal, MessageLevel_Event = Normal, AC_FYI = Normal,
        State = Normal, Ready = Normal, Config = Normal, Configuration = Normal, ProfileModified = Normal, ExtraInfo = Normal, Data = Normal,
        Analysis = Normal, Monitor = Normal, Monitoring = Normal, MonitorAudit = Normal, User = Normal, AllUsers = Normal, Control = Normal,
        Varied = Normal, System = Normal, Option = Normal, Predictive = Normal, InstrumentMaintenance = Normal, InstrumentFile = Normal,
        Production = Normal, MethodInfo = Normal, Device = Normal, None = Normal,
        Warning = 1,
        WARNING = Warning, MessageLevel_Warning = Warning, Disturbance = Warning,
        Abort = 2,
        Error = Abort, ERROR = Abort, MessageLevel_Error = Abort, AC_Error = Abort, Critical = Abort, Fatal = Abort,
        Emergency = 3,
        AuditMessage = 4,
        AuditWarning = 5,
        AuditWarningAudit = 6,
        AuditArchiveProtocol = 7,
        /// <summary>Diagnostic output for service and development; the host keeps it out of the user's view.</summary>
        Debug = 8,
        NoAuditTrail = Debug, DebugMask = Debug, Verbose = Debug, Trace = Debug, TRACE = Debug, LogOnly = Debug, Internal = Debug,
        LowLevelEvent = Debug, LowLevelEventAndIO = Debug, MessageLevel_Privileged = Debug, MessageLevel_Privileged_Debug = Debug,
        Service = Debug, Technician = Debug, Expert = Debug, Advanced = Debug, Firmware = Debug, EmbeddedState = Debug,
        EmbeddedConfig = Debug, RealtimeDisplay = Debug, DataMask = Debug, Masked = Debug, Invisible = Debug,
        OperationalStatus = 0x100,
        SequenceStatus = 0x200,
        RCStatus = 0x400,
        RCReceived = 0x800,
        InformationalStatus = 0x1000,
        AuditControl = 0x2000,
    }
}
