// Stand-in for the host kit's IConfigurationPluginSharedInstruments: a configuration plug-in whose device several instruments may share.
namespace Mivotor.Chromeleon.DDK
{
    public interface IConfigurationPluginSharedInstruments : IConfigurationPlugin, IConfigurationDescriptors
    {
        /// <summary>The instruments (a map of <see cref="InstrumentID"/> bits) the device is attached to.</summary>
        long AttachedTo { get; set; }

        /// <summary>The host's instruments, set before the dialog shows.</summary>
        IInstrumentInfo InstrumentConfiguration { set; }
    }
}
