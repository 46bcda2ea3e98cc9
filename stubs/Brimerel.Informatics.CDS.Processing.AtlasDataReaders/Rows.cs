// Stand-in for the maker's result-set rows (Brimerel.Informatics.CDS.Processing.AtlasDataReaders.*Data):
// the rows are 011's cfs_* rows, read by column name.
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    internal class VSAMData : cfs_vsam_data { }
    internal class INJSTData : cfs_injst_data { }
    internal class ANASTData { public string status { get; set; } public string user { get; set; } }
    internal class FIELDData : cfs_field_data { }
    internal class EXDDData : cfs_exdd_data { }
    internal class EXDIData : cfs_exdi_data { }
    internal class IRCRESULTData : cfs_ircresult_data { }
    internal class LIBSRCHRESData : cfs_libsrchres_data { }
    internal class AUDEVTData { public string evt { get; set; } public string user { get; set; } }

    /// <summary>A detector's raw data file kept apart from the workbook (ChromQuest, 3D).</summary>
    internal class DETFILEData
    {
        public int sample_no { get; set; }
        public int injection_no { get; set; }
        public int detector_no { get; set; }
        public string rawfile_name { get; set; }
    }

    internal class CALCData : cfs_calc_data { }
}
