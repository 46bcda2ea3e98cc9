// Stand-in for the host's general help topics, by the name the editor parts give them.
using Mivotor.Chromeleon.Help;

namespace Mivotor.HelpManager
{
    public static class GeneralHelp
    {
        public const HelpTopicId IC_LEGACY_MS_DRIVER = (HelpTopicId)20400100;
    }
}
