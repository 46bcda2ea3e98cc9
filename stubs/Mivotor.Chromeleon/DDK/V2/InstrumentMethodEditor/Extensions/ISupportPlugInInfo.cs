// Stand-in for the host kit's plug-in information support (V2 editor): the host hands the plug-in its information object.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface ISupportPlugInInfo
    {
        void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo);
    }
}
