// Stand-in for the maker's GcUtils.Defines: the enums of a GC's modules, signals and modes.
using System;

namespace GcUtils.Defines
{
    public enum DetectorType { FID, FID_2C, SID, SID_1C, TCD, ECD, PDHID, HCD_RDD, Gdi }

    public enum InletType { SSL, MultimodeInjector, CoolOnColumn, AtasCis }

    public enum AuxHeater { Disabled, NotUsed, TransferLine, InjectionValve, ValveOvenCarousel, ValveOvenRotary, ValveOven_9_25_8Ports, ValveOven_9_25_10Ports }

    public enum CryoGasType { Disabled, Liquid_N2, Liquid_CO2 }

    /// <summary>Where a module sits on the GC.</summary>
    [Flags]
    public enum Location { None = 0, Front = 1, Back = 2, Shared = 4, AuxLeft = 8, AuxRight = 16 }

    public enum AdcFullScale { OnePointZeroV, FivePointZeroV }

    public enum GasType { Helium, Hydrogen, Nitrogen, Argon, Air }

    /// <summary>An edge-triggered remote signal.</summary>
    public enum EdgeSignal { EdgeUnknown, EdgeRising, EdgeFalling }

    /// <summary>A level-triggered remote signal.</summary>
    public enum LevelSignal { LevelUnknown, LevelHigh, LevelLow }

    /// <summary>How the driver runs: on the GC, or on a demo file read or written.</summary>
    public enum OperationMode { Online, OfflineRead, OfflineWrite }
}
