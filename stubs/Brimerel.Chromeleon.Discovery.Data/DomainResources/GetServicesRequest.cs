// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.GetServicesRequest.
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class GetServicesRequest
    {
        public ICollection<DomainFetchPagingRequest> FilterParameters { get; set; }
        public bool IncludeDeletedEntries { get; set; }
    }
}
