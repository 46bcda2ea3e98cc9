using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  /// <summary>
  /// Pump part. Shutdown gets a custom gradient, flow ramp-down and pressure limits. Standby gets
  /// ramp-down and pressure limits tied to its own final flow.
  /// </summary>
  public class PumpFlowDeviceComponent : ShutdownStandbyDeviceBase
  {
    /// <summary>
    /// Settings component for the pump flow. (e.g. ISO-3100)
    /// Adds settings nodes in the "System shutdown/Standby"-page of the Chromeleon user interface.
    /// </summary>
    public PumpFlowDeviceComponent(ISmartXPlugIn plugIn, ISymbol deviceSymbol, ISmartXSettingsNode shutdownParentSettingsNode, ISmartXSettingsNode standbyParentSettingsNode)
      : base(plugIn,deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
    {
    }

    /// <summary>
    /// Custom gradient node for Shutdown.
    /// </summary>
    private ISmartXCustomGradientNode CustomGradientNode { get; set; }


    #region ISettingsEditor Members

    public override void CreateComponents()
    {
      // This must run before CreateShutdownTasks, which passes on the CustomGradientNode created
      // here. Swapping them would hand the task null.
      CreateShutdownComponents();
      CreateStandbyComponents();
      CreateShutdownTasks();
    }

    /// <summary>
    /// Almost all pump-based devices have ramp-down times for the final flow.
    /// </summary>
    public PumpRampDownFlowComponent StandbyFlowComponent { get; private set; }

    /// <summary>
    /// Create tasks and GUI components for the standby system state. 
    /// </summary>
    private void CreateStandbyComponents()
    {
      // Standby has no custom gradient, so null is passed.
      StandbyFlowComponent = new PumpRampDownFlowComponent(PlugIn.SmartStandby, DeviceSymbol, StandbyParentNode, null);

      // Standby pressure receives the standby final flow, so its lower limit is recalculated from
      // that flow.
      var finalPressure = new PumpPressureComponent(PlugIn.SmartStandby, DeviceSymbol, StandbyParentNode, StandbyFlowComponent.FinalFlowSettings);
      finalPressure.LowerLimitSettings.HelpText = Resources.StandbyPressureLowerLimitHelpText;
      finalPressure.UpperLimitSettings.HelpText = Resources.StandbyPressureUpperLimitHelpText;
    }

    /// <summary>
    /// Create tasks and GUI components for the shutdown system state. 
    /// </summary>
    private void CreateShutdownComponents()
    {
      // custom gradient node only exists in the shutdown page
      var settingsID = new SettingsID(DeviceSymbol, "CustomGradient");
      CustomGradientNode = ShutdownSettings.CreateCustomGradientNode(settingsID, DeviceSymbol, Resources.ShutdownSettingsDefineFlowGradient);
      CustomGradientNode.HelpText = Resources.ShutdownSettingsDefineFlowGradientHelpText;
      // The node is not selectable and is shown outside the advanced settings.
      CustomGradientNode.SetSelectable(false);
      CustomGradientNode.IsAdvancedSetting = false;
      ShutdownParentNode.Children.Add(CustomGradientNode);

      // Add Ramp down functonality with a pull down to select between the custom gradient, parameters FM41/53 or a fixed value
      new PumpRampDownFlowComponent(PlugIn.SmartShutdown, DeviceSymbol, ShutdownParentNode, CustomGradientNode);
      // No final flow is passed here, so the shutdown lower limit falls back to 0.
      var finalPressure = new PumpPressureComponent(PlugIn.SmartShutdown, DeviceSymbol, ShutdownParentNode, null);
      // These help texts replace the ones PumpPressureComponent assigns.
      finalPressure.LowerLimitSettings.HelpText = Resources.ShutdownPressureLowerLimitHelpText;
      finalPressure.UpperLimitSettings.HelpText = Resources.ShutdownPressureUpperLimitHelpText;
    }

    private void CreateShutdownTasks()
    {
      ShutdownTasks.Add(new CustomGradientTask(CustomGradientNode), DeviceCategory.Pump);
    }

    #endregion
  }
}
