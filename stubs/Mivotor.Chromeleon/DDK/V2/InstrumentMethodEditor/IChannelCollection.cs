// Stand-in for the host kit's read-only channel list (V2).
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IChannelCollection : IEnumerable<IChannelDescription>
    {
    }
}
