// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.GetServicesResponse.
using System.Collections.Generic;
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class GetServicesResponse
    {
        public ICollection<ServiceConnectionInfoPaged> Services { get; set; }
    }
}
