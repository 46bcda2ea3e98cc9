/*
 * Adds one step that sets the given lamp property to 1 in the LampOn stage at time zero. Whether
 * the step is made is decided by a settings node's CanCreateSteps or by a supplied delegate.
 */
using System;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    internal class SwitchOnLampTask : ISmartXTask
    {
        /// <summary>
        /// The node's CanCreateSteps is read on each query rather than at construction, and the
        /// node itself is not null-checked.
        /// </summary>
        public SwitchOnLampTask(INumericProperty property, ISmartXSettingsNode node)
        {
            this.Enabler = () => node.CanCreateSteps;
            this.Property = property;
        }

        public SwitchOnLampTask(INumericProperty property, Func<bool> enabler)
        {
            if (enabler == null) throw new ArgumentNullException("enabler");

            this.Property = property;
            this.Enabler = enabler;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.LampOn, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            args.Method.AddPropertyStep(args.Stage, this.Property, 1D);
        }

        public bool CanCreateSteps
        {
            get { return this.Enabler(); }
        }

        private INumericProperty Property { get; set; }

        private readonly Func<bool> Enabler;
    }
}
