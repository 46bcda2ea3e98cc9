// Stand-in for Brimerel.Chromeleon.Discovery.Data.DomainResources.DomainFetchPagingRequest: a filter with the page asked for.
namespace Brimerel.Chromeleon.Discovery.Data.DomainResources
{
    public class DomainFetchPagingRequest : ServiceParameterPaged
    {
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
    }
}
