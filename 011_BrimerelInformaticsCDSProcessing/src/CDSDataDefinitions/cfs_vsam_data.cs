using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// One sample of the sequence (VSAM table): its injection count and the methods it uses. An
    /// empty integration or calibration method id means the sample's method id applies.
    /// </summary>
    [Serializable]
    internal class cfs_vsam_data
    {
        private int _num_inj;
        private string _mth_id;
        private string _integ_mth_id;
        private string _calib_mth_id;

        public int num_inj { get { return _num_inj; } set { _num_inj = value; } }
        public string mth_id { get { return _mth_id; } set { _mth_id = value; } }
        public string integ_mth_id { get { return _integ_mth_id; } set { _integ_mth_id = value; } }
        public string calib_mth_id { get { return _calib_mth_id; } set { _calib_mth_id = value; } }

        public cfs_vsam_data()
        {
        }

        public cfs_vsam_data(cfs_vsam_data from)
        {
            num_inj = from.num_inj;
            mth_id = from.mth_id;
            integ_mth_id = from.integ_mth_id;
            calib_mth_id = from.calib_mth_id;
        }
    }
}
