/*
 * Builds lowercase identifiers for service records, keyed by name alone or by address plus name
 * depending on service type, and lists the service types included in synchronization.
 */
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.DomainResources.Server
{
    public static class ServerExtensions
    {
        public static string GetServiceId (this ServiceInfo serviceInfo, ServiceType serviceType)
        {
            switch (serviceType)
            {
                case ServiceType.LicenseServer:
                case ServiceType.EmpowerPublisher:
                case ServiceType.UnifyPublisher:
                case ServiceType.CustomService:
                case ServiceType.OpenLabPublisher:
                case ServiceType.LabSolutionsPublisher:
                    // For these six types the name alone is the identity, so a null name yields an
                    // empty id.
                    return (serviceInfo.Name??"").ToLower();
                default:
                    // String concatenation treats null as empty, so Address "HostA" and Name "Svc"
                    // give "hostasvc".
                    return (serviceInfo.Address + serviceInfo.Name).ToLower();
            }
        }

        public static readonly ServiceType[] SyncIncludeTypes =  {
                                            ServiceType.InstrumentController,
                                            ServiceType.DataVault,
                                            ServiceType.CustomService };
    }
}
