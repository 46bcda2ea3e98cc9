/*
 * Acquisition states with explicit values: unknown is -1, the next three run 0 to 2, and
 * subtracted is 64.
 */
namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    internal enum tagACQUISITIONSTATE
    {
        ACQUISITIONSTATE_UNKNOWN = -1,
        ACQUISITIONSTATE_UNACQUIRED = 0,
        ACQUISITIONSTATE_ACQUIRING = 1,
        ACQUISITIONSTATE_ACQUIRED = 2,
        AQUISITIONSTATE_SUBTRACTED = 64
    }
}
