// Stand-in for the fixed (hardware) configuration classes of the GC vendor's instrument client library.
namespace Agilent.Analytical.WS7890.Client
{
    /// <summary>The instrument description: what is built in (Fixed) and how it is set up (Variable).</summary>
    public class GC_Configuration
    {
        public GC_ConfigurationFixed Fixed { get; set; }
        public VariableConfiguration Variable { get; set; }
    }

    public class GC_ConfigurationFixed
    {
        public ALSInfo ALS { get; set; }
        public GC_ConfigurationFixedInlet[] Inlet { get; set; }
        public GC_ConfigurationFixedDetector[] Detector { get; set; }
        public PoP_DeviceInfo[] APC { get; set; }
        public GC_ConfigurationFixedPCM[] PCM { get; set; }
        public GC_ConfigurationFixedValve[] Valve { get; set; }
        public CryoTypeID CryoType { get; set; }
    }

    /// <summary>An addressed module; read by reflection into a Standard2FixedConfig section.</summary>
    public class PoP_DeviceInfo
    {
        public string ManufacturingID { get; set; }
        public int Address { get; set; }
        public DeviceTypeID TypeID { get; set; }
        public uint FWRevCode { get; set; }
        public bool ConfiguredForGC { get; set; }
    }

    public class GC_ConfigurationFixedInlet : PoP_DeviceInfo
    {
        public HeaterFixedInfo Heater { get; set; }
        public bool CryoPresent { get; set; }
    }

    /// <summary>Two signals and two heaters per detector location.</summary>
    public class GC_ConfigurationFixedDetector
    {
        public PoP_DeviceInfo[] Signal { get; set; }
        public PoP_DeviceInfo EPC { get; set; }
        public HeaterFixedInfo[] Heater { get; set; }
    }

    /// <summary>A pressure control module: addressed itself, with its EPC.</summary>
    public class GC_ConfigurationFixedPCM : PoP_DeviceInfo
    {
        public PoP_DeviceInfo EPC { get; set; }
    }

    public class GC_ConfigurationFixedValve
    {
        public bool ConfiguredForGC { get; set; }
    }

    public class HeaterFixedInfo
    {
        public bool ConfiguredForGC { get; set; }
        public int Position { get; set; }
        public double Power { get; set; }
        public bool CryoValveSpecified { get; set; }
        public int CryoValve { get; set; }
    }

    /// <summary>The automatic liquid sampler: injectors, controller and tray.</summary>
    public class ALSInfo
    {
        public ALSInjectorInfo FrontInjector { get; set; }
        public ALSInjectorInfo BackInjector { get; set; }
        public ALSControllerInfo Controller { get; set; }
        public ALSTrayInfo Tray { get; set; }
    }

    /// <summary>A sampler module; read by reflection into a StandardFixedConfig section.</summary>
    public class ALSControllerInfo
    {
        public string ManufacturingID { get; set; }
        public string Model { get; set; }
        public string FirmwareRev { get; set; }
        public bool Present { get; set; }
    }

    public class ALSInjectorInfo : ALSControllerInfo
    {
        public bool Mounted { get; set; }
        public bool Aligned { get; set; }
        public bool DoorClosed { get; set; }
        public bool CompatibleWithTray { get; set; }
        public int TurretMaxSamples { get; set; }
        public NumberOfStops NumberOfSampleStops { get; set; }
        public double SyringeVolume { get; set; }
    }

    public class ALSTrayInfo : ALSControllerInfo
    {
        public bool BCRPresent { get; set; }
        public int Positions { get; set; }
    }
}
