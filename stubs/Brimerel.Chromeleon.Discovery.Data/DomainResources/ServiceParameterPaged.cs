// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.ServiceParameterPaged: a client's filter for one service type (delta since a time under a tag).
using System;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class ServiceParameterPaged
    {
        public ServiceType ServiceType { get; set; }
        public int InvalidationTag { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
    }
}
