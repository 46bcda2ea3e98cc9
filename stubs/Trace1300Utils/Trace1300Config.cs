// Stand-in for the maker's Trace1300Utils.Trace1300Config: the TRACE 1300 driver's whole configuration.
using System.Collections.Generic;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;

namespace Trace1300Utils
{
    public class Trace1300Config
    {
        public int ConfigVersion { get; set; }
        public OperationMode OperationMode { get; set; }
        public string IpAddress { get; set; }
        public int TCPPort { get; set; }
        public int TimeoutInSec { get; set; }
        public long FrontTimebaseVector { get; set; }
        public long BackTimebaseVector { get; set; }
        public bool EnableFlexibleDualControl { get; set; }
        public int DualTimeout { get; set; }
        public PhysUnitEnum SelectedPressureUnit { get; set; }
        public List<PhysUnitEnum> SupportPressureUnits { get; set; } = new List<PhysUnitEnum>();
        public CryoGasType UsedCryoType { get; set; }
        public List<CryoGasType> SupportedCryoTypes { get; set; } = new List<CryoGasType>();
        public int PowerlineFrequency { get; set; }
        public List<int> SupportedPowerLineFrequencies { get; set; } = new List<int>();
        public bool HydrogenSensorInstalled { get; set; }
        public bool IsEntryLevelGc { get; set; }
        public bool UseInt64DataInterface { get; set; }
        public bool InitialConfiguration { get; set; }
        public bool EnableLogging { get; set; }
        public bool EnableAutoStart { get; set; }
        public bool LockPanel { get; set; }
        public bool ActivateFirmwareVersionCheck { get; set; }
        public int MajorFirmwareVersion { get; set; }
        public int MinorFirmwareVersion { get; set; }
        public string MainFirmwareVersion { get; set; }
        public int FirmwareBuildNumber { get; set; }
        public string SelectedSimulationFileName { get; set; }
        public TraceOvenConfig OvenConfig { get; set; }
        public ValveOvenConfig ValveOvenConfig { get; set; }
        public SignalSettings SignalSettings { get; set; } = new SignalSettings();
        public List<InletConfig> InstalledInletConfigs { get; set; } = new List<InletConfig>();
        public List<InletConfig> SupportedInletConfigs { get; set; } = new List<InletConfig>();
        public List<DetectorConfig> InstalledDetectorConfigs { get; set; } = new List<DetectorConfig>();
        public List<DetectorConfig> SupportedDetectorConfigs { get; set; } = new List<DetectorConfig>();
        public List<Trace1300AuxTemperatureConfig> InstalledAuxTempConfigs { get; set; } = new List<Trace1300AuxTemperatureConfig>();
        public List<Trace1300AuxTemperatureConfig> SupportedAuxTempConfigs { get; set; } = new List<Trace1300AuxTemperatureConfig>();
        public List<ColumnConfig> InstalledColumnConfigs { get; set; } = new List<ColumnConfig>();
        public List<RelayConfig> InstalledRelayConfigs { get; set; } = new List<RelayConfig>();
        public List<AuxModuleConfig> InstalledAuxModuleConfigs { get; set; } = new List<AuxModuleConfig>();
        public List<DetectorType> SupportedDetectorTypes { get; set; } = new List<DetectorType>();
        public List<InletType> SupportedInletTypes { get; set; } = new List<InletType>();

        /// <summary>A deep copy (through the XML form).</summary>
        public Trace1300Config Clone()
        {
            return ConfigHelper.FromXml(ConfigHelper.ToXml(this));
        }

        public static string GetLocalizedEdgeTriggeredSignal(EdgeSignal signal)
        {
            switch (signal)
            {
                case EdgeSignal.EdgeRising: return "Rising edge";
                case EdgeSignal.EdgeFalling: return "Falling edge";
                default: return "Not used";
            }
        }

        public static string GetLocalizedLevelTriggeredSignal(LevelSignal signal)
        {
            switch (signal)
            {
                case LevelSignal.LevelHigh: return "High level";
                case LevelSignal.LevelLow: return "Low level";
                default: return "Not used";
            }
        }

        /// <summary>The name of an auxiliary heater type on the heater channel <paramref name="index"/>.</summary>
        public static string GetLocalizedAuxTempType(AuxHeater type, int index)
        {
            return type == AuxHeater.Disabled ? "Disabled" : type.ToString().Replace('_', ' ');
        }
    }

    /// <summary>The remote signals: the edges given and expected, the levels of ready and prep run.</summary>
    public class SignalSettings
    {
        public LevelSignal GCReadyOutSignal { get; set; }
        public LevelSignal InhibitReady { get; set; }
        public LevelSignal PrepRunOut { get; set; }
        public EdgeSignal RemoteStartIn { get; set; }
        public EdgeSignal StartRunOut { get; set; }
        public EdgeSignal EndRunOut { get; set; }
    }

    public class Trace1300DetectorConfig : DetectorConfig
    {
        /// <summary>The signal as the 64-bit data interface gives it.</summary>
        public SignalConfig Int64SignalConfig { get; set; }
    }

    public class TraceInletConfig : InletConfig
    {
        public PropertyConfig PressureRateConfig { get; set; }
        public PropertyConfig SurgePressureConfig { get; set; }
        public PropertyConfig InjectionPressureConfig { get; set; }
        public PropertyConfig EvapPressureConfig { get; set; }
        public PropertyConfig TransferPressureConfig { get; set; }
        public bool SupportsBackFlush { get; set; }
        public bool HasGasSamplingValve { get; set; }
        public bool SupportsHeConservation { get; set; }
    }

    public class TraceOvenConfig : OvenConfig
    {
    }

    public class Trace1300AuxTemperatureConfig : AuxTemperatureConfig
    {
        public AuxHeater AuxHeaterType { get; set; }
        public int Index { get; set; }
    }

    public enum ValveType { SwitchingValve, SamplingValve }

    public class Trace1300ValveConfig : RelayConfig
    {
        public ValveType ValveType { get; set; }
    }

    /// <summary>The valve oven: its heaters, relays and valves.</summary>
    public class ValveOvenConfig : ModuleConfig
    {
        public List<Trace1300AuxTemperatureConfig> InstalledAuxTempConfigs { get; set; } = new List<Trace1300AuxTemperatureConfig>();
        public List<Trace1300AuxTemperatureConfig> SupportedAuxTempConfigs { get; set; } = new List<Trace1300AuxTemperatureConfig>();
        public List<RelayConfig> InstalledRelayConfigs { get; set; } = new List<RelayConfig>();
        public List<Trace1300ValveConfig> InstalledValveConfigs { get; set; } = new List<Trace1300ValveConfig>();
    }
}
