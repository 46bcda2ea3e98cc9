/*
 * Adds an optional sampler purge step to a single shutdown or standby method, but only for devices
 * that SamplerPurgeTask.CanUseTask accepts. For such a device it puts a selectable category under
 * the parent node, holding a purge-duration parameter limited to 0 to 1000 minutes with a default
 * of 1. It also adds a SamplerPurgeTask that reads that parameter. Everything runs from the
 * constructor, and if the device is rejected no node or task is added.
 */
using System;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;


namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    class SamplerPurgeComponent : ShutdownComponentBase
    {
        /// <summary>
        /// Initial purge duration shown in the parameter node, in minutes.
        /// </summary>
        private const double DefaultPurgeDurationMinutes = 1.0;

        private ISymbol DeviceSymbol{ get; set; }
        private ISmartXSettingsNode ParentNode { get; set;}

        /// <summary>
        /// Holds only the starting value; later edits live in PurgeDurationSetting.
        /// </summary>
        private double PurgeDurationMinutes { get; set; }
        private ISmartXParameterNode PurgeDurationSetting { get; set; }

        public SamplerPurgeComponent(ISmartX smartX, 
                                     ISymbol deviceSymbol, 
                                     ISmartXSettingsNode parentNode)
                        : base(smartX)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            this.DeviceSymbol = deviceSymbol;
            this.ParentNode = parentNode; 
            this.PurgeDurationMinutes = DefaultPurgeDurationMinutes;

            this.CreateComponents();
        }

        public void CreateComponents()
        {
            if (SamplerPurgeTask.CanUseTask(this.DeviceSymbol))
            {
                // Settings first, because the task is constructed with PurgeDurationSetting and
                // would receive null otherwise.
                this.CreateSettings();
                this.CreateTasks();
            }
        }

        private void CreateSettings()
        {
            // The category's settings ID is derived from the device symbol plus
            // "PurgeSamplerCategory".
            ISmartXCategoryNode category = this.Settings.CreateCategoryNode(new SettingsID(this.DeviceSymbol, "PurgeSamplerCategory"), 
                                                                            Resources.ShutdownSamplerPurgeDisplayName);
            category.HelpText = Resources.ShutdownSamplerPurgeHelpText;
            category.IsAdvancedSetting = false;
            category.SetSelectable(true);
            this.ParentNode.Children.Add(category);

            // Duration is limited to 0 to 1000, so a zero-minute purge can be entered.
            IRange<double> purgeDurationRange = Settings.CreateRange(0d, 1000d);
            // The numeric type combines the range above with the unit "min".
            ITypeNumeric purgeDurationType = Settings.CreateNumericType(purgeDurationRange, 
                                                                        3, "min", null);
            this.PurgeDurationSetting = this.Settings.CreateParameterNode(new SettingsID(this.DeviceSymbol, "PurgeSampler"), 
                                                                          Resources.ShutdownSamplerPurgeDurationDisplayName,
                                                                          purgeDurationType, this.PurgeDurationMinutes);
            category.Children.Add(this.PurgeDurationSetting);
        }

        private void CreateTasks()
        {
            this.Tasks.Add(new SamplerPurgeTask(this.DeviceSymbol, this.PurgeDurationSetting),
                           DeviceCategory.Sampler);
        }
    }
}
