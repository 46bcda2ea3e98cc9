// Stand-in for the host kit's data acquisition of the instrument system (V2): channels acquired outside a detector.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDataAcquisitionComponent
    {
        IChannelDescriptionCollection Channels { get; }
        /// <summary>A description of the data channel that a device (e.g. a detector's 3D field) is, outside the lists.</summary>
        IChannelDescription CreateChannelDescription(Symbols.Client.IDevice device);
        IDetectorCollection Detectors { get; }
    }
}
