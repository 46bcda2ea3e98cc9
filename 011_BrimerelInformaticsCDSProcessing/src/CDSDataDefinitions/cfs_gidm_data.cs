/*
 * Holds one group identification row as plain settable properties, each backed by a private field,
 * and can duplicate a row field by field through its copy constructor. The properties store
 * whatever they are given, with no checks, so a caller may set start after end or leave pk_name
 * null.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// One group identification entry of the method (GIDM table): a named group lists a peak
    /// name, a timed group a start and end time.
    /// </summary>
    [Serializable]
    internal class cfs_gidm_data
    {
        private int _channel_no;
        private string _gp_name;
        private GroupIdentType _gp_type;
        private string _pk_name;
        private GroupQuantType _quant_type;
        private double _start;
        private double _end;

        public int channel_no { get { return _channel_no; } set { _channel_no = value; } }
        public string gp_name { get { return _gp_name; } set { _gp_name = value; } }
        public GroupIdentType gp_type { get { return _gp_type; } set { _gp_type = value; } }
        public string pk_name { get { return _pk_name; } set { _pk_name = value; } }
        public GroupQuantType quant_type { get { return _quant_type; } set { _quant_type = value; } }
        public double start { get { return _start; } set { _start = value; } }
        public double end { get { return _end; } set { _end = value; } }

        public cfs_gidm_data()
        {
        }

        /// <summary>
        /// Copies all seven properties through their setters. The two strings are shared by
        /// reference, which is harmless because strings are immutable. A null from throws
        /// NullReferenceException at the first read, and a new field needs a line here or the copy
        /// keeps its default.
        /// </summary>
        public cfs_gidm_data(cfs_gidm_data from)
        {
            channel_no = from.channel_no;
            gp_name = from.gp_name;
            gp_type = from.gp_type;
            pk_name = from.pk_name;
            quant_type = from.quant_type;
            start = from.start;
            end = from.end;
        }
    }
}
