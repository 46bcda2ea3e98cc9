// Stand-in for the host kit's PreflightEventArgs: the program being checked.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class PreflightEventArgs : EventArgs
    {
        public PreflightEventArgs(IRunContext runContext)
        {
            RunContext = runContext;
        }

        public IRunContext RunContext { get; private set; }
    }
}
