/*
 * Binds the generic table cursor to cfs_calv_data rows under the table name "CALV". The Move
 * methods load the row at CurrentRow into current, and InsertNew puts a default row at CurrentRow.
 * Update builds a new row field by field from current and stores it in place. CALVTempTable is the
 * same table with one extra cfs_calv_data field.
 */
using System;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class CALVTable : GenericTable
    {
        /// <summary>
        /// Internal rather than public, unlike the other tables' current field; it is reachable
        /// only inside this assembly.
        /// </summary>
        internal CDSDataDefinitions.cfs_calv_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data();

        protected override void CallReadValues()
        {
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew()
        {
            // Inserting at CurrentRow equal to Rows.Count appends, which is the case
            // InsertNew(true) on the last row produces.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data newData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data();
            Rows.Insert(CurrentRow, newData);
        }

        protected override void CallUpdate()
        {
            // Only the fields listed below are copied. Any other field of cfs_calv_data keeps
            // whatever a new instance holds.
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data newData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data();

            newData.sample_number = current.sample_number;
            newData.injection_number = current.injection_number;
            newData.channel_number = current.channel_number;
            newData.pk_name = current.pk_name;
            newData.std_amt = current.std_amt;
            newData.std_area = current.std_area;
            newData.std_hght = current.std_hght;
            newData.std_id = current.std_id;
            newData.istd_ratio_area = current.istd_ratio_area;
            newData.istd_ratio_hght = current.istd_ratio_hght;
            newData.istd_ratio_area_disp = current.istd_ratio_area_disp;
            newData.istd_ratio_hght_disp = current.istd_ratio_hght_disp;
            newData.ratio_type = current.ratio_type;
            newData.inj_stat = current.inj_stat;
            newData.rf_area = current.rf_area;
            newData.rf_hght = current.rf_hght;
            newData.rrf_area = current.rrf_area;
            newData.rrf_hght = current.rrf_hght;

            // Replaces the stored row object, so later changes to current do not reach Rows until
            // Update runs again.
            Rows[CurrentRow] = newData;
        }

        protected override String GetTableName()
        {
            String strName = "CALV";
            return (strName);
        }

		public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[] GetDataArray()
		{
			// Rows.CopyTo fails if any row holds another type than cfs_calv_data.
			Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[] data = 
				new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[Rows.Count];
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

    /// <summary>
    /// Inherits all CALV behaviour, including the "CALV" table name. TRset is an extra row value
    /// that no shown code reads or writes.
    /// </summary>
    class CALVTempTable : CALVTable
    {
        public CDSDataDefinitions.cfs_calv_data TRset = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data();
    }
}
