// Stand-in for the host kit's IDataType: the value type of a property.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDataType
    {
        string Unit { get; set; }
        double? Minimum { get; set; }
        double? Maximum { get; set; }
        /// <summary>Only the named values may be set.</summary>
        bool NamedValuesOnly { get; set; }
        void AddNamedValue(string name, double value);
        /// <summary>The named values of an int type (empty for other types).</summary>
        INamedIntList NamedValues { get; }
    }
}
