using System;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    internal static class LocalizedTrayName
    {
        private static readonly string[] RackColors =
            {
                AuditMessages.ColorRed,
                AuditMessages.ColorGreen,
                AuditMessages.ColorBlue,
                AuditMessages.ColorYellow
            };

        private static readonly string[] ReservedRacks =
            {
                AuditMessages.ColorYellow,
                AuditMessages.BlueToYellow,
                AuditMessages.GreenToYellow,
                AuditMessages.RedToYellow
            };

        /// <summary>
        /// Index 0..3 maps to red, green, blue and yellow. Any other index returns an empty string.
        /// </summary>
        internal static string Get(int rackIdx)
        {
            string ret = String.Empty;
            if (rackIdx >= 0 && rackIdx < 4)  // for troubleshooting cases it's useful to know the rack-index, to determine its position on the device
                ret = RackColors[rackIdx];
            return ret;
        }

        /// <summary>
        /// A count of 1..4 picks one prebuilt text, where 1 means yellow only. Any other count
        /// returns an empty string.
        /// </summary>
        internal static string GetReservedList(int noOfReservedRacks)
        {
            string ret = String.Empty;

            if (noOfReservedRacks >= 1 && noOfReservedRacks < 5)        // this wont change, there are 4 rack-types on a CM7
                ret = ReservedRacks[noOfReservedRacks-1];

            return ret;
        }

    }
}
