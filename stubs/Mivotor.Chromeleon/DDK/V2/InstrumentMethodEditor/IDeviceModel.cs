// Stand-in for the host kit's device model (V2): a device in the method editor, with its pages, views and wizard pages.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDeviceModel
    {
        /// <summary>The name the editor shows for the device; Add sets the device symbol's name.</summary>
        string DeviceName { get; set; }
        IEditorDeviceViewCollection EditorDeviceViews { get; }
        IWizardPageCollection WizardPages { get; }
        /// <summary>The device's type as the editor names it.</summary>
        string DeviceType { get; set; }
        /// <summary>Wraps a page control (an IInitPage) as a page of this device on the given symbol.</summary>
        IPage CreatePage(Control pageControl, string caption, ISymbol symbol);
    }
}
