using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Values run 0 to 5 in declaration order. The display names are abbreviations such as "Init.
    /// all", and the member spelling "Initialise" differs from "Initialize".
    /// </summary>
    internal enum ResponseFactorUpdateMode
    {
        [EnumDisplayName("None")]
        None,                   ///< Do not update response factors.
        [EnumDisplayName("Initialize")]
        Initialise,             ///< Initialize response factors with calculated response factors.
        [EnumDisplayName("Update")]
        Update,                 ///< Update the response factors with the calculated response factors.
        [EnumDisplayName("Init. all")]
        InitialiseAll,          ///< Initialise all response factors (i.e. set RF to system response for every peak in the injection).
        [EnumDisplayName("Init. cal")]
        InitialiseCalibration,   ///< Initialise all calibration response factors (i.e. set RF to system response for every peak in the injection that is marked as a calibration peak in the component).
        /// <summary>
        /// InitialiseInjection is 5, the last value, and it acts only on a range of peaks.
        /// </summary>
        [EnumDisplayName("Init. inj")]
        InitialiseInjection     ///< Initialise selected response factors (i.e. set RF to system response for a range of peaks in the injection defined by the 'Range data' member variable).
    }
}
