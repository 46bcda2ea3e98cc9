/*
 * Holds one set of calibration-method settings as a serializable record: calibration type and
 * base, response-factor modes and constant responses, curve fit with transformations, weighting
 * and extrapolation limits, user equation strings and an internal-standard dilution flag. Objects
 * are built empty, from a full argument list, or as a copy. The copy path reads rv_curve_type
 * through its getter, so NONE becomes LINEAR, while the full constructor and ExportInitializer use
 * the raw field. ExportInitializer writes the state as C# source for a call to the full
 * constructor, with its arguments in the same order. The remaining methods answer questions from
 * the cal_base bit flags and cal_type, or rewrite the unidentified-peak response mode in place.
 */
using System;
using System.Globalization;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This class matches the data used to define data in the cfs_calm 
    /// table. It may also be used to update this table.
    /// </summary>
    [Serializable]
    internal class cfs_calm_data
    {
        private CalibrationTypeEnum _cal_type;
        /// <summary>
        /// Treated as a set of bit flags: UseAreaCalibration and UseHeightCalibration each test one
        /// bit, so both can be true at once.
        /// </summary>
        private CalibrationBaseEnum _cal_base;
        /// <summary>
        /// The only field that a method rewrites after construction: UpdateUnidentRFMode replaces
        /// it with the converted mode.
        /// </summary>
        private ResponseFactorMode _uncal_pk_rsp_type;
        private double _const_rsp_area;
        private double _const_rsp_hght;
        private CalculatedAmounts _amts_calc;
        private string _user_eq_area;
        private string _user_eq_hght;
        private CurveFitType _curve_type;
        private bool _force_thro_origin;
        private TransformationType _x_trans;
        private TransformationType _y_trans;
        private WeightFormula _weighting;
        private Extrapolation _extrap_hi_type;
        /// <summary>
        /// Plain doubles with no range check in this class; the setters accept any value, negatives
        /// and NaN included.
        /// </summary>
        private double _extrap_hi_pc;
        private Extrapolation _extrap_lo_type;
        private double _extrap_lo_pc;
        /// <summary>
        /// Kept as a plain integer; ExportInitializer writes it as a bare number with no date
        /// formatting.
        /// </summary>
        private int _mod_date;
        private string _named_pk;
        private CurveFitType _rv_curve_type;
        private bool _rv_force_zero;
        private string _user_eq_3;
        private string _user_eq_4;
        private string _user_eq_5;
        /// <summary>
        /// Exported as the last constructor argument and copied through InternalStandardDiluted; no
        /// other method of this class reads it.
        /// </summary>
        private bool _internalStandardDiluted;

        public CalibrationTypeEnum cal_type
        {
            get { return _cal_type; }
            set { _cal_type = value; }
        }

        public CalibrationBaseEnum cal_base
        {
            get { return _cal_base; }
            set { _cal_base = value; }
        }

        public ResponseFactorMode uncal_pk_rsp_type
        {
            get { return _uncal_pk_rsp_type; }
            set { _uncal_pk_rsp_type = value; }
        }

        public double const_rsp_area
        {
            get { return _const_rsp_area; }
            set { _const_rsp_area = value; }
        }

        public double const_rsp_hght
        {
            get { return _const_rsp_hght; }
            set { _const_rsp_hght = value; }
        }

        public CalculatedAmounts amts_calc
        {
            get { return _amts_calc; }
            set { _amts_calc = value; }
        }

        public string user_eq_area
        {
            get { return _user_eq_area; }
            set { _user_eq_area = value; }
        }

        public string user_eq_hght
        {
            get { return _user_eq_hght; }
            set { _user_eq_hght = value; }
        }

        public CurveFitType curve_type
        {
            get { return _curve_type; }
            set { _curve_type = value; }
        }

        public bool force_thro_origin
        {
            get { return _force_thro_origin; }
            set { _force_thro_origin = value; }
        }

        public TransformationType x_trans
        {
            get { return _x_trans; }
            set { _x_trans = value; }
        }

        public TransformationType y_trans
        {
            get { return _y_trans; }
            set { _y_trans = value; }
        }

        public WeightFormula weighting
        {
            get { return _weighting; }
            set { _weighting = value; }
        }

        public Extrapolation extrap_hi_type
        {
            get { return _extrap_hi_type; }
            set { _extrap_hi_type = value; }
        }

        public double extrap_hi_pc
        {
            get { return _extrap_hi_pc; }
            set { _extrap_hi_pc = value; }
        }

        public Extrapolation extrap_lo_type
        {
            get { return _extrap_lo_type; }
            set { _extrap_lo_type = value; }
        }

        public double extrap_lo_pc
        {
            get { return _extrap_lo_pc; }
            set { _extrap_lo_pc = value; }
        }

        public int mod_date
        {
            get { return _mod_date; }
            set { _mod_date = value; }
        }

        public string named_pk
        {
            get { return _named_pk; }
            set { _named_pk = value; }
        }

        /// <summary>
        /// Reads never return NONE: a stored NONE is reported as LINEAR, and
        /// the setter stores LINEAR in its place. The constructor writes the field directly, so the
        /// field can still hold NONE.
        /// </summary>
        public CurveFitType rv_curve_type
        {
            get
            {
                if (_rv_curve_type == CurveFitType.NONE)
                    return CurveFitType.LINEAR;
                else
                    return _rv_curve_type;
            }
            set
            {
                if (value == CurveFitType.NONE)
                    _rv_curve_type = CurveFitType.LINEAR;
                else
                    _rv_curve_type = value;
            }
        }

        public bool rv_force_zero
        {
            get { return _rv_force_zero; }
            set { _rv_force_zero = value; }
        }

        public string user_eq_3
        {
            get { return _user_eq_3; }
            set { _user_eq_3 = value; }
        }

        public string user_eq_4
        {
            get { return _user_eq_4; }
            set { _user_eq_4 = value; }
        }

        public string user_eq_5
        {
            get { return _user_eq_5; }
            set { _user_eq_5 = value; }
        }

        public bool InternalStandardDiluted
        {
            get { return _internalStandardDiluted; }
            set { _internalStandardDiluted = value; }
        }

        /// <summary>
        /// Leaves every field at its default: strings null, numbers zero, bools false and enums at
        /// their zero value. ExportInitializer on such an object writes each null string as @"",
        /// because concatenating null with a string yields the other string unchanged.
        /// </summary>
        public cfs_calm_data()
        {

        }

        /// <summary>
        /// Arguments are stored as given, with no mapping or defaulting. In particular
        /// rv_curve_type does not go through the property, so NONE is kept in the field.
        /// </summary>
        public cfs_calm_data(CalibrationTypeEnum cal_type,
            CalibrationBaseEnum cal_base,
            ResponseFactorMode uncal_pk_rsp_type,
            double const_rsp_area,
            double const_rsp_hght,
            CalculatedAmounts amts_calc,
            string user_eq_area,
            string user_eq_hght,
            CurveFitType curve_type,
            bool force_thro_origin,
            TransformationType x_trans,
            TransformationType y_trans,
            WeightFormula weighting,
            Extrapolation extrap_hi_type,
            double extrap_hi_pc,
            Extrapolation extrap_lo_type,
            double extrap_lo_pc,
            int mod_date,
            string named_pk,
            CurveFitType rv_curve_type,
            bool rv_force_zero,
            string user_eq_3,
            string user_eq_4,
            string user_eq_5,
            bool internalStandardDiluted
            )
        {
            this._cal_type = cal_type;
            this._cal_base = cal_base;
            this._uncal_pk_rsp_type = uncal_pk_rsp_type;
            this._const_rsp_area = const_rsp_area;
            this._const_rsp_hght = const_rsp_hght;
            this._amts_calc = amts_calc;
            this._user_eq_area = user_eq_area;
            this._user_eq_hght = user_eq_hght;
            this._curve_type = curve_type;
            this._force_thro_origin = force_thro_origin;
            this._x_trans = x_trans;
            this._y_trans = y_trans;
            this._weighting = weighting;
            this._extrap_hi_type = extrap_hi_type;
            this._extrap_hi_pc = extrap_hi_pc;
            this._extrap_lo_type = extrap_lo_type;
            this._extrap_lo_pc = extrap_lo_pc;
            this._mod_date = mod_date;
            this._named_pk = named_pk;
            this._rv_curve_type = rv_curve_type;
            this._rv_force_zero = rv_force_zero;
            this._user_eq_3 = user_eq_3;
            this._user_eq_4 = user_eq_4;
            this._user_eq_5 = user_eq_5;
            this._internalStandardDiluted = internalStandardDiluted;
        }

        public cfs_calm_data(cfs_calm_data from)
        {
            // Delegates to CopyValues, so the copy gets the same NONE-to-LINEAR mapping; a null
            // source throws NullReferenceException at the first property read.
            this.CopyValues(from);
        }

        /// <summary>
        /// Print class as initializer statement (not supported in C++)
        /// </summary>
        /// <param name="writer">export utility to write to</param>
        public void ExportInitializer(ExportUtility writer)
        {
            // The text follows exactly the parameter order of the 25-argument constructor. Adding,
            // removing or reordering a field means changing the constructor, this method and
            // CopyValues together, or the exported call will not compile or will bind values to
            // the wrong parameters.
            writer.Write("new cfs_calm_data(");
            writer.Write(ExportUtility.describe_enum(_cal_type) + ", ");
            writer.Write(ExportUtility.describe_enum(_cal_base) + ", ");
            writer.Write(ExportUtility.describe_enum(_uncal_pk_rsp_type) + ", ");
            // InvariantCulture keeps '.' as the decimal separator, so 0.5 is exported as 0.5 and
            // never as 0,5 under a comma-decimal locale, which would split the value into two
            // arguments.
            writer.Write(_const_rsp_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_const_rsp_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(_amts_calc) + ", ");
            // Strings are wrapped as verbatim literals; a null string becomes @"", so null and
            // empty both reload as an empty string.
            writer.Write("@\"" + _user_eq_area + "\", ");
            writer.Write("@\"" + _user_eq_hght + "\", ");
            writer.Write(ExportUtility.describe_enum(_curve_type) + ", ");
            // bool.ToString gives True or False; lowercasing turns these into the C# literals true
            // and false.
            writer.Write(_force_thro_origin.ToString().ToLower() + ", ");
            writer.Write(ExportUtility.describe_enum(_x_trans) + ", ");
            writer.Write(ExportUtility.describe_enum(_y_trans) + ", ");
            writer.Write(ExportUtility.describe_enum(_weighting) + ", ");
            writer.Write(ExportUtility.describe_enum(_extrap_hi_type) + ", ");
            writer.Write(_extrap_hi_pc.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(_extrap_lo_type) + ", ");
            writer.Write(_extrap_lo_pc.ToString(CultureInfo.InvariantCulture) + ", ");
            // The int is written with a plain ToString, with no culture argument, unlike the
            // doubles.
            writer.Write(_mod_date.ToString() + ", ");
            writer.Write("@\"" + _named_pk + "\", ");
            // Writes the raw field, not the property. A stored NONE is therefore
            // exported as such, even though rv_curve_type reports LINEAR.
            writer.Write(ExportUtility.describe_enum(_rv_curve_type) + ", ");
            writer.Write(_rv_force_zero.ToString().ToLower() + ", ");
            writer.Write("@\"" + _user_eq_3 + "\", ");
            writer.Write("@\"" + _user_eq_4 + "\", ");
            writer.Write("@\"" + _user_eq_5 + "\", ");
            // Output ends at the closing parenthesis, with no semicolon or line break after it.
            writer.Write(_internalStandardDiluted.ToString().ToLower() + ")");
        }

        /// <summary>
        /// Overwrites all 25 fields of this object from the source's public getters; strings are
        /// shared by reference. Passing this object as its own source leaves it unchanged, except
        /// that a stored NONE in rv_curve_type becomes LINEAR.
        /// </summary>
        public void CopyValues(cfs_calm_data from)
        {
            this._cal_type = from.cal_type;
            this._cal_base = from.cal_base;
            this._uncal_pk_rsp_type = from.uncal_pk_rsp_type;
            this._const_rsp_area = from.const_rsp_area;
            this._const_rsp_hght = from.const_rsp_hght;
            this._amts_calc = from.amts_calc;
            this._user_eq_area = from.user_eq_area;
            this._user_eq_hght = from.user_eq_hght;
            this._curve_type = from.curve_type;
            this._force_thro_origin = from.force_thro_origin;
            this._x_trans = from.x_trans;
            this._y_trans = from.y_trans;
            this._weighting = from.weighting;
            this._extrap_hi_type = from.extrap_hi_type;
            this._extrap_hi_pc = from.extrap_hi_pc;
            this._extrap_lo_type = from.extrap_lo_type;
            this._extrap_lo_pc = from.extrap_lo_pc;
            this._mod_date = from.mod_date;
            this._named_pk = from.named_pk;
            // Reads through the rv_curve_type getter, so a source holding NONE yields
            // LINEAR in the copy.
            this._rv_curve_type = from.rv_curve_type;
            this._rv_force_zero = from.rv_force_zero;
            this._user_eq_3 = from.user_eq_3;
            this._user_eq_4 = from.user_eq_4;
            this._user_eq_5 = from.user_eq_5;
            this._internalStandardDiluted = from.InternalStandardDiluted;
        }

        public bool UseAreaCalibration()
        {
            // The bitwise AND isolates the Area bit. If cal_base combines Area and Height, the
            // result is non-zero here and in UseHeightCalibration, so both return true; a cal_base
            // with neither bit gives false for both.
            return (_cal_base & CalibrationBaseEnum.Area) != 0 ? true : false;
        }
        public bool UseHeightCalibration()
        {
            return (_cal_base & CalibrationBaseEnum.Height) != 0 ? true : false;
        }
        public bool IsInternalStandardType()
        {
            // Only these two calibration types count; every other CalibrationTypeEnum value
            // returns false.
            return _cal_type == CalibrationTypeEnum.NonLinearInternalStandard ||
                _cal_type == CalibrationTypeEnum.LinearInternalStandard;
        }

        public void UpdateUnidentRFMode()
        {
            // The mapping itself is done by cfs_calc_data.ConvertUnidentifiedRFModeToRFMode; this
            // method only stores the result back into the field and changes no other setting.
            _uncal_pk_rsp_type = cfs_calc_data.ConvertUnidentifiedRFModeToRFMode(_uncal_pk_rsp_type);
        }
    }
}
