// Stand-in for the host kit's base of the page enter and leave arguments (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs()
            : this(PageEventContext.Next)
        {
        }

        public PageEventArgs(PageEventContext context)
        {
            Context = context;
        }

        /// <summary>Why the page is entered or left.</summary>
        public PageEventContext Context { get; private set; }
    }
}
