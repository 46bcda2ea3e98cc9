namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;
    using Brimerel.TriPlus300HS.Device.DeviceControl;

    /// <summary>
    /// Demo mode implementation of <see cref="Equilibration" />
    /// </summary>
    internal class DemoEquilibration : Equilibration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoEquilibration" /> class.
        /// </summary>
        internal DemoEquilibration()
        {
            this.EquilibrationTime = new DoubleParameterWrapper();
            // The choice list is built from ShakingFromProtocol. No default is set, so the
            // selection stays at what a new wrapper holds.
            this.Shaking = new ChoiceParameterWrapper(typeof(ShakingFromProtocol));
            this.ApplyDefaultValues();
        }

        /// <inheritdoc />
        public DoubleParameter EquilibrationTime { get; private set; }

        /// <inheritdoc />
        public ChoiceParameter Shaking { get; private set; }

        /// <summary>
        /// Apply default values to the demo equilibration
        /// </summary>
        internal void ApplyDefaultValues()
        {
            // This is the only default for equilibration. It is also applied by the constructor.
            this.EquilibrationTime.Value = 0.5;
        }
    }
}
