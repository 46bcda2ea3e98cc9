/*
 * Binds the generic table cursor to cfs_field_data rows under the table name "FIELD".
 * CallReadValues loads the row at CurrentRow into current, Update stores a copy-constructed row
 * back, and GetDataArray returns the rows as a typed array.
 */
using System;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class FIELDTable : GenericTable
    {
        /// <summary>
        /// Working row for the caller; the Move methods replace it and Update writes it back.
        /// </summary>
        public CDSDataDefinitions.cfs_field_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data();

        protected override void CallReadValues()
        {
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew()
        {
            Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data newData = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data();
            // A fresh default row goes in at CurrentRow, and InsertNew then moves onto it.
            Rows.Insert(CurrentRow, newData);
        }

        protected override void CallUpdate()
        {
            // Stores a new row built from current, not current itself.
            Rows[CurrentRow] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data(current);
        }

        protected override String GetTableName()
        {
            String strName = "FIELD";
            return (strName);
        }

		public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data[] GetDataArray()
		{
			// Rows.CopyTo fails if any row holds another type than cfs_field_data.
			Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data[] data = 
				new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_field_data[Rows.Count];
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
