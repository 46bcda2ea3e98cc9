// Stand-in for the host kit's plug-in host (V2): the device a plug-in is started for.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPlugInBase
    {
        IDevice Symbol { get; }
        string DriverID { get; }
    }
}
