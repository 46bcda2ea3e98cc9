// Stand-in for the host program's numeric data type (V2 symbol table): range, digits and unit; parses and writes values.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class NumericType : ITypeNumeric, INumericRange
    {
        public NumericType(double minimum, double maximum, int digits, string unit)
        {
            Minimum = minimum;
            Maximum = maximum;
            Digits = digits;
            Unit = unit ?? string.Empty;
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public int Digits { get; private set; }
        public string Unit { get; private set; }
        public INumericRange Range { get { return this; } }
        /// <summary>The legal values when the type has a list of them (a drop-down list offers them), else empty.</summary>
        public IList<double> Values { get; set; } = new double[0];
        public string DefaultUnit { get { return Unit; } }

        public string RangeText
        {
            get { return ("[" + ToString(Minimum, null) + " .. " + ToString(Maximum, null) + " " + Unit).TrimEnd() + "]"; }
        }

        public string ToString(double value)
        {
            return value.ToString("F" + Digits, CultureInfo.InvariantCulture);
        }

        /// <summary>With a format that uses units, the unit follows the value.</summary>
        public string ToString(double value, FormatInfo format)
        {
            return format != null && format.UseUnits && Unit.Length > 0 ? ToString(value) + " " + Unit : ToString(value);
        }

        /// <summary>The value of a text; FormatException when it is no number or out of range.</summary>
        public double Parse(string text)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new FormatException("'" + text + "' is not a number.");
            value = Math.Round(value, Digits);
            if (value < Minimum || value > Maximum)
                throw new FormatException("'" + text + "' is outside " + RangeText + ".");
            return value;
        }
    }
}
