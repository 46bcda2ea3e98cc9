using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
     Flag for specifying which statistics types to calculate for a peak.
    */
    [Flags]
    internal enum StatsToCalculateFlags
    {
        /// <summary>
        /// Zero value: HasFlag(PP_STATS_NONE) is true for any value, so test for "none" with
        /// equality.
        /// </summary>
        [EnumDisplayName("None")]
        PP_STATS_NONE = 0x0000, //!< Peak statistics should not be calculated.
        [EnumDisplayName("Area")]
        PP_STATS_AREA = 0x0001, //!< Peak statistics should calculate area information for the peak.
        [EnumDisplayName("Height")]
        PP_STATS_HEIGHT = 0x0002, //!< Peak statistics should calculate height information for the peak.
        [EnumDisplayName("Width")]
        PP_STATS_WIDTH = 0x0004, //!< Peak statistics should calculate width information for the peak.
        [EnumDisplayName("Asymmetry ratio")]
        PP_STATS_ASYMM = 0x0008, //!< Peak statistics should calculate asymmetry ratio at 5, 10, 25 percent heights.
        [EnumDisplayName("Tailing Factor")]
        PP_STATS_TAILING = 0x0010, //!< Peak statistics should calculate tailing factor of peak.
        [EnumDisplayName("Peak moments")]
        PP_STATS_MOMENTS = 0x0020, //!< Peak statistics should calculate peak moments.
        [EnumDisplayName("Raw width")]
        PP_STATS_RAW_WIDTH = 0x0040, //!< Peak statistics should calculate raw peak width information for the peak.
        [EnumDisplayName("Peak Gaussian Factor")]
        PP_STATS_PGF = 0x0080, //!< Peak statistics should calculate peak Gaussian Factor of the peak.
        [EnumDisplayName("Resolution Ratio")]
        PP_STATS_RES_RATIO = 0x0100, //!< Peak statistics should calculate resolution ratio of the peak.
        [EnumDisplayName("Relative Retention Time")]
        PP_STATS_REL_RET_TIME = 0x0200, //!< Peak statistics should calculate relative retention of the peak.
        [EnumDisplayName("Retention Value")]
        PP_STATS_RET_VALUE = 0x0400, //!< Peak statistics should calculate retention values of the peak.
        /// <summary>
        /// The named flags OR together to 0x07FF, but ALL is 0xFFFF and also sets the unnamed bits
        /// 0x0800 to 0x8000. So a value of 0x07FF is not equal to PP_STATS_ALL, and any flag added
        /// up to 0x8000 is already inside ALL.
        /// </summary>
        [EnumDisplayName("All statistics")]
        PP_STATS_ALL = 0xFFFF //!< Peak statistics should calculate all statistics for the peak.
    }
}
