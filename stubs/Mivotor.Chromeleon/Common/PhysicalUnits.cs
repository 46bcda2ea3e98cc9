// Stand-in for the host maker's common physical units (Mivotor.Common.PhysicalUnits): the names of units.
namespace Mivotor.Common
{
    public static class PhysicalUnits
    {
        public enum Unit
        {
            Time,
        }

        /// <summary>The unit's name as the user reads it.</summary>
        public static string GetLocalizedName(Unit unit)
        {
            return unit == Unit.Time ? "min" : unit.ToString();
        }
    }
}
