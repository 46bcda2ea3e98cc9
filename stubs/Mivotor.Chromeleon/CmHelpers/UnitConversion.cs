// Stand-in for the host maker's CmHelpers.UnitConversion: names of the physical units the host offers.
namespace CmHelpers
{
    public class UnitConversion
    {
        /// <summary>The host's units; the three pressure units are the ones a pump may show.</summary>
        public enum PhysUnitEnum
        {
            Pressure1,
            Pressure2,
            Pressure3,
        }

        /// <summary>The unit's name as the host shows it.</summary>
        public string PhysUnitName(PhysUnitEnum unit)
        {
            switch (unit)
            {
                case PhysUnitEnum.Pressure1: return "bar";
                case PhysUnitEnum.Pressure2: return "psi";
                default: return "MPa";
            }
        }
    }
}
