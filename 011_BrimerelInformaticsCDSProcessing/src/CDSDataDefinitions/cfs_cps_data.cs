using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A row of the workbook's CPS table. The code names the type and copies it, but reads no
    /// field of it.
    /// </summary>
    [Serializable]
    internal class cfs_cps_data
    {
        public cfs_cps_data()
        {
        }

        public cfs_cps_data(cfs_cps_data from)
        {
        }
    }
}
