// Stand-in for Brimerel.Chromeleon.Discovery.Data.IDomainResourcesDataProvider: what the discovery service host calls.
namespace Brimerel.Chromeleon.Discovery.Data
{
    public interface IDomainResourcesDataProvider
    {
    }
}
