/*
 * Stores a peak_no, peak_rt and purity_value triple that can be created empty, from three values,
 * copied into a new instance or overwritten in place with CopyValues, and written out by
 * ExportInitializer as C# source for the three-value constructor.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    [Serializable]
    internal class cfs_ppres_data
    {
        private int _peak_no;
        private double _peak_rt;
        private double _purity_value;

        public int peak_no
        {
            get { return _peak_no; }
            set { _peak_no = value; }
        }

        public double peak_rt
        {
            get { return _peak_rt; }
            set { _peak_rt = value; }
        }

        public double purity_value
        {
            get { return _purity_value; }
            set { _purity_value = value; }
        }

        public cfs_ppres_data()
        {
        }

        /// <summary>
        /// Parameter names are PascalCase but map in order to peak_no, peak_rt and purity_value,
        /// the same order ExportInitializer writes.
        /// </summary>
        public cfs_ppres_data(int PeakNo, double PeakRT, double PurityValue)
        {
            _peak_no = PeakNo;
            _peak_rt = PeakRT;
            _purity_value = PurityValue;
        }

        public cfs_ppres_data(cfs_ppres_data from)
        {
            _peak_no = from.peak_no;
            _peak_rt = from.peak_rt;
            _purity_value = from.purity_value;
        }

        /// <summary>
        /// Makes the same three assignments as the copy constructor, but into this existing object,
        /// so every reference already held to it sees the new values; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public void CopyValues(cfs_ppres_data fromResult)
        {
            _peak_no = fromResult.peak_no;
            _peak_rt = fromResult.peak_rt;
            _purity_value = fromResult.purity_value;
        }

        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_ppres_data(");
            writer.Write(_peak_no.ToString() + ", ");
            // Both doubles print with the invariant culture, so a value like 2.5 stays "2.5" and
            // is never split into two arguments by a comma separator.
            writer.Write(_peak_rt.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_purity_value.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }
}
