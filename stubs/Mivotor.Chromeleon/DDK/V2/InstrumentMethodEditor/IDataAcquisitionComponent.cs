// Stand-in for the host kit's data acquisition of the instrument system (V2): channels acquired outside a detector.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDataAcquisitionComponent
    {
        IChannelDescriptionCollection Channels { get; }
        IDetectorCollection Detectors { get; }
    }
}
