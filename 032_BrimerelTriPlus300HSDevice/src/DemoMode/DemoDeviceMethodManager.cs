namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;

    /// <summary>
    /// Definition of the DemoMode device methods
    /// </summary>
    internal class DemoDeviceMethodManager : DeviceMethodManager
    {
        /// <summary>
        /// The cycle
        /// </summary>
        private readonly DemoCycle m_DemoCycle;

        /// <summary>
        /// The carrier control
        /// </summary>
        private readonly DemoCarrierControl m_DemoCarrierControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoDeviceMethodManager"/> class.
        /// </summary>
        public DemoDeviceMethodManager()
        {
            // The fields keep the concrete demo types so ApplyDefaultValues and Update can reach
            // their internal members without casting. The public properties expose the same two
            // objects.
            this.m_DemoCycle = new DemoCycle();
            this.m_DemoCarrierControl = new DemoCarrierControl();
            this.MethodSequenceActions = new DemoMethodSequenceActions();
        }

        /// <inheritdoc />
        public CarrierControl CarrierControl => this.m_DemoCarrierControl;

        /// <inheritdoc />
        public Cycle Cycle => this.m_DemoCycle;

        /// <inheritdoc />
        public MethodSequenceActions MethodSequenceActions { get; private set; }

        /// <summary>
        /// Apply default values to the demo mode method manager
        /// </summary>
        internal void ApplyDefaultValues()
        {
            // MethodSequenceActions is not reset here. Only the cycle and carrier values return to
            // their defaults.
            this.m_DemoCycle.ApplyDefaultValues();
            this.m_DemoCarrierControl.ApplyDefaultValues();
        }

        /// <summary>
        /// Update the demo mode device method with new manager
        /// </summary>
        /// <param name="deviceMethodManager">The new device method manager</param>
        public void Update(DeviceMethodManager deviceMethodManager)
        {
            // A null manager leaves all three members as they were.
            if (deviceMethodManager != null)
            {
                this.m_DemoCycle.Update(deviceMethodManager.Cycle);
                this.m_DemoCarrierControl.Update(deviceMethodManager.CarrierControl);
                // The cycle and carrier control stay the same demo instances and take over the
                // source's members. The sequence actions object is replaced by the source's own
                // object.
                this.MethodSequenceActions = deviceMethodManager.MethodSequenceActions;
            }
        }
    }
}
