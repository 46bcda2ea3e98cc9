/*
 * Adds a spare cfs_vtie_data record, TRset, to everything VTIETable provides.
 */
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    class VTIETempTable : VTIETable
    {      
        public cfs_vtie_data TRset = new cfs_vtie_data();
    }
}
