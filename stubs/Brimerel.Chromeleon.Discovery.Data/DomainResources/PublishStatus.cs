// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.PublishStatus: the outcome of a request for one service type.
using System;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class PublishStatus
    {
        public ServiceType ServiceType { get; set; }
        public bool IsSuccessful { get; set; }
        public Exception Exception { get; set; }
    }
}
