// Stand-in for the host kit's helpers on data types (V2 symbol table): range checks, rounding and unit conversion of constants.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper
{
    public static class TypeHelper
    {
        // Factor to the first unit of each family.
        private static readonly Dictionary<string, KeyValuePair<string, double>> Units = new Dictionary<string, KeyValuePair<string, double>>(StringComparer.OrdinalIgnoreCase)
        {
            { "ml/min", new KeyValuePair<string, double>("flow", 1) },
            { "µl/min", new KeyValuePair<string, double>("flow", 1e-3) },
            { "ul/min", new KeyValuePair<string, double>("flow", 1e-3) },
            { "nl/min", new KeyValuePair<string, double>("flow", 1e-6) },
            { "µl/s", new KeyValuePair<string, double>("flow", 60e-3) },
            { "ul/s", new KeyValuePair<string, double>("flow", 60e-3) },
            { "bar", new KeyValuePair<string, double>("pressure", 1) },
            { "MPa", new KeyValuePair<string, double>("pressure", 10) },
            { "kPa", new KeyValuePair<string, double>("pressure", 0.01) },
            { "psi", new KeyValuePair<string, double>("pressure", 0.0689475729) },
            { "min", new KeyValuePair<string, double>("time", 1) },
            { "s", new KeyValuePair<string, double>("time", 1.0 / 60) },
        };

        /// <summary>The value clipped into the type's range (unchanged for a type without one).</summary>
        public static double ClipValueToRange(IType type, double value)
        {
            var range = (type as ITypeNumeric)?.Range;
            return range == null ? value : Math.Max(range.Minimum, Math.Min(range.Maximum, value));
        }

        public static bool IsValueInRange(IType type, double value)
        {
            var range = (type as ITypeNumeric)?.Range;
            return range == null || (value >= range.Minimum && value <= range.Maximum);
        }

        /// <summary>The value rounded to the type's digits.</summary>
        public static double RoundValue(IType type, double value)
        {
            var numeric = type as ITypeNumeric;
            return numeric == null ? value : Math.Round(value, numeric.Digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>The value converted from one unit into another of the same kind; false for units that don't convert.</summary>
        public static bool TryConvertUnit(string fromUnit, string toUnit, double value, out double result)
        {
            result = value;
            if (string.Equals(fromUnit, toUnit, StringComparison.OrdinalIgnoreCase))
                return true;
            KeyValuePair<string, double> from, to;
            if (!Units.TryGetValue(fromUnit ?? "", out from) || !Units.TryGetValue(toUnit ?? "", out to) || from.Key != to.Key)
                return false;
            result = value * from.Value / to.Value;
            return true;
        }

        /// <summary>
        /// A constant given in <paramref name="unit"/> converted into the type's unit, rounded to its
        /// digits when <paramref name="round"/>. ArgumentException when the two units don't convert.
        /// </summary>
        public static double ConvertUnitOfConstant(ITypeNumeric type, string unit, double value, bool round)
        {
            string target = type.DefaultUnit;
            double result = value;
            if (!string.Equals(unit, target, StringComparison.OrdinalIgnoreCase))
            {
                KeyValuePair<string, double> from, to;
                if (!Units.TryGetValue(unit ?? "", out from) || !Units.TryGetValue(target ?? "", out to) || from.Key != to.Key)
                    throw new ArgumentException("Cannot convert " + unit + " into " + target + ".");
                result = value * from.Value / to.Value;
            }
            return round ? RoundValue(type, result) : result;
        }
    }
}
