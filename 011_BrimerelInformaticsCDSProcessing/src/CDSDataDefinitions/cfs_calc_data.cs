/*
 * Holds the calculation and calibration settings for one peak or peak group: response-factor mode,
 * curve-fit options, extrapolation limits, component ids, group peak names, group time windows and
 * calibration standards. Most properties read and write fields directly. pk_name replaces a null
 * or empty name with a new GUID, and curve_type turns NONE into LINEAR. The group arrays have
 * string forms for database storage: names one per line, and windows as "<start;end>" lines.
 * ExportInitializer writes the record as C# source text for the widest constructor, in that
 * constructor's parameter order. The object can also be copied as a whole, given the curve-fit
 * defaults of a cfs_calm_data with LoadDefaults, or have its response-factor mode remapped when it
 * is an unidentified peak.
 */
using System;
using System.Text;
using System.Globalization;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;


namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{

  /// <summary>
  /// [Serializable] makes runtime serialization store the private fields, the arrays included, by
  /// name, so field renames change the serialized form.
  /// </summary>
  [Serializable]internal class cfs_calc_data
  {
    #region Properties
    
    /// <summary>
    /// pk_name is never stored empty through this setter: null or "" becomes a fresh Guid.NewGuid()
    /// string, so two calls with "" give two different names. A value such as "Peak1" is stored as
    /// given. The parameterless constructor skips the setter, so pk_name stays null until it is
    /// set.
    /// </summary>
    public string pk_name
    {
        get { return _pk_name; }
        set
        {
            if ((value == null) || (value == string.Empty))
            {
                _pk_name = Guid.NewGuid().ToString();
            }
            else
            {
                _pk_name = value;
            }
        }
    }
    
    /// <summary>
    /// rf_mode can be rewritten later by UpdateUnidentRFMode when comp_type is UnidentifiedPeak.
    /// </summary>
    public ResponseFactorMode rf_mode
    {
        get { return _rf_mode; }
        set
        {
            _rf_mode = value;
        }
    }
    
    public bool cal_man
    {
        get { return _cal_man; }
        set
        {
            _cal_man = value;
        }
    }
    
    public double relat_factor
    {
        get { return _relat_factor; }
        set
        {
            _relat_factor = value;
        }
    }
    
    public double rf
    {
        get { return _rf; }
        set
        {
            _rf = value;
        }
    }
    
        /// <summary>
        /// calibration_standards stays null after the parameterless constructor and the 36-argument
        /// constructor, and it is null after a copy from such a record. ExportInitializer iterates
        /// it, so it must be set before export.
        /// </summary>
        public cfs_cals_data[] calibration_standards
    {
        get { return _calibration_standards; }
        set
        {
            _calibration_standards = value;
        }
    }
    
    public bool is_istd
    {
        get { return _is_istd; }
        set
        {
            _is_istd = value;
        }
    }
    
    public string istd_pk_name
    {
        get { return _istd_pk_name; }
        set
        {
            _istd_pk_name = value;
        }
    }
    
    public bool dil_pk
    {
        get { return _dil_pk; }
        set
        {
            _dil_pk = value;
        }
    }
    
    public bool use_def
    {
        get { return _use_def; }
        set
        {
            _use_def = value;
        }
    }

    /// <summary>
    /// NONE is never returned. The constructors write _curve_type directly and can store
    /// NONE, but this getter still reports LINEAR. CopyValues and ExportInitializer read through
    /// the getter, so copies and exported text carry LINEAR.
    /// </summary>
    public CurveFitType curve_type
    {
        get 
        {
            if (_curve_type == CurveFitType.NONE)
            {
                return CurveFitType.LINEAR;
            }

            return _curve_type; 
        }

        // NONE is stored as LINEAR, so LoadDefaults and later reads see LINEAR too.
        set 
        {
            if (value == CurveFitType.NONE)
            {
                _curve_type = CurveFitType.LINEAR;
            }
            else
            {
                _curve_type = value;
            }
        }
    }

    public bool force_thro_origin
    {
        get { return _force_thro_origin; }
        set
        {
            _force_thro_origin = value;
        }
    }
    
    public TransformationType x_trans
    {
        get { return _x_trans; }
        set
        {
            _x_trans = value;
        }
    }
    
    public TransformationType y_trans
    {
        get { return _y_trans; }
        set
        {
            _y_trans = value;
        }
    }
    
    public WeightFormula weighting
    {
        get { return _weighting; }
        set
        {
            _weighting = value;
        }
    }
    
    public Extrapolation extrap_hi_type
    {
        get { return _extrap_hi_type; }
        set
        {
            _extrap_hi_type = value;
        }
    }
    
    public double extrap_hi_pc
    {
        get { return _extrap_hi_pc; }
        set
        {
            _extrap_hi_pc = value;
        }
    }
    
    public Extrapolation extrap_lo_type
    {
        get { return _extrap_lo_type; }
        set
        {
            _extrap_lo_type = value;
        }
    }
    
    public double extrap_lo_pc
    {
        get { return _extrap_lo_pc; }
        set
        {
            _extrap_lo_pc = value;
        }
    }
    
    public double cup1
    {
        get { return _cup1; }
        set
        {
            _cup1 = value;
        }
    }
    
    public double cup2
    {
        get { return _cup2; }
        set
        {
            _cup2 = value;
        }
    }
    
    public string comp_gp_id
    {
        get { return _comp_gp_id; }
        set
        {
            _comp_gp_id = value;
        }
    }
    
    public string comp_id
    {
        get { return _comp_id; }
        set
        {
            _comp_id = value;
        }
    }
    
    public string gp_name
    {
        get { return _gp_name; }
        set
        {
            _gp_name = value;
        }
    }
    
    public double purity
    {
        get { return _purity; }
        set
        {
            _purity = value;
        }
    }
    
    public double cup3
    {
        get { return _cup3; }
        set
        {
            _cup3 = value;
        }
    }
    
    public double cup4
    {
        get { return _cup4; }
        set
        {
            _cup4 = value;
        }
    }
    
    public double cup5
    {
        get { return _cup5; }
        set
        {
            _cup5 = value;
        }
    }
    
    public double rf_hght
    {
        get { return _rf_hght; }
        set
        {
            _rf_hght = value;
        }
    }
    
    public string named_pk_id
    {
        get { return _named_pk_id; }
        set
        {
            _named_pk_id = value;
        }
    }

    /// <summary>
    /// comp_type chooses whether UpdateUnidentRFMode changes rf_mode at all.
    /// </summary>
    public ComponentType comp_type
    {
        get { return _comp_type; }
        set
        {
            _comp_type = value;
        }
    }
    
    public string cut1
    {
        get { return _cut1; }
        set
        {
            _cut1 = value;
        }
    }
    
    public string cut2
    {
        get { return _cut2; }
        set
        {
            _cut2 = value;
        }
    }
    
    public string cut3
    {
        get { return _cut3; }
        set
        {
            _cut3 = value;
        }
    }
    
    public int res_pk_type
    {
        get { return _res_pk_type; }
        set
        {
            _res_pk_type = value;
        }
    }
    
    public string res_pk_name
    {
        get { return _res_pk_name; }
        set
        {
            _res_pk_name = value;
        }
    }
    
    public bool is_calibration_group
    {
        get { return _is_calibration_group; }
        set
        {
            _is_calibration_group = value;
        }
    }
    
    /// <summary>
    /// The setter keeps the caller's array reference and does no copying or null check.
    /// GetGroupPeaksAsString and ExportInitializer iterate this array, so they need it to be
    /// non-null.
    /// </summary>
    public string[] group_peaks
    {
        get { return _group_peaks; }
        set
        {
           _group_peaks = value; 
        }
    }
    
    /// <summary>
    /// Like group_peaks, this stores the given reference. Its string form and ExportInitializer
    /// both iterate it.
    /// </summary>
    public cfs_timewindow_data[] group_time_windows
    {
        get { return _group_time_windows; }
        set 
        { 
            _group_time_windows = value; 
        }
    }

        #region Properties for DB retrieval/storage (do not use in code)

    /// <summary>
    /// Dummy accessors for Named Peak Group database I/O.
    /// Use group_peaks property instead.
    /// </summary>
    public string group_peaks_as_string
    {
        // The text is rebuilt from _group_peaks on every read. Nothing is cached.
        get
        {
            return GetGroupPeaksAsString();
        }
        set
        {
            // Assigning the text replaces _group_peaks with a new array. The previous array is not
            // changed.
            SetGroupPeaksFromString(value);
        }
    }

    /// <summary>
    /// Dummy accessors for Named Peak Group database I/O.
    /// Use group_time_windows property instead.
    /// </summary>
    public string group_time_windows_as_string
    {
        get
        {
            // Rebuilt from _group_time_windows on every read.
            return GetTimedGroupWindowsAsString();
        }
        set
        {
            // Parses the text and replaces _group_time_windows. Malformed lines are dropped.
            SetTimedGroupWindowsFromString(value);
        }
    }

    #endregion

    #endregion

        #region Members

        private string _pk_name;
        private ResponseFactorMode _rf_mode;
        private bool _cal_man;
        private double _relat_factor;
        private double _rf;
        private bool _is_istd;
        private string _istd_pk_name;
        private bool _dil_pk;
        private bool _use_def;
        private CurveFitType _curve_type;
        private bool _force_thro_origin;
        private TransformationType _x_trans;
        private TransformationType _y_trans;
        private WeightFormula _weighting;
        private Extrapolation _extrap_hi_type;
        private double _extrap_hi_pc;
        private Extrapolation _extrap_lo_type;
        private double _extrap_lo_pc;
        private double _cup1;
        private double _cup2;
        private string _comp_gp_id;
        private string _comp_id;
        private string _gp_name;
        private double _purity;
        private double _cup3;
        private double _cup4;
        private double _cup5;
        private double _rf_hght;
        private string _named_pk_id;
        private ComponentType _comp_type;
        private string _cut1;
        private string _cut2;
        private string _cut3;
        private int _res_pk_type;
        private string _res_pk_name;
        private bool _is_calibration_group;
        /// <summary>
        /// The group arrays start empty, not null, so on a freshly built record the string getters
        /// return "" and ExportInitializer writes empty array initializers.
        /// </summary>
        private string[] _group_peaks= new string[0];
        private cfs_timewindow_data[] _group_time_windows=new cfs_timewindow_data[0];
        /// <summary>
        /// This field has no initializer, unlike the two group arrays above.
        /// </summary>
        private cfs_cals_data[] _calibration_standards;
        #endregion

        #region Constructors

        /// <summary>
        /// Sets nothing, so every field not initialized above keeps its language default.
        /// </summary>
        public cfs_calc_data()
        {
            
        }

        /// <summary>
        /// Leaves the group arrays empty and calibration_standards null. Only pk_name goes through
        /// its setter, so the GUID rule applies. Every other value, including a NONE
        /// curve_type, is stored as given.
        /// </summary>
        public cfs_calc_data(
            String pk_name, 
            ResponseFactorMode rf_mode, 
            Boolean cal_man, 
            Double relat_factor, 
            Double rf, 
            Boolean is_istd, 
            String istd_pk_name, 
            Boolean dil_pk, 
            Boolean use_def,
            CurveFitType curve_type, 
            Boolean force_thro_origin,
            TransformationType x_trans,
            TransformationType y_trans,
            WeightFormula weighting,
            Extrapolation extrap_hi_type,
            Double extrap_hi_pc,
            Extrapolation extrap_lo_type,
            Double extrap_lo_pc,
            Double cup1, 
            Double cup2, 
            String comp_gp_id, 
            String comp_id, 
            String gp_name, 
            Double purity, 
            Double cup3, 
            Double cup4, 
            Double cup5, 
            Double rf_hght, 
            String named_pk_id, 
            ComponentType comp_type, 
            String cut1, 
            String cut2, 
            String cut3, 
            Int32 res_pk_type, 
            String res_pk_name,
            bool is_calibration_group
        )
        {
            // Only pk_name goes through its property. The other fields are assigned directly.
            this.pk_name = pk_name;
            _rf_mode = rf_mode;
            _cal_man = cal_man;                   
            _relat_factor = relat_factor;         
            _rf = rf;
            _is_istd = is_istd;                   
            _istd_pk_name = istd_pk_name;         
            _dil_pk = dil_pk;                     
            _use_def = use_def; 
            _curve_type = curve_type;             
            _force_thro_origin = force_thro_origin;    
            _x_trans = x_trans;                   
            _y_trans = y_trans;                   
            _weighting = weighting;               
            _extrap_hi_type = extrap_hi_type;     
            _extrap_hi_pc = extrap_hi_pc;         
            _extrap_lo_type = extrap_lo_type;     
            _extrap_lo_pc = extrap_lo_pc;         
            _cup1 = cup1;
            _cup2 = cup2;                         
            _comp_gp_id = comp_gp_id;             
            _comp_id = comp_id;                   
            _gp_name = gp_name;                   
            _purity = purity;                     
            _cup3 = cup3;                         
            _cup4 = cup4;                         
            _cup5 = cup5;                         
            _rf_hght = rf_hght;                   
            _named_pk_id = named_pk_id;           
            _comp_type = comp_type;               
            _cut1 = cut1;
            _cut2 = cut2;                         
            _cut3 = cut3;                         
            _res_pk_type = res_pk_type;           
            _res_pk_name = res_pk_name;
            _is_calibration_group = is_calibration_group;
        }

        /// <summary>
        /// The widest constructor and the call that ExportInitializer writes. Its parameter order
        /// is the order of the exported arguments, so it and the export must change together.
        /// </summary>
        public cfs_calc_data(
            String pk_name,
            ResponseFactorMode rf_mode,
            Boolean cal_man,
            Double relat_factor,
            Double rf,
            Boolean is_istd,
            String istd_pk_name,
            Boolean dil_pk,
            Boolean use_def,
            CurveFitType curve_type,
            Boolean force_thro_origin,
            TransformationType x_trans,
            TransformationType y_trans,
            WeightFormula weighting,
            Extrapolation extrap_hi_type,
            Double extrap_hi_pc,
            Extrapolation extrap_lo_type,
            Double extrap_lo_pc,
            Double cup1,
            Double cup2,
            String comp_gp_id,
            String comp_id,
            String gp_name,
            Double purity,
            Double cup3,
            Double cup4,
            Double cup5,
            Double rf_hght,
            String named_pk_id,
            ComponentType comp_type,
            String cut1,
            String cut2,
            String cut3,
            Int32 res_pk_type,
            String res_pk_name,
            Boolean is_calibration_group,
            String[] group_peaks,
            cfs_timewindow_data[] group_time_windows,
            cfs_cals_data[] calibration_standards
        )
        {
            this.pk_name = pk_name;
            _rf_mode = rf_mode;
            _cal_man = cal_man;
            _relat_factor = relat_factor;
            _rf = rf;
            _is_istd = is_istd;
            _istd_pk_name = istd_pk_name;
            _dil_pk = dil_pk;
            _use_def = use_def;
            _curve_type = curve_type;
            _force_thro_origin = force_thro_origin;
            _x_trans = x_trans;
            _y_trans = y_trans;
            _weighting = weighting;
            _extrap_hi_type = extrap_hi_type;
            _extrap_hi_pc = extrap_hi_pc;
            _extrap_lo_type = extrap_lo_type;
            _extrap_lo_pc = extrap_lo_pc;
            _cup1 = cup1;
            _cup2 = cup2;
            _comp_gp_id = comp_gp_id;
            _comp_id = comp_id;
            _gp_name = gp_name;
            _purity = purity;
            _cup3 = cup3;
            _cup4 = cup4;
            _cup5 = cup5;
            _rf_hght = rf_hght;
            _named_pk_id = named_pk_id;
            _comp_type = comp_type;
            _cut1 = cut1;
            _cut2 = cut2;
            _cut3 = cut3;
            _res_pk_type = res_pk_type;
            _res_pk_name = res_pk_name;
            _is_calibration_group = is_calibration_group;
            // The three arrays are stored as given, with no copy or null check, so the caller and
            // this record share them.
            _group_peaks = group_peaks;
            _group_time_windows = group_time_windows;
            _calibration_standards = calibration_standards;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="from">Object from which to copy the values.</param>
        public cfs_calc_data(cfs_calc_data from)
        {
            // Copying through CopyValues keeps a single copy path, so a field added there also
            // reaches this constructor.
            CopyValues(from);
        }
        #endregion

        #region Copy methods

        /// <summary>
        /// Scalar values are copied. pk_name goes through its setter, and curve_type is read
        /// through its getter, so NONE arrives as LINEAR. A null from throws
        /// NullReferenceException on the first read.
        /// </summary>
        public void CopyValues(cfs_calc_data from)
        {
            pk_name = from.pk_name;
            _rf_mode = from.rf_mode;                   
            _cal_man = from.cal_man;                   
            _relat_factor = from.relat_factor;         
            _rf = from.rf;                             
            _is_istd = from.is_istd;                   
            _istd_pk_name = from.istd_pk_name;         
            _dil_pk = from.dil_pk;                     
            _use_def = from.use_def;                   
            _curve_type = from.curve_type;             
            _force_thro_origin = from.force_thro_origin;    
            _x_trans = from.x_trans;                   
            _y_trans = from.y_trans;                   
            _weighting = from.weighting;               
            _extrap_hi_type = from.extrap_hi_type;     
            _extrap_hi_pc = from.extrap_hi_pc;         
            _extrap_lo_type = from.extrap_lo_type;     
            _extrap_lo_pc = from.extrap_lo_pc;         
            _cup1 = from.cup1;
            _cup2 = from.cup2;                         
            _comp_gp_id = from.comp_gp_id;             
            _comp_id = from.comp_id;                   
            _gp_name = from.gp_name;                   
            _purity = from.purity;                     
            _cup3 = from.cup3;                         
            _cup4 = from.cup4;                         
            _cup5 = from.cup5;                         
            _rf_hght = from.rf_hght;                   
            _named_pk_id = from.named_pk_id;           
            _comp_type = from.comp_type;               
            _cut1 = from.cut1;
            _cut2 = from.cut2;                         
            _cut3 = from.cut3;                         
            _res_pk_type = from.res_pk_type;           
            _res_pk_name = from.res_pk_name;
            _is_calibration_group = from.is_calibration_group;
            // The arrays are shared, not cloned. After a = new cfs_calc_data(b), setting
            // a.group_peaks[0] = "X" also changes b.group_peaks[0]. Assigning a whole new array to
            // one record leaves the other alone.
            _group_peaks = from._group_peaks;
            _group_time_windows = from._group_time_windows;
            _calibration_standards = from._calibration_standards;
        }
        #endregion

        #region Load/save methods

        /// <summary>
        /// Writes text in the form new cfs_calc_data(arg, …, new string[] {…}, new
        /// cfs_timewindow_data[] {…}, new cfs_cals_data[] {…}), with one argument per parameter of
        /// the widest constructor, in its order.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_calc_data(");

            // Strings are written inside @"…" literals. Concatenating a null string gives "", so a
            // null name exports as @"". When that text is later run, the pk_name setter turns ""
            // into a GUID.
            writer.Write("@\"" + pk_name + "\", ");
            writer.Write(ExportUtility.describe_enum(rf_mode) + ", ");
            // bool.ToString() gives "True" or "False". ToLower turns these into the C# literals
            // true and false.
            writer.Write(cal_man.ToString().ToLower() + ", ");
            // Invariant culture keeps '.' as the decimal point, so 0.5 is written as 0.5 and not
            // as 0,5 under a culture that uses a comma, which would break the argument list.
            writer.Write(relat_factor.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(rf.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(is_istd.ToString().ToLower() + ", ");
            writer.Write("@\"" + istd_pk_name + "\", ");
            writer.Write(dil_pk.ToString().ToLower() + ", ");
            writer.Write(use_def.ToString().ToLower() + ", ");

            writer.Write(ExportUtility.describe_enum(curve_type) + ", ");
            writer.Write(force_thro_origin.ToString().ToLower() + ", ");
            writer.Write(ExportUtility.describe_enum(x_trans) + ", ");
            writer.Write(ExportUtility.describe_enum(y_trans) + ", ");
            writer.Write(ExportUtility.describe_enum(weighting) + ", ");
            writer.Write(ExportUtility.describe_enum(extrap_hi_type) + ", ");
            writer.Write(extrap_hi_pc.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(extrap_lo_type) + ", ");
            writer.Write(extrap_lo_pc.ToString(CultureInfo.InvariantCulture) + ", ");

            writer.Write(cup1.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(cup2.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write("@\"" + comp_gp_id + "\", ");
            writer.Write("@\"" + comp_id + "\", ");
            writer.Write("@\"" + gp_name + "\", ");
            writer.Write(purity.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(cup3.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(cup4.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(cup5.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(rf_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write("@\"" + named_pk_id + "\", ");
            writer.Write(ExportUtility.describe_enum(comp_type) + ", ");
            writer.Write("@\"" + cut1 + "\", ");
            writer.Write("@\"" + cut2 + "\", ");
            writer.Write("@\"" + cut3 + "\", ");
            writer.Write(res_pk_type.ToString() + ", ");
            writer.Write("@\"" + res_pk_name + "\", ");
            writer.Write(is_calibration_group.ToString().ToLower() + ",");

            // The counter i puts ", " before every element except the first: a group_peaks of
            // {"A","B"} is written as new string[] {@"A", @"B"}, and an empty array as new
            // string[] {}.
            writer.Write("new string[] {");
            int i = 0;
            foreach (string peak in _group_peaks)
            {
                if (i++ > 0)
                {
                    writer.Write(", ");
                }
                writer.Write("@\"" + peak + "\"");
            }
            writer.Write("}, ");

            writer.Write("new cfs_timewindow_data[] {");
            // i is reset so the comma rule starts over for each array.
            i = 0;
            foreach (cfs_timewindow_data time_window in _group_time_windows)
            {
                if (i++ > 0)
                {
                    writer.Write(", ");
                }
                // Each window writes its own constructor text through the same writer, nested
                // inside this array initializer.
                time_window.ExportInitializer(writer);
            }
            writer.Write("}, ");

            writer.Write("new cfs_cals_data[] {");
            i = 0;
            // This loop reads _calibration_standards directly, so it needs that field to be
            // non-null, which is not the case after the 36-argument constructor.
            foreach (cfs_cals_data cal_point in _calibration_standards)
            {
                if (i++ > 0)
                {
                    writer.Write(", ");
                }
                cal_point.ExportInitializer(writer);
            }
            // Closes the last array initializer and then the outer constructor call.
            writer.Write("})");
        }
        #endregion

        #region Misc methods
        /// <summary>
        /// Update RF mode for unidentified peaks.
        /// </summary>
        public void UpdateUnidentRFMode()
        {
            // The remap happens only for UnidentifiedPeak components. For any other comp_type,
            // rf_mode is left as it is.
            if (this._comp_type == ComponentType.UnidentifiedPeak)
            {
                this._rf_mode = ConvertUnidentifiedRFModeToRFMode(this._rf_mode);
            }
        }

        /// <summary>
        /// Maps each mode to another one: Standards→NamedPeak, UserFactor→NextPeak,
        /// NamedPeak→PreviousPeak, NamedValues→UserFactor, NextPeak→NamedValues. PreviousPeak and
        /// any other value throw ArgumentOutOfRangeException. The result is itself fed back in if
        /// UpdateUnidentRFMode runs again: Standards becomes NamedPeak on the first call,
        /// PreviousPeak on the second, and throws on the third.
        /// </summary>
        public static ResponseFactorMode ConvertUnidentifiedRFModeToRFMode(ResponseFactorMode unidentRFMode)
        {
            switch (unidentRFMode)
            {
                case ResponseFactorMode.Standards:
                    return ResponseFactorMode.NamedPeak;
                case ResponseFactorMode.UserFactor:
                    return ResponseFactorMode.NextPeak;
                case ResponseFactorMode.NamedPeak:
                    return ResponseFactorMode.PreviousPeak;
                case ResponseFactorMode.NamedValues:
                    return ResponseFactorMode.UserFactor;
                case ResponseFactorMode.NextPeak:
                    return ResponseFactorMode.NamedValues;
                case ResponseFactorMode.PreviousPeak:
                    throw new ArgumentOutOfRangeException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies only the curve-fit settings from calm and leaves names, factors and group data as
        /// they are. curve_type goes through its setter, so a NONE value from calm is stored as
        /// LINEAR. calm must not be null.
        /// </summary>
        public void LoadDefaults(cfs_calm_data calm)
        {
            // Each assignment goes through a property setter. The order does not matter because
            // none of these setters reads another field.
            curve_type = calm.curve_type;
            force_thro_origin = calm.force_thro_origin;
            x_trans = calm.x_trans;
            y_trans = calm.y_trans;
            weighting = calm.weighting;
            extrap_hi_pc = calm.extrap_hi_pc;
            extrap_hi_type = calm.extrap_hi_type;
            extrap_lo_pc = calm.extrap_lo_pc;
            extrap_lo_type = calm.extrap_lo_type;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Every name is followed by Environment.NewLine, the last one included. For {"A","B"} on
        /// Windows this gives "A\r\nB\r\n", and an empty array gives "".
        /// </summary>
        private string GetGroupPeaksAsString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (string peak in _group_peaks)
            {
                builder.Append(peak);
                builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        private void SetGroupPeaksFromString(string Components)
        {
            // Split uses each character of Environment.NewLine as a separator and drops empty
            // entries. So "A\r\nB\r\n" gives {"A","B"} with no blank entry between \r and \n, and
            // blank lines disappear. A null Components throws on Split.
            string[] sepComp = Components.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // A fresh array is allocated, so any other record that shares the old array through
            // CopyValues keeps its old names.
            _group_peaks = new string[sepComp.Length];
            int index = 0;
            foreach (string peak in sepComp)
            {
                _group_peaks[index] = peak;
                index++;
            }
        }

        /// <summary>
        /// Writes one "&lt;start;end&gt;" line per window. string.Format uses the current culture,
        /// so a window from 1.5 to 2.5 is written as "&lt;1.5;2.5&gt;" under an English culture.
        /// </summary>
        public string GetTimedGroupWindowsAsString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (cfs_timewindow_data window in _group_time_windows)
            {
                builder.Append(string.Format("<{0};{1}>", window.start_time, window.end_time));
                builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        private void SetTimedGroupWindowsFromString(string Ranges)
        {
            // Splits into lines the same way as the peak names: blank lines are dropped, and a
            // null Ranges throws.
            string[] sepRanges = Ranges.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Sized for the worst case of every line being valid. The array is shrunk at the end
            // to the number of lines actually kept.
            _group_time_windows = new cfs_timewindow_data[sepRanges.Length];
            int index = 0;
            foreach (string range in sepRanges)
            {
                // A line is used only if it splits into exactly two parts on ';'. A line such as
                // "bad", or one with two semicolons, is skipped and fills no slot.
                string[] sepRange = range.Split(new char[] { ';' });
                if (sepRange.Length == 2)
                {
                    // Trimming removes the angle brackets left at the outer ends, so "<1.5" and
                    // "2.5>" become "1.5" and "2.5".
                    sepRange[0] = sepRange[0].Trim(new char[] { '<', '>' });
                    sepRange[1] = sepRange[1].Trim(new char[] { '<', '>' });
                    cfs_timewindow_data window = new cfs_timewindow_data(Convert.ToDouble(sepRange[0]), Convert.ToDouble(sepRange[1]));
                    _group_time_windows[index] = window;
                    index++;
                }
            }
            // Cuts the array to the windows actually parsed: three lines with one malformed line
            // give an array of length 2, with no null slots.
            Array.Resize(ref _group_time_windows, index);
        }
        #endregion
    }
}
