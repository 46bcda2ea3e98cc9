// Stand-in for the host kit's IStruct: a group of properties under one name, read and set through its default properties.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IStruct : ISymbol
    {
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType);
        IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble dataType);
        IProperty DefaultSetProperty { get; set; }
        IProperty DefaultGetProperty { get; set; }
    }
}
