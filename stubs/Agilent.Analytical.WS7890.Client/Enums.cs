// Stand-in for the enums of the GC vendor's instrument client library, with the members the config helper names.
namespace Agilent.Analytical.WS7890.Client
{
    /// <summary>Device type of an inlet, a detector signal or a pneumatics module.</summary>
    public enum DeviceTypeID
    {
        NONE,
        TYPE_FID,
        Mmi,
        CapColumn,
        SIM_microECD,
        SIMMAKEUPECD,
        SIM_microTCD,
        SIMMAKEUPTCD,
        UNIQUE_19,
        UNIQUE_20,
        UNIQUE_21,
    }

    public enum PressureUnitsEnum { psi, bar, kPa }

    /// <summary>The oven's extended limits name these: MinNoneCryo, MinCO2Cryo, MinN2Cryo.</summary>
    public enum CryoTypeID { None, CO2, N2 }

    public enum GasID { None, He, H2, N2, Air }

    public enum NumberOfStops { One, Three }

    public enum ValveType { None, Switching, GasSampling }

    /// <summary>
    /// Where a column end is connected. ColumnConfig maps InletA/InletB, DetectorConfig maps
    /// INLET_PRE/INLET_POST and finds its column by the detector location in the outlet name.
    /// </summary>
    public enum PneumaticConnectionEnum
    {
        None,
        InletA,
        InletB,
        INLET_PRE,
        INLET_POST,
        FRONT_DET,
        BACK_DET,
    }
}
