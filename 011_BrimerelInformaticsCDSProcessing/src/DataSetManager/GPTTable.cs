using ADODB;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the GPT table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class GPTTable : GenericTable
    {
        /// <summary>
        /// After CallReadValues this is the same object as the stored row, so setting its
        /// properties changes that row at once.
        /// </summary>
        public cfs_gpt_data current = new cfs_gpt_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            current = (cfs_gpt_data)Rows[CurrentRow];
        }

        protected override void CallReadRecord()
        {
            cfs_gpt_data tempData = new cfs_gpt_data();
            tempData.ReadValues(Rset);
            Rows.Add(tempData);
        }

        /// <summary>
        /// method to insert a new empty row at the current position.
        /// </summary>
        protected override void CallInsertNew()
        {
            cfs_gpt_data tempData = new cfs_gpt_data();
            // The blank row takes index CurrentRow, ahead of the row that held that index. Its id
            // is null and every number is zero.
            Rows.Insert(CurrentRow, tempData);
        }

        /// <summary>
        /// method to update the current row from the data structure 'current'.
        /// </summary>
        protected override void CallUpdate()
        {
            // Copying into a new object means the stored row no longer shares an instance with
            // current. A field added to cfs_gpt_data must also be copied here, or each update
            // resets it.
            cfs_gpt_data tempData = new cfs_gpt_data();
            tempData.total_id = current.total_id;
            tempData.num_gps = current.num_gps;
            tempData.area = current.area;
            tempData.hght = current.hght;
            tempData.amt_abs_area = current.amt_abs_area;
            tempData.amt_pc_area = current.amt_pc_area;
            tempData.amt_norm_area = current.amt_norm_area;
            tempData.amt_mod_area = current.amt_mod_area;
            tempData.amt_abs_hght = current.amt_abs_hght;
            tempData.amt_pc_hght = current.amt_pc_hght;
            tempData.amt_norm_hght = current.amt_norm_hght;
            tempData.amt_mod_hght = current.amt_mod_hght;
            tempData.amt_mod_user3 = current.amt_mod_user3;
            tempData.amt_mod_user4 = current.amt_mod_user4;
            tempData.amt_mod_user5 = current.amt_mod_user5;

            Rows[CurrentRow] = tempData;
        }

        /// <summary>
        ///  method to get the table name 
        ///  <returns>Name of the table</returns>
        /// </summary>
        protected override string GetTableName()
        {
            string table = "GPT";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }

    /// <summary>
    ///  This class represents the "Temp copy" of the GPT table within a Data Set. It inherits from the 
    ///  GPTTable important for the Edit functionality.
    /// </summary>
    internal class GPTTempTable : GPTTable
    {

        public cfs_gpt_data TRset = new cfs_gpt_data();
    }


}
