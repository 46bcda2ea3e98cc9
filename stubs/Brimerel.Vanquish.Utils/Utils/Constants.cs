// Stand-in for the Vanquish framework's constants: audit flags of its properties, flow unit indexes, pump modes,
// gradient curve, diagnostics status bits.
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>Audit flags of the framework's properties.</summary>
    public static class Defs
    {
        /// <summary>Changes go to the audit trail and the instrument log.</summary>
        public const AuditLevel AuditHot = AuditLevel.Normal | AuditLevel.OperationalStatus;
        /// <summary>Changes are only logged.</summary>
        public const AuditLevel AuditCold = AuditLevel.Debug;
        /// <summary>A function the user runs directly: audited.</summary>
        public const AuditLevel AuditDirectFunction = AuditLevel.Normal;
        /// <summary>The value read at connect is audited.</summary>
        public const AuditLevel AuditReadInit = AuditLevel.Normal | AuditLevel.InformationalStatus;
    }

    public static class AuditLevelEx
    {
        /// <summary>Service properties of a pump: logged for service, not audited.</summary>
        public const AuditLevel ServicePumpEntityAuditFlags = AuditLevel.Service | AuditLevel.OperationalStatus;
    }

    /// <summary>When a property's value is read and audited (used as its audit flags).</summary>
    public static class PropEvents
    {
        public const AuditLevel AUDIT_ON_NEW = AuditLevel.Normal;
        public const AuditLevel READ_ON_CONNECT = AuditLevel.InformationalStatus;
        public const AuditLevel AUDIT_ON_CONNECT = AuditLevel.OperationalStatus;
        public const AuditLevel REMOTE_EVENT = AuditLevel.RCReceived;
    }

    public enum VanquishFlowUnitIndex
    {
        FlowUnit01 = 0,
        FlowUnit02 = 1,
    }

    /// <summary>Modes of a flow unit ("FlowN.Mode") the device reports.</summary>
    public enum PumpVanquishMode
    {
        STOPFLOWHOLD = 0,
        STOPFLOW = 1,
        HOLD = 2,
        RUNNING = 3,
        PURGEHOLD = 4,
        PURGE = 5,
        PARK = 6,
        PURGESAMPLE = 7,
    }

    /// <summary>Gradient curves; 5 is linear.</summary>
    public enum CurveParams
    {
        Default = 5,
    }

    /// <summary>Why a diagnostic test is not available (bits of "FlowN.Diagnostics.Tightness.Availability").</summary>
    public enum StatusBitflags
    {
        DiagnosticsNotReady_Initializing = 0x8000,
    }
}
