// Stand-in for the host kit's editor component (V2): a part of a page (the page itself, or one control's property) that takes part in the method while enabled.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditorComponent
    {
        bool Enabled { get; set; }
    }
}
