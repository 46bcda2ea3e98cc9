namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// Sampler models: the module's Model ("VH-A10-A" as VH_A10_A), and the sampler lines its Sampler.Config reports.
    /// </summary>
    public enum VAS_ModelIDs
    {
        VASU_unknown = 0,
        VASL_HPLC = 1,
        VASL_UHPLC = 2,
        VH_A10_A = 10,
        VH_A10_M = 11,
        VH_A10_M_U = 12,
        VH_C10_A = 13,
        VH_A20_A = 14,
        VH_C20_A = 15,
        HV_A = 20,
        HV_D = 21,
    }
}
