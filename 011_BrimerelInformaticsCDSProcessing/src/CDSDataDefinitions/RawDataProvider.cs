using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This enum is public. Its implicit values 0 to 8 follow declaration order, so inserting a
    /// member renumbers those after it.
    /// </summary>
    public enum RawDataProvider
    {
        [EnumDisplayName("Atlas Default Provider")]
        Atlas,
        [EnumDisplayName("Xcalibur Data Provider")]
        Xcalibur,
        [EnumDisplayName("PC1000 Data Provider")]
        PC1000,
        [EnumDisplayName("ChromQuest Data Provider")]
        ChromQuest,
        [EnumDisplayName("GAML Data Provider")]
        Gaml,
        [EnumDisplayName("TurboChrom Data Provider")]
        TurboChrom,
        [EnumDisplayName("Atlas DS2K Provider")]
        DS2K,
        [EnumDisplayName("3D Raw Data Provider")]
        ThreeDRio,
        [EnumDisplayName("Unknown Provider")]
        Unknown
    }
}
