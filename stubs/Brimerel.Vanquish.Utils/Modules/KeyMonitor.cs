// Stand-in for the Vanquish framework's keypad monitor: a key pressed on the device ("~Keys=n") goes to the audit trail by name.
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Utils.Modules
{
    public delegate string GetKeyNameFromIndex(int index);

    public class KeyMonitor
    {
        private readonly IDevice m_Device;

        public KeyMonitor(IDevice device)
        {
            m_Device = device;
        }

        public event GetKeyNameFromIndex OnGetKeyNameFromIndex;

        public void OnStatusChange(VanquishCommPackage package)
        {
            if (package == null || !package.IsStatusFromProperty("Keys"))
                return;
            int? key = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
            GetKeyNameFromIndex names = OnGetKeyNameFromIndex;
            if (key.HasValue && key.Value != 0 && names != null)
                m_Device.AuditMessage(AuditLevel.Normal, "Key pressed: " + names(key.Value));
        }
    }
}
