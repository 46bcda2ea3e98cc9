// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.SyncServicesRequest: another server's records.
using System.Collections.Generic;
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class SyncServicesRequest
    {
        public ICollection<ServiceConnectionInfo> Services { get; set; }
        public bool IsDomainServerSideSync { get; set; }
        /// <summary>Host names of the sender's region members.</summary>
        public ICollection<string> Members { get; set; }
    }
}
