// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.PublishRequest (publish and unpublish).
using System.Collections.Generic;
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class PublishRequest
    {
        public ICollection<ServiceConnectionInfo> ServiceConnectionInfos { get; set; }
    }
}
