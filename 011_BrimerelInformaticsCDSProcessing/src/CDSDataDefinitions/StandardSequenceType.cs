namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
      Enum for standard sequence options
    */
    internal enum StandardSequenceType
    {
        /// <summary>
        /// All is 0, so a default-initialised field uses every standard from the active set.
        /// </summary>
        All,                 ///< Use all standards from active standard set 
        Adjacent,            ///< Use standards from active set that are adjacent in the sequence
        Select               ///< Use only some of the standards, as detailed in the method
    }
}
