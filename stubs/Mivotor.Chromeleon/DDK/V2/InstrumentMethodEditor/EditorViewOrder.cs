// Stand-in for the host kit's order of device views (V2); wizard orders are cast from it.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum EditorViewOrder
    {
        /// <summary>The device view of a sampler's own method settings.</summary>
        LocalMethod = 200,
        ChromatographyConfiguration = 300,
        Detector = 400,
        MsDetectorPage = 500,
        UvDetectorChannels = 410,
        DetectorImpl = 420,
    }
}
