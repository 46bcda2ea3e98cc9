/*
 * Keeps cfs_vtie_data records as the rows of a GenericTable named VTIE, with current as the
 * working record that CallReadValues loads and CallUpdate writes back at CurrentRow.
 */
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class VTIETable : GenericTable
    {
        public cfs_vtie_data current = new cfs_vtie_data();
       
        protected override void CallReadValues()
        {
            current = (cfs_vtie_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew()
        {
            cfs_vtie_data new_record = new cfs_vtie_data();
            Rows.Insert(CurrentRow, new_record);
        }

        protected override void CallUpdate()
        {
            // With no rows the update is skipped, so editing current on an empty table stores
            // nothing.
            if (Rows.Count > 0)
            {
                // Only tie_time, tie_event, tie_state, tie_value and channel_no are copied, and
                // any other fields take a new record's values.
                cfs_vtie_data save_record = new cfs_vtie_data();

                // Copy our current data to the save record?
                save_record.tie_time = current.tie_time;
                save_record.tie_event = current.tie_event;
                save_record.tie_state = current.tie_state;
                save_record.tie_value = current.tie_value;
                save_record.channel_no = current.channel_no;

                Rows[CurrentRow] = save_record;
            }
        }

        protected override string GetTableName()
        {
            return "VTIE";
        }

        /// <summary>
        /// Builds no DataTable, so _dataTable is left as it was.
        /// </summary>
        protected override void CallGetAsDataTable()
        {
            /* Empty */
        }

        protected override void CallSetFromDataTable()
        {
            /* Empty */
        }
    }
}
