/*
 * Holds one set of system-suitability settings: which statistics to calculate, numeric limits and
 * constants, several enum choices, and two boolean switches. It can be built empty, from a full
 * argument list, or copied field by field from another instance. ExportInitializer writes the
 * settings as C# source that calls the full constructor again. The constructor, the copy
 * constructor and the export all list the twenty values in the same order as the field
 * declarations, and that order must stay aligned across all three.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Serializable, so the private field names and types are part of the stored form.
    /// </summary>
    [System.Serializable()]
    internal class cfs_ss_data
    {
        #region Fields
        /// <summary>
        /// Its type name reads as a flags enum, and it is emitted through
        /// ExportUtility.describe_enum like the other enum fields.
        /// </summary>
        private StatsToCalculateFlags _stats_to_calc;
        /// <summary>
        /// The numeric limits and constants here are stored as given; for example, width_fit_lo is
        /// not checked to be below width_fit_hi.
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
        /// <summary>
        /// body_id and calculation_base share the SystemSuitabilityType enum but are separate
        /// fields that are set and copied independently.
        /// </summary>
        private SystemSuitabilityType _body_id;
        private SystemSuitabilityVoidVolumeTime _vv_time_type;
        private double _res_ratio_const;
        private double _col_eff_const;
        private SystemSuitabilityWidthType _width_type;
        private double _col_length;
        /// <summary>
        /// default_tick and enabled are plain flags with no behaviour attached in this class; they
        /// are only stored, copied and exported.
        /// </summary>
        private bool _default_tick;
        private SystemSuitabilityResolutionPeakType _res_pk_type;
        private bool _enabled;
        private SystemSuitabilityType _calculation_base;
        #endregion Fields

        #region Properties

        public StatsToCalculateFlags stats_to_calc { get { return _stats_to_calc;}
            set { _stats_to_calc = value;}
        }

        public double max_fit_lo { get { return _max_fit_lo;}
            set { _max_fit_lo = value;}
        }

        public double width_fit_lo { get { return _width_fit_lo;}
            set { _width_fit_lo = value;}
        }

        public double width_fit_hi { get { return _width_fit_hi;}
            set { _width_fit_hi = value;}
        }

        public double tail_factor_lo { get { return _tail_factor_lo;}
            set { _tail_factor_lo = value;}
        }

        public double tail_factor_hi { get { return _tail_factor_hi;}
            set { _tail_factor_hi = value;}
        }

        public double moment_hi { get { return _moment_hi;}
            set { _moment_hi = value;}
        }

        public double tail_factor_pos { get { return _tail_factor_pos;}
            set { _tail_factor_pos = value;}
        }

        public double asymm_ratio_pos { get { return _asymm_ratio_pos;}
            set { _asymm_ratio_pos = value;}
        }

        public double void_vol_time { get { return _void_vol_time;}
            set { _void_vol_time = value;}
        }

        public SystemSuitabilityType body_id { get { return _body_id;}
            set { _body_id = value;}
        }

        public SystemSuitabilityVoidVolumeTime vv_time_type { get { return _vv_time_type;}
            set { _vv_time_type = value;}
        }

        public double res_ratio_const { get { return _res_ratio_const;}
            set { _res_ratio_const = value;}
        }

        public double col_eff_const { get { return _col_eff_const;}
            set { _col_eff_const = value;}
        }

        public SystemSuitabilityWidthType width_type { get { return _width_type;}
            set { _width_type = value;}
        }

        public double col_length { get { return _col_length;}
            set { _col_length = value;}
        }

        public bool default_tick { get { return _default_tick;}
            set { _default_tick = value;}
        }

        public SystemSuitabilityResolutionPeakType res_pk_type { get { return _res_pk_type;}
            set { _res_pk_type = value;}
        }

        public bool enabled { get { return _enabled;}
            set { _enabled = value;}
        }

        public SystemSuitabilityType calculation_base { get { return _calculation_base;}
            set { _calculation_base = value;}
        }
		#endregion Properties

		//
		// Default constructor
		//
		public cfs_ss_data()
		{
		}

        /// <summary>
        /// The argument order matches the field declaration order and the order ExportInitializer
        /// writes, which is what lets exported text rebuild the same settings.
        /// </summary>
        public cfs_ss_data(
            StatsToCalculateFlags stats_to_calc,
            double max_fit_lo ,
            double width_fit_lo ,
            double width_fit_hi ,
            double tail_factor_lo ,
            double tail_factor_hi ,
            double moment_hi ,
            double tail_factor_pos ,
            double asymm_ratio_pos ,
            double void_vol_time ,
            SystemSuitabilityType body_id ,
            SystemSuitabilityVoidVolumeTime vv_time_type ,
            double res_ratio_const ,
            double col_eff_const ,
            SystemSuitabilityWidthType width_type ,
            double col_length ,
            bool default_tick ,
            SystemSuitabilityResolutionPeakType res_pk_type ,
            bool enabled ,
            SystemSuitabilityType calculation_base
            )
        {
            _stats_to_calc = stats_to_calc;
            _max_fit_lo = max_fit_lo;
            _width_fit_lo = width_fit_lo;
            _width_fit_hi = width_fit_hi;
            _tail_factor_lo = tail_factor_lo;
            _tail_factor_hi = tail_factor_hi;
            _moment_hi = moment_hi;
            _tail_factor_pos = tail_factor_pos;
            _asymm_ratio_pos = asymm_ratio_pos;
            _void_vol_time = void_vol_time;
            _body_id = body_id;
            _vv_time_type = vv_time_type;
            _res_ratio_const = res_ratio_const;
            _col_eff_const = col_eff_const;
            _width_type = width_type;
            _col_length = col_length;
            _default_tick = default_tick;
            _res_pk_type = res_pk_type;
            _enabled = enabled ;
            _calculation_base = calculation_base;
        }

        /// <summary>
        /// Copies directly from the source's properties, because this class has no CopyValues
        /// helper; any new field must be added here by hand. A null source throws a
        /// NullReferenceException.
        /// </summary>
        public cfs_ss_data(cfs_ss_data from)
        {
            _stats_to_calc = from.stats_to_calc;
            _max_fit_lo = from.max_fit_lo ;
            _width_fit_lo = from.width_fit_lo;
            _width_fit_hi = from.width_fit_hi;
            _tail_factor_lo = from.tail_factor_lo;
            _tail_factor_hi = from.tail_factor_hi ;
            _moment_hi = from.moment_hi ;
            _tail_factor_pos = from.tail_factor_pos;
            _asymm_ratio_pos = from.asymm_ratio_pos;
            _void_vol_time = from.void_vol_time;
            _body_id = from.body_id;
            _vv_time_type = from.vv_time_type;
            _res_ratio_const = from.res_ratio_const;
            _col_eff_const = from.col_eff_const;
            _width_type = from.width_type;
            _col_length = from.col_length;
            _default_tick = from.default_tick ;
            _res_pk_type = from.res_pk_type;
            _enabled = from.enabled;
            _calculation_base = from.calculation_base;
        }

        #region Support Procedures
        /// <summary>
        /// Reads the public properties rather than the fields. They are plain pass-throughs, so the
        /// values are the same. The output is one constructor-call expression with no statement
        /// terminator or line break, for the caller to place inside larger generated code.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_ss_data(");
            // Every enum argument goes through ExportUtility.describe_enum, so the generated
            // source depends on that helper producing a valid C# enum expression.
            writer.Write(ExportUtility.describe_enum(stats_to_calc) + ", ");
            // Invariant culture keeps the decimal point a '.', so the number parses as a C# double
            // literal whatever the current culture.
            writer.Write(max_fit_lo.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(width_fit_lo.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(width_fit_hi.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(tail_factor_lo.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(tail_factor_hi.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(moment_hi.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(tail_factor_pos.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(asymm_ratio_pos.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(void_vol_time.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(body_id) + ", ");
            writer.Write(ExportUtility.describe_enum(vv_time_type) + ", ");
            writer.Write(res_ratio_const.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(col_eff_const.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(width_type) + ", ");
            writer.Write(col_length.ToString(CultureInfo.InvariantCulture) + ", ");
            // Lowercasing turns True and False into the C# keywords true and false.
            writer.Write(default_tick.ToString().ToLower() + ", ");
            writer.Write(ExportUtility.describe_enum(res_pk_type) + ", ");
            writer.Write(enabled.ToString().ToLower() + ", ");
            // The last argument closes the parenthesis instead of adding a separator.
            writer.Write(ExportUtility.describe_enum(calculation_base) + ")");
        }
        #endregion Support Procedures
    }
}
