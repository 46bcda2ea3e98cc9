// Stand-in for the host kit's SetPropertyEventArgs: the base of what OnSetProperty (and the preflight) receives: the property and, in a program, the run context and time.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class SetPropertyEventArgs : EventArgs
    {
        public IProperty Property { get; set; }
        public IRunContext RunContext { get; set; }
        public RetentionTime RetentionTime { get; set; }
    }
}
