// Stand-in for the host kit's IProperty: a property symbol; the host calls OnSetProperty when a value is set.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IProperty : ISymbol
    {
        IDataType DataType { get; }
        string HelpText { get; set; }
        AuditLevel AuditLevel { get; set; }
        bool ImmediateNotReady { get; set; }
        bool Writeable { get; set; }
        event SetPropertyEventHandler OnSetProperty;
        /// <summary>Raised for each assignment of the property while a program is checked.</summary>
        event SetPropertyEventHandler OnPreflightSetProperty;
        /// <summary>Raised for each ramp of the property while a program is checked.</summary>
        event SetRampEventHandler OnPreflightSetRamp;
    }
}
