using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
     Flag for specifying which statistic types have produced warning data.
    */
    [Flags]
    internal enum StatsWarningFlags
    {
        /// <summary>
        /// Zero value: HasFlag(PP_ST_WARN_NONE) is true for any value.
        /// </summary>
        [EnumDisplayName("No warnings")]
        PP_ST_WARN_NONE = 0x0000, //!< Peak statistics have produced no warnings.
        [EnumDisplayName("Genuine data (not a fit) used")]
        PP_ST_DATA_HEIGHT = 0x0001, //!< Peak statistics have found genuine data (not a fit) in statistics.
        [EnumDisplayName("Extra data used for left interpolation")]
        PP_ST_LEFT_WIDTH = 0x0002, //!< Peak statistics have found genuine extra data for a left width interpolation.
        [EnumDisplayName("Extra data used for right interpolation")]
        PP_ST_RIGHT_WIDTH = 0x0004, //!< Peak statistics have found genuine extra data for a right width interpolation.
        /// <summary>
        /// When set, this flag means too little data was found. PP_ST_DATA_HEIGHT and the width
        /// bits instead record that genuine data was used.
        /// </summary>
        [EnumDisplayName("No curve fit for left tailing factor")]
        PP_ST_LEFT_TAIL = 0x0008, //!< Peak statistics have found not enough data for a left tailing factor.
        [EnumDisplayName("No curve fit for left asymmetry ratio")]
        PP_ST_LEFT_ASYMM = 0x0010, //!< Peak statistics have found not enough data for a left asymmetry ratio.
        [EnumDisplayName("No curve fit for right tailing factor")]
        PP_ST_RIGHT_TAIL = 0x0020, //!< Peak statistics have found not enough data for a right tailing factor.
        [EnumDisplayName("No curve fit for right asymmetry ratio")]
        PP_ST_RIGHT_ASYMM = 0x0040, //!< Peak statistics have found not enough data for a right asymmetry ratio.
        [EnumDisplayName("Column capacity not calculated")]
        PP_ST_COL_CAP = 0x0080, //!< Peak statistics have not calculated the column capacity.
        /// <summary>
        /// Bits 0x0100 to 0x0800 are unused here. These bits also differ from
        /// StatsToCalculateFlags, where relative retention time is 0x0200, so warnings and
        /// requested statistics need explicit mapping.
        /// </summary>
        [EnumDisplayName("Rel. retention time not calculated")]
        PP_ST_REL_RET_TIME = 0x1000, //!< Peak statistics have not calculated the relative retention time.
        [EnumDisplayName("Retention value not calculated")]
        PP_ST_RET_VALUE = 0x2000, //!< Peak statistics have not calculated the retention value.
    }
}
