// Stand-in for the host kit's SetPropertyEventArgs: a property set by the host (or met by a preflight), with its run context.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class SetPropertyEventArgs : EventArgs
    {
        /// <summary>The property that is set.</summary>
        public IProperty Property { get; set; }
        /// <summary>The run or preflight the value comes from (a manual run when the user sets it).</summary>
        public IRunContext RunContext { get; set; }
        /// <summary>The time of the program step.</summary>
        public RetentionTime RetentionTime { get; set; }
    }
}
