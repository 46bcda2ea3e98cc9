using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the INJ table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class INJTable : GenericTable
    {
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            // The cast throws InvalidCastException if the row at CurrentRow is of another type.
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data)Rows[CurrentRow];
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
            string table = "INJ";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

}
