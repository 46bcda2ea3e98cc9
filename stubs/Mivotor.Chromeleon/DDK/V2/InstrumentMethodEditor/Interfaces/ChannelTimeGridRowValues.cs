// Stand-in for the host kit's values of one row of a time table grid (V2 editor): its channel and the values of its columns.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Interfaces
{
    public class ChannelTimeGridRowValues
    {
        public ChannelTimeGridRowValues(IChannelEditor channel, IList<ISymbolValue> values)
        {
            Channel = channel;
            Values = values;
        }

        public IChannelEditor Channel { get; private set; }
        public IList<ISymbolValue> Values { get; private set; }
    }
}
