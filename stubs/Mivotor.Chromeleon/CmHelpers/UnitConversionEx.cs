// Stand-in for the host maker's CmHelpers.UnitConversionEx: the static short forms of UnitConversion.
namespace CmHelpers
{
    public static class UnitConversionEx
    {
        /// <summary>The unit's display name (<see cref="UnitConversion.PhysUnitName"/>).</summary>
        public static string PhysUnitName(UnitConversion.PhysUnitEnum unit)
        {
            return new UnitConversion().PhysUnitName(unit);
        }
    }
}
