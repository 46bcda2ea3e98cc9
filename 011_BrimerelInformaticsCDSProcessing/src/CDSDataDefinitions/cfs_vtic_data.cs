using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Integration method initial conditions of one channel (VTIC table). The copy constructor
    /// copies every field.
    /// </summary>
    [Serializable]
    internal class cfs_vtic_data
    {
        public int channel_no { get; set; }
        public int bunch_size { get; set; }
        public bool ce_correction { get; set; }
        public double start_thresh { get; set; }
        public double end_thresh { get; set; }
        public int start_trend { get; set; }
        public int end_trend { get; set; }
        public IntegrationSkimType skim_type { get; set; }
        public double skim_sens { get; set; }
        public double skim_curv { get; set; }
        public double shld_sens { get; set; }
        public double reject_area { get; set; }
        public double reject_hght { get; set; }
        public double reject_width { get; set; }
        public bool negative { get; set; }
        public bool force_base { get; set; }
        public IntegrationFit fit_maxima { get; set; }
        public IntegrationFit fit_valleys { get; set; }
        public IntegrationSuppress suppress { get; set; }

        public cfs_vtic_data()
        {
        }

        public cfs_vtic_data(cfs_vtic_data from)
        {
            channel_no = from.channel_no;
            bunch_size = from.bunch_size;
            ce_correction = from.ce_correction;
            start_thresh = from.start_thresh;
            end_thresh = from.end_thresh;
            start_trend = from.start_trend;
            end_trend = from.end_trend;
            skim_type = from.skim_type;
            skim_sens = from.skim_sens;
            skim_curv = from.skim_curv;
            shld_sens = from.shld_sens;
            reject_area = from.reject_area;
            reject_hght = from.reject_hght;
            reject_width = from.reject_width;
            negative = from.negative;
            force_base = from.force_base;
            fit_maxima = from.fit_maxima;
            fit_valleys = from.fit_valleys;
            suppress = from.suppress;
        }
    }
}
