/*
 * Keeps a list of cfs_vtic_data records, one per row, and connects them to GenericTable through
 * its Call overrides. The public field current is the working copy: CallReadValues loads it from
 * the row at CurrentRow, callers edit its fields, and CallUpdate writes them back to that row.
 * CallInsertNew places a blank record at CurrentRow. CallGetAsDataTable builds a DataTable view of
 * all rows, with one column per record field.
 */
using System.Collections.Generic;
using System.Data;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class VTICTable : GenericTable
    {
        /// <summary>
        /// Starts as a blank record, so its fields can be read or set before any row has been
        /// loaded.
        /// </summary>
        public cfs_vtic_data current = new cfs_vtic_data();

        protected override void CallReadValues()
        {
            // Replaces current with the row entry; the cast throws InvalidCastException if that
            // entry is not a cfs_vtic_data.
            current = (cfs_vtic_data)Rows[CurrentRow];
        }

        protected override void CallInsertNew() 
        {
            cfs_vtic_data new_record = new cfs_vtic_data();
            // The blank record goes in at CurrentRow, ahead of the entry that held that position,
            // and current is not reloaded here.
            Rows.Insert(CurrentRow, new_record);
        }

        protected override void CallUpdate()
        {
            // A fresh record is filled field by field from current and then stored, so any
            // cfs_vtic_data field not copied below keeps the value a new record has.
            cfs_vtic_data save_record = new cfs_vtic_data();

            // Copy our current data to the save record?
            save_record.start_thresh = current.start_thresh;
            save_record.end_thresh = current.end_thresh;
            save_record.start_trend = current.start_trend;
            save_record.end_trend = current.end_trend;
            save_record.bunch_size = current.bunch_size;
            save_record.skim_type = current.skim_type;
            save_record.skim_sens = current.skim_sens;
            save_record.skim_curv = current.skim_curv;
            save_record.shld_sens = current.shld_sens;
            save_record.suppress = current.suppress;
            save_record.reject_width = current.reject_width;
            save_record.reject_area = current.reject_area;
            save_record.reject_hght = current.reject_hght;
            save_record.negative = current.negative;
            save_record.force_base = current.force_base;
            save_record.fit_maxima = current.fit_maxima;
            save_record.fit_valleys = current.fit_valleys;
            save_record.channel_no = current.channel_no;
            save_record.ce_correction = current.ce_correction;

            // Unlike VTIETable.CallUpdate, this does not check for an empty list, so CurrentRow
            // must already name an existing row.
            Rows[CurrentRow] = save_record;
        }

        protected override void CallGetAsDataTable()
        {
            // _dataTable is replaced on every call, so it shows Rows only as they were at the
            // latest call.
            _dataTable = new DataTable();

            // Build a Header Row.
            _dataTable.Columns.Add("Integration Method Initial Condition.StartThreshold");
            // Columns are added by name only, and each name must match the key used when filling
            // new_row below, or the DataRow indexer throws ArgumentException.
            _dataTable.Columns.Add("Integration Method Initial Condition.EndThreshold");
            _dataTable.Columns.Add("Integration Method Initial Condition.StartTrend");
            _dataTable.Columns.Add("Integration Method Initial Condition.EndTrend");
            _dataTable.Columns.Add("Integration Method Initial Condition.BunchSize");
            _dataTable.Columns.Add("Integration Method Initial Condition.SkimType");
            _dataTable.Columns.Add("Integration Method Initial Condition.SkimSensitivity");
            _dataTable.Columns.Add("Integration Method Initial Condition.SkimCurvature");
            _dataTable.Columns.Add("Integration Method Initial Condition.ShoulderSlopeSensitivity");
            _dataTable.Columns.Add("Integration Method Initial Condition.Suppress");
            _dataTable.Columns.Add("Integration Method Initial Condition.RejectWidth");
            _dataTable.Columns.Add("Integration Method Initial Condition.RejectArea");
            _dataTable.Columns.Add("Integration Method Initial Condition.RejectHeight");
            _dataTable.Columns.Add("Integration Method Initial Condition.NegativePeakDetection");
            _dataTable.Columns.Add("Integration Method Initial Condition.ForceBaseline");
            _dataTable.Columns.Add("Integration Method Initial Condition.FitMaxima");
            _dataTable.Columns.Add("Integration Method Initial Condition.FitValleys");
            _dataTable.Columns.Add("Integration Method Initial Condition.ChannelNo");
            _dataTable.Columns.Add("Integration Method Initial Condition.CeCorrection");

            System.Collections.IEnumerator enumerator = Rows.GetEnumerator();
            // Rows are copied in list order, one DataRow per record, so an empty list gives a
            // table with the 19 columns and no rows.
            while (enumerator.MoveNext())
            {
                // The same cast as in CallReadValues applies to every entry.
                cfs_vtic_data vtic_data = (cfs_vtic_data)enumerator.Current;

                // Build a new blank row.
                DataRow new_row = _dataTable.NewRow();

                // Copy values to the new row.
                new_row["Integration Method Initial Condition.StartThreshold"] = vtic_data.start_thresh;
                new_row["Integration Method Initial Condition.EndThreshold"] = vtic_data.end_thresh;
                new_row["Integration Method Initial Condition.StartTrend"] = vtic_data.start_trend;
                new_row["Integration Method Initial Condition.EndTrend"] = vtic_data.end_trend;
                new_row["Integration Method Initial Condition.BunchSize"] = vtic_data.bunch_size;
                new_row["Integration Method Initial Condition.SkimType"] = vtic_data.skim_type;
                new_row["Integration Method Initial Condition.SkimSensitivity"] = vtic_data.skim_sens;
                new_row["Integration Method Initial Condition.SkimCurvature"] = vtic_data.skim_curv;
                new_row["Integration Method Initial Condition.ShoulderSlopeSensitivity"] = vtic_data.shld_sens;
                new_row["Integration Method Initial Condition.Suppress"] = vtic_data.suppress;
                new_row["Integration Method Initial Condition.RejectWidth"] = vtic_data.reject_width;
                new_row["Integration Method Initial Condition.RejectArea"] = vtic_data.reject_area;
                new_row["Integration Method Initial Condition.RejectHeight"] = vtic_data.reject_hght;
                new_row["Integration Method Initial Condition.NegativePeakDetection"] = vtic_data.negative;
                new_row["Integration Method Initial Condition.ForceBaseline"] = vtic_data.force_base;
                new_row["Integration Method Initial Condition.FitMaxima"] = vtic_data.fit_maxima;
                new_row["Integration Method Initial Condition.FitValleys"] = vtic_data.fit_valleys;
                new_row["Integration Method Initial Condition.ChannelNo"] = vtic_data.channel_no;
                new_row["Integration Method Initial Condition.CeCorrection"] = vtic_data.ce_correction;

                // Add new row to our in memory table.
                _dataTable.Rows.Add(new_row);
            }
        }

        /// <summary>
        /// Does nothing, so edits made in the DataTable are not copied back into Rows by this
        /// class.
        /// </summary>
        protected override void CallSetFromDataTable()
        {
            /* Empty */
        }
    }
}
