// Stand-in for the host kit's IConfigDriverExchange: what the host hands a configuration dialog.
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK
{
    /// <summary>The host's side of a configuration dialog; the object may also implement <see cref="IConfigSendReceive"/>.</summary>
    public interface IConfigDriverExchange
    {
        /// <summary>The window the dialog is shown over.</summary>
        IWin32Window ParentWindow { get; }

        /// <summary>True when the host runs in debug (service) mode; dialogs then show their expert settings.</summary>
        bool DebugMode { get; }

        /// <summary>The ports of <paramref name="type"/> that the instrument's drivers provide: <c>PortNames/Driver[@name]/Port[@name]</c>.</summary>
        void GetPortNames(PortTypes type, out string portNamesXml);
    }
}
