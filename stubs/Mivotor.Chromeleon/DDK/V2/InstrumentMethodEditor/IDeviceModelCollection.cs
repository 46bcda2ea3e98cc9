// Stand-in for the host kit's device model list of the editor (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDeviceModelCollection
    {
        IDeviceModel Add(ISymbol symbol, DeviceIcon icon);
        IDeviceModel Add(ISymbol symbol, System.Drawing.Icon icon);
    }
}
