// Stand-in for the host kit's IDoubleProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDoubleProperty : IProperty
    {
        void Update(double? value);
        /// <summary>The value last updated (null before the first update).</summary>
        double? Value { get; }
        new ITypeDouble DataType { get; }

    }
}
