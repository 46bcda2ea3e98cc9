/*
 * Defines two compile-time numeric constants, inlined into any code using them.
 */
namespace Brimerel.Vanquish.Pump
{
    public class VanquishPump_Constants
    {
        public const double c_gradFactor = 1e+004;
        public const double c_maxRampFactor = 416.6666666666667;
    }
}
