/*
 * Registers devices for the shutdown and standby settings. If at least one pump is found, each
 * pump is registered under the Pump category in both settings and gets a flow component whose
 * standby final flow defaults to 0.005 ml/min. With no pumps, the plug-in's own symbol is
 * registered as a column compartment and gets an oven component. All of this runs in the
 * constructor, after the base has been built from the plug-in.
 */
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Common;

namespace Mivotor.DDK.V2.NC_System.SmartXPlugIn
{
  //****************************************************************************
  // * Class SmartShutdown
  //****************************************************************************
  internal class SmartShutdown : ShutdownStandbyComponentBase
  {
    //**************************************************************************
    // * Private Properties
    //**************************************************************************
    private ISymbol DeviceSymbol { get; set; }
    /// <summary>
    /// These hold the nodes of the most recently registered device, so in the pump branch each loop
    /// pass overwrites the previous pump's nodes.
    /// </summary>
    private ISmartXSettingsNode ShutdownDeviceNode { get; set; }
    private ISmartXDeviceNode StandbyDeviceNode { get; set; }

    //**************************************************************************
    // * Constructor
    //**************************************************************************
    public SmartShutdown( ISmartXPlugIn plugIn )
      : base( plugIn )
    {
      DeviceSymbol = plugIn.Symbol;
      var pumpDevices = PlugInCommon.GetPumpDevicesFromPumpModule( plugIn );
      // FirstOrDefault starts one enumeration and the foreach starts another, so the lazy pump
      // query walks the symbol tree twice.
      if ( pumpDevices.FirstOrDefault( ) != null )
      {
        foreach ( var pumpDevice in pumpDevices )
        {
          ShutdownDeviceNode = ShutdownSettings.RegisterDevice(
            DeviceCategory.Pump, pumpDevice );

          StandbyDeviceNode = StandbySettings.RegisterDevice(
            DeviceCategory.Pump, pumpDevice );

          // The component gets both nodes of this pump, so its shutdown and standby parts belong
          // to the same device.
          var pumpDeviceComponent =
            new PumpFlowDeviceComponent( plugIn, pumpDevice, ShutdownDeviceNode, StandbyDeviceNode );
          pumpDeviceComponent.CreateComponents( );
          // If the standby flow component or its final flow settings are absent, no default is set
          // and the loop goes on to the next pump.
          if ( pumpDeviceComponent.StandbyFlowComponent != null )
          {
            var finalFlowSettings = pumpDeviceComponent.StandbyFlowComponent.FinalFlowSettings;
            if ( finalFlowSettings != null )
            {
              // The unit is passed by its non-localized name, so the default does not depend on
              // the UI language.
              finalFlowSettings.SetDefaultValue( 0.005,
                PhysicalUnits.GetNonLocalizedName( PhysicalUnits.Unit.MilliLitersPerMinute ) );
            }
          }
        }
      }
      else
      {
        // Without pumps, the plug-in symbol itself is registered, not one of its child devices.
        ShutdownDeviceNode = ShutdownSettings.RegisterDevice(
          DeviceCategory.ColumnCompartment, DeviceSymbol );

        StandbyDeviceNode = StandbySettings.RegisterDevice(
          DeviceCategory.ColumnCompartment, DeviceSymbol );

        var ovenDeviceComponent =
        new ColumnOvenDeviceComponent( PlugIn, DeviceSymbol, ShutdownDeviceNode, StandbyDeviceNode );
        ovenDeviceComponent.CreateComponents(  );
      }
    }
  }
}
