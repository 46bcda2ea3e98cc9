namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
     Type indicating what peak a resolution is being measured between 
    */
    internal enum SystemSuitabilityResolutionPeakType
    {
        /// <summary>
        /// None is 0, the default, and NamedPeak is 4.
        /// </summary>
        None,
        PreviousPeak,
        NextPeak,
        InternalStandardPeak,
        NamedPeak
    }
}
