// Stand-in for the host kit's device view list of a device model (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditorDeviceViewCollection
    {
        IEditorDeviceView Add(EditorViewOrder order);
    }
}
