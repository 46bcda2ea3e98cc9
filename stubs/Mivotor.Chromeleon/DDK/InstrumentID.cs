// Stand-in for the host kit's InstrumentID: an instrument (timebase) of the host as a bit; a map of several is their sum.
using System;

namespace Mivotor.Chromeleon.DDK
{
    [Flags]
    public enum InstrumentID : long
    {
        None = 0,
        Instrument1 = 1,
        Instrument2 = 2,
        Instrument3 = 4,
        Instrument4 = 8,
    }
}
