// Stand-in for the host kit's page control entry (V2): the host calls Initialize with the page and the edited method.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IInitPage
    {
        void Initialize(IPage page, IEditMethod editMethod);
    }
}
