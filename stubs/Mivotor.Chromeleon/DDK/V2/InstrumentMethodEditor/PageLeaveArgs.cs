// Stand-in for the host kit's arguments of the page leave event (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class PageLeaveArgs : PageEventArgs
    {
    }
}
