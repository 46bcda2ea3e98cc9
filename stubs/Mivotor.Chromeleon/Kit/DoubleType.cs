// Stand-in for the host program's floating-point type (behind ITypeDouble): limits and precision.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class DoubleType : DataType, ITypeDouble
    {
        public DoubleType(double lowerLimit, double upperLimit, int precision)
        {
            Minimum = lowerLimit;
            Maximum = upperLimit;
            Precision = precision;
        }

        public double LowerLimit { get { return Minimum ?? double.MinValue; } }
        public double UpperLimit { get { return Maximum ?? double.MaxValue; } }
        public int Precision { get; set; }
        public int Digits { get { return Precision; } set { Precision = value; } }

        /// <summary>Named values of the type (an enumeration kept as a double).</summary>
        public IDictionary<double, string> NamedDoubleValues { get; } = new Dictionary<double, string>();

        public override void AddNamedValue(string name, double value)
        {
            NamedDoubleValues[value] = name;
        }

        public override object Parse(string text)
        {
            double value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (value < LowerLimit || value > UpperLimit)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is outside {1}..{2}.", value, LowerLimit, UpperLimit));
            return value;
        }

        public override string Format(object value)
        {
            if (value is double)
                value = ((double)value).ToString("F" + Precision, CultureInfo.InvariantCulture);
            return base.Format(value);
        }
    }
}
