// Stand-in for the host program's floating-point type (behind ITypeDouble): limits and precision.
using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class DoubleType : DataType, ITypeDouble
    {
        public DoubleType(double lowerLimit, double upperLimit, int precision)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
            Precision = precision;
        }

        public double LowerLimit { get; private set; }
        public double UpperLimit { get; private set; }
        public int Precision { get; private set; }
        public double Minimum { get { return LowerLimit; } }
        public double Maximum { get { return UpperLimit; } }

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
