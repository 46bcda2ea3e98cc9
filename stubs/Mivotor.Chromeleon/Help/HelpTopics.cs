// Stand-in for the host kit's help topics by name: topic ids a page sets as its help.
namespace Mivotor.Chromeleon.Help
{
    public static class HelpTopics
    {
        public const HelpTopicId CSPPDAQControlPADataChannelPage = (HelpTopicId)16500400;
    }
}
