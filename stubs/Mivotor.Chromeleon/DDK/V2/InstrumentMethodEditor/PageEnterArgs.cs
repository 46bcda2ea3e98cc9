// Stand-in for the host kit's arguments of the page enter event (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class PageEnterArgs : PageEventArgs
    {
    }
}
