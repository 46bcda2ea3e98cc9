using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// ReSharper disable InconsistentNaming

internal static class DriverId
{
    /// <summary>
    /// The DriverID attribute on PlugIn uses this string to tie the editor plug-in to its driver.
    /// </summary>
    public const string BrimerelMsDriver = "Brimerel.LegacyMSDriver";
}

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    internal static class COM32NativeMethods
    {
        [DllImport("comctl32.dll", EntryPoint = "ImageList_GetIcon")]
        public static extern IntPtr ImageList_GetIcon(IntPtr hIML, int i, uint flags);

    }
}
