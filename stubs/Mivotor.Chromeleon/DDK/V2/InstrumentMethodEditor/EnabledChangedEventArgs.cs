// Stand-in for the host kit's arguments of a component's EnabledChanged event (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class EnabledChangedEventArgs : EventArgs
    {
    }
}
