// Stand-in for the host program's SmartX device node: the settings of one registered device, found by settings id.
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    public class DeviceNode : SettingsNode, ISmartXDeviceNode
    {
        public DeviceNode(DeviceCategory category, ISymbol deviceSymbol, string driverId, IBaseMethod baseMethod)
            : base(deviceSymbol.Path, deviceSymbol.Name, baseMethod)
        {
            DeviceCategory = category;
            DeviceSymbol = deviceSymbol;
            DriverID = driverId;
        }

        public DeviceCategory DeviceCategory { get; private set; }
        public string DriverID { get; private set; }
        public ISymbol DeviceSymbol { get; private set; }

        /// <summary>The node of that id below this device, or null.</summary>
        public ISmartXSettingsNode FindNode(SettingsID id)
        {
            return Walk().FirstOrDefault(n => n.SettingsID == id.UniquePath);
        }

        public override string Describe()
        {
            return DeviceCategory + " " + base.Describe();
        }
    }
}
