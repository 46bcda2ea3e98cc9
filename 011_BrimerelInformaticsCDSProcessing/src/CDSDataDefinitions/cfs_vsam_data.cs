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
        public int num_inj { get; set; }
        public string mth_id { get; set; }
        public string integ_mth_id { get; set; }
        public string calib_mth_id { get; set; }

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
