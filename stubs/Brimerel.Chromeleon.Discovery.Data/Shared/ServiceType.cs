// Stand-in for Brimerel.Chromeleon.Discovery.Data.Shared.ServiceType: the kinds of service published to discovery.
namespace Brimerel.Chromeleon.Discovery.Data.Shared
{
    public enum ServiceType
    {
        Undefined,
        ChromeleonConsole,
        ChromeleonServerSystem,
        DatabaseServer,
        Audit,
        DiscoveryServer,
        ADSSPortService,
        GetProperty,
        PdoApiInbound,
        PdoApiOutbound,
        SetProperty,
        DictionarySystem,
        LicenseManager,
        LicenseServer,
        EmpowerPublisher,
        UnifyPublisher,
        CustomService,
        OpenLabPublisher,
        LabSolutionsPublisher,
        InstrumentController,
        DataVault,
        All
    }
}
