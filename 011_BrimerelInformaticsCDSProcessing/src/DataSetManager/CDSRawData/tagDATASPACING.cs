/*
 * Spacing kinds with explicit values: unknown is -1, and even, uneven and random are 0 to 2.
 */
namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    internal enum tagDATASPACING
    {
        DATASPACING_UNKNOWN = -1,
        DATASPACING_EVEN = 0,
        DATASPACING_UNEVEN = 1,
        DATASPACING_RANDOM = 2
    }
}
