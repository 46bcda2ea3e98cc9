// Stand-in for the host kit's help manager of the editor side: shows a help topic (here: prints its id).
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Help
{
    public class HelpManager
    {
        public void DisplayTopicId(Control owner, HelpTopicId topic)
        {
            Console.WriteLine("help topic " + (int)topic);
        }
    }
}
