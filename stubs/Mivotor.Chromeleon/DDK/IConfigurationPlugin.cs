// Stand-in for the host kit's IConfigurationPlugin: the entry of a configuration plug-in (a dialog on a driver's configuration XML).
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>The host sets <see cref="Configuration"/>, shows the dialog, and on true reads the new configuration and the report.</summary>
    public interface IConfigurationPlugin
    {
        /// <summary>The driver's whole configuration XML.</summary>
        string Configuration { get; set; }

        /// <summary>Text the host shows as the configuration report.</summary>
        string ConfigurationReport { get; }

        /// <summary>Shows the dialog; true when the user accepted it with OK.</summary>
        bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange);
    }
}
