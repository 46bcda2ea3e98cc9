using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the PIDM table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class PIDMTable : GenericTable
    {
        public cfs_pidm_data current = new cfs_pidm_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            // The cast keeps the stored object, so edits made to current reach that row directly.
            current = (cfs_pidm_data)Rows[CurrentRow];
        }

        protected override void CallReadRecord()
        {
            cfs_pidm_data tempData = new cfs_pidm_data();
            tempData.ReadValues(Rset);
            Rows.Add(tempData);
        }

        /// <summary>
        /// Insert and update do nothing here. Changes reach Rows only through the object shared
        /// with current.
        /// </summary>
        protected override void CallInsertNew() { }

        protected override void CallUpdate() { }

        /// <summary>
        ///  method to get the table name 
        ///  <returns>Name of the table</returns>
        /// </summary>
        protected override string GetTableName()
        {
            string table = "PIDM";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

}
