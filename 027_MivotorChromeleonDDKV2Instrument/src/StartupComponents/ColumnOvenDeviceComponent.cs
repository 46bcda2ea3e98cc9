/*
 * Builds the startup tasks and settings nodes for a column compartment device from its symbol
 * tree. The constructor looks up the device's Temperature struct and keeps the given settings
 * node, then CreateComponents runs five steps in a fixed order, each adding tasks to the inherited
 * Tasks collection under the ColumnCompartment category. The valve and active-column steps also
 * add property nodes under the device settings node. Iterator helpers filter the symbol tree for
 * the two named valves, for channels at or above an audit level, and for child devices that carry
 * both an active-column and a system-pressure symbol.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// The <see cref="ComponentCollection"/> used to build the startup components for a Column Oven device in
    /// the Instrument Method Editor.
    /// </summary>
    public class ColumnOvenDeviceComponent : StartupDeviceBase
    {
        private const DeviceCategory Category = DeviceCategory.ColumnCompartment;
        /// <summary>
        /// GetChannels keeps a channel only when its AuditLevel, cast to int, is at least this
        /// value; for example -32 is kept and -33 is skipped.
        /// </summary>
        private const int MinimumChannelAuditLevel = -32;
        private ISymbol DeviceSymbol { get; set; }
        private IStruct TemperatureSymbol { get; set; }

        private ISmartXSettingsNode DeviceNode
        {
            get;
            set;
        }

        public ColumnOvenDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode)
            : base(startup)
        {
            DeviceSymbol = deviceSymbol;
            // A null deviceSymbol throws here; if the Temperature child is missing or is not an
            // IStruct, the `as` cast leaves TemperatureSymbol null and that null is passed on to
            // TemperatureControlSettings.
            TemperatureSymbol = DeviceSymbol.Child(SymbolName.Temperature) as IStruct;
            // The node passed in as the parent is the node that valve and active-column settings
            // nodes are later added under.
            DeviceNode = parentSettingsNode;
        }

        /// <summary>
        /// Creates all of the <see cref="ComponentCollection"/> instances and adds them to the <see cref="ComponentCollection"/>.
        /// </summary>
        public override void CreateComponents()
        {
            // Tasks and child nodes are added in this call order, so valve nodes come before the
            // active-column category in DeviceNode.Children.
            CreateGeneralComponents();
            CreateTemperatureComponents();
            CreateValveComponents();
            CreateChannelComponents();
            CreateColumnComponents();
        }

        private void CreateGeneralComponents()
        {
            // The wake-up task is added only when CanUseTask accepts the device symbol, and it is
            // registered for the wake-up, system-start and recondition scopes combined as flags.
            if (DeviceWakeUpTask.CanUseTask(DeviceSymbol))
            {
                this.Tasks.Add(new DeviceWakeUpTask(DeviceSymbol, DeviceNode), Category, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);
            }
        }

        private void CreateTemperatureComponents()
        {
            TemperatureControlSettings tempControlComponent = new TemperatureControlSettings(this.SmartX, DeviceNode, DeviceSymbol, TemperatureSymbol);
            // The temperature-control setting is marked as not advanced and given its own help
            // text before the task wraps it.
            tempControlComponent.TempCtrl.IsAdvancedSetting = false;
            tempControlComponent.TempCtrl.HelpText=Resources.StartupSettingOvenTempControlHelpText;
            this.Tasks.Add(new OvenTemperatureControlTask(tempControlComponent, DeviceSymbol), DeviceCategory.ColumnCompartment, StartupScope.StartupAlways);

            // The post-column cooler is optional: its settings and task are built only when the
            // device has a Cooler_Temperature child.
            ISymbol children = DeviceSymbol.Child(SymbolName.TemperaturePostColumnCooler);
            if (children != null)
            {
                // Each lookup uses `as`, so a missing or non-numeric child reaches its
                // NumericPropertyDescription as null.
                INumericProperty tempCtrl      = DeviceSymbol.Child(SymbolName.TempCtrlPostColumnCooler) as INumericProperty;
                INumericProperty nominal       = children.Child("Nominal") as INumericProperty;
                INumericProperty lowerLimit    = children.Child("LowerLimit") as INumericProperty;
                INumericProperty upperLimit    = children.Child("UpperLimit") as INumericProperty;
                INumericProperty readyTempDelta= DeviceSymbol.Child(SymbolName.ReadyTempDeltaPostColumnCooler) as INumericProperty;

                TemperatureControlDescription postColumnTempDescription = new TemperatureControlDescription
                {
                    TempCtrl = new NumericPropertyDescription(tempCtrl, Resources.StartupSettingCoolerTempCtrl),
                    Nominal = new NumericPropertyDescription(nominal, Resources.StartupSettingNominalTemp),
                    LowerLimit = new NumericPropertyDescription(lowerLimit, Resources.StartupSettingTempLowerLimit),
                    UpperLimit = new NumericPropertyDescription(upperLimit, Resources.StartupSettingTempUpperLimit),
                    ReadyTempDelta = new NumericPropertyDescription(readyTempDelta, Resources.StartupSettingReadyTempDelta),
                };

                TemperatureControlSettings postColumnTempControlComponent = new TemperatureControlSettings(this.SmartX, DeviceNode, postColumnTempDescription);
                postColumnTempControlComponent.TempCtrl.IsAdvancedSetting = false;
                postColumnTempControlComponent.TempCtrl.HelpText = Resources.StartupSettingPCCTempControlHelpText;
                // Unlike the oven task, the cooler task is a generic TemperatureControlTask named
                // after the SetTemperature stage.
                this.Tasks.Add(new TemperatureControlTask(postColumnTempControlComponent, SmartStartupStage.SetTemperature.ToString()), DeviceCategory.ColumnCompartment, StartupScope.StartupAlways);
            }
        }

        private void CreateValveComponents()
        {
            foreach (IProperty valve in GetValves())
            {
                // Each valve found gets a property node labelled with the valve's own name and a
                // task that runs in the PrePurge stage.
                ISmartXPropertyNode settingsNode = Settings.CreatePropertyNode(valve, valve.Name, null);
                DeviceNode.Children.Add(settingsNode);

                this.Tasks.Add(new SimplePropertyTask(settingsNode, SmartStartupStage.PrePurge.ToString()), DeviceCategory.ColumnCompartment, StartupScope.StartupAlways);
            }
        }

        private void CreateChannelComponents()
        {
            foreach (ISymbol channel in GetChannels())
            {
                // Channel acquisition tasks are added without a startup scope argument, unlike the
                // temperature and valve tasks.
                this.Tasks.Add(new AcquisitionTask(DeviceNode, channel), DeviceCategory.ColumnCompartment);
            }
        }

        private void CreateColumnComponents()
        {
            // Copying into a list runs the GetColumns iterator once, lets the count be checked,
            // and reuses the result for the loop.
            List<ISymbol> columns = new List<ISymbol>(GetColumns());
            if (columns.Count > 0)
            {
                // The category node is created only when at least one column exists; its ID
                // combines the device symbol with a fixed key.
                ISmartXCategoryNode activeColumnCategoryNode = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "ActiveColumnCategory"), Resources.StartupSettingActiveColumn);

                activeColumnCategoryNode.HelpText = Resources.StartupSettingsActiveColumnHelpText;
                DeviceNode.Children.Add(activeColumnCategoryNode);
                foreach (ISymbol column in columns)
                {
                    IProperty activeColumn = column.Child("ActiveColumn") as IProperty;
                    ISmartXPropertyNode activeColumnSettingsNode = Settings.CreatePropertyNode(activeColumn, column.Name, null);
                    // These values are what the ActiveColumn property receives when the node is
                    // unchecked or checked.
                    activeColumnSettingsNode.UncheckedValue = 0.0;
                    activeColumnSettingsNode.CheckedValue = 1.0;
                    activeColumnCategoryNode.Children.Add(activeColumnSettingsNode);
                    this.Tasks.Add(new SimplePropertyTask(activeColumnSettingsNode, SmartStartupStage.PrePurge.ToString()), DeviceCategory.ColumnCompartment);
                }
            }
        }

        private IEnumerable<IProperty> GetValves()
        {
            // ValveLeft is yielded before ValveRight, so zero, one or two valves come out in that
            // order.
            IProperty valve = DeviceSymbol.Child(SymbolName.ValveLeft) as IProperty;
            if (valve != null)
                yield return valve;

            valve = DeviceSymbol.Child(SymbolName.ValveRight) as IProperty;
            if (valve != null)
                yield return valve;
        }

        private IEnumerable<ISymbol> GetChannels()
        {
            // The filter is applied lazily while the caller enumerates.
            foreach (ISymbol channel in DeviceSymbol.ChildrenOfType(SymbolType.Channel))
            {
                if ((int)channel.AuditLevel >= MinimumChannelAuditLevel)
                    yield return channel;
            }
        }

        private IEnumerable<ISymbol> GetColumns()
        {
            foreach (ISymbol group in DeviceSymbol.Children)
            {
                // Only child symbols that are IDevice are checked, and a group counts as a column
                // only if both its ActiveColumn and SystemPressure children exist.
                if (group is IDevice)
                {
                    ISymbol activeColumn = group.Child("ActiveColumn");
                    ISymbol pressure = group.Child(SymbolName.SystemPressure);

                    if ((activeColumn != null) && (pressure != null))
                        yield return group;
                }
            }
        }
    
        /// <summary>
        /// Names of child symbols that the methods above look up on the device symbol.
        /// </summary>
        internal static class SymbolName
        {
            public const string Temperature = "Temperature";
            public const string ActiveColumn = "ActiveColumn";
            public const string SystemPressure = "SystemPressure";
            public const string ValveLeft = "ValveLeft";
            public const string ValveRight = "ValveRight";
            public const string TemperaturePostColumnCooler = "Cooler_Temperature";
            public const string TempCtrlPostColumnCooler = "Cooler_TempCtrl";
            public const string EqTimePostColumnCooler = "Cooler_EquilibrationTime";
            public const string ReadyTempDeltaPostColumnCooler = "Cooler_ReadyTempDelta";
        }

    
    }
}
