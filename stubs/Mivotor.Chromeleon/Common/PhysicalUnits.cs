// Stand-in for the maker's shared physical units (Mivotor.Common): the fixed, non-localized name of a unit, as the kit's unit conversion takes it.
namespace Mivotor.Common
{
    public static class PhysicalUnits
    {
        public enum Unit
        {
            MilliLitersPerMinute,
        }

        public static string GetNonLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.MilliLitersPerMinute: return "ml/min";
                default: throw new System.ArgumentOutOfRangeException("unit");
            }
        }
    }
}
