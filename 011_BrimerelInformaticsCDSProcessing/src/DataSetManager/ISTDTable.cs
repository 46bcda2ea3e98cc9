using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the istd table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class ISTDTable : GenericTable
    {
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            // The cast throws InvalidCastException if the row at CurrentRow is of another type.
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data)Rows[CurrentRow];
        }

        /// <summary>
        /// method to insert a new empty row at the current position.
        /// </summary>
        protected override void CallInsertNew()
        {
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data tempData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data();
            // The blank row takes index CurrentRow, ahead of the row that held that index.
            Rows.Insert(CurrentRow, tempData);
        }

        /// <summary>
        /// method to update the current row from the data structure 'current'.
        /// </summary>
        protected override void CallUpdate()
        {
            // Only these three members are carried over. Any other member gets whatever a new
            // cfs_istd_data holds.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data tempData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data();
            tempData.sample_number = current.sample_number;
            tempData.pk_name = current.pk_name;
            tempData.pk_conc = current.pk_conc;
            Rows[CurrentRow] = tempData;
        }

        /// <summary>
        ///  method to get the table name 
        ///  <returns>Name of the table</returns>
        /// </summary>
        protected override string GetTableName()
        {
            string table = "ISTD";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

    /// <summary>
    ///  This class represents the "Temp copy" of the istd table within a Data Set. It inherits from the class
    ///  istdTable important for  the Edit functionality.
    /// </summary>
    internal class ISTDTempTable : ISTDTable
    {

        /// <summary>
        /// TRset is an instance of its own, separate from the inherited current.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data TRset = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_istd_data();
    }

}
