using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A row of the workbook's INSTRMTH table. The code only names the type and reads no field of it.
    /// </summary>
    [Serializable]
    internal class cfs_instrmth_data
    {
    }
}
