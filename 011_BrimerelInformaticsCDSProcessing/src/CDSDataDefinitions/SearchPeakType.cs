namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
      Enum to define the type of peak to be searched for
    */
    internal enum SearchPeakType
    {
        /// <summary>
        /// AllPeaks is 0, so a default-initialised field searches every peak.
        /// </summary>
        AllPeaks,    ///<Search all peaks,identified or unidentified.
        AllIdPeaks,  ///<Search all identified peaks, including the current component if quantified.
        AllUnIdPeaks ///<Search all unidentified peaks.  
    };
}
