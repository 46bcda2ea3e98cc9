// Stand-in for the host kit's help manager topics (Mivotor.HelpManager): topic ids a page sets as its help.
using Mivotor.Chromeleon.Help;

namespace Mivotor.HelpManager
{
    public static class Topic
    {
        public const HelpTopicId VVWD_ScanSettings = (HelpTopicId)35001400;
    }
}
