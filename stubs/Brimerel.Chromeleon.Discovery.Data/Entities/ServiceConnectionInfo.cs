// Stand-in for Brimerel.Chromeleon.Discovery.Data.Entities.ServiceConnectionInfo: the records of one service type.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.Data.Entities
{
    [DataContract(Namespace = "")]
    public class ServiceConnectionInfo
    {
        public ServiceConnectionInfo(ServiceType serviceType)
        {
            ServiceType = serviceType;
            Services = new List<ServiceInfo>();
        }

        [DataMember] public ServiceType ServiceType { get; set; }
        [DataMember] public ICollection<ServiceInfo> Services { get; set; }
        [DataMember] public int InvalidationTag { get; set; }
        [DataMember] public DateTimeOffset OldestRecordTime { get; set; }
    }
}
