namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using System.Collections.Generic;

    using MasterSHSControlLib;

    /// <summary>
    /// Demo mode implementation of <see cref="Loop" />
    /// </summary>
    internal class DemoLoop : Loop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoLoop" /> class.
        /// </summary>
        internal DemoLoop()
        {
            this.EquilibrationTime = new DoubleParameterWrapper();
            // Fill mode choices are keyed 0 to 2. The capacity of 3 matches the number of entries.
            this.FillMode = new ChoiceParameterWrapper(new Dictionary<int, string>(3)
            {
                { 0, "Standard" },
                { 1, "Pressure" },
                { 2, "Custom" }
            });
            this.FillTime = new DoubleParameterWrapper();
            this.Pressure = new DoubleParameterWrapper();
            this.Rate = new DoubleParameterWrapper();
            // A new loop already holds its defaults, for example Rate 0.1 and FillTime 0.2.
            this.ApplyDefaultValues();
        }

        /// <inheritdoc />
        public DoubleParameter EquilibrationTime { get; private set; }

        /// <inheritdoc />
        public ChoiceParameter FillMode { get; private set; }

        /// <inheritdoc />
        public DoubleParameter FillTime { get; private set; }

        /// <inheritdoc />
        public DoubleParameter Pressure { get; private set; }

        /// <inheritdoc />
        public DoubleParameter Rate { get; private set; }

        /// <summary>
        /// Apply default values to the demo loop
        /// </summary>
        internal void ApplyDefaultValues()
        {
            // Only Rate and FillTime get defaults. EquilibrationTime, Pressure and FillMode keep
            // what a new wrapper holds.
            this.Rate.Value = 0.1;
            this.FillTime.Value = 0.2;
        }
    }
}
