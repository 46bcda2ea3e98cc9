/*
 * Wires the detector's lamps and shutter into the standby and shutdown settings. The constructor
 * resolves the shutter and both lamp properties, records which device children count as channels,
 * and subscribes to base-method and selection events. CreateComponents then registers tasks.
 * Standby tasks get a selectable settings node each, while shutdown tasks get none, so the
 * shutdown tasks always create their steps. Each time the base method changes, the component
 * recomputes whether any channel is in use. That flag becomes the default selection of both parent
 * nodes when they update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VVWD.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    /// <summary>
    /// This class provides shutdown and standby functionality for the VVWD.  Standby and Shutdown were nearly identical, so
    /// they have been combined in this class
    /// </summary>
    public class VVWDDetectorDeviceComponent : ShutdownStandbyDeviceBase
    {
        /// <summary>
        /// Inside this class, this nested SymbolName hides the namespace-level SymbolName class.
        /// </summary>
        private class SymbolName
        {

            public const string Shutter = "Shutter";
            // Lamp symbols
            public const string UVLamp = "UV_Lamp";
            public const string VisibleLamp = "Visible_Lamp";
            // For determining which channels are used
            public const string Wavelength = "Wavelength";
            public const string BunchWidth = "BunchWidth";
        }

        /// <summary>
        /// Filled once in the constructor from the device's children and never changed afterwards.
        /// It is passed to IsAnyChannelUsed on each base-method change.
        /// </summary>
        private readonly List<ISymbol> m_Channels;

        private INumericProperty Shutter { get; set; }
        private INumericProperty UvLamp { get; set; }
        private INumericProperty VisLamp { get; set; }

        /// <summary>
        /// Stays false until the first BaseMethodChanged event, so any parent-node update before
        /// that event defaults to unselected.
        /// </summary>
        private bool m_IsAnyChannelUsed;

        public VVWDDetectorDeviceComponent(ISmartXPlugIn plugIn,
                                     ISymbol deviceSymbol,
                                     ISmartXSettingsNode shutdownParentSettingsNode,
                                     ISmartXSettingsNode standbyParentSettingsNode)
            : base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
        {
            // Because of the "as" casts, each property is null when the child is missing or is not
            // an INumericProperty. CreateComponents skips the tasks for any property that is null.
            Shutter = DeviceSymbol.Child(SymbolName.Shutter) as INumericProperty;
            UvLamp = DeviceSymbol.Child(SymbolName.UVLamp) as INumericProperty;
            VisLamp = DeviceSymbol.Child(SymbolName.VisibleLamp) as INumericProperty;

            // Keeps a symbol if it matches either test below: a command with a BunchWidth child,
            // or a struct with a Wavelength child.
            m_Channels = new List<ISymbol>(
                   DeviceSymbol.Children.Where(symbol =>
                       Is3DChannel(symbol) || IsChannel(symbol)));

            // Subscriptions are made in the constructor, so the handlers depend on m_Channels
            // already being filled.
            plugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
            ShutdownParentNode.OnUpdateSelected += ShutdownParentNode_OnUpdateSelected;
            StandbyParentNode.OnUpdateSelected += StandbyParentNode_OnUpdateSelected;
        }

        public override void CreateComponents()
        {
            // Standby components are created first, then shutdown ones. Each group adds UV lamp,
            // visible lamp and shutter tasks in that order, as far as the properties exist.
            CreateStandbyLampComponents();
            CreateShutdownLampComponents();
        }

        private void CreateStandbyLampComponents()
        {
            if (UvLamp != null)
            {
                // The id combines the device symbol with a fixed key, so each device gets its own
                // setting.
                var switchOffUvLampId = new SettingsID(DeviceSymbol, "SwitchOffUvLamp");
                var switchOffUvLampNode = StandbySettings.CreateCategoryNode(switchOffUvLampId,
                    Resources.ShutdownSettingSwitchOffUVLamp);
                // The shared help-text format is filled with the lamp's name resource.
                switchOffUvLampNode.HelpText = string.Format(Resources.ShutdownSettingSwitchOffLampHelpText, Resources.UvLamp);
                switchOffUvLampNode.SetSelectable(true);
                switchOffUvLampNode.IsAdvancedSetting = false;
                base.StandbyParentNode.Children.Add(switchOffUvLampNode);
                // Passing the node ties this task's CanCreateSteps to the node's Selected and
                // Active state.
                StandbyTasks.Add(new SwitchOffLampTask(UvLamp, switchOffUvLampNode), DeviceCategory.UvDetector);
                switchOffUvLampNode.IsAdvancedSetting = false;
            }

            if (VisLamp != null)
            {
                var switchOffVisLampId = new SettingsID(DeviceSymbol, "SwitchOffVisLamp");
                var switchOffVisLampNode = StandbySettings.CreateCategoryNode(switchOffVisLampId,
                    Resources.ShutdownSettingSwitchOffVisLamp);
                switchOffVisLampNode.HelpText = string.Format(Resources.ShutdownSettingSwitchOffLampHelpText, Resources.VisLamp);
                switchOffVisLampNode.SetSelectable(true);
                switchOffVisLampNode.IsAdvancedSetting = false;
                base.StandbyParentNode.Children.Add(switchOffVisLampNode);
                StandbyTasks.Add(new SwitchOffLampTask(VisLamp, switchOffVisLampNode), DeviceCategory.UvDetector);
            }

            if (Shutter != null)
            {
                var useShutterId = new SettingsID(DeviceSymbol, "Shutter");
                var useShutterNode = StandbySettings.CreateCategoryNode(useShutterId,
                    Resources.ShutdownSettingUseShutter);
                useShutterNode.HelpText = Resources.ShutdownSettingUseShutterHelpText;
                useShutterNode.SetSelectable(true);
                useShutterNode.IsAdvancedSetting = false;
                base.StandbyParentNode.Children.Add(useShutterNode);
                StandbyTasks.Add(new UseShutterTask(Shutter, useShutterNode), DeviceCategory.UvDetector);
            }
        }

        private void CreateShutdownLampComponents()
        {
            if (UvLamp != null)
            {
                // No node is passed, so this shutdown task's CanCreateSteps is always true.
                base.ShutdownTasks.Add(new SwitchOffLampTask(UvLamp), DeviceCategory.UvDetector);
            }

            if (VisLamp != null)
            {
                base.ShutdownTasks.Add(new SwitchOffLampTask(VisLamp), DeviceCategory.UvDetector);
            }

            if (Shutter != null)
            {
                base.ShutdownTasks.Add(new UseShutterTask(Shutter), DeviceCategory.UvDetector);
            }
        }

        private void StandbyParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            // Makes "any channel used" the standby default, so a detector with no channels in the
            // method starts unselected.
            base.StandbyParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
        }

        private void ShutdownParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            base.ShutdownParentNode.UpdateDefaultSelected(m_IsAnyChannelUsed);
        }

        private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
        {
            // Reads the base method through PlugIn, not through the event args.
            m_IsAnyChannelUsed = PlugIn.BaseMethod.IsAnyChannelUsed(m_Channels);
        }

        /// <summary>
        /// A channel is a structure symbol that has a Wavelength child.
        /// </summary>
        private bool IsChannel(ISymbol symbol)
        {
            // Matches a structure symbol that has a Wavelength child. A command symbol with the
            // same child would not match here.
            return symbol.Type == SymbolType.Struct && symbol.Child(SymbolName.Wavelength) != null;
        }

        private bool Is3DChannel(ISymbol symbol)
        {
            // Matches a command symbol that has a BunchWidth child. This is the second kind of
            // symbol accepted into m_Channels.
            return symbol.Type == SymbolType.Command && symbol.Child(SymbolName.BunchWidth) != null;
        }
    }
}
