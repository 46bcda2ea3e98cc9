/*
 * Builds the smart-startup components. If pumps are present, it adds one wake-up task under the
 * Pump category for the wake-up, system start and recondition scopes. It then registers each pump
 * and gives it a flow component with default final, purge and zero flows. If there are no pumps,
 * it registers the plug-in symbol as a column compartment with an oven component. The pump query
 * is kept in a field so that the wake-up task's predicate can read it later.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.NC_System.SmartXPlugIn
{
  //****************************************************************************
  // * Class SmartStartup
  //****************************************************************************
  internal class SmartStartup : StartupComponentBase
  {
    //**************************************************************************
    // * Constants
    //**************************************************************************
    private const DeviceCategory Category = DeviceCategory.ColumnCompartment;

    //**************************************************************************
    // * Private Fields
    //**************************************************************************
    private IEnumerable<IDevice> m_pumpDevices;

    //**************************************************************************
    // * Private Properties
    //**************************************************************************
    private ISymbol DeviceSymbol { get; set; }
    private ISmartXSettingsNode DeviceNode { get; set; }

    //**************************************************************************
    // * Constructor
    //**************************************************************************
    public SmartStartup( ISmartXPlugIn plugIn )
      : base( plugIn.SmartStartup )
    {
      // Runs only after the base has been built from plugIn.SmartStartup, whose Tasks and Settings
      // are used here.
      CreateComponents( plugIn );
    }

    //**************************************************************************
    // * Private Methods
    //**************************************************************************
    private void CreateComponents( ISmartXPlugIn plugIn )
    {
      // Stores the lazy query itself, not a list, so later uses, including every predicate call,
      // walk the symbol's children again.
      m_pumpDevices = PlugInCommon.GetPumpDevicesFromPumpModule( plugIn );
      if ( m_pumpDevices.FirstOrDefault( ) != null )
      {
        // IsAnyFlowDeviceActive goes in as a delegate and is evaluated whenever the task asks, not
        // at this point.
        plugIn.SmartStartup.Tasks.Add(
          new DeviceWakeUpTask( plugIn.Symbol, IsAnyFlowDeviceActive ),
          DeviceCategory.Pump, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition );
        foreach ( var pumpDevice in m_pumpDevices )
        {
          var node = plugIn.SmartStartup.Settings.RegisterDevice(
            DeviceCategory.Pump, pumpDevice );
          // The component is discarded once CreateComponents has returned, so all it does must
          // happen in that call.
          new PumpFlowDeviceComponent(
            plugIn.SmartStartup, pumpDevice, node )
          {
            // No auto-purge sampler predicate is given. The default final flow is 0.005, the purge
            // flow 1 and the zero flow 0.
            IsAutoPurgeSamplerPredicate = null,
            DefaultFinalFlow = 0.005,
            DefaultPurgeFlow = 1,
            DefaultZeroFlow = 0
          }.CreateComponents( );
        }
      }
      else
      {
        // Without pumps, the plug-in symbol itself stands in as the column compartment device.
        var node = plugIn.SmartStartup.Settings.RegisterDevice( DeviceCategory.ColumnCompartment, plugIn.Symbol );
        var component = new ColumnOvenDeviceComponent( plugIn.SmartStartup, plugIn.Symbol, node );
        component.CreateComponents(  );
      }
    }

    /// <summary>
    /// Returns false before CreateComponents has stored the query. Count() runs the full query on
    /// each call, so the answer reflects the children present at that moment; for example, a module
    /// that had two pumps at startup gives false if both are later gone.
    /// </summary>
    private bool IsAnyFlowDeviceActive( )
    {
      return m_pumpDevices != null && m_pumpDevices.Count( ) > 0;
    }
  }
}
