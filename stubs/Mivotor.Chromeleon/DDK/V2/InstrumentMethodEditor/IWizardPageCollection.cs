// Stand-in for the host kit's wizard page list of a device model (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IWizardPageCollection
    {
        void Add(IPage page, WizardPageOrder order);
    }
}
