// Stand-in for the host kit's editor plug-in entry (V2): the host calls Initialize once per device of the plug-in's driver.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IInitEditorPlugIn
    {
        void Initialize(IEditorPlugIn plugIn);
    }
}
