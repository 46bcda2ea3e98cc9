using System.Collections.Generic;
using System.Globalization;
using Brimerel.Drivers.Libraries.Resources;

namespace Brimerel.Drivers.Libraries.Units
{
    /// <summary>
    /// This class is a helper class used to parse a string to an unit type.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// This returns a common string representation of a unit enum.
        /// </summary>
        /// <param name="unit">The unit enum.</param>
        /// <returns>The string corresponding to the unit enum, and use in e.g. the UI.</returns>
        public static string UnitToString( Unit unit )
        {
            // Throws KeyNotFoundException for a unit missing from mUnits; Unit.None maps to the
            // empty string.
            return mUnits[unit];
        }

        /// <summary>
        /// This method converts the provided string values to a Unit value.
        /// The string must be formatted using the current culture, see the Units[] resources.
        /// <para/>
        /// Exceptions to catch :
        /// <list type="bullet">
        /// <item>InvalidUnitStringException if the provided string cannot be
        /// converted to a unit type value.</item>
        /// </list>
        /// </summary>
        /// <param name="value">The string value to parse.</param>
        /// <remarks>The string passed in should be the entire unit value,
        /// i.e. the first character of it should be the first character
        /// of the unit value.</remarks>
        /// <returns>The Unit value corresponding to the provided string.</returns>
        /// <exception cref="Brimerel.Drivers.Libraries.InvalidUnitStringException" />
        public static Unit StringToUnit( string value )
        {
            // Exact, case-sensitive match against the resource texts held in mUnits, so the empty
            // string returns Unit.None.
            foreach ( KeyValuePair<Unit, string> unit in mUnits )
            {
                if ( unit.Value == value )
                {
                    return unit.Key;
                }
            }

            throw new InvalidUnitStringException( value );
        }

