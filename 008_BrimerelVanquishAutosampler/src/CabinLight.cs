/*
 * Two-state cabin light setting: Off is 0, On is 1.
 */
namespace Brimerel.Vanquish.Autosampler
{
    internal enum CabinLight { Off = 0, On = 1 }
}
