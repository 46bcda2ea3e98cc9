// Stand-in for the host kit's IStruct: a group of properties under one name, read and set through its default properties.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IStruct : ISymbol
    {
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType);
        IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble dataType);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType);
        IStringProperty CreateProperty(string name, string helpText, ITypeString dataType);
        AuditLevel AuditLevel { get; set; }
        IProperty DefaultSetProperty { get; set; }
        IProperty DefaultGetProperty { get; set; }
    }
}
