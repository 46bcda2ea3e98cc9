/*
 * Builds shutdown and standby content for one sampler device. For each of the two methods it adds
 * a shared-device task, a sampler purge component and, when the device symbol has a "Temperature"
 * child, a temperature control component. The constructor only stores the device and both parent
 * nodes through the base class. Nothing is added until the caller invokes CreateComponents.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;


namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class SamplerDeviceComponent : ShutdownStandbyDeviceBase
    {
        private const string SymbolNameTemperature = "Temperature";

        public SamplerDeviceComponent(
                ISmartXPlugIn plugIn,
                ISymbol deviceSymbol,
                ISmartXSettingsNode shutdownParentSettingsNode,
                ISmartXSettingsNode standbyParentSettingsNode)
                : base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode) 
        {
        }

        /// <summary>
        /// Order of the three steps decides the order in which tasks are added to each collection.
        /// </summary>
        public override void CreateComponents()
        {
            CreateSharedDeviceComponents();
            CreateSamplerPurgeComponents();
            CreateTempControlComponents();
        }

        private void CreateSharedDeviceComponents()
        {
            this.Shutdown.Tasks.Add(
                SharedDeviceTask.CreateTaskForShutdown(this.DeviceSymbol, () => this.ShutdownParentNode.CanCreateSteps),
                DeviceCategory.Sampler);

            // The standby task is gated by the standby parent node's CanCreateSteps, read each
            // time the lambda runs.
            this.Standby.Tasks.Add(
                SharedDeviceTask.CreateTaskForShutdown(this.DeviceSymbol, () => this.StandbyParentNode.CanCreateSteps),
                DeviceCategory.Sampler);
        }

        private void CreateSamplerPurgeComponents()
        {
            // Purge components register their settings and tasks from their constructors, so no
            // reference is kept; they add nothing when SamplerPurgeTask.CanUseTask rejects the
            // device.
            new SamplerPurgeComponent(this.Shutdown, this.DeviceSymbol, this.ShutdownParentNode);
            new SamplerPurgeComponent(this.Standby, this.DeviceSymbol, this.StandbyParentNode);
        }

        private void CreateTempControlComponents()
        {
            // TemperatureControlComponent also needs a numeric "TempCtrl" child and a
            // "Temperature" struct, otherwise its constructor throws ArgumentException.
            if (this.DeviceSymbol.Child(SymbolNameTemperature) != null)
            {
                // The last argument is the default selection: false for shutdown here, true for
                // standby below.
                var shutdownNode = new TemperatureControlComponent(
                    this.Shutdown, 
                    this.DeviceSymbol, 
                    this.ShutdownParentNode, 
                    DeviceCategory.Sampler,
                    false);
                // Both nodes reuse the startup sampler temperature help text.
                shutdownNode.TempCtrlNode.HelpText = Resources.StartupSettingSamplerTempControlHelpText;
                var standbyNode = new TemperatureControlComponent(
                    this.Standby,
                    this.DeviceSymbol,
                    this.StandbyParentNode,
                    DeviceCategory.Sampler,
                    true);
                standbyNode.TempCtrlNode.HelpText = Resources.StartupSettingSamplerTempControlHelpText;
            }
        }
    }
}
