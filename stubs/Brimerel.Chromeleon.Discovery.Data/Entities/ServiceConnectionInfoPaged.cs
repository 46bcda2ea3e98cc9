// Stand-in for Brimerel.Chromeleon.Discovery.Data.Entities.ServiceConnectionInfoPaged: one page of the records of one service type.
using System.Collections.Generic;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.Data.Entities
{
    public class ServiceConnectionInfoPaged : ServiceConnectionInfo
    {
        public ServiceConnectionInfoPaged(ServiceType serviceType, List<ServiceInfo> services) : base(serviceType)
        {
            Services = services;
        }

        public int TotalRecordsCount { get; set; }
        public bool HasNextPage { get; set; }
        public int CurrentPage { get; set; }
    }
}
