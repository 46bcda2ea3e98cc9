using ADODB;
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// This class represents the GIDG table within a Data Set. It inherits from the generic
    /// table class.
    /// </summary>
    internal class GIDGTable : GenericTable
    {

        /// <summary>
        /// After CallReadValues this is the same object as the stored row, so setting its
        /// properties changes that row at once.
        /// </summary>
        public cfs_gidg_data current = new cfs_gidg_data();
        /// <summary>
        /// method to update the current data structure 'current'
        /// </summary>
        protected override void CallReadValues()
        {
            current = (cfs_gidg_data)Rows[CurrentRow];
        }

        protected override void CallReadRecord()
        {
            cfs_gidg_data tempData = new cfs_gidg_data();
            tempData.ReadValues(Rset);
            Rows.Add(tempData);
        }

        /// <summary>
        /// method to insert a new empty row at the current position.
        /// </summary>
        protected override void CallInsertNew()
        {
            cfs_gidg_data tempData = new cfs_gidg_data();
            // The blank row takes index CurrentRow, ahead of the row that held that index. Its
            // name is null and every number is zero.
            Rows.Insert(CurrentRow, tempData);
        }

        /// <summary>
        /// method to update the current row from the data structure 'current'.
        /// </summary>
        protected override void CallUpdate()
        {
            // Copying into a new object means the stored row no longer shares an instance with
            // current. A field added to cfs_gidg_data must also be copied here, or each update
            // resets it to its default.
            cfs_gidg_data tempData = new cfs_gidg_data();
            tempData.gp_name = current.gp_name;
            tempData.area = current.area;
            tempData.tot_pk_hght = current.tot_pk_hght;
            tempData.amt_abs_hght = current.amt_abs_hght;
            tempData.amt_pc_hght = current.amt_pc_hght;
            tempData.amt_norm_hght = current.amt_norm_hght;
            tempData.amt_mod_hght = current.amt_mod_hght;
            tempData.amt_abs_area = current.amt_abs_area;
            tempData.amt_pc_area = current.amt_pc_area;
            tempData.amt_norm_area = current.amt_norm_area;
            tempData.amt_mod_area = current.amt_mod_area;
            tempData.quant_warn_hght = current.quant_warn_hght;
            tempData.quant_warn_area = current.quant_warn_area;
            tempData.reject_flag = current.reject_flag;
            tempData.amt_grp_norm_area = current.amt_grp_norm_area;
            tempData.amt_grp_norm_hght = current.amt_grp_norm_hght;
            tempData.user_eq_warn = current.user_eq_warn;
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
            string table = "GIDG";
            return table;
        }

        protected override void CallGetAsDataTable() { }

        protected override void CallSetFromDataTable() { }
    }


}
