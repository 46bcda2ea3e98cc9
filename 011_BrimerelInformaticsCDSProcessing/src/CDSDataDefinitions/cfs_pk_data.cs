/*
 * Holds one peak's record as a flat set of private backing fields behind plain get/set properties,
 * and moves that record between objects and out to text. Values come in through the positional
 * constructor or the setters. The copy constructor or CopyValues duplicate them. Three writers
 * send them out: ExportInitializer emits C# constructor source for regression tests,
 * WriteCsvToConsole prints a comma-separated row, and WritePeakIdentificationToGreyBoxOutput
 * writes a tab-separated row when the grey-box mode asks for full peak identification.
 * ClearPeakName withdraws an identification: it blanks the name and group strings and resets
 * warnings and amounts to CDSMaths.NOT_CALCULATED, leaving the measured shape values alone. The
 * constructor, copy constructor, CopyValues and ExportInitializer each list the fields by hand, so
 * a new field must be added to each of them, at the same position in the constructor parameters
 * and the exported argument list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;
using Brimerel.Informatics.CDS.Processing.Common;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Serializable lets formatters that honour this attribute write the private backing fields, so
    /// the field names below form part of any such serialized data; renaming one changes that form
    /// even though the public property names stay the same.
    /// </summary>
    [Serializable]
    class cfs_pk_data
    {
        /// <summary>
        /// Every value follows one pattern: a private field and a public property whose getter
        /// returns it and whose setter stores it unchecked. Negative numbers, NaN, null strings or
        /// any enum value are kept as given, so any range rules must be enforced by the code that
        /// fills the record.
        /// </summary>
        private int _pk_no;
        public int pk_no { get { return _pk_no; } set { _pk_no = value; } } 
        /// <summary>
        /// gp_no follows pk_no as the second value in the constructor, in the exported initializer
        /// and in both text rows, and like pk_no it is written as a plain integer.
        /// </summary>
        private int _gp_no;
        public int gp_no { get { return _gp_no; } set { _gp_no = value; } } 
        /// <summary>
        /// pk_name is blanked to an empty string by ClearPeakName together with IsIdentified, so an
        /// empty name marks a peak whose identification was withdrawn there; ExportInitializer
        /// writes it as a verbatim string literal.
        /// </summary>
        private string _pk_name;
        public string pk_name { get { return _pk_name; } set { _pk_name = value; } } 
        /// <summary>
        /// The left and right x/y pairs and base_left_y/base_right_y are written side by side in
        /// every output in the order left x, left y, left base, right x, right y, right base,
        /// matching their constructor positions.
        /// </summary>
        private double _pk_left_x;
        public double pk_left_x { get { return _pk_left_x; } set { _pk_left_x = value; } } 
        private double _pk_left_y;
        public double pk_left_y { get { return _pk_left_y; } set { _pk_left_y = value; } } 
        private double _base_left_y;
        public double base_left_y { get { return _base_left_y; } set { _base_left_y = value; } } 
        private double _pk_right_x;
        public double pk_right_x { get { return _pk_right_x; } set { _pk_right_x = value; } } 
        private double _pk_right_y;
        public double pk_right_y { get { return _pk_right_y; } set { _pk_right_y = value; } } 
        private double _base_right_y;
        public double base_right_y { get { return _base_right_y; } set { _base_right_y = value; } } 
        /// <summary>
        /// raw_max_x, raw_max_y and raw_hght pair with the fitted fit_max_x and fit_hght further
        /// down; ClearPeakName leaves both sets untouched because they describe the peak's shape,
        /// not its identification.
        /// </summary>
        private double _raw_max_x;
        public double raw_max_x { get { return _raw_max_x; } set { _raw_max_x = value; } } 
        private double _raw_max_y;
        public double raw_max_y { get { return _raw_max_y; } set { _raw_max_y = value; } } 
        private double _raw_hght;
        public double raw_hght { get { return _raw_hght; } set { _raw_hght = value; } } 

        /// <summary>
        /// features is written three ways: via ExportUtility.describe_enum in the initializer, via
        /// ToString in the CSV row, and with the d specifier in the grey-box row, so the same value
        /// can look different in each output.
        /// </summary>
        private PeakFeaturesValues _features;
        public PeakFeaturesValues features { get { return _features; } set { _features = value; } } 
        /// <summary>
        /// stats_avail and stats_warn are unsigned and are written unformatted as integers in every
        /// output; no shown code sets or tests individual bits in them.
        /// </summary>
        private uint _stats_avail;
        public uint stats_avail { get { return _stats_avail; } set { _stats_avail = value; } } 
        private uint _stats_warn;
        public uint stats_warn { get { return _stats_warn; } set { _stats_warn = value; } } 
        private double _fit_max_x;
        public double fit_max_x { get { return _fit_max_x; } set { _fit_max_x = value; } } 
        private double _fit_hght;
        public double fit_hght { get { return _fit_hght; } set { _fit_hght = value; } } 
        /// <summary>
        /// width_half, width_base and the later width_10pc are grouped together in CopyValues and
        /// the CSV row, but width_10pc sits much later in the constructor and exported argument
        /// list, so its position there must be kept in step.
        /// </summary>
        private double _width_half;
        public double width_half { get { return _width_half; } set { _width_half = value; } } 
        private double _width_base;
        public double width_base { get { return _width_base; } set { _width_base = value; } } 
        private double _area;
        public double area { get { return _area; } set { _area = value; } } 
        private double _m1;
        public double m1 { get { return _m1; } set { _m1 = value; } } 
        private double _m2;
        public double m2 { get { return _m2; } set { _m2 = value; } } 
        private double _m3;
        public double m3 { get { return _m3; } set { _m3 = value; } } 
        private double _m4;
        public double m4 { get { return _m4; } set { _m4 = value; } } 
        private double _col_cap;
        public double col_cap { get { return _col_cap; } set { _col_cap = value; } } 
        private double _col_eff_half;
        public double col_eff_half { get { return _col_eff_half; } set { _col_eff_half = value; } } 
        private double _col_eff_base;
        public double col_eff_base { get { return _col_eff_base; } set { _col_eff_base = value; } } 
        private double _tail_factor;
        public double tail_factor { get { return _tail_factor; } set { _tail_factor = value; } } 
        private double _asymm_ratio;
        public double asymm_ratio { get { return _asymm_ratio; } set { _asymm_ratio = value; } } 
        private double _res_ratio;
        public double res_ratio { get { return _res_ratio; } set { _res_ratio = value; } } 
        private double _id_mth_pk_x;
        public double id_mth_pk_x { get { return _id_mth_pk_x; } set { _id_mth_pk_x = value; } } 
        private double _scaled_pk_x;
        public double scaled_pk_x { get { return _scaled_pk_x; } set { _scaled_pk_x = value; } } 

        /// <summary>
        /// The height-based and area-based quantification sets each have a warning value plus
        /// absolute, pc, norm and mod amounts; ClearPeakName resets both warnings to CQ_NO_WARNINGS
        /// and all eight amounts to CDSMaths.NOT_CALCULATED.
        /// </summary>
        private QuantWarningValues _quant_warn_hght;
        public QuantWarningValues quant_warn_hght { get { return _quant_warn_hght; } set { _quant_warn_hght = value; } } 
        private double _amt_abs_hght;
        public double amt_abs_hght { get { return _amt_abs_hght; } set { _amt_abs_hght = value; } } 
        private double _amt_pc_hght;
        public double amt_pc_hght { get { return _amt_pc_hght; } set { _amt_pc_hght = value; } } 
        private double _amt_norm_hght;
        public double amt_norm_hght { get { return _amt_norm_hght; } set { _amt_norm_hght = value; } } 
        private double _amt_mod_hght;
        public double amt_mod_hght { get { return _amt_mod_hght; } set { _amt_mod_hght = value; } } 
        private QuantWarningValues _quant_warn_area;
        public QuantWarningValues quant_warn_area { get { return _quant_warn_area; } set { _quant_warn_area = value; } } 
        private double _amt_abs_area;
        public double amt_abs_area { get { return _amt_abs_area; } set { _amt_abs_area = value; } } 
        private double _amt_pc_area;
        public double amt_pc_area { get { return _amt_pc_area; } set { _amt_pc_area = value; } } 
        private double _amt_norm_area;
        public double amt_norm_area { get { return _amt_norm_area; } set { _amt_norm_area = value; } } 
        private double _amt_mod_area;
        public double amt_mod_area { get { return _amt_mod_area; } set { _amt_mod_area = value; } } 
        /// <summary>
        /// reject_flag is an int written as a plain integer; ClearPeakName keeps it, so a rejected
        /// peak stays marked after its name is cleared.
        /// </summary>
        private int _reject_flag;
        public int reject_flag { get { return _reject_flag; } set { _reject_flag = value; } } 
        /// <summary>
        /// is_istd is not reset by ClearPeakName, so the flag survives a withdrawn identification;
        /// ExportInitializer lowers its text so it compiles as a C# keyword.
        /// </summary>
        private bool _is_istd;
        public bool is_istd { get { return _is_istd; } set { _is_istd = value; } } 
        private double _rel_ret_time;
        public double rel_ret_time { get { return _rel_ret_time; } set { _rel_ret_time = value; } } 
        private double _ret_value;
        public double ret_value { get { return _ret_value; } set { _ret_value = value; } } 
        private double _uncorr_area;
        public double uncorr_area { get { return _uncorr_area; } set { _uncorr_area = value; } } 
        /// <summary>
        /// corrections and user_eq_warn are unsigned values written as plain integers; uncorr_area
        /// beside them is formatted like the other doubles.
        /// </summary>
        private uint _corrections;
        public uint corrections { get { return _corrections; } set { _corrections = value; } } 
        private uint _user_eq_warn;
        public uint user_eq_warn { get { return _user_eq_warn; } set { _user_eq_warn = value; } } 
        /// <summary>
        /// The three user amounts are reset to CDSMaths.NOT_CALCULATED by ClearPeakName along with
        /// the height and area mod amounts.
        /// </summary>
        private double _amt_mod_user3;
        public double amt_mod_user3 { get { return _amt_mod_user3; } set { _amt_mod_user3 = value; } } 
        private double _amt_mod_user4;
        public double amt_mod_user4 { get { return _amt_mod_user4; } set { _amt_mod_user4 = value; } } 
        private double _amt_mod_user5;
        public double amt_mod_user5 { get { return _amt_mod_user5; } set { _amt_mod_user5 = value; } } 
        private double _purity;
        public double purity { get { return _purity; } set { _purity = value; } } 

        /// <summary>
        /// spectral_max is an int and begins a set of fifteen such values; spectral_max2 to
        /// spectral_max15 follow much later, and every method handles them in numeric order right
        /// after IsIdentified.
        /// </summary>
        private int _spectral_max;
        public int spectral_max { get { return _spectral_max; } set { _spectral_max = value; } } 

        /// <summary>
        /// The left and right fit constants, gradients and half-maximum positions appear in the
        /// constructor, copies, initializer and CSV row but not in the grey-box row.
        /// </summary>
        private double _LeftFitConstant;
        public double LeftFitConstant { get { return _LeftFitConstant; } set { _LeftFitConstant = value; } } 
        private double _LeftFitGradient;
        public double LeftFitGradient { get { return _LeftFitGradient; } set { _LeftFitGradient = value; } } 
        private double _LeftXHalfMax;
        public double LeftXHalfMax { get { return _LeftXHalfMax; } set { _LeftXHalfMax = value; } } 
        private double _RightFitConstant;
        public double RightFitConstant { get { return _RightFitConstant; } set { _RightFitConstant = value; } } 
        private double _RightFitGradient;
        public double RightFitGradient { get { return _RightFitGradient; } set { _RightFitGradient = value; } } 
        private double _RightXHalfMax;
        public double RightXHalfMax { get { return _RightXHalfMax; } set { _RightXHalfMax = value; } } 
        private double _AreaPercent;
        public double AreaPercent { get { return _AreaPercent; } set { _AreaPercent = value; } } 
        private double _HeightPercent;
        public double HeightPercent { get { return _HeightPercent; } set { _HeightPercent = value; } } 
        /// <summary>
        /// PeakFitCoeffs is kept as one string and written as-is: as a verbatim literal in the
        /// initializer and unquoted in the CSV row.
        /// </summary>
        private string _PeakFitCoeffs;
        public string PeakFitCoeffs { get { return _PeakFitCoeffs; } set { _PeakFitCoeffs = value; } } 
        /// <summary>
        /// IsGroup, IsCalibrationGroup and GroupType are copied and exported but kept by
        /// ClearPeakName, whereas ParentGroupName and ParentGroupMembers are blanked there to empty
        /// strings.
        /// </summary>
        private bool _IsGroup;
        public bool IsGroup { get { return _IsGroup; } set { _IsGroup = value; } } 
        private string _ParentGroupName;
        public string ParentGroupName { get { return _ParentGroupName; } set { _ParentGroupName = value; } } 
        private double _width_10pc;
        public double width_10pc { get { return _width_10pc; } set { _width_10pc = value; } } 
        private string _ParentGroupMembers;
        public string ParentGroupMembers { get { return _ParentGroupMembers; } set { _ParentGroupMembers = value; } } 
        private bool _IsCalibrationGroup;
        public bool IsCalibrationGroup { get { return _IsCalibrationGroup; } set { _IsCalibrationGroup = value; } } 
        private GroupIdentType _GroupType;
        public GroupIdentType GroupType { get { return _GroupType; } set { _GroupType = value; } } 
        /// <summary>
        /// conc_area and conc_height are reset to CDSMaths.NOT_CALCULATED by ClearPeakName and
        /// appear near the end of both the CSV and grey-box rows.
        /// </summary>
        private double _conc_area;
        public double conc_area { get { return _conc_area; } set { _conc_area = value; } } 
        private double _conc_height;
        public double conc_height { get { return _conc_height; } set { _conc_height = value; } } 
        /// <summary>
        /// IsIdentified is set false by ClearPeakName in the same step that blanks pk_name;
        /// otherwise it changes only through its setter or a copy.
        /// </summary>
        private bool _IsIdentified;
        public bool IsIdentified { get { return _IsIdentified; } set { _IsIdentified = value; } }

        /// <summary>
        /// spectral_max2 to spectral_max15 are stored as separate fields, not an array, so each
        /// appears by name in the constructor, both copies, the initializer and the CSV row.
        /// </summary>
        private int _spectral_max2;
        public int spectral_max2 { get { return _spectral_max2; } set { _spectral_max2 = value; } }
        private int _spectral_max3;
        public int spectral_max3 { get { return _spectral_max3; } set { _spectral_max3 = value; } }
        private int _spectral_max4;
        public int spectral_max4 { get { return _spectral_max4; } set { _spectral_max4 = value; } }
        private int _spectral_max5;
        public int spectral_max5 { get { return _spectral_max5; } set { _spectral_max5 = value; } }
        private int _spectral_max6;
        public int spectral_max6 { get { return _spectral_max6; } set { _spectral_max6 = value; } }
        private int _spectral_max7;
        public int spectral_max7 { get { return _spectral_max7; } set { _spectral_max7 = value; } }
        private int _spectral_max8;
        public int spectral_max8 { get { return _spectral_max8; } set { _spectral_max8 = value; } }
        private int _spectral_max9;
        public int spectral_max9 { get { return _spectral_max9; } set { _spectral_max9 = value; } }
        private int _spectral_max10;
        public int spectral_max10 { get { return _spectral_max10; } set { _spectral_max10 = value; } }
        private int _spectral_max11;
        public int spectral_max11 { get { return _spectral_max11; } set { _spectral_max11 = value; } }
        private int _spectral_max12;
        public int spectral_max12 { get { return _spectral_max12; } set { _spectral_max12 = value; } }
        private int _spectral_max13;
        public int spectral_max13 { get { return _spectral_max13; } set { _spectral_max13 = value; } }
        private int _spectral_max14;
        public int spectral_max14 { get { return _spectral_max14; } set { _spectral_max14 = value; } }
        private int _spectral_max15;
        public int spectral_max15 { get { return _spectral_max15; } set { _spectral_max15 = value; } }

        /// <summary>
        /// pgf is the last constructor parameter and the last value of every output; in the CSV row
        /// it is the only double not passed through CDSMaths.FormatTestSigFigs.
        /// </summary>
        private double _pgf;
        public double pgf { get { return _pgf; } set { _pgf = value; } } 


        /// <summary>
        /// Leaves every field at its language default: numbers zero, bools false, strings null and
        /// enum fields at their zero value. It does not apply the CDSMaths.NOT_CALCULATED markers
        /// that ClearPeakName uses.
        /// </summary>
        public cfs_pk_data()
        {
        }

        /// <summary>
        /// Construct this class from in line values
        /// </summary>
        public cfs_pk_data(int pk_no, int gp_no, string pk_name, double pk_left_x, double pk_left_y, double base_left_y, double pk_right_x, double pk_right_y, double base_right_y, double raw_max_x, double raw_max_y, double raw_hght, PeakFeaturesValues features, uint stats_avail, uint stats_warn, double fit_max_x, double fit_hght, double width_half, double width_base, double area, double m1, double m2, double m3, double m4, double col_cap, double col_eff_half, double col_eff_base, double tail_factor, double asymm_ratio, double res_ratio, double id_mth_pk_x, double scaled_pk_x, QuantWarningValues quant_warn_hght, double amt_abs_hght, double amt_pc_hght, double amt_norm_hght, double amt_mod_hght, QuantWarningValues quant_warn_area, double amt_abs_area, double amt_pc_area, double amt_norm_area, double amt_mod_area, int reject_flag, bool is_istd, double rel_ret_time, double ret_value, double uncorr_area, uint corrections, uint user_eq_warn, double amt_mod_user3, double amt_mod_user4, double amt_mod_user5, double purity, int spectral_max, double LeftFitConstant, double LeftFitGradient, double LeftXHalfMax, double RightFitConstant, double RightFitGradient, double RightXHalfMax, double areaPercent, double heightPercent, string peakFitCoeffs, bool isGroup, string parentGroupName, double width_10pc, string parentGroupMembers, bool isCalibrationGroup, GroupIdentType groupType, double conc_area, double conc_height, bool isIdentified, int spectral_max2, int spectral_max3, int spectral_max4, int spectral_max5, int spectral_max6, int spectral_max7, int spectral_max8, int spectral_max9, int spectral_max10, int spectral_max11, int spectral_max12, int spectral_max13, int spectral_max14, int spectral_max15, double pgf)
        {
            // Arguments are stored straight into the backing fields in the order ExportInitializer
            // writes them, so that method's output compiles back through this constructor into an
            // object with the same values.
            _pk_no = pk_no;
            _gp_no = gp_no;
            _pk_name = pk_name;
            _pk_left_x = pk_left_x;
            _pk_left_y = pk_left_y;
            _base_left_y = base_left_y;
            _pk_right_x = pk_right_x;
            _pk_right_y = pk_right_y;
            _base_right_y = base_right_y;
            _raw_max_x = raw_max_x;
            _raw_max_y = raw_max_y;
            _raw_hght = raw_hght;
            _features = features;
            _stats_avail = stats_avail;
            _stats_warn = stats_warn;
            _fit_max_x = fit_max_x;
            _fit_hght = fit_hght;
            _width_half = width_half;
            _width_base = width_base;
            _area = area;
            _m1 = m1;
            _m2 = m2;
            _m3 = m3;
            _m4 = m4;
            _col_cap = col_cap;
            _col_eff_half = col_eff_half;
            _col_eff_base = col_eff_base;
            _tail_factor = tail_factor;
            _asymm_ratio = asymm_ratio;
            _res_ratio = res_ratio;
            _id_mth_pk_x = id_mth_pk_x;
            _scaled_pk_x = scaled_pk_x;
            _quant_warn_hght = quant_warn_hght;
            _amt_abs_hght = amt_abs_hght;
            _amt_pc_hght = amt_pc_hght;
            _amt_norm_hght = amt_norm_hght;
            _amt_mod_hght = amt_mod_hght;
            _quant_warn_area = quant_warn_area;
            _amt_abs_area = amt_abs_area;
            _amt_pc_area = amt_pc_area;
            _amt_norm_area = amt_norm_area;
            _amt_mod_area = amt_mod_area;
            _reject_flag = reject_flag;
            _is_istd = is_istd;
            _rel_ret_time = rel_ret_time;
            _ret_value = ret_value;
            _uncorr_area = uncorr_area;
            _corrections = corrections;
            _user_eq_warn = user_eq_warn;
            _amt_mod_user3 = amt_mod_user3;
            _amt_mod_user4 = amt_mod_user4;
            _amt_mod_user5 = amt_mod_user5;
            _purity = purity;
            _spectral_max = spectral_max;
            // Here the parameter shares the property's name and hides it inside the constructor,
            // so the right-hand side reads the argument, not the property.
            _LeftFitConstant = LeftFitConstant;
            _LeftFitGradient = LeftFitGradient;
            _LeftXHalfMax = LeftXHalfMax;
            _RightFitConstant = RightFitConstant;
            _RightFitGradient = RightFitGradient;
            _RightXHalfMax = RightXHalfMax;
            _AreaPercent = areaPercent;
            _HeightPercent = heightPercent;
            _PeakFitCoeffs = peakFitCoeffs;
            _IsGroup = isGroup;
            _ParentGroupName = parentGroupName;
            _width_10pc = width_10pc;
            _ParentGroupMembers = parentGroupMembers;
            _IsCalibrationGroup = isCalibrationGroup;
            _GroupType = groupType;
            _conc_area = conc_area;
            _conc_height = conc_height;
            _IsIdentified = isIdentified;
            _spectral_max2 = spectral_max2;
            _spectral_max3 = spectral_max3;
            _spectral_max4 = spectral_max4;
            _spectral_max5 = spectral_max5;
            _spectral_max6 = spectral_max6;
            _spectral_max7 = spectral_max7;
            _spectral_max8 = spectral_max8;
            _spectral_max9 = spectral_max9;
            _spectral_max10 = spectral_max10;
            _spectral_max11 = spectral_max11;
            _spectral_max12 = spectral_max12;
            _spectral_max13 = spectral_max13;
            _spectral_max14 = spectral_max14;
            _spectral_max15 = spectral_max15;
            _pgf = pgf;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="from">Class to copy values from</param>
        public cfs_pk_data(cfs_pk_data from)
        {
            // Reading properties of from throws NullReferenceException when from is null. Strings
            // are immutable, so sharing the references with the source does not couple the two
            // objects' text values.
            _pk_no = from.pk_no;
            _gp_no = from.gp_no;
            _pk_name = from.pk_name;
            _pk_left_x = from.pk_left_x;
            _pk_left_y = from.pk_left_y;
            _base_left_y = from.base_left_y;
            _pk_right_x = from.pk_right_x;
            _pk_right_y = from.pk_right_y;
            _base_right_y = from.base_right_y;
            _raw_max_x = from.raw_max_x;
            _raw_max_y = from.raw_max_y;
            _raw_hght = from.raw_hght;
            _features = from.features;
            _stats_avail = from.stats_avail;
            _stats_warn = from.stats_warn;
            _fit_max_x = from.fit_max_x;
            _fit_hght = from.fit_hght;
            _width_half = from.width_half;
            _width_base = from.width_base;
            _area = from.area;
            _m1 = from.m1;
            _m2 = from.m2;
            _m3 = from.m3;
            _m4 = from.m4;
            _col_cap = from.col_cap;
            _col_eff_half = from.col_eff_half;
            _col_eff_base = from.col_eff_base;
            _tail_factor = from.tail_factor;
            _asymm_ratio = from.asymm_ratio;
            _res_ratio = from.res_ratio;
            _id_mth_pk_x = from.id_mth_pk_x;
            _scaled_pk_x = from.scaled_pk_x;
            _quant_warn_hght = from.quant_warn_hght;
            _amt_abs_hght = from.amt_abs_hght;
            _amt_pc_hght = from.amt_pc_hght;
            _amt_norm_hght = from.amt_norm_hght;
            _amt_mod_hght = from.amt_mod_hght;
            _quant_warn_area = from.quant_warn_area;
            _amt_abs_area = from.amt_abs_area;
            _amt_pc_area = from.amt_pc_area;
            _amt_norm_area = from.amt_norm_area;
            _amt_mod_area = from.amt_mod_area;
            _reject_flag = from.reject_flag;
            _is_istd = from.is_istd;
            _rel_ret_time = from.rel_ret_time;
            _ret_value = from.ret_value;
            _uncorr_area = from.uncorr_area;
            _corrections = from.corrections;
            _user_eq_warn = from.user_eq_warn;
            _amt_mod_user3 = from.amt_mod_user3;
            _amt_mod_user4 = from.amt_mod_user4;
            _amt_mod_user5 = from.amt_mod_user5;
            _purity = from.purity;
            _spectral_max = from.spectral_max;
            _LeftFitConstant = from.LeftFitConstant;
            _LeftFitGradient = from.LeftFitGradient;
            _LeftXHalfMax = from.LeftXHalfMax;
            _RightFitConstant = from.RightFitConstant;
            _RightFitGradient = from.RightFitGradient;
            _RightXHalfMax = from.RightXHalfMax;
            _AreaPercent = from.AreaPercent;
            _HeightPercent = from.HeightPercent;
            _PeakFitCoeffs = from.PeakFitCoeffs;
            _IsGroup = from.IsGroup;
            _ParentGroupName = from.ParentGroupName;
            _width_10pc = from.width_10pc;
            _ParentGroupMembers = from.ParentGroupMembers;
            _IsCalibrationGroup = from.IsCalibrationGroup;
            _GroupType = from.GroupType;
            _conc_area = from.conc_area;
            _conc_height = from.conc_height;
            _IsIdentified = from.IsIdentified;
            _spectral_max2 = from.spectral_max2;
            _spectral_max3 = from.spectral_max3;
            _spectral_max4 = from.spectral_max4;
            _spectral_max5 = from.spectral_max5;
            _spectral_max6 = from.spectral_max6;
            _spectral_max7 = from.spectral_max7;
            _spectral_max8 = from.spectral_max8;
            _spectral_max9 = from.spectral_max9;
            _spectral_max10 = from.spectral_max10;
            _spectral_max11 = from.spectral_max11;
            _spectral_max12 = from.spectral_max12;
            _spectral_max13 = from.spectral_max13;
            _spectral_max14 = from.spectral_max14;
            _spectral_max15 = from.spectral_max15;
            _pgf = from.pgf;
        }

        /// <summary>
        /// Export an initializer peak for using in regression testing
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            // The culture is switched for the current thread because double.ToString follows it.
            // For example, under a culture with a comma decimal separator 2.5 prints as "2,5",
            // which in the generated argument list would read as two arguments, 2 and 5; invariant
            // culture gives "2.5".
            CultureInfo savedCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // The finally block puts the saved culture back even if a writer call throws, so other
            // code on this thread is not left running under invariant culture.
            try
            {
            // The emitted text is one C# object-creation expression with no trailing semicolon or
            // newline, so the caller decides how entries are separated.
            writer.Write("new cfs_pk_data(");
            writer.Write(pk_no.ToString() + ", ");
            writer.Write(gp_no.ToString() + ", ");
            // Strings are wrapped as @"..." verbatim literals so backslashes in the value need no
            // escaping; a null name concatenates as empty and comes out as @"".
            writer.Write("@\"" + pk_name + "\", ");
            writer.Write(pk_left_x.ToString() + ", ");
            writer.Write(pk_left_y.ToString() + ", ");
            writer.Write(base_left_y.ToString() + ", ");
            writer.Write(pk_right_x.ToString() + ", ");
            writer.Write(pk_right_y.ToString() + ", ");
            writer.Write(base_right_y.ToString() + ", ");
            writer.Write(raw_max_x.ToString() + ", ");
            writer.Write(raw_max_y.ToString() + ", ");
            writer.Write(raw_hght.ToString() + ", ");
            // Enum-typed values go through ExportUtility.describe_enum rather than ToString so the
            // text it returns can stand in the generated source.
            writer.Write(ExportUtility.describe_enum(features) + ", ");
            writer.Write(stats_avail.ToString() + ", ");
            writer.Write(stats_warn.ToString() + ", ");
            writer.Write(fit_max_x.ToString() + ", ");
            writer.Write(fit_hght.ToString() + ", ");
            writer.Write(width_half.ToString() + ", ");
            writer.Write(width_base.ToString() + ", ");
            writer.Write(area.ToString() + ", ");
            writer.Write(m1.ToString() + ", ");
            writer.Write(m2.ToString() + ", ");
            writer.Write(m3.ToString() + ", ");
            writer.Write(m4.ToString() + ", ");
            writer.Write(col_cap.ToString() + ", ");
            writer.Write(col_eff_half.ToString() + ", ");
            writer.Write(col_eff_base.ToString() + ", ");
            writer.Write(tail_factor.ToString() + ", ");
            writer.Write(asymm_ratio.ToString() + ", ");
            writer.Write(res_ratio.ToString() + ", ");
            writer.Write(id_mth_pk_x.ToString() + ", ");
            writer.Write(scaled_pk_x.ToString() + ", ");
            writer.Write(ExportUtility.describe_enum(quant_warn_hght) + ", ");
            writer.Write(amt_abs_hght.ToString() + ", ");
            writer.Write(amt_pc_hght.ToString() + ", ");
            writer.Write(amt_norm_hght.ToString() + ", ");
            writer.Write(amt_mod_hght.ToString() + ", ");
            writer.Write(ExportUtility.describe_enum(quant_warn_area) + ", ");
            writer.Write(amt_abs_area.ToString() + ", ");
            writer.Write(amt_pc_area.ToString() + ", ");
            writer.Write(amt_norm_area.ToString() + ", ");
            writer.Write(amt_mod_area.ToString() + ", ");
            writer.Write(reject_flag.ToString() + ", ");
            // bool.ToString yields "True" or "False", which are not C# keywords; ToLower turns
            // them into true and false so the expression compiles.
            writer.Write(is_istd.ToString().ToLower() + ", ");
            writer.Write(rel_ret_time.ToString() + ", ");
            writer.Write(ret_value.ToString() + ", ");
            writer.Write(uncorr_area.ToString() + ", ");
            writer.Write(corrections.ToString() + ", ");
            writer.Write(user_eq_warn.ToString() + ", ");
            writer.Write(amt_mod_user3.ToString() + ", ");
            writer.Write(amt_mod_user4.ToString() + ", ");
            writer.Write(amt_mod_user5.ToString() + ", ");
            writer.Write(purity.ToString() + ", ");
            writer.Write(spectral_max.ToString() + ", ");
            writer.Write(LeftFitConstant.ToString() + ", ");
            writer.Write(LeftFitGradient.ToString() + ", ");
            writer.Write(LeftXHalfMax.ToString() + ", ");
            writer.Write(RightFitConstant.ToString() + ", ");
            writer.Write(RightFitGradient.ToString() + ", ");
            writer.Write(RightXHalfMax.ToString() + ", ");
            writer.Write(AreaPercent.ToString() + ", ");
            writer.Write(HeightPercent.ToString() + ", ");
            writer.Write("@\"" + PeakFitCoeffs + "\", ");
            writer.Write(IsGroup.ToString().ToLower() + ", ");
            writer.Write("@\"" + ParentGroupName + "\", ");
            writer.Write(width_10pc.ToString() + ", ");
            writer.Write("@\"" + ParentGroupMembers + "\", ");
            writer.Write(IsCalibrationGroup.ToString().ToLower() + ", ");
            writer.Write(ExportUtility.describe_enum(GroupType) + ", ");
            writer.Write(conc_area.ToString() + ", ");
            writer.Write(conc_height.ToString() + ", ");
            writer.Write(IsIdentified.ToString().ToLower() + ", ");
            writer.Write(spectral_max2.ToString() + ", ");
            writer.Write(spectral_max3.ToString() + ", ");
            writer.Write(spectral_max4.ToString() + ", ");
            writer.Write(spectral_max5.ToString() + ", ");
            writer.Write(spectral_max6.ToString() + ", ");
            writer.Write(spectral_max7.ToString() + ", ");
            writer.Write(spectral_max8.ToString() + ", ");
            writer.Write(spectral_max9.ToString() + ", ");
            writer.Write(spectral_max10.ToString() + ", ");
            writer.Write(spectral_max11.ToString() + ", ");
            writer.Write(spectral_max12.ToString() + ", ");
            writer.Write(spectral_max13.ToString() + ", ");
            writer.Write(spectral_max14.ToString() + ", ");
            writer.Write(spectral_max15.ToString() + ", ");
            // The final argument closes the parenthesis instead of adding a comma, so the argument
            // count must stay equal to the constructor's parameter count.
            writer.Write(pgf.ToString() + ")");
            }
            finally
            {
                // Restoring the saved culture here, inside finally, is what makes the temporary
                // switch above safe to combine with exceptions from the writer.
                Thread.CurrentThread.CurrentCulture = savedCulture;
            }
        }

        /// <summary>
        /// Unlike the copy constructor, this overwrites an existing instance in place through the
        /// property setters, so code already holding a reference to this object sees the new
        /// values; fromPeak must not be null.
        /// </summary>
        public void CopyValues(cfs_pk_data fromPeak)
        {
            pk_no = fromPeak.pk_no;
            gp_no = fromPeak.gp_no;
            pk_name = fromPeak.pk_name;
            pk_left_x = fromPeak.pk_left_x;
            pk_left_y = fromPeak.pk_left_y;
            base_left_y = fromPeak.base_left_y;
            pk_right_x = fromPeak.pk_right_x;
            pk_right_y = fromPeak.pk_right_y;
            base_right_y = fromPeak.base_right_y;
            raw_max_x = fromPeak.raw_max_x;
            raw_max_y = fromPeak.raw_max_y;
            raw_hght = fromPeak.raw_hght;
            features = fromPeak.features;
            stats_avail = fromPeak.stats_avail;
            stats_warn = fromPeak.stats_warn;
            fit_max_x = fromPeak.fit_max_x;
            fit_hght = fromPeak.fit_hght;
            width_half = fromPeak.width_half;
            width_base = fromPeak.width_base;
            // width_10pc is copied here next to the other widths rather than at its constructor
            // position; since each setter only stores its value, the order of these assignments
            // has no effect.
            width_10pc = fromPeak.width_10pc;
            area = fromPeak.area;
            m1 = fromPeak.m1;
            m2 = fromPeak.m2;
            m3 = fromPeak.m3;
            m4 = fromPeak.m4;
            col_cap = fromPeak.col_cap;
            col_eff_half = fromPeak.col_eff_half;
            col_eff_base = fromPeak.col_eff_base;
            tail_factor = fromPeak.tail_factor;
            asymm_ratio = fromPeak.asymm_ratio;
            res_ratio = fromPeak.res_ratio;
            id_mth_pk_x = fromPeak.id_mth_pk_x;
            scaled_pk_x = fromPeak.scaled_pk_x;
            quant_warn_hght = fromPeak.quant_warn_hght;
            amt_abs_hght = fromPeak.amt_abs_hght;
            amt_pc_hght = fromPeak.amt_pc_hght;
            amt_norm_hght = fromPeak.amt_norm_hght;
            amt_mod_hght = fromPeak.amt_mod_hght;
            quant_warn_area = fromPeak.quant_warn_area;
            amt_abs_area = fromPeak.amt_abs_area;
            amt_pc_area = fromPeak.amt_pc_area;
            amt_norm_area = fromPeak.amt_norm_area;
            amt_mod_area = fromPeak.amt_mod_area;
            reject_flag = fromPeak.reject_flag;
            is_istd = fromPeak.is_istd;
            rel_ret_time = fromPeak.rel_ret_time;
            ret_value = fromPeak.ret_value;
            uncorr_area = fromPeak.uncorr_area;
            corrections = fromPeak.corrections;
            user_eq_warn = fromPeak.user_eq_warn;
            amt_mod_user3 = fromPeak.amt_mod_user3;
            amt_mod_user4 = fromPeak.amt_mod_user4;
            amt_mod_user5 = fromPeak.amt_mod_user5;
            purity = fromPeak.purity;
            spectral_max = fromPeak.spectral_max;
            LeftFitConstant = fromPeak.LeftFitConstant;
            LeftFitGradient = fromPeak.LeftFitGradient;
            LeftXHalfMax = fromPeak.LeftXHalfMax;
            RightFitConstant = fromPeak.RightFitConstant;
            RightFitGradient = fromPeak.RightFitGradient;
            RightXHalfMax = fromPeak.RightXHalfMax;
            AreaPercent = fromPeak.AreaPercent;
            HeightPercent = fromPeak.HeightPercent;
            PeakFitCoeffs = fromPeak.PeakFitCoeffs;
            IsGroup = fromPeak.IsGroup;
            ParentGroupName = fromPeak.ParentGroupName;
            ParentGroupMembers = fromPeak.ParentGroupMembers;
            IsCalibrationGroup = fromPeak.IsCalibrationGroup;
            GroupType = fromPeak.GroupType;
            conc_area = fromPeak.conc_area;
            conc_height = fromPeak.conc_height;
            IsIdentified = fromPeak.IsIdentified;
            spectral_max2 = fromPeak.spectral_max2;
            spectral_max3 = fromPeak.spectral_max3;
            spectral_max4 = fromPeak.spectral_max4;
            spectral_max5 = fromPeak.spectral_max5;
            spectral_max6 = fromPeak.spectral_max6;
            spectral_max7 = fromPeak.spectral_max7;
            spectral_max8 = fromPeak.spectral_max8;
            spectral_max9 = fromPeak.spectral_max9;
            spectral_max10 = fromPeak.spectral_max10;
            spectral_max11 = fromPeak.spectral_max11;
            spectral_max12 = fromPeak.spectral_max12;
            spectral_max13 = fromPeak.spectral_max13;
            spectral_max14 = fromPeak.spectral_max14;
            spectral_max15 = fromPeak.spectral_max15;
            pgf = fromPeak.pgf;
        }


        /// <summary>
        /// Prints one comma-separated row per call and ends it with a newline after pgf. Doubles go
        /// through CDSMaths.FormatTestSigFigs, while ints, unsigned values, enums and bools use
        /// their plain ToString output under the current culture.
        /// </summary>
        public void WriteCsvToConsole()
        {
            // Nothing quotes or escapes the text columns here, so pk_name and PeakFitCoeffs appear
            // exactly as stored.
            Console.Write(pk_no.ToString() + ",");
            Console.Write(gp_no.ToString() + ",");
            Console.Write(pk_name + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(pk_left_x) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(pk_left_y) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(base_left_y) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(pk_right_x) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(pk_right_y) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(base_right_y) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(raw_max_x) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(raw_max_y) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(raw_hght) + ",");
            // Enum-typed values use ToString, which gives the member name, not the describe_enum
            // form used by ExportInitializer.
            Console.Write(features.ToString() + ",");
            Console.Write(stats_avail.ToString() + ",");
            Console.Write(stats_warn.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(fit_max_x) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(fit_hght) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(width_half) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(width_base) + ",");
            // Column order here differs from the constructor: width_10pc follows width_base,
            // PeakFitCoeffs sits between AreaPercent and HeightPercent, and the group name, member
            // and type fields are not in this row.
            Console.Write(CDSMaths.FormatTestSigFigs(width_10pc) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(area) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(m1) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(m2) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(m3) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(m4) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(col_cap) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(col_eff_half) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(col_eff_base) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(tail_factor) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(asymm_ratio) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(res_ratio) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(id_mth_pk_x) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(scaled_pk_x) + ",");
            Console.Write(quant_warn_hght.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_abs_hght) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_pc_hght) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_norm_hght) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_mod_hght) + ",");
            Console.Write(quant_warn_area.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_abs_area) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_pc_area) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_norm_area) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_mod_area) + ",");
            Console.Write(reject_flag.ToString() + ",");
            // Booleans print as "True" or "False" here, unlike the lowered text in
            // ExportInitializer.
            Console.Write(is_istd.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(rel_ret_time) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(ret_value) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(uncorr_area) + ",");
            Console.Write(corrections.ToString() + ",");
            Console.Write(user_eq_warn.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_mod_user3) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_mod_user4) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(amt_mod_user5) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(purity) + ",");
            Console.Write(spectral_max.ToString() + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(LeftFitConstant) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(LeftFitGradient) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(LeftXHalfMax) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(RightFitConstant) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(RightFitGradient) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(RightXHalfMax) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(AreaPercent) + ",");
            Console.Write(PeakFitCoeffs + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(HeightPercent) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(conc_area) + ",");
            Console.Write(CDSMaths.FormatTestSigFigs(conc_height) + ",");
            Console.Write(IsIdentified.ToString() + ",");
            Console.Write(spectral_max2.ToString() + ",");
            Console.Write(spectral_max3.ToString() + ",");
            Console.Write(spectral_max4.ToString() + ",");
            Console.Write(spectral_max5.ToString() + ",");
            Console.Write(spectral_max6.ToString() + ",");
            Console.Write(spectral_max7.ToString() + ",");
            Console.Write(spectral_max8.ToString() + ",");
            Console.Write(spectral_max9.ToString() + ",");
            Console.Write(spectral_max10.ToString() + ",");
            Console.Write(spectral_max11.ToString() + ",");
            Console.Write(spectral_max12.ToString() + ",");
            Console.Write(spectral_max13.ToString() + ",");
            Console.Write(spectral_max14.ToString() + ",");
            Console.Write(spectral_max15.ToString() + ",");
            // pgf is passed to Console.WriteLine as a double, so it uses the default double
            // formatting of the current culture and ends the row.
            Console.WriteLine(pgf);
        }


        /// <summary>
        /// Writes nothing unless GreyBox.GreyValue equals GreyBoxTest.FullPeakIdentificationOutput,
        /// so callers can invoke it for each peak without checking the mode.
        /// </summary>
        public void WritePeakIdentificationToGreyBoxOutput()
        {
            if(GreyBox.GreyValue == GreyBoxTest.FullPeakIdentificationOutput)
            {
                // The row is built from five calls: four of ten values each ending in a tab, then
                // a WriteLine with seven values, giving 47 tab-separated columns. Under standard
                // .NET numeric formatting, g6 keeps at most six significant digits: 1234.56789
                // becomes "1234.57" and 1234567 becomes "1.23457E+06".
                GreyBox.Write("{0:d}\t{1:d}\t{2}\t{3:g6}\t{4:g6}\t{5:g6}\t{6:g6}\t{7:g6}\t{8:g6}\t{9:g6}\t",
                    pk_no, gp_no, pk_name, pk_left_x, pk_left_y, base_left_y, pk_right_x, pk_right_y, base_right_y, raw_max_x);
                GreyBox.Write("{0:g6}\t{1:g6}\t{2:d}\t{3:d}\t{4:d}\t{5:g6}\t{6:g6}\t{7:g6}\t{8:g6}\t{9:g6}\t",
                    raw_max_y, raw_hght, features, stats_avail, stats_warn, fit_max_x, fit_hght, width_half, width_base, area);
                GreyBox.Write("{0:g6}\t{1:g6}\t{2:g6}\t{3:g6}\t{4:g6}\t{5:g6}\t{6:g6}\t{7:g6}\t{8:g6}\t{9:g6}\t",
                    m1, m2, m3, m4, col_cap, col_eff_half, col_eff_base, tail_factor, asymm_ratio, res_ratio);
                // The two quantification warnings use the d specifier alongside the g6-formatted
                // amounts, so they appear in the d form, not as member names.
                GreyBox.Write("{0:g6}\t{1:g6}\t{2:d}\t{3:g6}\t{4:g6}\t{5:g6}\t{6:g6}\t{7:d}\t{8:g6}\t{9:g6}\t",
                    id_mth_pk_x, scaled_pk_x, quant_warn_hght, amt_abs_hght, amt_pc_hght, amt_norm_hght, amt_mod_hght, quant_warn_area, amt_abs_area, amt_pc_area);

                // The last call uses WriteLine so the row ends after pgf; width_10pc, conc_area
                // and conc_height are placed here rather than beside the related values earlier in
                // the row.
                GreyBox.WriteLine("{0:g6}\t{1:g6}\t{2:d}\t{3:g6}\t{4:g6}\t{5:g6}\t{6:g6}",
                    amt_norm_area, amt_mod_area, reject_flag, width_10pc, conc_area, conc_height, pgf);
            }
        }

        /// <summary>
        /// Clear peak name - use this function so we can control all things to do with IsIdentified
        /// </summary>
        public void ClearPeakName()
        {
            // The name becomes an empty string rather than null, so later outputs show an empty
            // value, not a null one.
            pk_name = "";
            IsIdentified = false;

            // Both warning values return to CQ_NO_WARNINGS so no warning from the withdrawn
            // identification stays on the peak.
            quant_warn_area = QuantWarningValues.CQ_NO_WARNINGS;
            quant_warn_hght = QuantWarningValues.CQ_NO_WARNINGS;

            // Every amount result is set to CDSMaths.NOT_CALCULATED instead of zero, which keeps a
            // cleared peak apart from one whose computed amount is genuinely zero.
            amt_abs_area = CDSMaths.NOT_CALCULATED;
            amt_pc_area = CDSMaths.NOT_CALCULATED;
            amt_norm_area = CDSMaths.NOT_CALCULATED;

            amt_abs_hght = CDSMaths.NOT_CALCULATED;
            amt_pc_hght = CDSMaths.NOT_CALCULATED;
            amt_norm_hght = CDSMaths.NOT_CALCULATED;

            amt_mod_area = CDSMaths.NOT_CALCULATED;
            amt_mod_hght = CDSMaths.NOT_CALCULATED;
            amt_mod_user3 = CDSMaths.NOT_CALCULATED;
            amt_mod_user4 = CDSMaths.NOT_CALCULATED;
            amt_mod_user5 = CDSMaths.NOT_CALCULATED;

            // Group membership strings are blanked here, but IsGroup, IsCalibrationGroup and
            // GroupType are left as they were.
            ParentGroupName = "";
            ParentGroupMembers = "";

            // Concentrations are reset last; measured values such as positions, heights, area,
            // widths and fit coefficients are kept, so only the identification-dependent results
            // are lost.
            conc_area = CDSMaths.NOT_CALCULATED;
            conc_height = CDSMaths.NOT_CALCULATED;
        }
    }
}
