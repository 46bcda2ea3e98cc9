using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A row of the workbook's FIELD table. The code names the type and copies it, but reads no
    /// field of it.
    /// </summary>
    [Serializable]
    internal class cfs_field_data
    {
        public cfs_field_data()
        {
        }

        public cfs_field_data(cfs_field_data from)
        {
        }
    }
}
