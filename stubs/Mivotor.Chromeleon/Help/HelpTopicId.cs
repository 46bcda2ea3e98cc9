// Stand-in for the host kit's help topic id: the editor parts give each page a topic by number.
namespace Mivotor.Chromeleon.Help
{
    public enum HelpTopicId
    {
        MsSettings = 20400200,
        UvPageChannels = 16400100,
        Ioc_IntroQD = 10400100,
        EQCACODT_Ovw_GdInSETwnIndividualComponents_VWDChannel = 16500300,
    }
}
