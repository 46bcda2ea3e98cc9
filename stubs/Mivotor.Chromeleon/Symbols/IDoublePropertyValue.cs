// Stand-in for the host kit's IDoublePropertyValue (null when undefined).
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDoublePropertyValue : IPropertyValue
    {
        /// <summary>The property the value is for (a ramp's start and end value), or null.</summary>
        IProperty Property { get; }
        double? Value { get; }
    }
}
