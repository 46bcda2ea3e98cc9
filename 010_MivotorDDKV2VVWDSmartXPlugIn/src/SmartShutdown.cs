/*
 * Registers the detector with both the shutdown settings and the standby settings, then passes the
 * resulting nodes to a VVWDDetectorDeviceComponent that builds the components for both. The
 * constructor fills DeviceSymbol and both nodes first and only then calls CreateComponents.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
  class SmartShutdown : ShutdownStandbyComponentBase
  {
    private ISymbol DeviceSymbol { get; set; }
    private ISmartXSettingsNode ShutdownDeviceNode { get; set; }
    private ISmartXDeviceNode StandbyDeviceNode { get; set; }

    public SmartShutdown(ISmartXPlugIn plugIn)
      : base(plugIn)
    {
      DeviceSymbol = plugIn.Symbol;

      // The category node is keyed by the device symbol plus the fixed "Dummy" ID and title.
      SettingsID shutdownSettingsID = new SettingsID(DeviceSymbol, "Dummy");
      ShutdownDeviceNode = base.ShutdownSettings.CreateCategoryNode(shutdownSettingsID, "Dummy");

      StandbyDeviceNode = base.StandbySettings.RegisterDevice(DeviceCategory.UvDetector, DeviceSymbol);

      CreateComponents();
    }

    void CreateComponents()
    {
      // PlugIn here is the base-class member set by the base constructor.
      var detector = new VVWDDetectorDeviceComponent(PlugIn, DeviceSymbol, ShutdownDeviceNode, StandbyDeviceNode);

      detector.CreateComponents();

    }
  }
}
