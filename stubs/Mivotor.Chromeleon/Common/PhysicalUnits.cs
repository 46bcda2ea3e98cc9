// Stand-in for the maker's shared physical units (Mivotor.Common): the names of a unit, fixed and as the user reads it.
namespace Mivotor.Common
{
    public static class PhysicalUnits
    {
        public enum Unit
        {
            MilliLitersPerMinute,
            Time,
            UlPerMin,
            NlPerMin,
        }

        public static string GetNonLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.MilliLitersPerMinute: return "ml/min";
                case Unit.Time: return "min";
                case Unit.UlPerMin: return "µl/min";
                case Unit.NlPerMin: return "nl/min";
                default: throw new System.ArgumentOutOfRangeException("unit");
            }
        }

        /// <summary>The unit's name as the user reads it (the stand-in knows English only).</summary>
        public static string GetLocalizedName(Unit unit)
        {
            return GetNonLocalizedName(unit);
        }

        /// <summary>The unit of that name (ul/min for µl/min too); ArgumentException for one it doesn't know.</summary>
        public static Unit FindForLocalizedName(string name)
        {
            foreach (Unit unit in System.Enum.GetValues(typeof(Unit)))
                if (string.Equals(GetLocalizedName(unit), name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(GetLocalizedName(unit).Replace("µ", "u"), name, System.StringComparison.OrdinalIgnoreCase))
                    return unit;
            throw new System.ArgumentException("Unknown unit " + name + ".");
        }

        /// <summary>Converts between flow units; false (the value unchanged) between units of different kinds.</summary>
        public static bool TryConvert(Unit from, Unit to, double value, out double result)
        {
            double a = FlowFactor(from), b = FlowFactor(to);
            result = value;
            if (from == to)
                return true;
            if (a == 0 || b == 0)
                return false;
            result = value * a / b;
            return true;
        }

        /// <summary>ml/min in one of the unit, 0 for a unit that is no flow.</summary>
        private static double FlowFactor(Unit unit)
        {
            switch (unit)
            {
                case Unit.MilliLitersPerMinute: return 1;
                case Unit.UlPerMin: return 1e-3;
                case Unit.NlPerMin: return 1e-6;
                default: return 0;
            }
        }
    }
}
