// Stand-in for the host kit's IConfigurationDescriptors: what a configuration plug-in tells the host about the configured device.
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>Read by the host after the configuration is set or accepted.</summary>
    public interface IConfigurationDescriptors
    {
        /// <summary>How the device is reached (a port, an address), as the host lists it.</summary>
        string ConnectInfo { get; }

        /// <summary>Text on the device for the instrument <paramref name="Instrument"/>.</summary>
        string InstrumentInfo(InstrumentID Instrument);
    }
}
