// Stand-in for the host kit's IIntPropertyValue (null when undefined).
namespace Mivotor.Chromeleon.Symbols
{
    public interface IIntPropertyValue : IPropertyValue
    {
        int? Value { get; }
    }
}
