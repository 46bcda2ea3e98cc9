// Stand-in for the host kit's IStringProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IStringProperty : IProperty
    {
        void Update(string value);
        /// <summary>The value last updated (null before the first update).</summary>
        string Value { get; }
        new ITypeString DataType { get; }
    }
}
