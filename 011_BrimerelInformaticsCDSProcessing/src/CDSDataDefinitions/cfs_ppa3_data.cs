/*
 * Records one edit as a ManualEditAction with a start point, an end point, a SnapToData choice, a
 * status text and a ManualActionDataSource, plus a separate ChannelNo. It can be built empty, from
 * the eight values, or by copying another instance. ExportInitializer writes the same eight
 * values, in constructor order, as C# source for the eight-parameter constructor.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    [Serializable]
    internal class cfs_ppa3_data
    {
        private ManualEditAction _act;
        private double _start_x;
        private double _start_y;
        private double _end_x;
        private double _end_y;
        private SnapToData _snap_to_data;
        private string _status;
        private ManualActionDataSource _data_source;

        public ManualEditAction act
        {
            get { return _act; }
            set { _act = value; }
        }

        public double start_x
        {
            get { return _start_x; }
            set { _start_x = value; }
        }

        public double start_y
        {
            get { return _start_y; }
            set { _start_y = value; }
        }

        public double end_x
        {
            get { return _end_x; }
            set { _end_x = value; }
        }

        public double end_y
        {
            get { return _end_y; }
            set { _end_y = value; }
        }

        public SnapToData snap_to_data
        {
            get { return _snap_to_data; }
            set { _snap_to_data = value; }
        }

        public string status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Auto-property; neither constructor, the copy included, nor ExportInitializer gives it a
        /// value, so a copied or rebuilt object has ChannelNo 0 until a caller sets it.
        /// </summary>
        public int ChannelNo { get; set; }
        
        public ManualActionDataSource data_source
        {
            get { return _data_source; }
            set { _data_source = value; }
        }

        public cfs_ppa3_data()
        {
        }

        public cfs_ppa3_data(
            ManualEditAction act,
            double start_x,
            double start_y,
            double end_x,
            double end_y,
            SnapToData snap_to_data,
            string status,
            ManualActionDataSource data_source)
        {
            _act = act;
            _start_x = start_x;
            _start_y = start_y;
            _end_x = end_x;
            _end_y = end_y;
            _snap_to_data = snap_to_data;
            _status = status;
            _data_source = data_source;
        }

        /// <summary>
        /// Field-by-field copy read through the source's getters; a null source throws
        /// NullReferenceException.
        /// </summary>
        public cfs_ppa3_data(cfs_ppa3_data from)
        {
            _act = from.act;
            _start_x = from.start_x;
            _start_y = from.start_y;
            _end_x = from.end_x;
            _end_y = from.end_y;
            _snap_to_data = from.snap_to_data;
            _status = from.status;
            _data_source = from.data_source;
        }

        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_ppa3_data(");
            // Each enum-typed value, here and below, is rendered by ExportUtility.describe_enum,
            // so its text form is whatever that helper returns.
            writer.Write(ExportUtility.describe_enum(_act) + ", ");
            // Coordinates use the invariant culture so decimals always print with a dot and never
            // split one argument into two in the generated call.
            writer.Write(_start_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_start_y.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_end_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_end_y.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(_snap_to_data) + ", ");
            // A null status is written as the bare keyword null so the rebuilt object keeps null
            // rather than an empty string; any other status goes into a verbatim literal.
            writer.Write(_status == null ? "null," : "@\"" + _status.ToString() + "\", ");
            writer.Write(ExportUtility.describe_enum(_data_source) + ")");
        }
    }
}
