// Stand-in for the host kit's transfer page control entry (V2 method transfer): the host calls Initialize with its page, the target device, the target method and the source device.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public interface IInitTransferDevicePage
    {
        void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol);
    }
}
