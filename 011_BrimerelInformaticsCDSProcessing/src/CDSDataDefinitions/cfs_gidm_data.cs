using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// One group identification entry of the method (GIDM table): a named group lists a peak
    /// name, a timed group a start and end time.
    /// </summary>
    [Serializable]
    internal class cfs_gidm_data
    {
        public int channel_no { get; set; }
        public string gp_name { get; set; }
        public GroupIdentType gp_type { get; set; }
        public string pk_name { get; set; }
        public GroupQuantType quant_type { get; set; }
        public double start { get; set; }
        public double end { get; set; }

        public cfs_gidm_data()
        {
        }

        public cfs_gidm_data(cfs_gidm_data from)
        {
            channel_no = from.channel_no;
            gp_name = from.gp_name;
            gp_type = from.gp_type;
            pk_name = from.pk_name;
            quant_type = from.quant_type;
            start = from.start;
            end = from.end;
        }
    }
}
