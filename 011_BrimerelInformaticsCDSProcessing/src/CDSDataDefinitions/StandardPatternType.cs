using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This enum is public. Values run 0 to 4, and All at 0 is also the default value.
    /// </summary>
    public enum StandardPatternType
    {
        [EnumDisplayName("All")]
        All, // This will never get set, a setting of All is denoted by a zero mask
        [EnumDisplayName("Previous")]
        Previous,
        [EnumDisplayName("Bracket")]
        Bracket,
        [EnumDisplayName("Previous sample")]
        PreviousSample,
        [EnumDisplayName("Next sample")]
        NextSample
    }
}
