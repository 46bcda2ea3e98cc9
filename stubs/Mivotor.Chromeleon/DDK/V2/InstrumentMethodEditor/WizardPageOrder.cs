// Stand-in for the host kit's order of wizard pages (V2): pages are shown by rising order, then in the order added.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum WizardPageOrder
    {
        /// <summary>A sampler's general settings.</summary>
        General = 200,
        Detector_General = 400,
        ChromatographyConfiguration = 300,
        MsDetectorPage = 500,
        DetectorPropertiesView = 400,
        UvDetectorChannels = 410,
        DetectorImpl = 420,
    }
}
