/*
 * Picks out flow pumps from the device children of the plug-in's symbol. A device counts as a pump
 * when it has a Flow struct with numeric Value and Nominal children and has no PurgeWhat child.
 * The method returns a lazy iterator, so each enumeration walks the symbol's children again.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.NC_System.SmartXPlugIn
{
  //****************************************************************************
  // * Class PlugInCommon
  //****************************************************************************
  internal static class PlugInCommon
  {
    //**************************************************************************
    // * Internal methods
    //**************************************************************************
    internal static IEnumerable<IDevice> GetPumpDevicesFromPumpModule( ISmartXPlugIn plugIn )
    {
      foreach ( var device in plugIn.Symbol.ChildrenOfType( SymbolType.Device ) )
      {
        // Null entries are skipped rather than ending the walk.
        if ( device == null ) continue;

        var pumpStruct = device.Child( "Flow" );
        var purgeSymbol = device.Child( "PurgeWhat" );
        // A device with a PurgeWhat child is left out even when its Flow struct passes every other
        // check.
        if ( pumpStruct is IStruct &&
             purgeSymbol == null &&
             pumpStruct.Child( "Value" ) is INumericProperty &&
             pumpStruct.Child( "Nominal" ) is INumericProperty )
        {
          // The explicit cast throws InvalidCastException if a Device-type child does not
          // implement IDevice.
          yield return (IDevice)device;
        }
      }
    }
  }
}
