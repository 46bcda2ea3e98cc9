// Stand-in for the Vanquish framework's IFirmwareCtrlCallback: what the firmware download control asks of the dialog that holds it.
using System.Windows.Forms;

namespace Brimerel.Vanquish.Utils
{
    public interface IFirmwareCtrlCallback
    {
        /// <summary>Passes a request on to the driver.</summary>
        void SendReceive(string inStr, out string outStr);

        /// <summary>True where the dialog's module may get new firmware now.</summary>
        bool CanUpgradeFirmware { get; }

        void UpdateDialogState(VanquishUtilities.DialogState newState);

        void UpdateDialogResult(DialogResult newRes);
    }
}
