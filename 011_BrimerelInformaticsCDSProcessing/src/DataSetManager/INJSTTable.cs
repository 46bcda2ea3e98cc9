using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the INJST table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class INJSTTable : GenericTable
    {
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_injst_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_injst_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            // The cast throws InvalidCastException if the row at CurrentRow is of another type.
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_injst_data)Rows[CurrentRow];
        }

        /// <summary>
        /// Insert and update do nothing for this table, so Rows keeps its count and contents
        /// through these calls.
        /// </summary>
        protected override void CallInsertNew() { }

        protected override void CallUpdate() { }

        /// <summary>
        ///  method to get the table name 
        ///  <returns>Name of the table</returns>
        /// </summary>
        protected override string GetTableName()
        {
            string table = "INJST";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

}
