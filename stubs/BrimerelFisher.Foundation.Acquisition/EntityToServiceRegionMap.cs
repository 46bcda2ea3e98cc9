// Stand-in for the maker's map from entity ids to the region that serves them.
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Acquisition
{
    public enum ServiceRegion { Local, Remote }

    public class EntityToServiceRegionMap : Dictionary<string, ServiceRegion>
    {
    }
}
