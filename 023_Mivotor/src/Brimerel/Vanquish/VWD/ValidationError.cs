/*
 * Validation warning codes for RT/DCR mismatch, short or long RT, low or high DCR.
 */
namespace Brimerel.Vanquish.VWD
{
    internal enum ValidationError
    {
        Warning_Err_RT_DCR_mismatch_small,
        Warning_Err_RT_DCR_mismatch_exceed,
        Warning_Err_RT_short,
        Warning_Err_RT_long,
        Warning_Err_DCR_low,
        Warning_Err_DCR_high
    }
}
