// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.CenteredMessageBox (a message box centred on its owner): prints the message and answers OK, the one button the dialog offers.
using System;
using System.Windows.Forms;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public static class CenteredMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.WriteLine("message (" + icon + "): " + text);
            return DialogResult.OK;
        }
    }
}
