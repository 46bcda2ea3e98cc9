/*
 * Binds the generic table cursor to cfs_sqcst_data rows under the table name "SQCST". The Move
 * methods load the row at CurrentRow into current, and InsertNew puts a default row at CurrentRow.
 * Update builds a new row field by field from current and stores it in place, and GetDataArray
 * returns the rows as a typed array.
 */
using System;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class SQCSTTable : GenericTable
    {
        /// <summary>
        /// Working row for the caller; the Move methods replace it and Update writes it back.
        /// </summary>
        public CDSDataDefinitions.cfs_sqcst_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data();

        protected override void CallReadValues()
        {
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew()
        {
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data newData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data();
            // Inserting at CurrentRow equal to Rows.Count appends, which is the case
            // InsertNew(true) on the last row produces.
            Rows.Insert(CurrentRow, newData);
        }

        protected override void CallUpdate()
        {
            // Only the fields listed below, from pk_no through std_error, are copied. Any other
            // field of cfs_sqcst_data keeps whatever a new instance holds.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data newData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data();

            newData.pk_no = current.pk_no;
            newData.pk_name = current.pk_name;
            newData.curve_type_str = current.curve_type_str;
            newData.curve_type = current.curve_type;
            newData.force_thro_origin = current.force_thro_origin;
            newData.cal_base = current.cal_base;
            newData.coeff_eq = current.coeff_eq;
            newData.num_coeffs = current.num_coeffs;
            newData.coeff6 = current.coeff6;
            newData.coeff5 = current.coeff5;
            newData.coeff4 = current.coeff4;
            newData.coeff3 = current.coeff3;
            newData.coeff2 = current.coeff2;
            newData.coeff1 = current.coeff1;
            newData.coeff0 = current.coeff0;
            newData.coeff_of_det = current.coeff_of_det;
            newData.std_error = current.std_error;            

            // Replaces the stored row object, so later changes to current do not reach Rows until
            // Update runs again.
            Rows[CurrentRow] = newData;
        }

        protected override String GetTableName()
        {
            String strName = "SQCST";
            return (strName);
        }

		public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data[] GetDataArray()
		{
			// Rows.CopyTo fails if any row holds another type than cfs_sqcst_data.
			Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data[] data = 
				new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_sqcst_data[Rows.Count];
			Rows.CopyTo(data);
			return data;
		}

        protected override void CallGetAsDataTable()
        {
            // CCPNOTE - not valid for this class at.
        }

        protected override void CallSetFromDataTable()
        {
            // CCPNOTE - not valid for this class at.
        }
    }
}