        /// <summary>
        /// This method converts a value from one unit type to another.
        /// <para />
        /// The following units are the only transformations accepted :
        /// <list type = "bullet">
        /// <item>Pascal, KPascal, MegaPascal, Bar, PSI, mPSI and mBar.</item>
        /// </list>
        /// <para />
        /// Exceptions to catch :
        /// <list type = "bullet">
        /// <item>CannotConvertFromToException if the conversion is
        /// impossible.</item>
        /// <item>OverflowException if the conversion factor is too high.</item>
        /// </list>
        /// </summary>
        /// <typeparam name="T">The expected result type.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <param name="from">The original unit to convert from.</param>
        /// <param name="to">The unit to convert to.</param>
        /// <exception cref="Brimerel.Drivers.Libraries.CannotConvertFromToException"/>
        /// <exception cref="System.OverflowException"/>
        /// <returns>The converted value.</returns>
        public static T ConvertPressure<T>( double value, Unit from, Unit to )
        {
            // Only the index table is checked, so MilliPSI and Millibar are accepted here, unlike
            // in PressureConversion.ConvertTo.
            if ( !mPressureUnitToIndex.ContainsKey( from ) || !mPressureUnitToIndex.ContainsKey( to ) )
            {
                throw new CannotConvertFromToException( UnitToString( from ), UnitToString( to ) );
            }
            int fromIndex = mPressureUnitToIndex[from];
            int toIndex = mPressureUnitToIndex[to];
            // Uses the invariant culture. For an integral T, the conversion rounds to nearest with
            // ties to even (2.5 gives 2). A result outside T's range throws OverflowException.
            return (T)System.Convert.ChangeType(value * mPressureConversionRate[fromIndex][toIndex], typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This method converts a value from one pressure unit type to another,
        /// handling the bounds checks, errors and the result format according
        /// to the user selected units.
        /// <para />
        /// The following units are the only transformations accepted :
        /// <list type = "bullet">
        /// <item>Pascal, KPascal, MegaPascal, Bar, PSI, mPSI and mBar.</item>
        /// </list>
        /// <para />
        /// Exceptions to catch :
        /// <list type = "bullet">
        /// <item>CannotConvertFromToException if the unit conversion from the
        /// provided unit to the current pressure unit is impossible.</item>
        /// <item>OverflowException if the conversion factor is too high.</item>
        /// </list>
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="precision">Precision to round to when clipping the result.</param>
        /// <param name="bounds">The bounds, in current pressure unit, concerning the pressure field.</param>
        /// <param name="from">The original unit to convert from.</param>
        /// <param name="to">The unit to convert to.</param>
        /// <exception cref="Brimerel.Drivers.Libraries.CannotConvertFromToException"/>
        /// <exception cref="System.OverflowException"/>
        /// <returns>The converted value.</returns>
        public static double ConvertPressure(double value, int precision, Bounds<double> bounds, Unit from, Unit to)
        {
            if (!mPressureUnitToIndex.ContainsKey(from) || !mPressureUnitToIndex.ContainsKey(to))
            {
                throw new CannotConvertFromToException(UnitToString(from), UnitToString(to));
            }
            // The bounds are taken to be in the from unit. They are converted and snapped to the
            // precision first; the value is only clipped to them, never rounded.
            Bounds<double> convertedBounds = ConvertPressureBounds(bounds, from, to, precision);
            double result = ConvertPressure<double>(value, from, to);
            // Example: 1.2 Bar to KPascal, with bounds 0 to 1 Bar and precision 0, gives bounds 0
            // to 100 and result 120, clamped to 100.
            int boundsState = convertedBounds.CheckBounds(result);
            if (boundsState > 0)
            {
                result = convertedBounds.Max;
            }
            else if (boundsState < 0)
            {
                result = convertedBounds.Min;
            }
            return result;
        }

        /// <summary>
        /// This method converts a bounds instance from one pressure unit type to another.
        /// </summary>
        /// <param name="bounds">The bounds to convert.</param>
        /// <param name="from">The original unit to convert from.</param>
        /// <param name="to">The unit to convert to.</param>
        /// <param name="precision">Target precision of the converted bounds.</param>
        /// <exception cref="Brimerel.Drivers.Libraries.CannotConvertFromToException"/>
        /// <exception cref="System.OverflowException"/>
        /// <returns>The converted bounds.</returns>
        public static Bounds<double> ConvertPressureBounds(Bounds<double> bounds, Unit from, Unit to, int precision)
        {
            double min = ConvertPressure<double>(bounds.Min, from, to);
            double max = ConvertPressure<double>(bounds.Max, from, to);
            double mult = System.Math.Pow (10, precision);
            // Min is rounded up and Max down at the precision, so a clamped result stays inside
            // the original range. For example, 0.123 and 9.876 at precision 2 become 0.13 and
            // 9.87.
            double nextMin = System.Math.Ceiling(min * mult) / mult;
            max = System.Math.Floor(max * mult) / mult;
            return new Bounds<double>(nextMin, max);
        }

        /// <summary>
        /// A static initializer, so the resource texts are read once on first use of the class.
        /// Later culture changes are not reflected.
        /// </summary>
        private readonly static Dictionary<Unit, string> mUnits = new Dictionary<Unit, string>
        {
            {Unit.None , ""},
            {Unit.DegreeCelsius , Libraries.Resources.UnitsResources.DegreeCelsius },
            {Unit.Volt , Libraries.Resources.UnitsResources.Volt },
            {Unit.mVolt , Libraries.Resources.UnitsResources.mVolt },
			{Unit.mVoltPerMinute, Libraries.Resources.UnitsResources.mVoltPerMinute},
            {Unit.Hertz , Libraries.Resources.UnitsResources.Hertz },
            {Unit.Bar , Libraries.Resources.UnitsResources.Bar },
            {Unit.BarPerMinute , Libraries.Resources.UnitsResources.BarPerMinute },
            {Unit.Millibar , Libraries.Resources.UnitsResources.Millibar },
            {Unit.MillibarPerMinute , Libraries.Resources.UnitsResources.MillibarPerMinute },
            {Unit.Pascal , Libraries.Resources.UnitsResources.Pascal },
            {Unit.KPascal , Libraries.Resources.UnitsResources.KPascal },
            {Unit.KPascalPerMinute , Libraries.Resources.UnitsResources.KPascalPerMinutes },
            {Unit.PSI , Libraries.Resources.UnitsResources.PSI },
            {Unit.MilliPSI , Libraries.Resources.UnitsResources.MilliPSI },
            {Unit.PSIPerMinute , Libraries.Resources.UnitsResources.PSIPerMinutes },
            {Unit.MilliPSIPerMinute , Libraries.Resources.UnitsResources.MilliPSIPerMinutes },
            {Unit.Second , Libraries.Resources.UnitsResources.Seconds },
            {Unit.Millisecond , Libraries.Resources.UnitsResources.mSeconds },
            {Unit.Minute , Libraries.Resources.UnitsResources.Minutes },
            {Unit.Milliliter , Libraries.Resources.UnitsResources.Milliliter },
            {Unit.MilliliterPerMinute , Libraries.Resources.UnitsResources.MilliliterPerMinute },
            {Unit.MilliliterPerSecond , Libraries.Resources.UnitsResources.MilliliterPerSecond },
            {Unit.Percent , Libraries.Resources.UnitsResources.Percent },
            {Unit.Meter , Libraries.Resources.UnitsResources.Meter },
            {Unit.Millimeter , Libraries.Resources.UnitsResources.Millimeter },
            {Unit.Micrometer , Libraries.Resources.UnitsResources.Micrometer },
            {Unit.Nanometer , Libraries.Resources.UnitsResources.Nanometer },
            {Unit.AbsorbanceUnit , Libraries.Resources.UnitsResources.AbsorbanceUnit },
            {Unit.MbarCompressibilityUnit , Libraries.Resources.UnitsResources.MbarCompressibilityUnit },
            {Unit.MegaPascal , Libraries.Resources.UnitsResources.MegaPascal },
            {Unit.MilliAbsorbanceUnit , Libraries.Resources.UnitsResources.MilliAbsorbanceUnit },
            {Unit.MicroLiter , Libraries.Resources.UnitsResources.Microliter },
			{Unit.MilliAbsorbancePerMinuteUnit, Libraries.Resources.UnitsResources.MilliAbsorbancePerMinuteUnit },
			{Unit.sounit, Libraries.Resources.UnitsResources.sounit },
        };

        /// <summary>
        /// Same indices as the rate table below and as PressureConversion.
        /// </summary>
        private readonly static Dictionary<Unit, int> mPressureUnitToIndex = new Dictionary<Unit, int>
        {
            {Unit.Pascal, 0},
            {Unit.KPascal, 1},
            {Unit.PSI, 2},
            {Unit.Bar, 3},
            {Unit.MegaPascal, 4},
            {Unit.MilliPSI, 5},
            {Unit.Millibar, 6}
        };

        /// <summary>
        /// This copy is the one ConvertPressure uses; rows are source units and columns target
        /// units. For example, 1 PSI (row 2) to KPascal (column 1) gives 6.894757293.
        /// </summary>
        private readonly static double[][] mPressureConversionRate =
        new double[][]
        {
            // Rate: Pascal  |  KPascal  |  PSI | Bar | Megapascal     | mPsi | mBar |
            // Precision:  0 |        3  |    4 |   5 |          6     |    1 |    2 |
            new double[] {1,          0.001,     0.00014503773773375087, 0.00001,   0.000001, 0.14503773773375087, 0.01},      // Pascal
            new double[] {1000,       1,         0.14503773773375087, 0.01,         0.001, 145.03773773375087, 10},        // KPascal
            new double[] {6894.757293, 6.894757293, 1,                 0.06894759086775369,   0.006894759086775369, 1000,   68.9475908677537},                  // PSI
            new double[] {100000,     100,       14.50377, 1,         0.1,      14503.77,           1000},      // Bar
            new double[] {1000000,    1000,      145.0377, 10,        1,        145037.7,           10000},     // Megapascal
            new double[] {6.894757293, 0.006894757293, 0.001, 0.0000689475908677537,            0.000006894759086775369, 1,0.06894759086775369},                  // milliPSI
            new double[] {100,        0.1,       0.01450377, 0.001,     0.0001,   14.50377,           1},         // mBar
        };
    }
}
