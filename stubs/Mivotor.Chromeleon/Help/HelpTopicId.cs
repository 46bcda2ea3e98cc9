// Stand-in for the host kit's help topic id: the editor parts give each page a topic by number.
namespace Mivotor.Chromeleon.Help
{
    public enum HelpTopicId
    {
        EQCACODT_Ovw_GdInSETwnIndividualComponents_VWDChannel = 16500300,
    }
}
