// Stand-in for the host kit's arguments of the device view session events (V2 editor).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class SessionEventArgs : EventArgs
    {
    }
}
