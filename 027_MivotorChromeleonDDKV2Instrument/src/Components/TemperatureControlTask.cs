/*
 * A SmartX task that writes temperature control settings into the method at the start of one
 * stage. It registers that stage at time zero. When creating steps, it puts every step into the
 * stage's first time step. It adds a mode step set to 1 when temperature control can create steps,
 * followed by one step for each value node that can create steps.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class TemperatureControlTask : ISmartXTask
    {
        private TemperatureControlSettings Settings { get; set; }

        private string StageName { get; set; }

        public TemperatureControlTask(TemperatureControlSettings settings,
                                      String stageName)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            Settings = settings;
            StageName = stageName;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(StageName, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            // Every step of this task goes into the stage's first time step.
            ITimeStep step = args.Stage.TimeSteps[0];
            if (Settings.TempCtrl.CanCreateSteps && Settings.TempCtrlProperty != null)
            {
                // This task writes only the value 1 to the mode property, and only when that
                // property exists.
                var stepMode = args.Method.CreateStep(Settings.TempCtrlProperty) as IPropertyStep;
                (stepMode.SymbolValue as INumericSymbolValue).Value = 1;
                step.SymbolSteps.Add(stepMode);
            }

            foreach (ISmartXPropertyNode valueNode in Settings.GetAllValueNodes())
            {
                if (valueNode.CanCreateSteps)
                {
                    // Each node yields one step on its own Property, carrying the node's current
                    // value.
                    var propertyStep = args.Method.CreateStep(valueNode.Property) as IPropertyStep;
                    (propertyStep.SymbolValue as INumericSymbolValue).Value = valueNode.ValueAsDouble;
                    step.SymbolSteps.Add(propertyStep);
                }
            }
        }

        public bool CanCreateSteps
        {
            get
            {   
                // The task takes part if the mode or any single value node can create steps.
                // OnCreateSteps then adds only the pieces that can.
                if (Settings.TempCtrl.CanCreateSteps)
                {
                    return true;
                }
                return Settings.GetAllValueNodes().Any(node => node.CanCreateSteps);
            }
        }
    }
}
