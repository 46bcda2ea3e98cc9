// Stand-in for the host kit's plug-in information entry (V2): the host calls it on a plug-in before any method is edited or transferred.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ISupportPlugInInfo
    {
        void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo);
    }

    public interface IEditorPlugInInfo
    {
        /// <summary>The plug-in's device.</summary>
        ISymbol Symbol { get; }
    }

    /// <summary>Plug-in information of a host that transfers methods: its events ask the plug-in.</summary>
    public interface ITransferPlugInInfo : IEditorPlugInInfo
    {
        IMethodTransferInfo MethodTransferInfo { get; }
    }
}
