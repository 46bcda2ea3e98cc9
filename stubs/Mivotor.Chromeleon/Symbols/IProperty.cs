// Stand-in for the host kit's IProperty: a property symbol; the host calls OnSetProperty when a value is set.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IProperty : ISymbol
    {
        IDataType DataType { get; }
        ISymbol Owner { get; }
        AuditLevel AuditLevel { get; set; }
        bool ImmediateNotReady { get; set; }
        bool Writeable { get; set; }
        event SetPropertyEventHandler OnSetProperty;
    }
}
