// Stand-in for the host kit's BroadcastEventArgs and its handler: a broadcast, in a run or while a program is checked.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs(Broadcast broadcast, IRunContext runContext)
        {
            Broadcast = broadcast;
            RunContext = runContext;
        }

        public Broadcast Broadcast { get; private set; }
        public IRunContext RunContext { get; private set; }
    }

    public delegate void BroadcastEventHandler(BroadcastEventArgs args);
}
