// Stand-in for the host kit's editor side handed to a plug-in (V2): its device symbol, device models and the instrument system.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditorPlugIn
    {
        ISymbol Symbol { get; }
        /// <summary>The driver id of the device, the one the plug-in's DriverID attribute names.</summary>
        string DriverID { get; }
        IDeviceModelCollection DeviceModels { get; }
        ISystemComponent System { get; }
    }
}
