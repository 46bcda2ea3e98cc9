// Stand-in for the host kit's IDoublePropertyValue (null when undefined).
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDoublePropertyValue : IPropertyValue
    {
        double? Value { get; }
    }
}
