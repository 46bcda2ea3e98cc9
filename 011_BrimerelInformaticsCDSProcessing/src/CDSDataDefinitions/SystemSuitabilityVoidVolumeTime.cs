namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
     Type indicating where to measure a peaks void volume time from
     */
    internal enum SystemSuitabilityVoidVolumeTime
    {
        /// <summary>
        /// PeakStart is 0, the default, and Manual is 2.
        /// </summary>
        PeakStart,
        PeakRetentionTime,
        Manual
    }
}
