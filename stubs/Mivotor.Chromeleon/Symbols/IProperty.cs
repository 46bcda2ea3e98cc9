// Stand-in for the host kit's IProperty: a property symbol; the host calls OnSetProperty when a value is set.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IProperty : ISymbol
    {
        IDataType DataType { get; }
        /// <summary>The same as DataType.</summary>
        IDataType ValueType { get; }
        string HelpText { get; set; }
        /// <summary>The device the property belongs to.</summary>
        IDevice Device { get; }
        /// <summary>The property takes ramps ("from a to b in t").</summary>
        bool RampSyntax { get; set; }
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
        AuditLevel AuditLevel { get; set; }
        bool ImmediateNotReady { get; set; }
        bool Writeable { get; set; }
        event SetPropertyEventHandler OnSetProperty;
        /// <summary>Raised when a preflight meets a program step that sets the property.</summary>
        event SetPropertyEventHandler OnPreflightSetProperty;
    }
}
