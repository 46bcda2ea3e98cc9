using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A row of the workbook's INJST table: the acquisition status of one injection of a sample.
    /// </summary>
    [Serializable]
    internal class cfs_injst_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; set; }
        public AcquisitionState acq_status { get; set; }
    }
}
