namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using System;
    using System.Collections.Generic;

    using MasterSHSControlLib;

    /// <summary>
    /// Demo mode implementation of <see cref="Inject" />
    /// </summary>
    internal class DemoInject : Inject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoInject" /> class.
        /// </summary>
        internal DemoInject()
        {
            this.EnableVent = new BooleanParameterWrapper();
            this.MHIInjectionNo = new DoubleParameterWrapper();
            // Puncture choices are keyed 0 (Single) and 1 (Multiple).
            this.Puncture = new ChoiceParameterWrapper(new Dictionary<int, string>
            {
                { 0, "Single" },
                { 1, "Multiple" }
            });
            // DemoCycle takes this same object as its own RepetitionType, so both see the same
            // selection.
            this.RepetitionType = new ChoiceParameterWrapper(typeof(InjectionModeConst));
            this.Time = new DoubleParameterWrapper();
            // Defaults are applied at construction, so a new inject already has Time 0.1 and
            // MHIInjectionNo 1.
            this.ApplyDefaultValues();
        }

        /// <inheritdoc />
        public BooleanParameter EnableVent { get; private set; }

        /// <inheritdoc />
        public DoubleParameter MHIInjectionNo { get; private set; }

        /// <inheritdoc />
        public ChoiceParameter Puncture { get; private set; }

        /// <inheritdoc />
        public ChoiceParameter RepetitionType { get; private set; }

        /// <inheritdoc />
        public DoubleParameter Time { get; private set; }

        /// <summary>
        /// Apply default values to the demo inject
        /// </summary>
        internal void ApplyDefaultValues()
        {
            this.Time.Value = 0.1;
            // The count is stored as 1.0 because the parameter is a DoubleParameter.
            this.MHIInjectionNo.Value = 1;
        }
    }
}
