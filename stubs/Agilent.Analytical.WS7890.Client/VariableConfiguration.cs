// Stand-in for the variable (set-up) configuration classes of the GC vendor's instrument client library.
namespace Agilent.Analytical.WS7890.Client
{
    public class VariableConfiguration
    {
        public PressureUnitsEnum PressureUnits { get; set; }
        public ALSVariableInfo ALS { get; set; }
        public GC_InletInfo[] Inlet { get; set; }
        public VariableConfigurationDetector[] Detector { get; set; }
        public GC_ColumnInfo[] Column { get; set; }
        public OvenInfo Oven { get; set; }
        public VariableConfigurationValve[] Valve { get; set; }
    }

    public class ALSVariableInfo
    {
        public ALSInjectorVariableInfo FrontInjector { get; set; }
        public ALSInjectorVariableInfo BackInjector { get; set; }
        public ALSVariableInfoTray Tray { get; set; }
    }

    public class ALSInjectorVariableInfo
    {
        public int SolventMode { get; set; }
        public double SyringeVolume { get; set; }
        public bool SyringeVolumeSpecified { get; set; }
    }

    /// <summary>The tray has no set-up options that the config helper reads.</summary>
    public class ALSVariableInfoTray
    {
    }

    public class GC_InletInfo
    {
        public CryoTypeID CryoType { get; set; }
        public GasID Gas { get; set; }
        public int FlowSensorAutoCal { get; set; }
        public int SeptumPurgeRegulaterAutoCal { get; set; }
    }

    public class VariableConfigurationDetector
    {
        public double LitOffset { get; set; }
        public GasID FuelGas { get; set; }
        public GasID UtilityGas { get; set; }
        public GasID MakeupGas { get; set; }
        public double BeadVoltage { get; set; }
        public bool ElectrometerOnly { get; set; }
    }

    public class GC_ColumnInfo
    {
        public bool Present { get; set; }
        public PneumaticConnectionEnum InletConnection { get; set; }
        public PneumaticConnectionEnum OutletConnection { get; set; }
    }

    public class OvenInfo
    {
        public int Voltage { get; set; }
        public string Type { get; set; }
        public bool SlowFan { get; set; }
        public double MaximumTemperature { get; set; }
    }

    public class VariableConfigurationValve
    {
        public ValveType Type { get; set; }
    }
}
