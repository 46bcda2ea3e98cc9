// Stand-in for the maker's shared physical units (Mivotor.Common): the names of a unit, fixed and as the user reads it.
namespace Mivotor.Common
{
    public static class PhysicalUnits
    {
        public enum Unit
        {
            MilliLitersPerMinute,
            Time,
        }

        public static string GetNonLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.MilliLitersPerMinute: return "ml/min";
                case Unit.Time: return "min";
                default: throw new System.ArgumentOutOfRangeException("unit");
            }
        }

        /// <summary>The unit's name as the user reads it (the stand-in knows English only).</summary>
        public static string GetLocalizedName(Unit unit)
        {
            return GetNonLocalizedName(unit);
        }
    }
}
