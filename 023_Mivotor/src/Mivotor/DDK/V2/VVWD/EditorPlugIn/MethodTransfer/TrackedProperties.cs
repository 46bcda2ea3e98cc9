/*
 * Holds the optional peak width, response time and Dcr values together with a wavelength table
 * that starts with four default entries.
 */
using static Brimerel.Vanquish.VWD.DcrCalculation;
using System.Collections.Generic;
namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    #region TrackedProperties

    internal class TrackedProperties
    {
        internal double? PeakWidth { get; set; }

        internal double? ResponseTime { get; set; }

        internal double? Dcr { get; set; }

        /// <summary>
        /// The table always starts with four default EntryWavelength instances, so callers can
        /// index positions 0 to 3 without adding entries first.
        /// </summary>
        internal List<EntryWavelength> WavelengthsTable = new List<EntryWavelength>()
        {
            new EntryWavelength(),
            new EntryWavelength(),
            new EntryWavelength(),
            new EntryWavelength()
        };
    }

    #endregion
}
