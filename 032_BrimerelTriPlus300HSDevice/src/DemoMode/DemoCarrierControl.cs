/*
 * Keeps the carrier gas, column, flow and pressure settings of CarrierControl as in-memory
 * parameter wrappers and rate tables, with no device behind them. The constructor only creates the
 * wrappers. ApplyDefaultValues, reached through DemoDeviceMethodManager.ApplyDefaultValues, then
 * writes fixed starting values, so until it runs each value is whatever its wrapper starts with.
 * Update, reached through DemoDeviceMethodManager.Update, swaps in the parameter objects of
 * another CarrierControl. Choice parameters are built from an enum type and hold that enum's
 * member cast to int.
 */
namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;

    using Brimerel.TriPlus300HS.Configuration;
    using Brimerel.TriPlus300HS.Device.DeviceControl;

    /// <summary>
    /// Demo mode implementation of <see cref="CarrierControl" />
    /// </summary>
    internal class DemoCarrierControl : CarrierControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoCarrierControl" /> class.
        /// </summary>
        public DemoCarrierControl()
        {
            // Each choice wrapper is given the enum type whose members, cast to int,
            // ApplyDefaultValues later stores in it; ControlMode and GCFlowMode both use
            // ShsFlowMode.
            this.CarrierGasType = new ChoiceParameterWrapper(typeof(GasType));
            this.ColumnOutput = new ChoiceParameterWrapper(typeof(ColumnOutputType));
            this.ColumnType = new ChoiceParameterWrapper(typeof(ColumnType));
            this.ControlMode = new ChoiceParameterWrapper(typeof(ShsFlowMode));
            this.Diameter = new DoubleParameterWrapper();
            this.FilmThickness = new DoubleParameterWrapper();
            this.Flow = new DoubleParameterWrapper();
            this.FlowControl = new BooleanParameterWrapper();
            // ApplyDefaultValues writes no values into the three rate tables, so their contents
            // come from DemoRateTable itself and from the single entry set at the end of this
            // constructor.
            this.FlowRateTable = new DemoRateTable();
            this.FlowTime = new DoubleParameterWrapper();
            this.GCFlow = new DoubleParameterWrapper();
            this.GCFlowMode = new ChoiceParameterWrapper(typeof(ShsFlowMode));
            this.GCPressure = new DoubleParameterWrapper();
            this.InjectionFlow = new DoubleParameterWrapper();
            this.Length = new DoubleParameterWrapper();
            this.MaxPressure = new DoubleParameterWrapper();
            this.OvenTempRateTable = new DemoRateTable();
            this.OvenTotalTime = new DoubleParameterWrapper();
            this.PressFlowControl = new BooleanParameterWrapper();
            this.PressRateTable = new DemoRateTable();
            // Sets the first entry of the pressure rate table to 1; it has to come after
            // PressRateTable is assigned, and it is the only rate-table entry this class writes.
            this.PressRateTable.Value[0] = 1;
        }

        /// <inheritdoc />
        public ChoiceParameter CarrierGasType { get; set; }

        /// <inheritdoc />
        public ChoiceParameter ColumnOutput { get; set; }

        /// <inheritdoc />
        public ChoiceParameter ColumnType { get; set; }

        /// <inheritdoc />
        public ChoiceParameter ControlMode { get; set; }

        /// <inheritdoc />
        public DoubleParameter Diameter { get; set; }

        /// <inheritdoc />
        public DoubleParameter FilmThickness { get; set; }

        /// <inheritdoc />
        public DoubleParameter Flow { get; set; }

        /// <inheritdoc />
        public BooleanParameter FlowControl { get; set; }

        /// <inheritdoc />
        public RateTable FlowRateTable { get; set; }

        /// <inheritdoc />
        public DoubleParameter FlowTime { get; set; }

        /// <inheritdoc />
        public DoubleParameter GCFlow { get; set; }

        /// <inheritdoc />
        public ChoiceParameter GCFlowMode { get; set; }

        /// <inheritdoc />
        public DoubleParameter GCPressure { get; set; }

        /// <inheritdoc />
        public DoubleParameter InjectionFlow { get; set; }

        /// <inheritdoc />
        public DoubleParameter Length { get; set; }

        /// <inheritdoc />
        public DoubleParameter MaxPressure { get; set; }

        /// <inheritdoc />
        public RateTable OvenTempRateTable { get; set; }

        /// <inheritdoc />
        public DoubleParameter OvenTotalTime { get; set; }

        /// <inheritdoc />
        public BooleanParameter PressFlowControl { get; set; }

        /// <inheritdoc />
        public RateTable PressRateTable { get; set; }

        /// <summary>
        /// Apply default values to the demo carrier control
        /// </summary>
        internal void ApplyDefaultValues()
        {
            // Choice values are stored as the int of an enum member, matching the enum type each
            // wrapper was built from in the constructor.
            this.CarrierGasType.Value = (int)GasType.Helium;
            this.ColumnOutput.Value = (int)ColumnOutputType.SplitSplitless;
            // The global-qualified name is needed because inside this class ColumnType resolves to
            // the property of that name, not to the enum in the Configuration namespace.
            this.ColumnType.Value = (int)global::Brimerel.TriPlus300HS.Configuration.ColumnType.Capillary;
            this.ControlMode.Value = (int)ShsFlowMode.Linear;
            this.Diameter.Value = 0.1;
            this.FilmThickness.Value = 1;
            this.Flow.Value = 10;
            // FlowControl starts off, while PressFlowControl starts on.
            this.FlowControl.Value = false;
            this.FlowTime.Value = 1;
            this.GCFlow.Value = 10;
            this.GCFlowMode.Value = (int)ShsFlowMode.Linear;
            this.GCPressure.Value = 1;
            this.InjectionFlow.Value = 10;
            this.Length.Value = 5;
            this.MaxPressure.Value = 10;
            this.OvenTotalTime.Value = 1;
            this.PressFlowControl.Value = true;
        }

        /// <summary>
        /// Update the demo carrier control with new control
        /// </summary>
        /// <param name="carrierControl">The new control</param>
        public void Update(CarrierControl carrierControl)
        {
            // A null source leaves every current parameter object in place, so the call then
            // changes nothing.
            if (carrierControl != null)
            {
                // Replaces the parameter objects themselves rather than copying their Value, so
                // the wrappers made in the constructor, including the seeded PressRateTable, are
                // dropped and later writes through this object reach the source's objects.
                this.CarrierGasType = carrierControl.CarrierGasType;
                this.ColumnOutput = carrierControl.ColumnOutput;
                this.ColumnType = carrierControl.ColumnType;
                this.ControlMode = carrierControl.ControlMode;
                this.Diameter = carrierControl.Diameter;
                this.FilmThickness = carrierControl.FilmThickness;
                this.Flow = carrierControl.Flow;
                this.FlowControl = carrierControl.FlowControl;
                // Unlike ApplyDefaultValues, Update also covers the three rate tables.
                this.FlowRateTable = carrierControl.FlowRateTable;
                this.FlowTime = carrierControl.FlowTime;
                this.GCFlow = carrierControl.GCFlow;
                this.GCFlowMode = carrierControl.GCFlowMode;
                this.GCPressure = carrierControl.GCPressure;
                this.InjectionFlow = carrierControl.InjectionFlow;
                this.Length = carrierControl.Length;
                this.MaxPressure = carrierControl.MaxPressure;
                this.OvenTempRateTable = carrierControl.OvenTempRateTable;
                this.OvenTotalTime = carrierControl.OvenTotalTime;
                this.PressFlowControl = carrierControl.PressFlowControl;
                this.PressRateTable = carrierControl.PressRateTable;
            }
        }
    }
}
