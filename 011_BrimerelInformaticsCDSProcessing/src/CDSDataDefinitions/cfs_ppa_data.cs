/*
 * Holds 47 values, made up of doubles, ints, bools and values of Integration- and
 * SystemSuitability-named types, each behind a property that stores and returns it without checks.
 * An instance is made empty, from all 47 values in one call, or as a field-by-field copy of
 * another. There is no other behavior, so any rule on these values is up to the code that reads
 * them. Nothing links one field to another: start_x and end_x, or width_fit_lo and width_fit_hi,
 * may be set in any order and any relation.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// [Serializable] means formatters store every private field by name, including the ones near
    /// the end of the list, so renaming a field or changing its type changes the saved layout.
    /// </summary>
    [Serializable]
    internal class cfs_ppa_data
    {
        /// <summary>
        /// start_x and end_x are independent doubles; no code here checks their order.
        /// </summary>
        private double _start_x;
        private double _end_x;
        /// <summary>
        /// start_trend and end_trend take whole numbers only, while the thresholds declared next to
        /// them are doubles.
        /// </summary>
        private int _start_trend;
        private int _end_trend;
        private double _start_thresh;
        private double _end_thresh;
        private double _shld_sens;
        /// <summary>
        /// shld_sens, skim_sens and skim_curv are independent doubles; skim_type further down is
        /// stored separately, and nothing here ties it to them.
        /// </summary>
        private double _skim_sens;
        private double _skim_curv;
        /// <summary>
        /// suppress and negative, like every other field, are copied as they stand by the copy
        /// constructor; nothing resets them when another setting changes.
        /// </summary>
        private IntegrationSuppress _suppress;
        private bool _negative;

        /// <summary>
        /// The four IntegrationFit fields share one type, so in the 47-parameter constructor
        /// fit_start, fit_end, fit_valleys and fit_maxima are told apart only by position: swapping
        /// two still compiles.
        /// </summary>
        private IntegrationFit _fit_start;
        private IntegrationFit _fit_end;
        private IntegrationFit _fit_valleys;
        private IntegrationFit _fit_maxima;

        private bool _force_base;
        /// <summary>
        /// stats_to_calc holds a StatsToCalculateFlags value as given; this class neither combines
        /// nor checks it.
        /// </summary>
        private StatsToCalculateFlags _stats_to_calc;
        /// <summary>
        /// sg_poly and sg_num_pts are unchecked ints; nothing here relates one to the other or
        /// rejects 0 or negative values.
        /// </summary>
        private int _sg_poly;
        private int _sg_num_pts;
        /// <summary>
        /// integ_type is a plain int rather than an enum-typed field, so any int value is stored
        /// without a range check.
        /// </summary>
        private int _integ_type;
        /// <summary>
        /// The run of twelve doubles from max_fit_lo through reject_area is passed by position in
        /// the long constructor; a misplaced argument in that run still compiles, so named
        /// arguments are the way to keep each value on its own field.
        /// </summary>
        private double _max_fit_lo;
        private double _width_fit_lo;
        private double _width_fit_hi;
        private double _tail_factor_lo;
        private double _tail_factor_hi;
        private double _moment_hi;
        private double _tail_factor_pos;
        private double _asymm_ratio_pos;
        private double _void_vol_time;
        private double _reject_hght;
        private double _reject_width;
        private double _reject_area;
        private IntegrationSkimType _skim_type;
        private SystemSuitabilityType _body_id;
        /// <summary>
        /// vv_time_type and void_vol_time are stored separately; this class does not derive one
        /// from the other.
        /// </summary>
        private SystemSuitabilityVoidVolumeTime _vv_time_type;
        /// <summary>
        /// res_ratio_const, col_eff_const and col_length are plain doubles with no range or unit
        /// enforced here; a 0 is stored like any other value.
        /// </summary>
        private double _res_ratio_const;
        private double _col_eff_const;
        private SystemSuitabilityWidthType _width_type;
        private double _col_length;

        /// <summary>
        /// default_tick and bunch_size sit in the long constructor after col_length and before
        /// res_pk_type; keep that position when calling it positionally.
        /// </summary>
        private bool _default_tick;
        private int _bunch_size;

        /// <summary>
        /// res_pk_type is declared apart from the other suitability settings but comes right after
        /// bunch_size in both constructors.
        /// </summary>
        private SystemSuitabilityResolutionPeakType _res_pk_type;

        /// <summary>
        /// The last five fields are exposed through expanded-form properties, three of them with
        /// PascalCase names, but they store and return values exactly like the compact properties
        /// above.
        /// </summary>
        private int _channel_no;
        private bool _ce_correction;
        private bool _includeAreaBelowBaseline;
        private IntegrationSetBaseline _horizontalBaseline;
        private IntegrationSplitPeak _splitPeak;

        public double start_x
        {
            get { return _start_x; }
            set { _start_x = value; }
        }

        public double end_x
        {
            get { return _end_x; }
            set { _end_x = value; }
        }

        public int start_trend
        {
            get { return _start_trend; }
            set { _start_trend = value; }
        }

        public int end_trend
        {
            get { return _end_trend; }
            set { _end_trend = value; }
        }

        public double start_thresh
        {
            get { return _start_thresh; }
            set { _start_thresh = value; }
        }

        public double end_thresh
        {
            get { return _end_thresh; }
            set { _end_thresh = value; }
        }

        public double shld_sens
        {
            get { return _shld_sens; }
            set { _shld_sens = value; }
        }

        public double skim_sens
        {
            get { return _skim_sens; }
            set { _skim_sens = value; }
        }

        public double skim_curv
        {
            get { return _skim_curv; }
            set { _skim_curv = value; }
        }

        public IntegrationSuppress suppress
        {
            get { return _suppress; }
            set { _suppress = value; }
        }

        public bool negative
        {
            get { return _negative; }
            set { _negative = value; }
        }

        public IntegrationFit fit_start
        {
            get { return _fit_start; }
            set { _fit_start = value; }
        }

        public IntegrationFit fit_end
        {
            get { return _fit_end; }
            set { _fit_end = value; }
        }

        public IntegrationFit fit_valleys
        {
            get { return _fit_valleys; }
            set { _fit_valleys = value; }
        }

        public IntegrationFit fit_maxima
        {
            get { return _fit_maxima; }
            set { _fit_maxima = value; }
        }

        public bool force_base
        {
            get { return _force_base; }
            set { _force_base = value; }
        }

        public StatsToCalculateFlags stats_to_calc
        {
            get { return _stats_to_calc; }
            set { _stats_to_calc = value; }
        }

        public int sg_poly
        {
            get { return _sg_poly; }
            set { _sg_poly = value; }
        }

        public int sg_num_pts
        {
            get { return _sg_num_pts; }
            set { _sg_num_pts = value; }
        }

        public int integ_type
        {
            get { return _integ_type; }
            set { _integ_type = value; }
        }

        public double max_fit_lo
        {
            get { return _max_fit_lo; }
            set { _max_fit_lo = value; }
        }

        public double width_fit_lo
        {
            get { return _width_fit_lo; }
            set { _width_fit_lo = value; }
        }

        public double width_fit_hi
        {
            get { return _width_fit_hi; }
            set { _width_fit_hi = value; }
        }

        public double tail_factor_lo
        {
            get { return _tail_factor_lo; }
            set { _tail_factor_lo = value; }
        }

        public double tail_factor_hi
        {
            get { return _tail_factor_hi; }
            set { _tail_factor_hi = value; }
        }

        public double moment_hi
        {
            get { return _moment_hi; }
            set { _moment_hi = value; }
        }

        public double tail_factor_pos
        {
            get { return _tail_factor_pos; }
            set { _tail_factor_pos = value; }
        }

        public double asymm_ratio_pos
        {
            get { return _asymm_ratio_pos; }
            set { _asymm_ratio_pos = value; }
        }

        public double void_vol_time
        {
            get { return _void_vol_time; }
            set { _void_vol_time = value; }
        }

        public double reject_hght
        {
            get { return _reject_hght; }
            set { _reject_hght = value; }
        }

        public double reject_width
        {
            get { return _reject_width; }
            set { _reject_width = value; }
        }

        public double reject_area
        {
            get { return _reject_area; }
            set { _reject_area = value; }
        }

        public IntegrationSkimType skim_type
        {
            get { return _skim_type; }
            set { _skim_type = value; }
        }

        public SystemSuitabilityType body_id
        {
            get { return _body_id; }
            set { _body_id = value; }
        }

        public SystemSuitabilityVoidVolumeTime vv_time_type
        {
            get { return _vv_time_type; }
            set { _vv_time_type = value; }
        }

        public double res_ratio_const
        {
            get { return _res_ratio_const; }
            set { _res_ratio_const = value; }
        }

        public double col_eff_const
        {
            get { return _col_eff_const; }
            set { _col_eff_const = value; }
        }

        public SystemSuitabilityWidthType width_type
        {
            get { return _width_type; }
            set { _width_type = value; }
        }

        public double col_length
        {
            get { return _col_length; }
            set { _col_length = value; }
        }

        public bool default_tick
        {
            get { return _default_tick; }
            set { _default_tick = value; }
        }

        public int bunch_size
        {
            get { return _bunch_size; }
            set { _bunch_size = value; }
        }

        public SystemSuitabilityResolutionPeakType res_pk_type
        {
            get { return _res_pk_type; }
            set { _res_pk_type = value; }
        }

        /// <summary>
        /// A negative or 0 channel number is stored as given.
        /// </summary>
        public int channel_no
        {
            get
            {
                return _channel_no;
            }
            set
            {
                _channel_no = value;
            }
        }

        public bool ce_correction
        {
            get
            {
                return _ce_correction;
            }
            set
            {
                _ce_correction = value;
            }
        }

        public bool IncludeAreaBelowBaseline
        {
            get
            {
                return _includeAreaBelowBaseline;
            }
            set
            {
                _includeAreaBelowBaseline = value;
            }
        }

        public IntegrationSetBaseline HorizontalBaseline
        {
            get
            {
                return _horizontalBaseline;
            }
            set
            {
                _horizontalBaseline = value;
            }
        }

        public IntegrationSplitPeak SplitPeak
        {
            get
            {
                return _splitPeak;
            }
            set
            {
                _splitPeak = value;
            }
        }

        /// <summary>
        /// Leaves every field at its type's default: 0 for numbers, false for bools, and the
        /// default of each other type, until the setters run.
        /// </summary>
        public cfs_ppa_data()
        {
        }

        /// <summary>
        /// Copies all 47 values through the source's public properties, the last five included; a
        /// field added to the class must be added here too or copies will leave it at its default.
        /// A null source throws NullReferenceException at the first read.
        /// </summary>
        public cfs_ppa_data(cfs_ppa_data from)
        {
            _start_x = from.start_x;
            _end_x = from.end_x;
            _start_trend = from.start_trend;
            _end_trend = from.end_trend;
            _start_thresh = from.start_thresh;
            _end_thresh = from.end_thresh;
            _shld_sens = from.shld_sens;
            _skim_sens = from.skim_sens;
            _skim_curv = from.skim_curv;
            _suppress = from.suppress;
            _negative = from.negative;
            _fit_start = from.fit_start;
            _fit_end = from.fit_end;
            _fit_valleys = from.fit_valleys;
            _fit_maxima = from.fit_maxima;
            _force_base = from.force_base;
            _stats_to_calc = from.stats_to_calc;
            _sg_poly = from.sg_poly;
            _sg_num_pts = from.sg_num_pts;
            _integ_type = from.integ_type;
            _max_fit_lo = from.max_fit_lo;
            _width_fit_lo = from.width_fit_lo;
            _width_fit_hi = from.width_fit_hi;
            _tail_factor_lo = from.tail_factor_lo;
            _tail_factor_hi = from.tail_factor_hi;
            _moment_hi = from.moment_hi;
            _tail_factor_pos = from.tail_factor_pos;
            _asymm_ratio_pos = from.asymm_ratio_pos;
            _void_vol_time = from.void_vol_time;
            _reject_hght = from.reject_hght;
            _reject_width = from.reject_width;
            _reject_area = from.reject_area;
            _skim_type = from.skim_type;
            _body_id = from.body_id;
            _vv_time_type = from.vv_time_type;
            _res_ratio_const = from.res_ratio_const;
            _col_eff_const = from.col_eff_const;
            _width_type = from.width_type;
            _col_length = from.col_length;
            _default_tick = from.default_tick;
            _bunch_size = from.bunch_size;
            _res_pk_type = from.res_pk_type;
            _channel_no = from.channel_no;
            _ce_correction = from.ce_correction;
            _includeAreaBelowBaseline = from.IncludeAreaBelowBaseline;
            _horizontalBaseline = from.HorizontalBaseline;
            _splitPeak = from.SplitPeak;
        }

        /// <summary>
        /// Takes all 47 values in field-declaration order and stores each one unchanged; callers
        /// must match that order exactly, since many neighbouring parameters share a type.
        /// </summary>
        public cfs_ppa_data(
            double start_x,
            double end_x,
            int start_trend,
            int end_trend,
            double start_thresh,
            double end_thresh,
            double shld_sens,
            double skim_sens,
            double skim_curv,
            IntegrationSuppress suppress,
            bool negative,
            IntegrationFit fit_start,
            IntegrationFit fit_end,
            IntegrationFit fit_valleys,
            IntegrationFit fit_maxima,
            bool force_base,
            StatsToCalculateFlags stats_to_calc,
            int sg_poly,
            int sg_num_pts,
            int integ_type,
            double max_fit_lo,
            double width_fit_lo,
            double width_fit_hi,
            double tail_factor_lo,
            double tail_factor_hi,
            double moment_hi,
            double tail_factor_pos,
            double asymm_ratio_pos,
            double void_vol_time,
            double reject_hght,
            double reject_width,
            double reject_area,
            IntegrationSkimType skim_type,
            SystemSuitabilityType body_id,
            SystemSuitabilityVoidVolumeTime vv_time_type,
            double res_ratio_const,
            double col_eff_const,
            SystemSuitabilityWidthType width_type,
            double col_length,
            bool default_tick,
            int bunch_size,
            SystemSuitabilityResolutionPeakType res_pk_type,
            int channel_no,
            bool ce_correction,
            bool includeAreaBelowBaseline,
            IntegrationSetBaseline horizontalBaseline,
            IntegrationSplitPeak splitPeak)
        {
            // No argument is validated or normalised; for example an end_x lower than start_x, or
            // an sg_num_pts of 0, is kept as passed.
            _start_x = start_x;
            _end_x = end_x;
            _start_trend = start_trend;
            _end_trend = end_trend;
            _start_thresh = start_thresh;
            _end_thresh = end_thresh;
            _shld_sens = shld_sens;
            _skim_sens = skim_sens;
            _skim_curv = skim_curv;
            _suppress = suppress;
            _negative = negative;
            _fit_start = fit_start;
            _fit_end = fit_end;
            _fit_valleys = fit_valleys;
            _fit_maxima = fit_maxima;
            _force_base = force_base;
            _stats_to_calc = stats_to_calc;
            _sg_poly = sg_poly;
            _sg_num_pts = sg_num_pts;
            _integ_type = integ_type;
            _max_fit_lo = max_fit_lo;
            _width_fit_lo = width_fit_lo;
            _width_fit_hi = width_fit_hi;
            _tail_factor_lo = tail_factor_lo;
            _tail_factor_hi = tail_factor_hi;
            _moment_hi = moment_hi;
            _tail_factor_pos = tail_factor_pos;
            _asymm_ratio_pos = asymm_ratio_pos;
            _void_vol_time = void_vol_time;
            _reject_hght = reject_hght;
            _reject_width = reject_width;
            _reject_area = reject_area;
            _skim_type = skim_type;
            _body_id = body_id;
            _vv_time_type = vv_time_type;
            _res_ratio_const = res_ratio_const;
            _col_eff_const = col_eff_const;
            _width_type = width_type;
            _col_length = col_length;
            _default_tick = default_tick;
            _bunch_size = bunch_size;
            _res_pk_type = res_pk_type;
            // The final five parameters feed the expanded-form properties;
            // includeAreaBelowBaseline, horizontalBaseline and splitPeak land behind the
            // properties IncludeAreaBelowBaseline, HorizontalBaseline and SplitPeak.
            _channel_no = channel_no;
            _ce_correction = ce_correction;
            _includeAreaBelowBaseline = includeAreaBelowBaseline;
            _horizontalBaseline = horizontalBaseline;
            _splitPeak = splitPeak;
        }
    }
}
