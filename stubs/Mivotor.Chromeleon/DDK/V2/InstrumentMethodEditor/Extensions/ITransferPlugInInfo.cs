// Stand-in for the host kit's plug-in information of a host that transfers methods (V2 editor): its events ask the plug-in.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface ITransferPlugInInfo : IEditorPlugInInfo
    {
        IMethodTransferInfo MethodTransferInfo { get; }
    }
}
