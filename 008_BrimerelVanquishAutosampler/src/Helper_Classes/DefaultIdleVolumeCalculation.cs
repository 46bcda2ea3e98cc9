/*
 * Picks a default idle volume in nanolitres from the sample loop volume and the sampler model, or
 * null when the model is unknown.
 */
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    internal static class DefaultIdleVolumeCalculation
    {
        internal static int? CalculateDefaultIdleVolumeInNanoLiter(int loopVolumeInNanoLiter, VAS_ModelIDs modelId)
        {
            if (modelId == VAS_ModelIDs.VASU_unknown)
            {
                return null;
            }

            // Large-volume models use the 130000 nL bound; all other known models use the standard
            // tiers below.
            if (modelId == VAS_ModelIDs.VASL_HPLC || modelId == VAS_ModelIDs.VASL_UHPLC)
            {
                // Large volume
                if (loopVolumeInNanoLiter <= 130000)
                {
                    // 130uL
                    return 25000;
                }
                return 230000;
            }
            // Standard volume
            if (loopVolumeInNanoLiter <= 23000)
            {
                return 10000;
            }
            else if (loopVolumeInNanoLiter <= 50000)
            {
                return 25000;
            }
            return 75000;
        }
    }
}
