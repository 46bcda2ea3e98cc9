// Stand-in for the host kit's CmHelpers unit conversion: physical units, their names ("bar", "mL/min") and
// conversion between units of one dimension. The parts spell the same unit in many ways; the aliases share its value.
using System;
using System.Collections.Generic;

namespace CmHelpers
{
    /// <summary>
    /// Maps each unit (aliases share one value, so one entry each) to a name, a dimension and a
    /// factor to the dimension's base unit, and falls back to the nameless Unknown entry for an
    /// unlisted value. Conversion multiplies by the source factor and divides by the target's: 2
    /// bar to psi gives 2 * 1e5 / 6894.757293168 ≈ 29.01. Units with different dimensions throw
    /// ArgumentException unless from equals to. A unit whose dimension is empty, such as Unknown,
    /// also throws. Name lookup ignores case and treats "u" as "µ". The static class sends every
    /// call to one shared instance.
    /// </summary>
    public class UnitConversion
    {

        public enum PhysUnitEnum
        {
            Unknown = 0, None = Unknown, Undefined = Unknown, Invalid = Unknown, idx = Unknown, QUANTITY = Unknown,
            bar = 1, Bar = bar, BAR = bar, Prs_Bar = bar, PhysUnitBar = bar, PhysUnitEnum_BAR = bar, PHUNIT_PRESSURE_BAR = bar,
            HighPressure_bar = bar, Pressure = bar, PressureDifference = bar,
            psi = 2, Psi = psi, PhysUnitEnum_PSI = psi, PhysUnitPsi = psi, lbpersqinch = psi,
            mpa = 3, PhysUnitMPa = mpa, PhysUnitEnum_MegaPascal = mpa, PHUNIT_PRESSURE_MPA = mpa,
            /// <summary>kPa: also the pump firmware's pressure unit (Prs_psi, UNIT_Pressure: 1 bar = 100).</summary>
            Kpa = 4, PhysUnitEnum_KiloPascal = Kpa, Prs_psi = Kpa, UNIT_Pressure = Kpa,
            MilliBar = 5,
            mlpermin = 10, PhysUnitFlow = mlpermin, PhysUnitEnum_Milliliter_Per_Minute = mlpermin, PhysUnitFlow1 = mlpermin, PhysUnitFlow2 = mlpermin,
            PhysUnitFlowMicro = 11, PhysUnitEnum_Microliter_Per_Minute = PhysUnitFlowMicro,
            /// <summary>nl/min: also the pump firmware's flow unit (ulpers: 1 ml/min = 1000000).</summary>
            PhysUnitFlowNano = 12, ulpers = PhysUnitFlowNano, PhysUnitEnum_Nanoliter_Per_Minute = PhysUnitFlowNano,
            UNIT_uLperSec = 13, PhysUnitEnum_Microliter_Per_Second = UNIT_uLperSec, enumPhysUnitUlPerSec = UNIT_uLperSec,
            barpers = 20, BarPerS = barpers,
            barperminute = 21,
            barpersquareminute = 22,
            PsiPerSec = 23,
            KpaPerS = 24,
            Percent = 30, UT_Percent = Percent, PU_percent = Percent, ID_PERCENT = Percent, DimensionlessPerCent = Percent, PhysUnitEnum_RatioPercent = Percent,
            Minute = 40, Min = Minute, PhysUnitEnum_Minute = Minute, ID_MIN = Minute,
            Second = 41, seconds = Second, UNIT_Sec = Second, enumPhysUnitSeconds = Second, PhysUnitSeconds = Second, CompTime_s = Second, PhysUnitTime = Second,
            Hours = 42, PU_hour = Hours, Dimension_Time = Hours,
            Days = 43, PU_day = Days, Seconds_Day = Days,
            ms = 44, Time_Millisecond = ms,
            us = 45,
            milliLiter = 50, Volume_ml = milliLiter, ID_VOLM = milliLiter,
            Liter = 51, LITER = Liter,
            PhysUnitEnum_Microliter = 52, UNIT_UL = PhysUnitEnum_Microliter,
            Celsius = 60, CELSIUS = Celsius, C = Celsius, DegreeCelsius = Celsius, PhysUnitEnum_DegreeCelsius = Celsius,
            FreqHill_HZ = 70,
            rpm = 71,
            mm = 80, Length = mm,
            UNIT_mmPerSec = 81,
            Dimension_Force = 90,
            enumPhysUnitSteps = 91, UNIT_uSteps = enumPhysUnitSteps, PHUNIT_ENCODER_PULSES = enumPhysUnitSteps,
            Stiff = 92,
            Mass = 93,
            ElectricCurrent = 94,
            AmountPerVolume = 95,
            ActivityConcentration = 96,
        }

