/*
 * Adds standby and shutdown settings and tasks for an oven's temperature control and, separately,
 * for a post-column cooler. Each set is created only when both its control symbol and its
 * temperature symbol exist on the device. For the oven, standby gets a temperature control
 * component plus a threshold tied to that component's nominal-temperature node. Shutdown gets a
 * task that turns temperature control off at the WaitFinish stage and a threshold with no nominal
 * node. The cooler gets a standby temperature control component and a shutdown off task left at
 * the task's default stage.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  /// <summary>
  /// Settings component for the column oven. (e.g. WPH-CT)
  /// Adds settings nodes for the standby and shutdown settings of the Chromeleon user interface.
  /// </summary>
  public class ColumnOvenDeviceComponent : ShutdownStandbyDeviceBase
  {
    private static class SymbolName
    {
      public const string TemperatureValue = "Temperature.Value";
      public const string TempCtrl = "TempCtrl";
      public const string TemperaturePostColumnCooler = "Cooler_Temperature";
      public const string TempCtrlPostColumnCooler = "Cooler_TempCtrl";
    }

    public ColumnOvenDeviceComponent(ISmartXPlugIn plugIn,
                                     ISymbol deviceSymbol,
                                     ISmartXSettingsNode shutdownParentSettingsNode,
                                     ISmartXSettingsNode standbyParentSettingsNode)
      : base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
    {
    }

    #region ISettingsEditor Members

    public override void CreateComponents()
    {
      var ovenTempProp = DeviceSymbol.Child(SymbolName.TempCtrl) as INumericProperty;
      var oventTempValue = DeviceSymbol.Child(SymbolName.TemperatureValue) as INumericProperty;
      // Both symbols are needed; if either is missing or of another type, none of the oven nodes
      // or tasks are created.
      if (ovenTempProp != null && oventTempValue != null)
      {
        var ovenTempControl = new TemperatureControlComponent(Standby, DeviceSymbol, StandbyParentNode, DeviceCategory.ColumnCompartment, false);
        ovenTempControl.TempCtrlNode.HelpText = Resources.StartupSettingOvenTempControlHelpText;
        new TemperatureThresholdComponent(Standby, DeviceSymbol, StandbyParentNode, ovenTempControl.TempNominalNode, oventTempValue);

        // The lambdas are evaluated each time the task calls them, so it sees the shutdown parent
        // node's current CanCreateSteps rather than the value at creation.
        var tempControlOff = new TempOnOffTask(() => ShutdownParentNode.CanCreateSteps, () => false, ovenTempProp);
        tempControlOff.TempOnOffStage = SmartShutdownStage.WaitFinish;
        ShutdownTasks.Add(tempControlOff, DeviceCategory.ColumnCompartment);

        new TemperatureThresholdComponent(Shutdown, DeviceSymbol, ShutdownParentNode, null, oventTempValue);
      }
      
      var coolerTempProp = DeviceSymbol.Child(SymbolName.TempCtrlPostColumnCooler) as INumericProperty;
      // The cooler temperature is fetched as an IStruct, not a numeric property, and passed to the
      // TemperatureControlComponent overload that takes the control property and the value
      // separately.
      var coolerTempValue = DeviceSymbol.Child(SymbolName.TemperaturePostColumnCooler) as IStruct;
      if (coolerTempProp != null && coolerTempValue != null)
      {
        var coolerTempControl = new TemperatureControlComponent(Standby, coolerTempProp, coolerTempValue, StandbyParentNode, DeviceCategory.ColumnCompartment, false);
        coolerTempControl.TempCtrlNode.DisplayName = Resources.StartupSettingCoolerTempCtrl;
        coolerTempControl.TempCtrlNode.HelpText = Resources.StartupSettingPCCTempControlHelpText;

        var tempControlOff = new TempOnOffTask(() => ShutdownParentNode.CanCreateSteps, () => false, coolerTempProp);
        ShutdownTasks.Add(tempControlOff, DeviceCategory.ColumnCompartment);
      }
    }


    #endregion
  }
}
