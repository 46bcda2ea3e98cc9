/*
 * Builds the pump flow ramp-down part of a shutdown or standby method, and which of the two it
 * builds depends only on whether a custom gradient node is passed. With a gradient node, a
 * FlowRampDownTask driven by that gradient is added and no settings are created. Without one
 * (standby), a "FinalFlow" parameter node is created under the parent node and the task ramps
 * towards that parameter instead. In standby, once the plug-in ends initialisation, each
 * registered UV detector node is also tied to that parameter through a PumpFinalFlowConstraint.
 * The constructor must create settings before tasks, because the standby task needs
 * FinalFlowSettings.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class PumpRampDownFlowComponent : ShutdownComponentBase
    {
        private ISymbol DeviceSymbol { get; set;}
        private ISmartXSettingsNode ParentNode { get; set; }
        /// <summary>
        /// Flow symbol of the pump. In standby its data type range sets the default final flow.
        /// </summary>
        private INumericProperty Flow { get; set; }
        private ISmartXCustomGradientNode CustomGradientNode { get; set; }

        public PumpRampDownFlowComponent(
                ISmartX smartX,
                ISymbol deviceSymbol,
                ISmartXSettingsNode parentNode,
                ISmartXCustomGradientNode customGradientNode)
                : base(smartX)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            DeviceSymbol = deviceSymbol;
            ParentNode = parentNode;
            CustomGradientNode = customGradientNode;
            // This is a direct cast, so a non-null flow symbol that is not an INumericProperty
            // throws InvalidCastException here.
            Flow = (INumericProperty)DeviceHelper.GenericPump.GetFlowSymbol(DeviceSymbol);

            // CreateTasks in standby adds its task only when FinalFlowSettings is set, which
            // CreateSettings does, so swapping these two calls would drop the standby task.
            this.CreateSettings();
            this.CreateTasks();
        }

        /// <summary>
        /// Stays null when a custom gradient node was given, because only standby creates it.
        /// </summary>
        public ISmartXParameterNode FinalFlowSettings { get; private set; }

        const double StandbyFinalFlowFraction = 0.01;

        private bool IsStandbyComponent
        {
            // A null gradient node is what marks this instance as the standby variant.
            get { return (this.CustomGradientNode == null); }
        }

        private void CreateSettings()
        {
            if (this.IsStandbyComponent)
            {
                this.CreateStandbySettings();
                // Detector constraints are attached when the plug-in raises OnEndInitialize, not
                // during construction.
                this.SmartX.PlugIn.OnEndInitialize += new EventHandler(OnPlugInEndInitialize);
            }
        }

        private void CreateStandbySettings()
        {
            // Default is 1% of the flow range maximum; for example, a maximum of 5.0 gives 0.05
            // before clipping.
            var defaultFinalFlow = this.Flow.DataType.Range.Maximum * StandbyFinalFlowFraction;
            var settingsId = new SettingsID(this.DeviceSymbol, "FinalFlow");
            // Clipping keeps the default valid when 1% of the maximum falls below the range
            // minimum.
            defaultFinalFlow = DDK.V2.Symbols.TypeHelper.TypeHelper.ClipValueToRange(this.Flow.DataType, defaultFinalFlow);
            this.FinalFlowSettings = this.Settings.CreateParameterNode(
                settingsId, 
                Resources.StandbySettingsFinalFlow,
                this.Flow.ValueType, 
                defaultFinalFlow);
            this.FinalFlowSettings.HelpText = Resources.StandbySettingsFinalFlowHelpText;
            this.FinalFlowSettings.IsAdvancedSetting = false;

            this.ParentNode.Children.Add(this.FinalFlowSettings);
        }

        private void OnPlugInEndInitialize(object sender, EventArgs e)
        {
            //the pumps will only show the shutdown settings to avoid needing both
            //however, the ramp down should consider the same limit regardless of
            //the only setting shown
            //therefore, we must use the detectors node, not the pumps node.

            foreach (ISmartXDeviceNode detectorNode in this.SmartX.Settings.GetRegisteredDeviceNodes(DeviceCategory.UvDetector))
            {
                if (this.FinalFlowSettings != null)
                {
                    // One constraint is created per detector node and is not kept in a field of
                    // this component.
                    new PumpFinalFlowConstraint(detectorNode, this.FinalFlowSettings);
                }
            }
        }

        private void CreateTasks()
        {
            if (this.IsStandbyComponent == false)
            {
                this.Tasks.Add(
                    new FlowRampDownTask(this.DeviceSymbol, this.Flow, () => this.ParentNode.CanCreateSteps, this.CustomGradientNode),
                    DeviceCategory.Pump);
            }
            else
            {
                if (this.FinalFlowSettings != null)
                {
                    this.Tasks.Add(
                        new FlowRampDownTask(this.DeviceSymbol, this.Flow, () => this.ParentNode.CanCreateSteps, this.FinalFlowSettings),
                        DeviceCategory.Pump);
                }
            }
        }
    }
}
