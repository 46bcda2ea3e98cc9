namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;

    /// <summary>
    /// Cycle wrapper for demo mode
    /// </summary>
    internal class DemoCycle : Cycle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoCycle" /> class.
        /// </summary>
        public DemoCycle()
        {
            // CycleTime and PiiTime get no value from ApplyDefaultValues and keep whatever a new
            // wrapper starts with.
            this.CycleTime = new DoubleParameterWrapper();
            this.Equilibration = new DemoEquilibration();
            this.Inject = new DemoInject();
            this.Loop = new DemoLoop();
            this.Others = new DemoOthers();
            this.Pressures = new DemoPressures();
            this.Purge = new DemoPurge();
            // Makes the cycle's RepetitionType the same object as the inject's, so it has to come
            // after Inject is assigned; any earlier and it would dereference a null Inject.
            this.RepetitionType = this.Inject.RepetitionType;
            this.Temperatures = new DemoTemperatures();
            this.PiiTime = new DoubleParameterWrapper();
        }

        /// <inheritdoc />
        public DoubleParameter CycleTime { get; set; }

        /// <inheritdoc />
        public Equilibration Equilibration { get; set; }

        /// <inheritdoc />
        public Inject Inject { get; set; }

        /// <inheritdoc />
        public Loop Loop { get; set; }

        /// <inheritdoc />
        public Others Others { get; set; }

        /// <inheritdoc />
        public Pressures Pressures { get; set; }

        /// <inheritdoc />
        public Purge Purge { get; set; }

        /// <inheritdoc />
        public ChoiceParameter RepetitionType { get; set; }

        /// <inheritdoc />
        public BooleanParameter SinglePerforation { get; set; }

        /// <inheritdoc />
        public Temperatures Temperatures { get; set; }

        /// <inheritdoc />
        public DoubleParameter PiiTime { get; set; }

        /// <summary>
        /// Apply default values to the demo mode cycle
        /// </summary>
        internal void ApplyDefaultValues()
        {
            (this.Equilibration as DemoEquilibration).ApplyDefaultValues();
            (this.Inject as DemoInject).ApplyDefaultValues();
            (this.Loop as DemoLoop).ApplyDefaultValues();
            (this.Others as DemoOthers).ApplyDefaultValues();
            (this.Pressures as DemoPressures).ApplyDefaultValues();
            (this.Purge as DemoPurge).ApplyDefaultValues();
            (this.Temperatures as DemoTemperatures).ApplyDefaultValues();
        }

        /// <summary>
        /// Update the demo cycle with new cycle
        /// </summary>
        /// <param name="cycle">The new cycle</param>
        internal void Update(Cycle cycle)
        {
            // Replaces each part and parameter with the source cycle's object instead of copying
            // values; the source must not be null, because its members are read directly.
            this.CycleTime = cycle.CycleTime;
            this.Equilibration = cycle.Equilibration;
            this.Inject = cycle.Inject;
            this.Loop = cycle.Loop;
            this.Others = cycle.Others;
            this.Pressures = cycle.Pressures;
            this.Purge = cycle.Purge;
            // Takes the source's RepetitionType as given, replacing the alias to
            // Inject.RepetitionType that the constructor set up.
            this.RepetitionType = cycle.RepetitionType;
            this.Temperatures = cycle.Temperatures;
            this.PiiTime = cycle.PiiTime;
        }
    }
}
