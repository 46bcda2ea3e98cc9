// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.SyncServicesResponse.
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class SyncServicesResponse
    {
        public ICollection<PublishStatus> PublishStatuses { get; set; }
    }
}
