/*
 * Holds the stored result of one calibration curve fit for a single peak: peak number and name,
 * curve type, whether the fit is forced through the origin, which peak measures it calibrates on,
 * up to seven coefficients, and two fit-quality figures. Instances are created empty, from a full
 * argument list, or as a field-by-field copy through CopyValues. Two helpers read the
 * calibration-base bit set. Two output routines render the same values, one as a CSV record on the
 * console and one as C# source text that rebuilds the object through the full constructor. No
 * method here checks or derives any value.
 */
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{

    /// <summary>
    /// Marked serializable, so the private fields are what the serializer reads and writes;
    /// renaming or removing one changes that stored form.
    /// </summary>
    [System.Serializable()]
    internal class cfs_sqcst_data
    {
        #region Fields
        private int _pk_no;
        private string _pk_name;
        /// <summary>
        /// The text form and the enum form of the curve type are stored side by side; nothing in
        /// this class keeps them consistent with each other.
        /// </summary>
        private string _curve_type_str;
        private CurveFitType _curve_type;
        private bool _force_thro_origin;
        /// <summary>
        /// Treated as a bit set by UseAreaCalibration and UseHeightCalibration, so one value can
        /// select area, height, both or neither.
        /// </summary>
        private CalibrationBaseEnum _cal_base;
        private string _coeff_eq;
        /// <summary>
        /// Stored as given; it is not checked against which of the seven coefficient slots hold
        /// non-zero values.
        /// </summary>
        private int _num_coeffs;
        /// <summary>
        /// Seven coefficient slots, always passed, copied and emitted in descending index order
        /// from 6 down to 0.
        /// </summary>
        private double _coeff6;
        private double _coeff5;
        private double _coeff4;
        private double _coeff3;
        private double _coeff2;
        private double _coeff1;
        private double _coeff0;
        /// <summary>
        /// Fit-quality figures stored alongside the coefficients; like every other field, they are
        /// assigned as given with no range check.
        /// </summary>
        private double _coeff_of_det;
        private double _std_error;
        #endregion Fields

        #region Properties

        public int pk_no { get { return _pk_no;}
            set { _pk_no = value;}
        }

        public string pk_name { get { return _pk_name;}
            set { _pk_name = value;}
        }

        public string curve_type_str { get { return _curve_type_str;}
            set { _curve_type_str = value;}
        }

        public CurveFitType curve_type { get { return _curve_type;}
            set { _curve_type = value;}
        }

        public bool  force_thro_origin { get { return _force_thro_origin;}
            set { _force_thro_origin = value;}
        }

        public CalibrationBaseEnum  cal_base { get { return _cal_base;}
            set { _cal_base = value;}
        }

        public string coeff_eq { get { return _coeff_eq;}
            set { _coeff_eq = value;}
        }

        public int num_coeffs { get { return _num_coeffs;}
            set { _num_coeffs = value;}
        }

        public double coeff6 { get { return _coeff6;}
            set { _coeff6 = value;}
        }	

        public double coeff5 { get { return _coeff5;}
            set { _coeff5 = value;}
        }

        public double coeff4 { get { return _coeff4;}
            set { _coeff4 = value;}
        }

        public double coeff3 { get { return _coeff3;}
            set { _coeff3 = value;}
        }	

        public double coeff2 { get { return _coeff2;}
            set { _coeff2 = value;}
        }

        public double coeff1 { get { return _coeff1;}
            set { _coeff1 = value;}
        }

        public double coeff0 { get { return _coeff0;}
            set { _coeff0 = value;}
        }

        public double coeff_of_det { get { return _coeff_of_det;}
            set { _coeff_of_det = value;}
        }

        public double std_error { get { return _std_error;}
            set { _std_error = value;}
        }
		#endregion Properties

		#region Construction
		/// <summary>
		/// Leaves every field at its language default: zero numbers, null strings, false, and the
		/// enum value 0.
		/// </summary>
		public cfs_sqcst_data()
		{
		}

        /// <summary>
        /// The parameter order here is the order ExportInitializer writes values in, so a field
        /// added or moved must change both places in step.
        /// </summary>
        public cfs_sqcst_data(
            int pk_no,
            string pk_name,
            string curve_type_str,
            CurveFitType curve_type,
            bool force_thro_origin,
            CalibrationBaseEnum cal_base,
            string coeff_eq,
            int num_coeffs,
            double coeff6,
            double coeff5,
            double coeff4,
            double coeff3,
            double coeff2,
            double coeff1,
            double coeff0,
            double coeff_of_det,
            double std_error)
        {
                _pk_no = pk_no;
                _pk_name = pk_name;
                _curve_type_str = curve_type_str;
                _curve_type = curve_type;
                _force_thro_origin = force_thro_origin;
                _cal_base = cal_base;
                _coeff_eq = coeff_eq;
                _num_coeffs = num_coeffs;
                _coeff6 = coeff6;
                _coeff5 = coeff5;
                _coeff4 = coeff4;
                _coeff3 = coeff3;
                _coeff2 = coeff2;
                _coeff1 = coeff1;
                _coeff0 = coeff0;
                _coeff_of_det = coeff_of_det;
                _std_error = std_error;
        }


        /// <summary>
        /// Delegates to CopyValues so there is a single field list for copying; a null source
        /// throws a NullReferenceException.
        /// </summary>
        public cfs_sqcst_data(cfs_sqcst_data from)
        {
            this.CopyValues(from);
        }

        #endregion Construction

        #region Support Procedures
        /// <summary>
        /// Overwrites every field of this instance with the source's values. Strings are shared by
        /// reference, which is harmless because strings are immutable.
        /// </summary>
        public void CopyValues(cfs_sqcst_data from)
        {
            _pk_no = from.pk_no;
            _pk_name = from.pk_name;
            _curve_type_str = from.curve_type_str;
            _curve_type = from.curve_type;
            _force_thro_origin = from.force_thro_origin;
            _cal_base = from.cal_base;
            _coeff_eq = from.coeff_eq;
            _num_coeffs = from.num_coeffs;
            _coeff6 = from.coeff6;
            _coeff5 = from.coeff5;
            _coeff4 = from.coeff4;
            _coeff3 = from.coeff3;
            _coeff2 = from.coeff2;
            _coeff1 = from.coeff1;
            _coeff0 = from.coeff0;
            _coeff_of_det = from.coeff_of_det;
            _std_error = from.std_error;
        }

        /// <summary>
        /// Writes one comma-separated record of all seventeen values in field order. Text fields
        /// are written as they are, and the floating-point values go through the shared
        /// significant-figure formatter instead of plain ToString.
        /// </summary>
        public void WriteCsvToConsole()
        {
            System.Console.Write(pk_no.ToString() + ",");

            System.Console.Write(pk_name + ",");
            System.Console.Write(curve_type_str + ",");
            System.Console.Write(curve_type.ToString() + ",");
            System.Console.Write(force_thro_origin.ToString() + ",");
            System.Console.Write(cal_base.ToString() + ",");
            System.Console.Write(coeff_eq + ",");
            System.Console.Write(num_coeffs.ToString() + ",");
            // Coefficients and fit statistics are all rendered through CDSMaths.FormatTestSigFigs,
            // so the CSV shows that helper's rounding rather than full precision.
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff6) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff5) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff4) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff3) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff2) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff1) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff0) + ",");
            System.Console.Write(CDSMaths.FormatTestSigFigs(coeff_of_det) + ",");
            // The final value uses WriteLine, which ends the record without a trailing comma.
            System.Console.WriteLine(CDSMaths.FormatTestSigFigs(std_error));
        }

        /// <summary>
        /// Tests the Area bit alone. If cal_base holds Area combined with Height, this returns true
        /// and so does UseHeightCalibration. If cal_base is 0, both return false.
        /// </summary>
        public bool UseAreaCalibration() 
        {
            return (_cal_base & CalibrationBaseEnum.Area) != 0;
        }
 
        /// <summary>
        /// Same bit test as UseAreaCalibration, but for the Height flag; it is independent of
        /// whether Area is also set.
        /// </summary>
        public bool UseHeightCalibration()
        {
            return (_cal_base & CalibrationBaseEnum.Height) != 0;
        }

        /// <summary>
        /// Emits a C# expression of the form new cfs_sqcst_data(...) whose arguments follow the
        /// full constructor's order, so that the generated text compiles back into an equal object.
        /// </summary>
        public void ExportInitializer(ExportUtility writer) 
        {
            writer.Write("new cfs_sqcst_data(");
            writer.Write(_pk_no.ToString() + ", ");
            // Strings are wrapped as @"..." verbatim literals, so backslashes in a name stay
            // literal in the generated source.
            writer.Write("@\"" + _pk_name + "\", ");
            writer.Write("@\"" + _curve_type_str + "\", ");
            writer.Write(ExportUtility.describe_enum(_curve_type) + ", ");
            // bool.ToString gives True or False; lowering it yields the C# keywords true and
            // false.
            writer.Write(_force_thro_origin.ToString().ToLower() + ", ");
            writer.Write(ExportUtility.describe_enum(_cal_base) + ", ");
            writer.Write("@\"" + _coeff_eq + "\", ");
            writer.Write(_num_coeffs.ToString() + ", ");
            // Invariant culture forces a '.' decimal separator, so the generated literal stays
            // valid C# on machines whose culture uses a comma.
            writer.Write(_coeff6.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff5.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff4.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff3.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff2.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff1.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff0.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_coeff_of_det.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ");
            writer.Write(_std_error.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
        }
        #endregion Support Procedures
	}
}
