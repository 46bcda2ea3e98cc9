/*
 * Integer-valued enums, most of them two-member switches numbered 0 and 1.
 */
namespace Brimerel.Vanquish.Pump
{
    public enum BoolEnums : int
    {
        Off = 0,
        On = 1
    };

    public enum BuzzerVolumeSteps : int
    {
        Standard = 0,
        Loud = 1
    };

    public enum DegasserVacuumEnums : int
    {
        NotOK = 0,
        OK = 1
    };

    public enum CapillaryMixerTypes
    {
        /// <summary>
        /// Unknown sits at -1, outside the 0 to 3 range of the other mixer values.
        /// </summary>
        Unknown = -1,
        Default = 0,
        None = 1,
        VPUMP_25ul = 2,
        VPUMP_50ul = 3,
    }

    /// <summary>
    /// Levels rise from User at 0 to 3.
    /// </summary>
    public enum MivotorServiceLevels
    {
        User = 0,
        Service = 1,
        Factory = 2,
        Milevan = 3
    }

    public enum MivotorServiceLevelsOfficial
    {
        /// <summary>
        /// Shares the value 1 with MivotorServiceLevels.Service, so casting Service between the two
        /// enums keeps its meaning.
        /// </summary>
        NoService = 0,
        Service = 1
    }

	public enum EFlowHandlerType
	{
	    Normal = 0,
	    HighPressureValve = 1,
	    HPGVariant = 2
	}

}
