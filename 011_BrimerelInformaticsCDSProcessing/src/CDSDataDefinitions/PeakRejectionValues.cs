using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This enum has its own bit layout. Its values do not line up with PeakFeaturesValues, for
    /// example PP_REJECT_PASS2 0x20 against PP_PK_PASS2_REJECT 0x1000.
    /// </summary>
    [Flags]
    internal enum PeakRejectionValues
    {
        PP_NOT_REJECTED = 0x00,                  ///< Peak was not rejected
        PP_REJECT_STATS = 0x01,                  ///< Reject statistics: all other reject flags
                                                 //!< Reject only if height & area not good
        PP_REJECT_HEIGHT = 0x02,                 ///< Rejected due to height criteria in pass 3
        PP_REJECT_WIDTH = 0x04,                  ///< Rejected due to  peak width  criteria in pass 1
        PP_REJECT_AREA = 0x08,                   //!< Rejected due to undue area fraction
        PP_REJECT_NO_APEX = 0x10,                //!< Rejected due to no apex between baseline end points
        PP_REJECT_PASS2 = 0x20,                  //!< Pass 2 - height below limit for validation
    }
}
