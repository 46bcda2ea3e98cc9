using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    /// <summary>
    /// The vendor's COM method editor as this page drives it: its window, its method (new, or
    /// opened from and saved to a method file) and its keyboard handling.
    /// </summary>
    [ComVisible(true)]
    public interface IComponentInterface2
    {
        /// <summary>Creates the editor's window as a child of the given window and returns its handle.</summary>
        IntPtr CreateVisual(IntPtr parent);

        bool IsModified();

        /// <summary>Starts a new method.</summary>
        void New();

        /// <summary>Opens the method of the file (see DeviceStorage).</summary>
        void Open(string fileName);

        /// <summary>Writes the method to the file (see DeviceStorage).</summary>
        void Save(string fileName);

        /// <summary>Lets the editor handle a keyboard message first; true when it did.</summary>
        bool CompPreTranslate(ref Message msg);
    }
}
