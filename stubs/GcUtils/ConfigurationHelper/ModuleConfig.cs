// Stand-in for the maker's GcUtils.ConfigurationHelper module classes: what is installed on a GC, each module with its settings.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GcUtils.Defines;

namespace GcUtils.ConfigurationHelper
{
    public class ModuleConfig
    {
        public string ModuleName { get; set; }
        public bool IsUsed { get; set; }
        public Location Location { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }

        /// <summary>A deep copy (through the module's XML form).</summary>
        public virtual ModuleConfig Clone()
        {
            var serializer = new XmlSerializer(GetType());
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            return (ModuleConfig)serializer.Deserialize(new System.IO.StringReader(writer.ToString()));
        }
    }

    public class DetectorConfig : ModuleConfig
    {
        public DetectorType Type { get; set; }
        public PropertyConfig TemperatureConfig { get; set; }
        public PropertyConfig MakeUpFlowConfig { get; set; }
        public PropertyConfig FuelFlowConfig { get; set; }
        public PropertyConfig UtilFlowConfig { get; set; }
        public GasType[] SupportedMakeUpFlowGasTypes { get; set; }
        public GasType[] SupportedFuelFlowGasTypes { get; set; }
        public GasType[] SupportedUtilFlowGasTypes { get; set; }
        public GasType SelectedMakeUpFlowGasType { get; set; }
        public GasType SelectedFuelFlowGasType { get; set; }
        public GasType SelectedUtilFlowGasType { get; set; }
        public bool HasEpc { get; set; }
        public SignalConfig SignalConfig { get; set; }
    }

    /// <summary>The GDI detector: a detector with a choice of ADC full scale.</summary>
    public class GDIConfig : DetectorConfig
    {
        public AdcFullScale[] SupportedAdcFullScales { get; set; }
        public AdcFullScale SelectedAdcFullScale { get; set; }
    }

    public class InletConfig : ModuleConfig
    {
        public InletType Type { get; set; }
        public PropertyConfig PressureConfig { get; set; }
        public PropertyConfig TemperatureConfig { get; set; }
        public PropertyConfig FlowConfig { get; set; }
        public bool HasCryogenics { get; set; }
        public bool HasEpc { get; set; }
        public GasType UsedGasType { get; set; }
        public GasType[] SupportedGasTypes { get; set; }
    }

    public class ColumnConfig : ModuleConfig
    {
        public PropertyConfig PressureConfig { get; set; }
    }

    public class OvenConfig : ModuleConfig
    {
        public PropertyConfig TemperatureConfig { get; set; }
        public bool HasCryogenics { get; set; }
    }

    public class RelayConfig : ModuleConfig
    {
        public int Index { get; set; }
    }

    /// <summary>An auxiliary heater.</summary>
    public class AuxTemperatureConfig : ModuleConfig
    {
        public PropertyConfig TemperatureConfig { get; set; }
    }

    /// <summary>An auxiliary carrier gas channel, on its line of the module.</summary>
    public class AuxCarrierConfig : ModuleConfig
    {
        public int Line { get; set; }
        public GasType UsedCarrierGas { get; set; }
        public PropertyConfig PressureConfig { get; set; }
        public PropertyConfig PressureProgramRateConfig { get; set; }
    }

    /// <summary>An auxiliary pressure module: up to three carriers, each with the column it feeds.</summary>
    public class AuxModuleConfig : ModuleConfig
    {
        public int Index { get; set; }
        public bool Enhanced { get; set; }
        public AuxCarrierConfig AuxPressure1 { get; set; }
        public AuxCarrierConfig AuxPressure2 { get; set; }
        public AuxCarrierConfig AuxPressure3 { get; set; }
        public ColumnConfig AuxColumn1 { get; set; }
        public ColumnConfig AuxColumn2 { get; set; }
        public ColumnConfig AuxColumn3 { get; set; }
    }
}
