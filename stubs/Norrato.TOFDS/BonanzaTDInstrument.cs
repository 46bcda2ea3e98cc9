// Stand-in for the vendor library's Bonanza TD instrument (Norrato.TOFDS.Instrument): makes the connection setup control.
using System.Collections.Generic;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument
{
    public static class BonanzaTDInstrument
    {
        /// <summary>The setup control on the setup XML <paramref name="config"/> (empty: the defaults), offering the serial ports given.</summary>
        public static object InstrumentConnectionSetup(object owner, string config, List<string> comPorts)
        {
            return new NewInstrumentSetup(config, comPorts);
        }

        /// <summary>The setup on <paramref name="config"/> without asking for the ports (only the stored port is offered).</summary>
        public static object InstrumentConnectionSetup(object owner, string config)
        {
            return new NewInstrumentSetup(config, null);
        }
    }
}
