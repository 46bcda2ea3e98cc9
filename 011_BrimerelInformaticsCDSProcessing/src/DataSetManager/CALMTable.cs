/*
 * Binds the generic table cursor to cfs_calm_data rows under the table name "CALM". Only reading
 * is implemented: CallInsertNew and CallUpdate leave Rows unchanged, so InsertNew adds no row and
 * Update does not store edits to current.
 */
using System;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class CALMTable : GenericTable
    {
        /// <summary>
        /// Set by CallReadValues to the row at CurrentRow.
        /// </summary>
        public CDSDataDefinitions.cfs_calm_data current = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data();

        protected override void CallReadValues()
        {
            current = (Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew()
        {

        }

        protected override void CallUpdate()
        {

        }

        protected override String GetTableName()
        {
            String strName = "CALM";
            return (strName);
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
