// Stand-in for Brimerel.Chromeleon.Discovery.Data.IDomainResourcesStorage: where a discovery server keeps its records.
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data
{
    public interface IDomainResourcesStorage
    {
        Task<ICollection<ServiceConnectionInfo>> LoadServices();
        Task<ICollection<ServiceInfo>> LoadSubscriberData();
        Task SaveServices(ICollection<ServiceConnectionInfo> services);
        Task SaveSubscriberData(ICollection<ServiceInfo> subscribers);
    }
}
