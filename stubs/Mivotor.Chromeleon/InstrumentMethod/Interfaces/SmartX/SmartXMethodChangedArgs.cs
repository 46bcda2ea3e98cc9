// Stand-in for the host program's own arguments of a SmartX base-method change, which the kit's SmartXMethodChangedArgs carries along.
using System;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX
{
    public class SmartXMethodChangedArgs : EventArgs
    {
    }
}
