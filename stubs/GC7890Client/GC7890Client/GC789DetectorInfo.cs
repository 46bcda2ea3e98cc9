// Stand-in for GC7890Client.GC789DetectorInfo of the maker's GC7890 driver library.
using System.Collections.Generic;

namespace GC7890Client
{
    /// <summary>The detector locations of the GC, in the order of the detector arrays.</summary>
    public static class GC789DetectorInfo
    {
        public static readonly List<string> LocationList = new List<string> { "Front", "Back", "Aux1", "Aux2" };

        /// <summary>Zero-based position of the location in LocationList, -1 when it is none of them.</summary>
        public static int IndexFromLocationStr(string location)
        {
            return LocationList.IndexOf(location);
        }
    }
}
