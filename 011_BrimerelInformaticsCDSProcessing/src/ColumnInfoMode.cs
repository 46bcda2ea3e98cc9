namespace Brimerel.Informatics.CDS.Processing
{
    /// <summary>
    /// Selects whether alternate column information or an alternate column is used.
    /// </summary>
    internal enum ColumnInfoMode
    {
        /// <summary>
        /// Values are set explicitly, so reordering the members keeps their numbers.
        /// </summary>
        UseAlternateColumnInfo = 0,
        UseAlternateColumn = 1
    }
}