        private struct Unit
        {
            public Unit(string name, string dimension, double factor)
            {
                Name = name;
                Dimension = dimension;
                Factor = factor;
            }

            public readonly string Name;
            public readonly string Dimension;
            /// <summary>Value in the dimension's base unit = value * Factor.</summary>
            public readonly double Factor;
        }

        private static readonly Dictionary<PhysUnitEnum, Unit> s_Units = new Dictionary<PhysUnitEnum, Unit>
        {
            { PhysUnitEnum.Unknown, new Unit("", "", 1) },
            { PhysUnitEnum.bar, new Unit("bar", "pressure", 1e5) },
            { PhysUnitEnum.psi, new Unit("psi", "pressure", 6894.757293168) },
            { PhysUnitEnum.mpa, new Unit("MPa", "pressure", 1e6) },
            { PhysUnitEnum.Kpa, new Unit("kPa", "pressure", 1e3) },
            { PhysUnitEnum.MilliBar, new Unit("mbar", "pressure", 100) },
            { PhysUnitEnum.mlpermin, new Unit("ml/min", "flow", 1e-3) },
            { PhysUnitEnum.PhysUnitFlowMicro, new Unit("µl/min", "flow", 1e-6) },
            { PhysUnitEnum.PhysUnitFlowNano, new Unit("nl/min", "flow", 1e-9) },
            { PhysUnitEnum.UNIT_uLperSec, new Unit("µl/s", "flow", 60e-6) },
            { PhysUnitEnum.barpers, new Unit("bar/s", "pressure rate", 1e5) },
            { PhysUnitEnum.barperminute, new Unit("bar/min", "pressure rate", 1e5 / 60) },
            { PhysUnitEnum.barpersquareminute, new Unit("bar/min²", "pressure acceleration", 1) },
            { PhysUnitEnum.PsiPerSec, new Unit("psi/s", "pressure rate", 6894.757293168) },
            { PhysUnitEnum.KpaPerS, new Unit("kPa/s", "pressure rate", 1e3) },
            { PhysUnitEnum.Percent, new Unit("%", "ratio", 1) },
            { PhysUnitEnum.Minute, new Unit("min", "time", 60) },
            { PhysUnitEnum.Second, new Unit("s", "time", 1) },
            { PhysUnitEnum.Hours, new Unit("h", "time", 3600) },
            { PhysUnitEnum.Days, new Unit("d", "time", 86400) },
            { PhysUnitEnum.ms, new Unit("ms", "time", 1e-3) },
            { PhysUnitEnum.us, new Unit("µs", "time", 1e-6) },
            { PhysUnitEnum.milliLiter, new Unit("ml", "volume", 1e-3) },
            { PhysUnitEnum.Liter, new Unit("l", "volume", 1) },
            { PhysUnitEnum.PhysUnitEnum_Microliter, new Unit("µl", "volume", 1e-6) },
            { PhysUnitEnum.Celsius, new Unit("°C", "temperature", 1) },
            { PhysUnitEnum.FreqHill_HZ, new Unit("Hz", "frequency", 1) },
            { PhysUnitEnum.rpm, new Unit("rpm", "frequency", 1.0 / 60) },
            { PhysUnitEnum.mm, new Unit("mm", "length", 1e-3) },
            { PhysUnitEnum.UNIT_mmPerSec, new Unit("mm/s", "speed", 1e-3) },
            { PhysUnitEnum.Dimension_Force, new Unit("N", "force", 1) },
            { PhysUnitEnum.enumPhysUnitSteps, new Unit("steps", "steps", 1) },
            { PhysUnitEnum.Stiff, new Unit("bar/µl", "stiffness", 1) },
            { PhysUnitEnum.Mass, new Unit("g", "mass", 1) },
            { PhysUnitEnum.ElectricCurrent, new Unit("A", "current", 1) },
            { PhysUnitEnum.AmountPerVolume, new Unit("mol/l", "concentration", 1) },
            { PhysUnitEnum.ActivityConcentration, new Unit("Bq/l", "activity", 1) },
        };

