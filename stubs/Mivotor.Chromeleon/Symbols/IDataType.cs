// Stand-in for the host kit's IDataType: the value type of a property.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDataType
    {
        string Unit { get; set; }
    }
}
