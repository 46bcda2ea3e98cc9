// Stand-in for the host kit's HelpManager: the host's help system; here it prints the topic asked for.
using System;
using Mivotor.Chromeleon.DDK.HelpTopics;

namespace Mivotor.Chromeleon.DDK
{
    public class HelpManager
    {
        /// <summary>Opens the help on <paramref name="topicId"/> for the window <paramref name="owner"/>; the stand-in prints it.</summary>
        public void CallHelpSystem(IntPtr owner, TopicId topicId)
        {
            Console.WriteLine("help: " + topicId);
        }
    }
}
