// Stand-in for the host kit's IStringProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IStringProperty : IProperty
    {
        void Update(string value);
        string Value { get; }
        /// <summary>Writes the current value to the audit trail.</summary>
        void LogValue();
    }
}
