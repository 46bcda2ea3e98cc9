// Stand-in for the host kit's IIntProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IIntProperty : IProperty
    {
        void Update(int? value);
        /// <summary>The value last updated (null before the first update).</summary>
        int? Value { get; }
        new ITypeInt DataType { get; }
    }
}
