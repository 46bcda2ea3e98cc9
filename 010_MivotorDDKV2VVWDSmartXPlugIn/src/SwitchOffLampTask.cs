using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    /// <summary>
    /// This class is used by the Standby and Shutdown modes to provide the logic for switching off the lamp
    /// </summary>
    internal class SwitchOffLampTask : ISmartXTask
    {
        private INumericProperty Property { get; set; }
        private ISmartXSettingsNode Node { get; set; }

        public SwitchOffLampTask(INumericProperty property, ISmartXSettingsNode node)
        {
            Property = property;
            Node = node;
        }

        /// <summary>
        /// With no node, CanCreateSteps is always true. Shutdown uses this constructor.
        /// </summary>
        public SwitchOffLampTask(INumericProperty property)
        {
            Property = property;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // Registers a zero-length stage, so the step is placed at the stage start time.
            args.RegisterStage(SmartShutdownStage.EndSequence, MethodTime.Zero);           
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var stage = args.Stage;
            args.Method.AddPropertyStep(stage, Property, 0.0); // Switch off the lamp
        }

        /// <summary>
        /// A null node means the task always runs. Otherwise the user must have selected the node
        /// and it must be active.
        /// </summary>
        public bool CanCreateSteps => Node == null ? true : Node.Selected && Node.Active;
    }
}
