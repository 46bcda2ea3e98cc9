/*
 * Carries the system-suitability results for one peak: its number and name, plus twenty calculated
 * doubles. These cover column capacity, tail factor, asymmetry and resolution ratios, several
 * column-efficiency variants, a custom group, and three custom peak widths. Objects are built
 * empty, from a full argument list, or copied, and SetResultsToNC puts every result back to the
 * shared CDSMaths.NOT_CALCULATED marker. ExportInitializer writes the values as C# source for the
 * full constructor. That constructor's parameter order differs from the field declaration order,
 * so the copy constructor, SetResultsToNC and ExportInitializer follow the constructor's grouping,
 * and a field change has to be made in all four places.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Serializable, so the private field set and names are part of the persisted form.
    /// </summary>
    [System.Serializable()]
    internal class cfs_ssres_data
    {
        #region Fields
		// Results for each SS calculate method
		//
        private int _pk_no;
        /// <summary>
        /// Identity of the peak the results belong to; SetResultsToNC clears it to 0 and an empty
        /// name rather than to the marker value.
        /// </summary>
        private string _pk_name;
        private double _col_cap;
        private double _asymm_ratio;
        private double _res_ratio;
        private double _tail_factor;
        /// <summary>
        /// The four *_col_eff_half fields each hold their own result; nothing in this class relates
        /// one to another.
        /// </summary>
        private double _bp_col_eff_half;
        private double _ep_col_eff_half;
        private double _jp_col_eff_half;
        private double _usp_col_eff_base;
        private double _usp_res_ratio;
        private double _tga_col_eff_half;
        /// <summary>
        /// The custom_* results are a separate group from the fixed-method results above and are
        /// reset, copied and exported as their own block.
        /// </summary>
        private double _custom_col_cap;
        private double _custom_col_eff_half;
        private double _custom_col_eff_base;
        private double _custom_col_eff_10pc;
        private double _custom_tail_factor;
        private double _custom_asymm_ratio;
        private double _custom_res_ratio;
        /// <summary>
        /// Widths at half height, at base and at 10 percent, passed and emitted as the last three
        /// constructor arguments.
        /// </summary>
        private double _custom_width_at_half_height;
        private double _custom_width_at_base;
        private double _custom_width_at_10pc;
        /// <summary>
        /// Declared last, but in the constructor and the export it sits before the three custom
        /// widths, so field order is not a guide to argument order.
        /// </summary>
        private double _gp_col_eff_10pc;
        #endregion Fields

        #region Properties

        public int pk_no { get { return _pk_no;}
            set { _pk_no = value;}
        }

        public string pk_name { get { return _pk_name;}
            set { _pk_name = value;}
        }

        public double col_cap { get { return _col_cap;}
            set { _col_cap = value;}
        }

        public double asymm_ratio { get { return _asymm_ratio;}
            set { _asymm_ratio = value;}
        }

        public double res_ratio { get { return _res_ratio;}
            set { _res_ratio = value;}
        }

        public double tail_factor { get { return _tail_factor;}
            set { _tail_factor = value;}
        }

        public double bp_col_eff_half { get { return _bp_col_eff_half;}
            set { _bp_col_eff_half = value;}
        }
		public double ep_col_eff_half { get { return _ep_col_eff_half;}
			set { _ep_col_eff_half = value;}
		}

		public double jp_col_eff_half { get { return _jp_col_eff_half;}
			set { _jp_col_eff_half = value;}
		}

		public double tga_col_eff_half { get { return _tga_col_eff_half;}
			set { _tga_col_eff_half = value;}
		}

        public double usp_col_eff_base { get { return _usp_col_eff_base;}
            set { _usp_col_eff_base = value;}
        }
        public double usp_res_ratio { get { return _usp_res_ratio;}
            set { _usp_res_ratio = value;}
        }
        

        public double custom_col_cap { get { return _custom_col_cap;}
            set { _custom_col_cap = value;}
        }

        public double custom_col_eff_half { get { return _custom_col_eff_half;}
            set { _custom_col_eff_half = value;}
        }

        public double custom_col_eff_base { get { return _custom_col_eff_base;}
            set { _custom_col_eff_base = value;}
        }

        public double custom_col_eff_10pc { get { return _custom_col_eff_10pc;}
            set { _custom_col_eff_10pc = value;}
        }

        public double custom_tail_factor { get { return _custom_tail_factor; }
            set { _custom_tail_factor = value; }
        }

        public double custom_asymm_ratio { get { return _custom_asymm_ratio;}
            set { _custom_asymm_ratio = value;}
        }

        public double custom_res_ratio { get { return _custom_res_ratio;}
            set { _custom_res_ratio = value;}
        }

        public double custom_width_at_half_height { get { return _custom_width_at_half_height; }
            set { _custom_width_at_half_height = value; }
        }
        public double custom_width_at_base { get { return _custom_width_at_base;}
            set { _custom_width_at_base = value;}
        }

        public double custom_width_at_10pc { get { return _custom_width_at_10pc; }
            set { _custom_width_at_10pc = value; }
        }

        public double gp_col_eff_10pc { get { return _gp_col_eff_10pc; }
            set { _gp_col_eff_10pc = value; }
        }

		#endregion Properties

		//
		// Default constructor
		//
		public cfs_ssres_data()
		{
		}

        /// <summary>
        /// Arguments are grouped differently from the fields. For example, tail_factor and
        /// bp_col_eff_half come before asymm_ratio, and gp_col_eff_10pc comes before the widths.
        /// Callers and the exported text must follow this list exactly, because a swap between two
        /// doubles still compiles.
        /// </summary>
        public cfs_ssres_data(
			int pk_no,
			string pk_name,
			double col_cap,
            double tail_factor,
			double bp_col_eff_half,
            double asymm_ratio,
            double res_ratio,
            double ep_col_eff_half,
			double jp_col_eff_half,
			double usp_col_eff_base,
			double usp_res_ratio,
			double tga_col_eff_half,
			double custom_col_cap,
			double custom_col_eff_half,
			double custom_col_eff_base,
			double custom_col_eff_10pc,
			double custom_tail_factor,
			double custom_asymm_ratio,
			double custom_res_ratio,
			double gp_col_eff_10pc,
			double custom_width_at_half_height,
			double custom_width_at_base,
			double custom_width_at_10pc)
        {
            // Assignments follow the parameter grouping, with blank lines between groups, so each
            // block can be checked against the matching block in the copy constructor,
            // SetResultsToNC and ExportInitializer.
            _pk_no = pk_no;
            _pk_name = pk_name;

            _col_cap = col_cap;
            _tail_factor = tail_factor;
            _bp_col_eff_half = bp_col_eff_half;

            _asymm_ratio = asymm_ratio;
            _res_ratio = res_ratio;
            _ep_col_eff_half = ep_col_eff_half;

            _jp_col_eff_half = jp_col_eff_half;
            _usp_col_eff_base = usp_col_eff_base;
            _usp_res_ratio = usp_res_ratio;

            _tga_col_eff_half = tga_col_eff_half;

            _custom_col_cap = custom_col_cap;
            _custom_col_eff_half = custom_col_eff_half;
            _custom_col_eff_base = custom_col_eff_base;
            _custom_col_eff_10pc = custom_col_eff_10pc;

            _custom_tail_factor = custom_tail_factor;
            _custom_asymm_ratio = custom_asymm_ratio;
            _custom_res_ratio = custom_res_ratio;

            _gp_col_eff_10pc = gp_col_eff_10pc;

            _custom_width_at_half_height = custom_width_at_half_height;
            _custom_width_at_base = custom_width_at_base;
            _custom_width_at_10pc = custom_width_at_10pc;
        }

        /// <summary>
        /// Copies all twenty-two values in the constructor's grouping; this class has no
        /// CopyValues, so any new field must be added here by hand. A null source throws a
        /// NullReferenceException.
        /// </summary>
        public cfs_ssres_data(cfs_ssres_data from)
        {
            _pk_no = from.pk_no;
            _pk_name = from.pk_name;

            _col_cap = from.col_cap;
            _tail_factor = from.tail_factor;
            _bp_col_eff_half = from.bp_col_eff_half;

            _asymm_ratio = from.asymm_ratio;
            _res_ratio = from.res_ratio;
            _ep_col_eff_half = from.ep_col_eff_half;

            _jp_col_eff_half = from.jp_col_eff_half;
            _usp_col_eff_base = from.usp_col_eff_base;
            _usp_res_ratio = from.usp_res_ratio;

            _tga_col_eff_half = from.tga_col_eff_half;

            _custom_col_cap = from.custom_col_cap;
            _custom_col_eff_half = from.custom_col_eff_half;
            _custom_col_eff_base = from.custom_col_eff_base;
            _custom_col_eff_10pc = from.custom_col_eff_10pc;

            _custom_tail_factor = from.custom_tail_factor;
            _custom_asymm_ratio = from.custom_asymm_ratio;
            _custom_res_ratio = from.custom_res_ratio;

            _gp_col_eff_10pc = from.gp_col_eff_10pc;

            _custom_width_at_half_height = from.custom_width_at_half_height;
            _custom_width_at_base = from.custom_width_at_base;
            _custom_width_at_10pc = from.custom_width_at_10pc;
        }

        /// <summary>
        /// Set all values back to the NOT CALCULATED result
        /// </summary>
        public void SetResultsToNC()
        {
            // The identity is cleared instead of marked, so after a reset the object no longer
            // names the peak it was used for.
            _pk_no = 0;
            _pk_name = "";

            // All twenty results take the shared CDSMaths.NOT_CALCULATED value. A
            // default-constructed object instead holds 0.0 in every result, so callers that need
            // the marker must call this method explicitly.
            _col_cap = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _tail_factor = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _bp_col_eff_half = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _asymm_ratio = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _res_ratio = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _ep_col_eff_half = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _jp_col_eff_half = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _usp_col_eff_base = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _usp_res_ratio = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _tga_col_eff_half = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _custom_col_cap = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_col_eff_half = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_col_eff_base = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_col_eff_10pc = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _custom_tail_factor = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_asymm_ratio = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_res_ratio = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _gp_col_eff_10pc = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;

            _custom_width_at_half_height = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_width_at_base = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
            _custom_width_at_10pc = CDSMathsUtilities.CDSMaths.NOT_CALCULATED;
        }

        #region Support Procedures
        /// <summary>
        /// Writes a single new cfs_ssres_data(...) expression whose arguments follow the full
        /// constructor's order, not the field declaration order, with no trailing terminator or
        /// line break.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_ssres_data(");
			
            writer.Write(_pk_no.ToString() + ", ");
            // The name is emitted as an @"..." verbatim literal, so backslashes need no escaping
            // in the generated source.
            writer.Write("@\"" + _pk_name + "\", ");

            // Invariant-culture formatting keeps '.' as the decimal separator, so the text is a
            // valid C# double literal on any machine.
            writer.Write(_col_cap.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_tail_factor.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_bp_col_eff_half.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_asymm_ratio.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_res_ratio.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_ep_col_eff_half.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_jp_col_eff_half.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_usp_col_eff_base.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_usp_res_ratio.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_tga_col_eff_half.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_custom_col_cap.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_col_eff_half.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_col_eff_base.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_col_eff_10pc.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_custom_tail_factor.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_asymm_ratio.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_res_ratio.ToString(CultureInfo.InvariantCulture) + ", ");

            // gp_col_eff_10pc is written here, before the widths, to match its constructor
            // position.
            writer.Write(_gp_col_eff_10pc.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(_custom_width_at_half_height.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_custom_width_at_base.ToString(CultureInfo.InvariantCulture) + ", ");
            // The last width closes the argument list.
            writer.Write(_custom_width_at_10pc.ToString(CultureInfo.InvariantCulture) + ")");
        }
        #endregion Support Procedures
    }
}
