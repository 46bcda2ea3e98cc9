/*
 * Registers a five-minute PrePurge startup stage and, when steps are created, adds a step that
 * sets the given numeric property to 1.0. CanCreateSteps decides whether step creation happens,
 * based on an optional settings node.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Startup task that sets the gas property to 1.0 in the PrePurge stage.
    /// </summary>
    class SwitchOnGasTask : ISmartXTask
    {
        #region Public members
        private INumericProperty Property { get; set; }
        private ISmartXSettingsNode Node { get; set; }

        public SwitchOnGasTask(INumericProperty property, ISmartXSettingsNode node)
        {
            Property = property;
            Node = node;
        }

        public SwitchOnGasTask(INumericProperty property)
        {
            Property = property;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // The stage length is fixed at 5.0 minutes and does not depend on the property.
            args.RegisterStage(SmartStartupStage.PrePurge, MethodTime.FromMinutes(5.0));
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            IStage stage = args.Stage;
            // The step goes into the stage carried by args; PrePurge is not named here.
            args.Method.AddPropertyStep(stage, Property, 1.0);
        }

        public bool CanCreateSteps
        {
            get
            {
                // Without a settings node, as with the single-argument constructor, steps are
                // always created.
                if (Node == null)
                    return true;
                // With a node present, both flags must hold, so a node that is selected but
                // inactive yields false.
                return Node.Selected && Node.Active;
            }
        }
        #endregion
    }
}
