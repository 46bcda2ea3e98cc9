// Stand-in for the Vanquish framework's configuration page plumbing: the callbacks a dialog hands its framework
// controls, and the arguments that attach a control to the dialog's page.
using System.Windows.Forms;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Utils.Controls
{
    /// <summary>The dialog state changed (an address chosen, demo mode switched).</summary>
    public delegate void DialogStateUpdate(VanquishUtilities.DialogState newState);

    /// <summary>Another module was chosen by browsing.</summary>
    public delegate void BrowseHardwareNewSelection();

    /// <summary>The dialog's device name rule: false with the message when <paramref name="deviceName"/> is not allowed.</summary>
    public delegate bool OnTriggerValidateDeviceName(string deviceName, out string errorString);

    /// <summary>The dialog's duplicate check over all its device names.</summary>
    public delegate bool OnTriggerCheckDuplicateDeviceNames(string deviceName, out string errorString, bool checkServiceChannels);

    /// <summary>The duplicate check for the names used on one instrument only.</summary>
    public delegate bool OnTriggerCheckDuplicateDeviceNamesOnInstrument(string deviceName, out string errorString, long instrumentMap, bool checkServiceChannels);

    /// <summary>Where a framework control sits in the dialog and what of the dialog it uses.</summary>
    public struct ParentConfigPageArguments
    {
        public TabControl ParentTabControl;
        public TabPage ParentPage;
        public bool IsDebugMode;
        public ErrorProvider ErrorProvider;
        public ConfigurationParser ConfigParser;
        public OnTriggerValidateDeviceName DeviceNameValidationCb;
        public OnTriggerCheckDuplicateDeviceNames DuplicateDeviceNamesCb;
        public OnTriggerCheckDuplicateDeviceNamesOnInstrument DuplicateDeviceNamesCbOnInstrument;
    }
}
