// Stand-in for the host kit's IConfigurationDescriptors: descriptive texts a configuration plug-in gives the host's report.
namespace Mivotor.Chromeleon.DDK
{
    public interface IConfigurationDescriptors
    {
        /// <summary>Information about the configured instrument (e.g. its address).</summary>
        string ConnectInfo { get; }

        /// <summary>Information about the instrument channel <paramref name="instrument"/>.</summary>
        string InstrumentInfo(InstrumentID instrument);
    }
}
