/*
 * Adds a standby or shutdown step that closes the detector shutter after a delay. It registers an
 * EndSequence stage at time zero. OnCreateSteps first adds a 30-unit Delay command to the stage's
 * first time step, then sets the shutter property to 1.0.
 */
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    internal class UseShutterTask : ISmartXTask
    {
        private INumericProperty Property { get; set; }
        private ISmartXSettingsNode Node { get; set; }

        public UseShutterTask(INumericProperty property, ISmartXSettingsNode node)
        {
            Property = property;
            Node = node;
        }

        public UseShutterTask(INumericProperty property)
        {
            Property = property;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartShutdownStage.EndSequence, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            //Add delay
            AddDelayCommand(args);
            var stage = args.Stage;
            args.Method.AddPropertyStep(stage, Property, 1.0);   // Close the shutter
        }

        private void AddDelayCommand(SmartXCreateStepsArgs args)
        {
            var commandDelay = args.Method.SymbolTable.Child(SymbolName.Delay) as ICommand;
            double delay = 30.0;

            // InvariantCulture keeps "30" independent of the user's number format. The delay goes
            // into TimeSteps[0], so it is placed ahead of the shutter step that follows.
            args.Method.AddCommandStep(args.Stage.TimeSteps[0], commandDelay, delay.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A task built without a settings node always creates steps. One bound to a node creates
        /// steps only while that node is both selected and active.
        /// </summary>
        public bool CanCreateSteps => Node == null ? true : Node.Selected && Node.Active;
    }
}
