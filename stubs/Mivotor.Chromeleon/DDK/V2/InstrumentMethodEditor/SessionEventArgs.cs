// Stand-in for the host kit's arguments of a device view session's enter and leave events (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class SessionEventArgs : EventArgs
    {
    }
}
