// Stand-in for the host program's instruments, as it hands them to a configuration plug-in whose device instruments share (IInstrumentInfo).
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK;

namespace Host
{
    /// <summary>The installation's instruments: one bit of the map each, named Instrument_1, Instrument_2, ...</summary>
    public sealed class HostInstruments : IInstrumentInfo
    {
        public HostInstruments(int count)
        {
            InstrumentMap = (InstrumentID)((1L << count) - 1);
        }

        public InstrumentID InstrumentMap { get; }

        /// <summary>The names of the instruments in <paramref name="instrument"/>, joined with "+".</summary>
        public string GetInstrumentName(InstrumentID instrument)
        {
            var names = new List<string>();
            for (int bit = 0; bit < 63; bit++)
                if (((long)instrument & (1L << bit)) != 0)
                    names.Add("Instrument_" + (bit + 1));
            return string.Join("+", names);
        }
    }
}
