// Stand-in for the host kit's plug-in information (V2 editor): the plug-in's device.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditorPlugInInfo
    {
        /// <summary>The plug-in's device.</summary>
        ISymbol Symbol { get; }
    }
}
