// Stand-in for the host kit's order of wizard pages (V2): pages are shown by rising order, then in the order added.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum WizardPageOrder
    {
        UvDetectorChannels = 410,
        DetectorImpl = 420,
    }
}
