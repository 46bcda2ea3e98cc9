// Stand-in for the host kit's device icon choice (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum DeviceIcon
    {
        FluorescenceDetector,
        UvDetector,
        Sampler,
        MsDetector,
    }
}
