namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
      Enum for snap to data options
    */
    internal enum SnapToData
    {
        /// <summary>
        /// False and True are enum members, not bool. False is 0 and True is 1, with the projection
        /// modes at 2 and 3.
        /// </summary>
        False, //!< Custom peak retention times are not modified
        True, //!< Custom peak retention times are partially determined (with user supplied start and end time.)
        ForwardProject, //!< Custom peak retention times are projected forwards to the actual peak
        BackwardProject //!< Custom peak retention times are projected backwards to the actual peak
    }
}
