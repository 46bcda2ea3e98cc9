/*
 * Holds the driver id string that the plug-in's DriverID attribute binds to, together with
 * P/Invoke declarations for comctl32 and user32. VIDevicePage uses SetWindowPos to size the hosted
 * editor window, and uses SendMessage with a HelpInfo to pass that window a help request.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// ReSharper disable InconsistentNaming

internal static class DriverId
{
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

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    /// <summary>The user32 calls that place the hosted editor's window and send it the help request.</summary>
    internal static class User32NativeMethods
    {
        [Flags]
        public enum SWP : uint
        {
            /// <summary>
            /// This is the only SWP flag defined; it is cast to uint when passed to SetWindowPos.
            /// </summary>
            SHOWWINDOW = 0x0040,
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, HelpInfo lParam);

        /// <summary>The HELPINFO structure that WM_HELP carries, for a window.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public class HelpInfo
        {
            /// <summary>
            /// The size comes from Marshal.SizeOf, so it matches the process's pointer width,
            /// because hItemHandle and dwContextId are IntPtr fields.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(HelpInfo));
            public int iContextType = 1; // HELPINFO_WINDOW (2 is a menu item)
            public int iCtrlId;
            public IntPtr hItemHandle;
            public IntPtr dwContextId;
            public int x;
            public int y;

            /// <summary>
            /// Only the item handle is set; iCtrlId, dwContextId, x and y keep their zero defaults.
            /// </summary>
            public HelpInfo(IntPtr window)
            {
                hItemHandle = window;
            }
        }
    }
}
