// Stand-in for the maker's typed result-set tables (Brimerel.Informatics.CDS.Processing.AtlasDataReaders.ADR_*Table):
// each is the generic table over its row type.
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    internal class ADR_ANATable : ADRTable<cfs_ana_data> { }
    internal class ADR_CALCTable : ADRTable<CALCData> { }
    internal class ADR_CALMTable : ADRTable<cfs_calm_data> { }
    internal class ADR_CALSTable : ADRTable<cfs_cals_data> { }
    internal class ADR_CALVTable : ADRTable<cfs_calv_data> { }
    internal class ADR_CHANNELTable : ADRTable<cfs_channel_data> { }
    internal class ADR_CPSTable : ADRTable<cfs_cps_data> { }
    internal class ADR_DETFILETable : ADRTable<DETFILEData> { }
    internal class ADR_GIDGTable : ADRTable<cfs_gidg_data> { }
    internal class ADR_GIDMTable : ADRTable<cfs_gidm_data> { }
    internal class ADR_INJSTTable : ADRTable<INJSTData> { }
    internal class ADR_INJTable : ADRTable<cfs_inj_data> { }
    internal class ADR_ISTDTable : ADRTable<cfs_istd_data> { }
    internal class ADR_PIDPTable : ADRTable<cfs_pidp_data> { }
    internal class ADR_PKGTable : ADRTable<cfs_pkg_data> { }
    internal class ADR_PKMTable : ADRTable<cfs_pkm_data> { }
    internal class ADR_PKTTable : ADRTable<cfs_pkt_data> { }
    internal class ADR_PKTable : ADRTable<cfs_pk_data> { }
    internal class ADR_PPA3Table : ADRTable<cfs_ppa3_data> { }
    internal class ADR_PPATable : ADRTable<cfs_ppa_data> { }
    internal class ADR_SCMTable : ADRTable<cfs_scm_data> { }
    internal class ADR_SQCSTTable : ADRTable<cfs_sqcst_data> { }
    internal class ADR_STDTable : ADRTable<cfs_std_data> { }
    internal class ADR_VCHANNELTable : ADRTable<cfs_channel_data> { }
    internal class ADR_VSAMTable : ADRTable<VSAMData> { }
    internal class ADR_VTICTable : ADRTable<cfs_vtic_data> { }
    internal class ADR_VTIETable : ADRTable<cfs_vtie_data> { }
    internal class ADR_WbMthTable : ADRTable<cfs_wbmth_data> { }
    internal class AdrVhistTable : ADRTable<cfs_vhist_data> { }
    internal class AdrAudevtTable : ADRTable<AUDEVTData> { }
}
