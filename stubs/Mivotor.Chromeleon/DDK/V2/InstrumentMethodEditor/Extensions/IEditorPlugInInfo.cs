// Stand-in for the host kit's plug-in information (V2 editor); the parts call none of its members.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditorPlugInInfo
    {
    }
}
