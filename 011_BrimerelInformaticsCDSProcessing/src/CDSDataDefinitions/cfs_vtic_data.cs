/*
 * Holds one channel's integration initial conditions as settable properties over private fields:
 * bunch size, thresholds, trends, skim settings, rejection limits, and the fit, suppress and
 * baseline options. Every field is an int, double, bool or enum value type. As a result, a copy
 * made by the copy constructor shares no state with its source, and changing one never affects the
 * other.
 */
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
        /// <summary>
        /// Each property below is a bare pass-through to its field, with no range checks. Negative
        /// thresholds, zero reject limits or an undefined enum number are stored exactly as set, so
        /// any checking has to happen where the values are read or entered.
        /// </summary>
        private int _channel_no;
        private int _bunch_size;
        private bool _ce_correction;
        private double _start_thresh;
        private double _end_thresh;
        private int _start_trend;
        private int _end_trend;
        private IntegrationSkimType _skim_type;
        private double _skim_sens;
        private double _skim_curv;
        private double _shld_sens;
        private double _reject_area;
        private double _reject_hght;
        private double _reject_width;
        private bool _negative;
        private bool _force_base;
        private IntegrationFit _fit_maxima;
        private IntegrationFit _fit_valleys;
        private IntegrationSuppress _suppress;

        public int channel_no { get { return _channel_no; } set { _channel_no = value; } }
        public int bunch_size { get { return _bunch_size; } set { _bunch_size = value; } }
        public bool ce_correction { get { return _ce_correction; } set { _ce_correction = value; } }
        public double start_thresh { get { return _start_thresh; } set { _start_thresh = value; } }
        public double end_thresh { get { return _end_thresh; } set { _end_thresh = value; } }
        public int start_trend { get { return _start_trend; } set { _start_trend = value; } }
        public int end_trend { get { return _end_trend; } set { _end_trend = value; } }
        public IntegrationSkimType skim_type { get { return _skim_type; } set { _skim_type = value; } }
        public double skim_sens { get { return _skim_sens; } set { _skim_sens = value; } }
        public double skim_curv { get { return _skim_curv; } set { _skim_curv = value; } }
        public double shld_sens { get { return _shld_sens; } set { _shld_sens = value; } }
        public double reject_area { get { return _reject_area; } set { _reject_area = value; } }
        public double reject_hght { get { return _reject_hght; } set { _reject_hght = value; } }
        public double reject_width { get { return _reject_width; } set { _reject_width = value; } }
        public bool negative { get { return _negative; } set { _negative = value; } }
        public bool force_base { get { return _force_base; } set { _force_base = value; } }
        public IntegrationFit fit_maxima { get { return _fit_maxima; } set { _fit_maxima = value; } }
        public IntegrationFit fit_valleys { get { return _fit_valleys; } set { _fit_valleys = value; } }
        public IntegrationSuppress suppress { get { return _suppress; } set { _suppress = value; } }

        /// <summary>
        /// Leaves every field at its type default: 0 for the ints, 0.0 for the doubles, false for
        /// the bools, and the zero value for each enum.
        /// </summary>
        public cfs_vtic_data()
        {
        }

        /// <summary>
        /// Copies all nineteen properties in declaration order through their setters. A null from
        /// throws NullReferenceException at the first read. A field added to the class also needs a
        /// line here; otherwise its copies silently keep the default from the parameterless
        /// constructor.
        /// </summary>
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
