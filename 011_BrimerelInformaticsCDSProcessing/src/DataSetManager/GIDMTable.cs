using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the GIDM table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class GIDMTable : GenericTable
    {
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            // The cast throws InvalidCastException if the row at CurrentRow is of another type.
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data)Rows[CurrentRow];
        }

        /// <summary>
        /// method to insert a new empty row at the current position.
        /// </summary>
        protected override void CallInsertNew()
        {
            // The blank row takes index CurrentRow, ahead of the row that held that index.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data tempData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data();
            Rows.Insert(CurrentRow, tempData);
        }

        /// <summary>
        /// method to update the current row from the data structure 'current'.
        /// </summary>
        protected override void CallUpdate()
        {
            // Only the seven members below are carried over. Any other member of the row gets
            // whatever a new cfs_gidm_data holds.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data tempData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data();
            tempData.gp_name = current.gp_name;
            tempData.pk_name = current.pk_name;
            tempData.gp_type = current.gp_type;
            tempData.start = current.start;
            tempData.end = current.end;
            tempData.quant_type = current.quant_type;
            tempData.channel_no = current.channel_no;

            Rows[CurrentRow] = tempData;
        }

        /// <summary>
        ///  method to get the table name 
        ///  <returns>Name of the table</returns>
        /// </summary>
        protected override string GetTableName()
        {
            string table = "GIDM";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

    /// <summary>
    ///  This class represents the "Temp copy" of the GIDM table within a Data Set. It inherits from the GIDMTable
    ///  important for the Edit functionality.
    /// </summary>
    internal class GIDMTempTable : GIDMTable
    {

        /// <summary>
        /// TRset is an instance of its own, separate from the inherited current.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data TRset = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data();
    }

}
