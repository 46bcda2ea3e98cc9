// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.SubscribeRequest.
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class SubscribeRequest
    {
        public ServiceInfo ServiceInfo { get; set; }
    }
}
