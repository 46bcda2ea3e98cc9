// Stand-in for the host kit's help support of an editor page (V2).
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IPageHelpSupport
    {
        HelpTopicId TopicId { get; set; }
    }
}
