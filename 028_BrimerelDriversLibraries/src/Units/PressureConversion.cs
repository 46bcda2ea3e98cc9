using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Brimerel.Drivers.Libraries.Units
{
    /// <summary>
    /// Classes that wrap pressure conversion given the unit types.
    /// </summary>
    public static class PressureConversion
    {
        private static void CheckUnit( Unit unit )
        {
            // Only the five units in SupportedUnits pass, so MilliPSI and Millibar are rejected
            // here even though they have matrix indices.
            if ( !SupportedUnits.Contains( unit ) )
            {
                throw new InvalidUnitException( unit );
            }
        }

        /// <summary>
        /// Convert a value in a specific units to a different units.
        /// </summary>
        /// <param name="value">Value to convert from.</param>
        /// <param name="from">Original Unit.</param>
        /// <param name="toUnit">Destination Unit.</param>
        /// <exception cref="Brimerel.Drivers.Libraries.InvalidUnitException" />
        /// <returns>Value converted.</returns>
        public static double ConvertTo( double value, Unit from, Unit toUnit )
        {
            CheckUnit( from );
            CheckUnit( toUnit );
            // The row is the source unit and the column the target. For example, 2 Bar to KPascal
            // uses row 3, column 1: 2 * 100 = 200.
            int fromIndex = mPressureUnitToIndex[from];
            int toIndex = mPressureUnitToIndex[toUnit];

            return value * mPressureConversionRate[fromIndex][toIndex];
        }

        /// <summary>
        /// Given a precision in some units, return the precision for those units in some other units.
        /// </summary>
        /// <param name="precision">Precision, e.g. 2 for 0.01.</param>
        /// <param name="unit">Original units.</param>
        /// <param name="toUnit">Destination units.</param>
        /// <returns>Equivalent precision.</returns>
        /// <exception cref="Brimerel.Drivers.Libraries.InvalidUnitException" />
        public static int ConvertPrecision( int precision, Unit unit, Unit toUnit )
        {
            CheckUnit( toUnit );

            int fromIndex = mPressureUnitToIndex[unit];
            int toIndex = mPressureUnitToIndex[toUnit];

            // Adds the decimal-place shift between the units, then clamps to 0. For example,
            // precision 2 in KPascal to Pascal uses row 1, column 0 (-3), giving -1, which returns
            // 0.
            int retVal = precision + mPressurePrecision[fromIndex][toIndex];
            if ( retVal < 0 )
            {
                return 0;
            }

            return retVal;
        }

        /// <summary>
        /// The indices must match the row and column order of both tables below.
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

        private readonly static double[][] mPressureConversionRate =
        new double[][]
        {
            // Rate: Pascal |  KPascal |  PSI | Bar | Megapascal | mPsi | mBar |
            // Precision:  0 |        3 |    4 |   5 |          6 |    1 |    2 |
            new double[] {1,          0.001,     0.00014503773773375087, 0.00001,   0.000001, 0.14503773773375087, 0.01},      // Pascal
            new double[] {1000,       1,         0.14503773773375087,    0.01,      0.001,    145.03773773375087, 10},        // KPascal
            new double[] {6894.757293, 6.894757293, 1,                    0.06894759086775369,   0.006894759086775369, 1000,   68.9475908677537},                  // PSI
            new double[] {100000,     100,       14.50377,               1,         0.1,      14503.77,           1000},      // Bar
            new double[] {1000000,    1000,      145.0377,               10,        1,        145037.7,           10000},     // Megapascal
            new double[] {6.894757293, 0.006894757293, 0.001,             0.0000689475908677537,            0.000006894759086775369, 1,0.06894759086775369},                  // milliPSI
            new double[] {100,        0,         0.01450377,             0.001,     0.0001,   14.50377,           1},         // mBar
        };

        /// <summary>
        /// Each entry is the change in decimal places from the row unit to the column unit. For
        /// example, Pascal to Bar is +5, since 1 Pa is 0.00001 bar.
        /// </summary>
        private readonly static int[][] mPressurePrecision =
        new int[][]
        {
            // Precision: | Pascal |  KPascal |  PSI | Bar | Megapascal | mPsi | mBar |
            new int[] {0,  3,   4,   5,   6,   1,  2},         //  Pascal
            new int[] {-3, 0,   1,   2,   3,  -2, -1},         //  KPascal
            new int[] {-4, -1,  0,   2,   3,  -3, -1},         //  PSI
            new int[] {-5, -2, -2,   0,   1,  -5, -3},         //  Bar
            new int[] {-6, -3, -3,  -1,   0,  -6, -4},         //  Megapascal
            new int[] {-1,  2,  3,   5,   6,   0, -4},         //  mPSI
            new int[] {-2,  1,  1,   3,   4,   1,  0},         //  mBar
        };

        [SuppressMessage( "Microsoft.Design", "CA1002:DoNotExposeGenericLists" )]
        [SuppressMessage( "Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly" )]
        private static List<Unit> SupportedUnits = new List<Unit>
        {
            Unit.Pascal,
            Unit.KPascal,
            Unit.MegaPascal,
            Unit.PSI,
            Unit.Bar
        };
    }
}
