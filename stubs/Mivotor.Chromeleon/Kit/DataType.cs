// Stand-in for the host program's data types (behind IDataType): parses and formats the values the host sets and shows.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class DataType : IDataType
    {
        public string Unit { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public bool NamedValuesOnly { get; set; }
        public abstract void AddNamedValue(string name, double value);
        public virtual INamedIntList NamedValues { get { return new IntType(0, 0).NamedValues; } }

        /// <summary>Parses a value typed by the user; throws FormatException or ArgumentException.</summary>
        public abstract object Parse(string text);

        public virtual string Format(object value)
        {
            if (value == null)
                return "(undefined)";
            return string.IsNullOrEmpty(Unit) ? value.ToString() : value + " " + Unit;
        }
    }
}
