// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.PublishResponse.
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class PublishResponse
    {
        public ICollection<PublishStatus> PublishStatuses { get; set; }
    }
}
