// Stand-in for the host kit's channel list of a detector or of data acquisition (V2).
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IChannelDescriptionCollection : IReadOnlyList<IChannelDescription>, IChannelCollection
    {
        IChannelDescription Add(ISymbol symbol);
    }
}