        private static Unit Get(PhysUnitEnum unit)
        {
            Unit u;
            return s_Units.TryGetValue(unit, out u) ? u : s_Units[PhysUnitEnum.Unknown];
        }

        public string PhysUnitName(PhysUnitEnum unit)
        {
            return Get(unit).Name;
        }

        /// <summary>The unit of a name (any case, "u" for "µ"); Unknown for a name it doesn't know.</summary>
        public PhysUnitEnum PhysUnitFindLatin(string name)
        {
            if (string.IsNullOrEmpty(name))
                return PhysUnitEnum.Unknown;
            string wanted = name.Trim().Replace('u', 'µ');
            foreach (KeyValuePair<PhysUnitEnum, Unit> u in s_Units)
                if (u.Key != PhysUnitEnum.Unknown && string.Equals(u.Value.Name.Replace('u', 'µ'), wanted, StringComparison.OrdinalIgnoreCase))
                    return u.Key;
            return PhysUnitEnum.Unknown;
        }

        public PhysUnitEnum PhysUnitFindName(string name)
        {
            return PhysUnitFindLatin(name);
        }

        public bool PhysUnitIsConvertible(PhysUnitEnum from, PhysUnitEnum to)
        {
            Unit a = Get(from), b = Get(to);
            return a.Dimension.Length > 0 && a.Dimension == b.Dimension;
        }

        /// <summary>Converts a difference of two values (the same as a value: these units have no offset).</summary>
        public double PhysUnitConvertDiff(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            return PhysUnitConvert(from, to, value);
        }

        /// <summary>A difference in <paramref name="from"/> given in the base unit of its dimension (bar for a pressure).</summary>
        public double PhysUnitConvertToBaseDiff(PhysUnitEnum from, double value)
        {
            return value * Get(from).Factor / Get(BaseUnit(from)).Factor;
        }

        private static PhysUnitEnum BaseUnit(PhysUnitEnum unit)
        {
            string dimension = Get(unit).Dimension;
            foreach (KeyValuePair<PhysUnitEnum, Unit> u in s_Units)
                if (u.Value.Dimension == dimension)
                    return u.Key;
            return unit;
        }

        public double PhysUnitConvert(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            if (from == to)
                return value;
            if (!PhysUnitIsConvertible(from, to))
                throw new ArgumentException("Cannot convert " + PhysUnitName(from) + " to " + PhysUnitName(to) + ".");
            return value * Get(from).Factor / Get(to).Factor;
        }
    }

    /// <summary>The unit conversion for callers without an instance.</summary>
    public static class UnitConversionEx
    {
        private static readonly UnitConversion s_Conversion = new UnitConversion();

        public static string PhysUnitName(UnitConversion.PhysUnitEnum unit)
        {
            return s_Conversion.PhysUnitName(unit);
        }

        public static double PhysUnitConvert(UnitConversion.PhysUnitEnum from, UnitConversion.PhysUnitEnum to, double value)
        {
            return s_Conversion.PhysUnitConvert(from, to, value);
        }

        public static UnitConversion.PhysUnitEnum PhysUnitFindName(this string name)
        {
            return s_Conversion.PhysUnitFindName(name);
        }

        /// <summary>The unit's name in plain (ASCII) letters.</summary>
        public static string PhysUnitLatin(UnitConversion.PhysUnitEnum unit)
        {
            return s_Conversion.PhysUnitName(unit).Replace('µ', 'u').Replace("°", "deg ").Replace("²", "2");
        }

        public static bool PhysUnitIsConvertible(UnitConversion.PhysUnitEnum from, UnitConversion.PhysUnitEnum to)
        {
            return s_Conversion.PhysUnitIsConvertible(from, to);
        }

        public static UnitConversion.PhysUnitEnum PhysUnitFindLatin(this string name)
        {
            return s_Conversion.PhysUnitFindLatin(name);
        }
    }
}
