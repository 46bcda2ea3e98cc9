namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
     Type indicating how to measure a peaks width for HETP and Asymmetry
    */
    internal enum SystemSuitabilityWidthType
    {
        /// <summary>
        /// WidthAtBase is 0, the default, and WidthAt10Pc is 2.
        /// </summary>
        WidthAtBase,
        WidthAtHalfHeight,
        WidthAt10Pc
    }
}
