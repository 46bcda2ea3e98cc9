// Stand-in for the maker's raw-file library: the kinds of instrument, detector, sample and open mode.
namespace BrimerelFisher.Foundation.IO
{
    /// <summary>The instrument kinds of a raw file; numbered as XcaliburDetectorType, Unknown (-1) to Mass.</summary>
    public enum InstrumentType
    {
        Unknown = -1,
        Analog,
        DiodeArray,
        Mass_Analog,
        Mass_UVAnalog,
        Mass,
        /// <summary>Asks for the mass spectrometers (Mass) by another name.</summary>
        TypeMassSpec,
    }

    /// <summary>The run's detector, numbered as InstrumentType.</summary>
    public enum XcaliburDetectorType
    {
        Unknown = -1,
        Analog,
        DiodeArray,
        Mass_Analog,
        Mass_UVAnalog,
        Mass,
    }

    public enum SampleType
    {
        Unknown,
        Blank,
        QC,
        Standard,
        SystemSuitabilityQC,
        PreStandardCalibration,
        CleaningOrBlank,
        Solvent,
        None,
    }

    public enum OpenFlag
    {
        ReadOnly,
    }
}
