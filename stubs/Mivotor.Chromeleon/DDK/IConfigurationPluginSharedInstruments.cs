// Stand-in for the host kit's IConfigurationPluginSharedInstruments: a configuration plug-in whose device can serve several instruments.
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>The host tells the plug-in which instruments the device is attached to, and hands it their names, before the dialog shows.</summary>
    public interface IConfigurationPluginSharedInstruments : IConfigurationPlugin, IConfigurationDescriptors
    {
        /// <summary>The instruments (a map of <see cref="InstrumentID"/> bits) the device serves.</summary>
        long AttachedTo { get; set; }

        /// <summary>The host's instruments.</summary>
        IInstrumentInfo InstrumentConfiguration { set; }
    }
}
