// Stand-in for the host kit's further audit flags: the audit classes of a symbol (Symbol.AC_*), the application
// mask of an audit entry, the additional levels, and the host's named true/false values.
namespace Mivotor.Chromeleon.Symbols
{
    public static class Symbol
    {
        public const int AC_Control = (int)AuditLevel.AuditControl;
        public const int AC_FYI = (int)AuditLevel.InformationalStatus;
        public const int AC_UI = (int)AuditLevel.OperationalStatus;
        public const int AC_Export = (int)AuditLevel.RCStatus;
    }

    public enum AuditAppMask
    {
        aamCommands = 0x4000,
        aamCalculations = 0x8000,
    }

    public static class AuditLevel_Additional
    {
        public const AuditLevel ExtendedUserAction = AuditLevel.Debug;
        public const AuditLevel SystemInformation = AuditLevel.Debug;
    }

    public enum TrueFalseType
    {
        False = 0,
        True = 1,
    }

    public enum StandardCommandID
    {
        Reset,
        Inject,
    }

    public enum CustomVariableType
    {
        Text,
        Number,
    }

    /// <summary>A custom variable of an injection (a column of the sequence).</summary>
    public interface ICustomVariable
    {
        string Name { get; }
        CustomVariableType Type { get; }
        string Text { get; }
    }

}
