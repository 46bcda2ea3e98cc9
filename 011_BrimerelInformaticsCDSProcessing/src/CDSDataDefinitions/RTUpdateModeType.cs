using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Values are implicit, 0 to 3 in declaration order. Enum.Parse needs "Initialise", while the
    /// display name is spelled "Initialize".
    /// </summary>
    internal enum RTUpdateModeType
    {
        [EnumDisplayName("None")]
        None,                   ///< Do not update retention times.
        [EnumDisplayName("Initialize")]
        Initialise,             ///< Initialize retention times (i.e. set RT to peak retention time).
        [EnumDisplayName("Average")]
        Average,                ///< Average the retention times with the newly calculated retention times.               
        [EnumDisplayName("Update")]
        Update                  ///< Update the retention times with the newly calculated retention times.
    }
}
