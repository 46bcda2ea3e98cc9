// Stand-in for the Vanquish framework's pump enumerations (model IDs as the device reports them in "ModelID",
// channel, driver, line and degasser types). Names that mean the same model share its value.
namespace Brimerel.Vanquish.Utils
{
    public enum VPUMP_ModelIDs
    {
        Unspecified = 0, UNKNOWN = Unspecified, e_notDefined = Unspecified, VPUMP_ModelID_UNKNOWN = Unspecified,
        /// <summary>Horizon binary high-pressure gradient pump (1517 bar).</summary>
        VHPGB = 102, VPHP0_6_500 = VHPGB,
        /// <summary>Flex quaternary pump (1034 bar).</summary>
        VFLPGA = 103, VPSP1300_FC = VFLPGA,
        VIBR = 104,
        LPG_isocratic = 105,
        LPG_VG9101_1 = 106,
        /// <summary>Flex dual gradient pump (1034 bar).</summary>
        VFDGPA = 107, VPDP1300_FC = VFDGPA,
        /// <summary>Flex binary pump (1034 bar).</summary>
        VFHPGB = 108, VPSP1300_NC = VFHPGB,
        /// <summary>Core pumps (700 bar).</summary>
        VCP10A = 112, VPSP1_10_700 = VCP10A,
        VCP20A = 113, VPSP5_0_700 = VCP20A,
        VCP21A = 114, VPSP13_0_700 = VCP21A,
        VCP32A = 115, VPFP1_10_700 = VCP32A,
        VCP33A = 116, VPFP5_0_700 = VCP33A,
        VCP40A = 117, VPFP13_0_700 = VCP40A,
    }

    public enum VPUMP_ChannelTypes
    {
        Pressure_COL = 0,
        MotorPosition = 1,
        MotorCurrent = 2,
        Firmware_Revision = 3,
        SupplyPressure = 4,
        SupplyCurrent = 5,
        SupplyVoltage = 6,
    }

    public enum VPUMP_DriverTypes
    {
        VanquishPump = 0,
        FlexPump = 1,
        VanquishCapillary = 2,
    }

    public enum VPUMP_Line
    {
        Horizon = 0,
        Flex = 1,
        Core = 2,
        Inline = 3,
    }

    public enum VPUMP_HDegasserType
    {
        e_NotPresent = 0,
        e_DummyPresent = 1,
        e_Present = 2,
    }

    public enum VPUMP_DegasserTypes
    {
        VPUMP_DEGASSER_UNKNOWN = 0,
        VPUMP_DEGASSER_NONE = 1,
        VPUMP_DEGASSER_INTERNAL = 2,
        VPUMP_DEGASSER_EXTERNAL = 3,
    }
}
