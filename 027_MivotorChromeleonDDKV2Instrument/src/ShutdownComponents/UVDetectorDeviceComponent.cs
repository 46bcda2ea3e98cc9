/*
 * Adds lamp and shutter handling for a UV detector to the shutdown and standby procedures. The
 * constructor finds the optional UV lamp, visible lamp and shutter children and the detector's
 * channel options, then hooks plugin and parent-node events. CreateComponents adds, for each lamp
 * or shutter present, a selectable standby setting paired with a task, plus an unconditional
 * shutdown task. On each base-method change the component records whether any channel is used, and
 * the parent nodes take that flag as their default selection when they update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
  public class UVDetectorDeviceComponent : ShutdownStandbyDeviceBase {

    /// <summary>
    /// Option children that have a Wavelength or BunchWidth child, collected once at construction.
    /// </summary>
    private readonly List<ISymbol> m_Channels;
    /// <summary>
    /// Cached by PlugIn_BaseMethodChanged; it stays false until the first base-method change event
    /// arrives.
    /// </summary>
    private bool m_IsAnyChannelUsed;

    /// <summary>
    /// Gets the shutter lamp Symbol, which is usually named "Shutter". 
    /// This is optional and can be null.
    /// </summary>
    private INumericProperty Shutter { get; set; }

    /// <summary>
    /// Gets the UV lamp Symbol, which is usually named "UV_Lamp".
    /// This is optional and can be null.
    /// </summary>
    private INumericProperty UvLamp { get; set; }

    /// <summary>
    /// Gets the visible lamp Symbol, which is usually named "Visible_Lamp".
    /// This is optional and can be null.
    /// </summary>
    private INumericProperty VisLamp { get; set; }

    /// <summary>
    /// Creates a new instance of <see cref="UVDetectorDeviceComponent"/>.
    /// </summary>
    /// <param name="plugIn">parent plugin</param>
    /// <param name="deviceSymbol">the follow Device Symbol</param>
    /// <param name="shutdownParentSettingsNode">the parent node to shutdown settings</param>
    /// <param name="standbyParentSettingsNode">the parent node to standby settings</param>
    public UVDetectorDeviceComponent(
      ISmartXPlugIn plugIn,
      ISymbol deviceSymbol,
      ISmartXSettingsNode shutdownParentSettingsNode,
      ISmartXSettingsNode standbyParentSettingsNode) : base(plugIn,
                                                            deviceSymbol,
                                                            shutdownParentSettingsNode,
                                                            standbyParentSettingsNode) {
      // Shutter
      Shutter = DeviceSymbol.Child(SymbolName.Shutter) as INumericProperty;
      // Each lookup is null when the device lacks that child, and the matching components are then
      // skipped.
      UvLamp = DeviceSymbol.Child(SymbolName.UVLamp) as INumericProperty;
      VisLamp = DeviceSymbol.Child(SymbolName.VisibleLamp) as INumericProperty;
      // Copied into a list once, so later changes to the device's children are not reflected.
      m_Channels = new List<ISymbol>(DeviceSymbol.Children.Where(symbol => Is3DChannel(symbol) || IsChannel(symbol)));

      // The selection handlers read the flag this event sets, so before any base-method change
      // they pass false.
      plugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
      ShutdownParentNode.OnUpdateSelected += ShutdownParentNode_OnUpdateSelected;
      StandbyParentNode.OnUpdateSelected += StandbyParentNode_OnUpdateSelected;

    }

    /// <summary>
    /// Standby nodes and tasks are added before the shutdown tasks.
    /// </summary>
    public override void CreateComponents() {
      CreateStandbyLampComponents();
      CreateShutdownLampComponents();
    }

    private void CreateStandbyLampComponents() {
      if (UvLamp != null) {
        // The ID combines the device symbol with a fixed key, so each detector gets its own
        // setting.
        var shutdownID = new SettingsID(DeviceSymbol, "SwitchOffUvLamp");
        var switchLampCategory = StandbySettings.CreateCategoryNode(shutdownID, Resources.ShutdownSettingSwitchOffUVLamp);
        switchLampCategory.HelpText = string.Format(Resources.ShutdownSettingSwitchOffLampHelpText, Resources.UvLamp);
        switchLampCategory.SetSelectable(true);
        switchLampCategory.IsAdvancedSetting = false;

        StandbyParentNode.Children.Add(switchLampCategory);
        // The task and the settings node share the same node object, so the user's selection
        // decides whether the task creates steps.
        StandbyTasks.Add(new SwitchOffLampTask(UvLamp, switchLampCategory), DeviceCategory.UvDetector);

        switchLampCategory.IsAdvancedSetting = false;
      }
      if (VisLamp != null) {
        var shutdownID = new SettingsID(DeviceSymbol, "SwitchOffVisLamp");
        var switchLampCategory = StandbySettings.CreateCategoryNode(shutdownID, Resources.ShutdownSettingSwitchOffVisLamp);
        switchLampCategory.HelpText = string.Format(Resources.ShutdownSettingSwitchOffLampHelpText, Resources.VisLamp);
        switchLampCategory.SetSelectable(true);
        switchLampCategory.IsAdvancedSetting = false;

        StandbyParentNode.Children.Add(switchLampCategory);
        StandbyTasks.Add(new SwitchOffLampTask(VisLamp, switchLampCategory), DeviceCategory.UvDetector);
      }
      if (Shutter != null) {
        // The shutter's key is its symbol name rather than a separate descriptive key.
        var shutdownID = new SettingsID(DeviceSymbol, SymbolName.Shutter);
        var switchLampCategory = StandbySettings.CreateCategoryNode(shutdownID, Resources.ShutdownSettingUseShutter);
        switchLampCategory.HelpText =Resources.ShutdownSettingUseShutterHelpText;
        switchLampCategory.SetSelectable(true);
        switchLampCategory.IsAdvancedSetting = false;

        StandbyParentNode.Children.Add(switchLampCategory);
        // UseShutterTask writes 1 to its property, where the lamp tasks write 0.
        StandbyTasks.Add(new UseShutterTask(Shutter, switchLampCategory), DeviceCategory.UvDetector);
      }
    }

    /// <summary>
    /// These tasks get no settings node, so they create steps for every lamp and shutter the device
    /// has.
    /// </summary>
    private void CreateShutdownLampComponents() {
      if (UvLamp != null) {
        ShutdownTasks.Add(new SwitchOffLampTask(UvLamp), DeviceCategory.UvDetector);
      }
      if (VisLamp != null) {
        ShutdownTasks.Add(new SwitchOffLampTask(VisLamp), DeviceCategory.UvDetector);
      }
      if (Shutter != null) {
        ShutdownTasks.Add(new UseShutterTask(Shutter), DeviceCategory.UvDetector);
      }
    }

    /// <summary>
    /// Called when the Standby Parent node has been selected
    /// </summary>
    /// <param name="sender"><see cref="ISmartXCategoryNode"/></param>
    /// <param name="e">nothing</param>
    void StandbyParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e) {
      // Uses the cached flag; this handler does not recompute it.
      StandbyParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
    }

    private void ShutdownParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e) {
      ShutdownParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
    }

    private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e) {
      // Recomputed against the fixed channel list on every base-method change.
      m_IsAnyChannelUsed = PlugIn.BaseMethod.IsAnyChannelUsed(m_Channels);
    }

    /// <summary>
    /// A channel is an Option child with a Wavelength child; Is3DChannel accepts a BunchWidth child
    /// instead, and either kind counts.
    /// </summary>
    private bool IsChannel(ISymbol symbol) {
      return (symbol.Type == SymbolType.Option) && (symbol.Child(SymbolName.Wavelength) != null);
    }

    private bool Is3DChannel(ISymbol symbol) {
      return (symbol.Type == SymbolType.Option) && (symbol.Child(SymbolName.BunchWidth) != null);
    }

    private class SymbolName {
      public const string Shutter = "Shutter";
      public const string UVLamp = "UV_Lamp";
      public const string VisibleLamp = "Visible_Lamp";
      public const string Wavelength = "Wavelength";
      public const string BunchWidth = "BunchWidth";
    }
  }
}
