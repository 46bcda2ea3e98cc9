// Stand-in for the host kit's CommandEventArgs: what OnCommand receives (the retention time the command runs at).
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(RetentionTime retentionTime)
        {
            RetentionTime = retentionTime;
        }

        public RetentionTime RetentionTime { get; private set; }
    }
}
