// Stand-in for the host program's numeric data type (V2 symbol table): range, digits, unit and named values; parses and writes values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class NumericType : ITypeNumeric, IRange<double>, IDiscreteValueCollection<double>
    {
        private readonly List<KeyValuePair<string, double>> m_Names = new List<KeyValuePair<string, double>>();

        public NumericType(double minimum, double maximum, int digits, string unit)
        {
            Minimum = minimum;
            Maximum = maximum;
            Digits = digits;
            Unit = unit ?? string.Empty;
        }

        /// <param name="names">Named values, e.g. "Infinite" for a flow ramp that has no limit.</param>
        public NumericType(double minimum, double maximum, int digits, string unit, IEnumerable<KeyValuePair<string, double>> names)
            : this(minimum, maximum, digits, unit)
        {
            if (names != null)
                m_Names.AddRange(names);
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public int Digits { get; private set; }
        public string Unit { get; private set; }
        public string DefaultUnit { get { return Unit; } }
        public IRange<double> Range { get { return this; } }
        /// <summary>The legal values when the type has a list of them (a drop-down list offers them), else empty.</summary>
        public IList<double> Values { get; set; } = new double[0];
        /// <summary>The named values, then the legal values without a name; null when there are none.</summary>
        public IDiscreteValueCollection<double> DiscreteValues { get { return Count == 0 ? null : this; } }
        public int Count { get { return All.Count(); } }
        public bool HasNamedValuesOnly { get { return All.All(v => v.Name.Length > 0); } }

        public string RangeText
        {
            get { return ("[" + ToString(Minimum, null) + " .. " + ToString(Maximum, null) + " " + Unit).TrimEnd() + "]"; }
        }

        public string ToString(double? value, FormatInfo format)
        {
            if (!value.HasValue)
                return string.Empty;
            if (format != null && format.UseNames && m_Names.Any(n => n.Value == value.Value))
                return m_Names.First(n => n.Value == value.Value).Key;
            string text = value.Value.ToString("F" + Digits, CultureInfo.InvariantCulture);
            return format is NumericFormatInfo && ((NumericFormatInfo)format).UseUnits && Unit.Length > 0 ? text + " " + Unit : text;
        }

        public string ToString(double value)
        {
            return ToString(value, null);
        }

        /// <summary>The value of a text (a number or a value's name); FormatException when it is none or out of range.</summary>
        public double Parse(string text)
        {
            double value;
            double? named = FindByName(text);
            if (named.HasValue)
                return named.Value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new FormatException("'" + text + "' is not a number.");
            value = Math.Round(value, Digits);
            if (value < Minimum || value > Maximum)
                throw new FormatException("'" + text + "' is outside " + RangeText + ".");
            return value;
        }

        /// <summary>Whether the text is a value of the type (any text is one when there is no type).</summary>
        public static ParseResult Check(NumericType type, string text)
        {
            try
            {
                if (type != null)
                    type.Parse(text);
                return new ParseResult(true, null);
            }
            catch (FormatException ex)
            {
                return new ParseResult(false, ex.Message);
            }
        }

        public string FormatRange(FormatInfo format)
        {
            return ("[" + ToString(Minimum, null) + " .. " + ToString(Maximum, null) + (format is NumericFormatInfo && ((NumericFormatInfo)format).UseUnits ? " " + Unit : "")).TrimEnd() + "]";
        }

        /// <summary>An empty text is no value (null) but no error.</summary>
        public ParseResult TryParse(string text, out double? value, FormatInfo format)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return new ParseResult(true, string.Empty);
            var result = Check(this, text.Trim());
            if (result.Success)
                value = Parse(text.Trim());
            return result;
        }

        public double? Parse(string text, NumericFormatInfo format, bool allowEmpty)
        {
            if (string.IsNullOrWhiteSpace(text) && allowEmpty)
                return null;
            return Parse((text ?? string.Empty).Trim());
        }

        public bool Contains(IDiscreteValue<double> value)
        {
            return value != null && All.Any(d => d.Value == value.Value);
        }

        public IDiscreteValue<double>[] ToArray()
        {
            return All.ToArray();
        }

        public bool IsValueInRange(double value)
        {
            return value >= Minimum && value <= Maximum;
        }

        public double? FindByName(string name)
        {
            foreach (var pair in m_Names)
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                    return pair.Value;
            return null;
        }

        public IDiscreteValue<double> Find(double value)
        {
            return All.FirstOrDefault(v => v.Value == value);
        }

        IDiscreteValue<double> IDiscreteValueCollection<double>.FindByName(string name)
        {
            return All.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private IEnumerable<IDiscreteValue<double>> All
        {
            get
            {
                return m_Names.Select(n => new DiscreteValue(n.Key, n.Value))
                    .Concat(Values.Where(v => !m_Names.Any(n => n.Value == v)).Select(v => new DiscreteValue(string.Empty, v)));
            }
        }

        public IEnumerator<IDiscreteValue<double>> GetEnumerator()
        {
            return All.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class DiscreteValue : IDiscreteValue<double>
        {
            public DiscreteValue(string name, double value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }
            public double Value { get; private set; }
        }
    }
}
