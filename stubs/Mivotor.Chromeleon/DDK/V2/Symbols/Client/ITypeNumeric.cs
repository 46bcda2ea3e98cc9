// Stand-in for the host kit's numeric data type of a property (V2 symbol table).
using Mivotor.Chromeleon.DDK.V2.Symbols;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ITypeNumeric : IType
    {
        /// <summary>The range of valid values, or null when any number is valid.</summary>
        IRange<double> Range { get; }
        /// <summary>The type's discrete values (some with a name, e.g. "Infinite"), or null when it has none; a format that uses names writes the name for such a value.</summary>
        IDiscreteValueCollection<double> DiscreteValues { get; }
        string DefaultUnit { get; }
        int Digits { get; }
        /// <summary>The value as text in the type's digits (an empty text for null).</summary>
        string ToString(double? value, FormatInfo format);
        /// <summary>The value in the type's digits, without unit.</summary>
        string ToString(double value);
        bool IsValueInRange(double value);
        /// <summary>The range as text, e.g. "[1 .. 10 Hz]".</summary>
        string FormatRange(FormatInfo format);
        /// <summary>The value of a text (null for an empty one); the result says why the text is none.</summary>
        ParseResult TryParse(string text, out double? value, FormatInfo format);
        /// <summary>The value of a text; null for an empty one when allowed, FormatException when it is none.</summary>
        double? Parse(string text, NumericFormatInfo format, bool allowEmpty);
    }

    public interface IDiscreteValueCollection<T> : IEnumerable<IDiscreteValue<T>>
    {
        int Count { get; }
        /// <summary>True when every value has a name.</summary>
        bool HasNamedValuesOnly { get; }
        /// <summary>The discrete value equal to the value, or null.</summary>
        IDiscreteValue<T> Find(T value);
        /// <summary>The value of that name (case ignored), or null.</summary>
        IDiscreteValue<T> FindByName(string name);
        /// <summary>True when a discrete value equals the value's.</summary>
        bool Contains(IDiscreteValue<T> value);
        IDiscreteValue<T>[] ToArray();
    }

    public interface IDiscreteValue<T>
    {
        /// <summary>The value's name, or empty.</summary>
        string Name { get; }
        T Value { get; }
    }
}
