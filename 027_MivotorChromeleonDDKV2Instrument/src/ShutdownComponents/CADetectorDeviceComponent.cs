/*
 * Registers shutdown tasks for a detector device: one switches off evaporator temperature control
 * and one switches off gas, each added only when the matching child property exists. It also keeps
 * the default selection of the shutdown and standby parent nodes in step with whether the base
 * method uses any of the device's channels. The constructor resolves the child properties and the
 * channel list and subscribes to plug-in and node events. CreateComponents then adds the tasks.
 * The channel flag is recomputed on each base-method change and read whenever either parent node
 * asks to update its selection.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  public class CADetectorDeviceComponent : ShutdownStandbyDeviceBase
  {
    /// <summary>
    /// Child symbols of type Device that have a PowerFunction child, collected once in the
    /// constructor and not refreshed afterwards.
    /// </summary>
    private readonly List<ISymbol> m_Channels;
    /// <summary>
    /// Stays false until the first BaseMethodChanged event, so a selection update before then
    /// passes false as the default.
    /// </summary>
    private bool m_IsAnyChannelUsed;

    #region ISettingsEditor Members

    private class SymbolName
    {
      public const string EvaporatorTempCtrl = "Evaporator_TempCtrl";
      public const string GasState = "GasState";
      public const string PowerFunction = "PowerFunction";
    }

    /// <summary>
    /// Null when the device has no such child or the child is not numeric;
    /// CreateShutdownCadComponents then skips the matching task.
    /// </summary>
    private INumericProperty Evaporator_TempCtrl { get; set; }
    private INumericProperty GasState { get; set; }

    public CADetectorDeviceComponent(ISmartXPlugIn plugIn,
                        ISymbol deviceSymbol,
                        ISmartXSettingsNode shutdownParentSettingsNode,
                        ISmartXSettingsNode standbyParentSettingsNode)
      : base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
    {
      Evaporator_TempCtrl = DeviceSymbol.Child(SymbolName.EvaporatorTempCtrl) as INumericProperty;
      GasState = DeviceSymbol.Child(SymbolName.GasState) as INumericProperty;

      m_Channels = new List<ISymbol>(DeviceSymbol.Children.Where(symbol => IsChannel(symbol)));

      plugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;

      ShutdownParentNode.OnUpdateSelected += ShutdownParentNode_OnUpdateSelected;
      StandbyParentNode.OnUpdateSelected += StandbyParentNode_OnUpdateSelected;
    }


    public override void CreateComponents()
    {
      CreateShutdownCadComponents();
    }

    private void CreateShutdownCadComponents()
    {
      if (Evaporator_TempCtrl != null)
      {
        ShutdownTasks.Add(new SwitchOffEvaporator_TempCtrlTask(Evaporator_TempCtrl), DeviceCategory.CaDetector);
      }

      if (GasState != null)
      {
        ShutdownTasks.Add(new SwitchOffGasTask(GasState), DeviceCategory.CaDetector);
      }
    }

    #region Events

    void StandbyParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
    {
      StandbyParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
    }

    void ShutdownParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
    {
      ShutdownParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
    }

    void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
    {
      // Recomputed against the new base method so that a later OnUpdateSelected passes the current
      // channel usage as the default selection.
      m_IsAnyChannelUsed = PlugIn.BaseMethod.IsAnyChannelUsed(m_Channels);
    }

    #endregion
    private bool IsChannel(ISymbol symbol)
    {
      return (symbol.Type == SymbolType.Device && symbol.Child("PowerFunction") != null);
    }

    #endregion
  }
}
