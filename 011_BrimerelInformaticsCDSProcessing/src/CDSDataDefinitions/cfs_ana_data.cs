/*
 * Holds one set of analysis settings as a serializable record of independent values: names and
 * comments, style and field widths, calibration sequence, method id, syntax strings each paired
 * with an enforce flag, run-start choices, authorization fields, workbook version, template id and
 * run-error options. The properties only read and write their backing fields and check nothing,
 * including nothing between a syntax string and its flag. A record is filled in one of three ways:
 * set property by property after the parameterless constructor, passed all at once to the
 * positional constructor, or copied from another instance. CopyValues refreshes an existing
 * instance from another one.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    
    /// <summary>
    /// The [Serializable] attribute makes runtime serialization store the private fields below by
    /// name and type, so renaming or retyping one changes the serialized form of this class.
    /// </summary>
    [Serializable]internal class cfs_ana_data 
    {
        #region Properties
        /// <summary>
        /// Every property here is a plain pass-through: a setter accepts any value, including null
        /// for strings and negative numbers for ints, and the getter returns exactly the last value
        /// written.
        /// </summary>
        public string ana_name
        {
            get { return _ana_name; }
            set
            {
                _ana_name = value;
            }
        }
        
        /// <summary>
        /// style is unsigned, so a caller holding a signed int must cast it, and a negative int
        /// cast here becomes a large positive value.
        /// </summary>
        public uint style
        {
            get { return _style; }
            set
            {
                _style = value;
            }
        }
        
        /// <summary>
        /// x_field_width and y_field_width share a type and sit next to each other in the
        /// positional constructor, so swapping them there still compiles.
        /// </summary>
        public int x_field_width
        {
            get { return _x_field_width; }
            set
            {
                _x_field_width = value;
            }
        }
        
        public int y_field_width
        {
            get { return _y_field_width; }
            set
            {
                _y_field_width = value;
            }
        }
        
        /// <summary>
        /// use_style is stored separately from style, and nothing here ties one to the other.
        /// </summary>
        public bool use_style
        {
            get { return _use_style; }
            set
            {
                _use_style = value;
            }
        }
        
        public string analyst_name
        {
            get { return _analyst_name; }
            set
            {
                _analyst_name = value;
            }
        }
        
        public int cal_seq
        {
            get { return _cal_seq; }
            set
            {
                _cal_seq = value;
            }
        }
        
        public string ana_cmt
        {
            get { return _ana_cmt; }
            set
            {
                _ana_cmt = value;
            }
        }
        
        public string mth_id
        {
            get { return _mth_id; }
            set
            {
                _mth_id = value;
            }
        }
        
        public string run_syntax
        {
            get { return _run_syntax; }
            set
            {
                _run_syntax = value;
            }
        }
        
        public bool enforce_syntax
        {
            get { return _enforce_syntax; }
            set
            {
                _enforce_syntax = value;
            }
        }
        
        public string proj_syntax
        {
            get { return _proj_syntax; }
            set
            {
                _proj_syntax = value;
            }
        }
        
        public bool enforce_proj_syntax
        {
            get { return _enforce_proj_syntax; }
            set
            {
                _enforce_proj_syntax = value;
            }
        }
        
        public string instr_syntax
        {
            get { return _instr_syntax; }
            set
            {
                _instr_syntax = value;
            }
        }
        
        public bool enforce_instr_syntax
        {
            get { return _enforce_instr_syntax; }
            set
            {
                _enforce_instr_syntax = value;
            }
        }
        
        public string mth_syntax
        {
            get { return _mth_syntax; }
            set
            {
                _mth_syntax = value;
            }
        }
        
        public bool enforce_mth_syntax
        {
            get { return _enforce_mth_syntax; }
            set
            {
                _enforce_mth_syntax = value;
            }
        }
        
        public bool create_method
        {
            get { return _create_method; }
            set
            {
                _create_method = value;
            }
        }
        
        public bool start_run_now
        {
            get { return _start_run_now; }
            set
            {
                _start_run_now = value;
            }
        }
        
        public bool enforce_start_run
        {
            get { return _enforce_start_run; }
            set
            {
                _enforce_start_run = value;
            }
        }
        
        public string auth_user_id
        {
            get { return _auth_user_id; }
            set
            {
                _auth_user_id = value;
            }
        }
        
        public string auth_user_name
        {
            get { return _auth_user_name; }
            set
            {
                _auth_user_name = value;
            }
        }
        
        /// <summary>
        /// auth_date is a raw long that no code here converts, so its unit and origin are whatever
        /// the writer used.
        /// </summary>
        public long auth_date
        {
            get { return _auth_date; }
            set
            {
                _auth_date = value;
            }
        }
        
        public bool auth_state
        {
            get { return _auth_state; }
            set
            {
                _auth_state = value;
            }
        }
        
        public int workbook_version
        {
            get { return _workbook_version; }
            set
            {
                _workbook_version = value;
            }
        }
        
        public string template_id
        {
            get { return _template_id; }
            set
            {
                _template_id = value;
            }
        }
        
        /// <summary>
        /// pause_run is an int, not a bool, so any integer passes through unchanged, not just 0 and
        /// 1.
        /// </summary>
        public int pause_run
        {
            get { return _pause_run; }
            set
            {
                _pause_run = value;
            }
        }
        
        public bool imported
        {
            get { return _imported; }
            set
            {
                _imported = value;
            }
        }
        
        public bool irc
        {
            get { return _irc; }
            set
            {
                _irc = value;
            }
        }
        
        /// <summary>
        /// on_error is also a plain int with no range check.
        /// </summary>
        public int on_error
        {
            get { return _on_error; }
            set
            {
                _on_error = value;
            }
        }
        
        public bool skip_bad_inj
        {
            get { return _skip_bad_inj; }
            set
            {
                _skip_bad_inj = value;
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// With the parameterless constructor these fields keep their language defaults: strings
        /// are null, numbers are 0 and bools are false.
        /// </summary>
        private string _ana_name;
        private uint _style;
        private int _x_field_width;
        private int _y_field_width;
        private bool _use_style;
        private string _analyst_name;
        private int _cal_seq;
        private string _ana_cmt;
        private string _mth_id;
        private string _run_syntax;
        private bool _enforce_syntax;
        private string _proj_syntax;
        private bool _enforce_proj_syntax;
        private string _instr_syntax;
        private bool _enforce_instr_syntax;
        private string _mth_syntax;
        private bool _enforce_mth_syntax;
        private bool _create_method;
        private bool _start_run_now;
        private bool _enforce_start_run;
        private string _auth_user_id;
        private string _auth_user_name;
        private long _auth_date;
        private bool _auth_state;
        private int _workbook_version;
        private string _template_id;
        private int _pause_run;
        private bool _imported;
        private bool _irc;
        private int _on_error;
        private bool _skip_bad_inj;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, so a caller must set each property it needs before
        /// the record is used.
        /// </summary>
        public cfs_ana_data()
        {
            
        }

        /// <summary>
        /// Arguments are taken in the same order as the backing fields. A new field needs a new
        /// parameter here and a new line in both copy paths, or copies will drop it.
        /// </summary>
        public cfs_ana_data(
            String ana_name, 
            UInt32 style, 
            Int32 x_field_width, 
            Int32 y_field_width, 
            Boolean use_style, 
            String analyst_name, 
            Int32 cal_seq, 
            String ana_cmt, 
            String mth_id, 
            String run_syntax, 
            Boolean enforce_syntax, 
            String proj_syntax, 
            Boolean enforce_proj_syntax, 
            String instr_syntax, 
            Boolean enforce_instr_syntax, 
            String mth_syntax, 
            Boolean enforce_mth_syntax, 
            Boolean create_method, 
            Boolean start_run_now, 
            Boolean enforce_start_run, 
            String auth_user_id, 
            String auth_user_name, 
            Int64 auth_date, 
            Boolean auth_state, 
            Int32 workbook_version, 
            String template_id,
            Int32 pause_run,
            Boolean imported,
            Boolean irc,
            Int32 on_error,
            Boolean skip_bad_inj
        )
        {
            // Fields are written directly, not through the setters. Today that gives the same
            // result, but any logic later added to a setter would not run on this path.
            _ana_name = ana_name;
            _style = style;
            _x_field_width = x_field_width;
            _y_field_width = y_field_width;
            _use_style = use_style;
            _analyst_name = analyst_name;
            _cal_seq = cal_seq;
            _ana_cmt = ana_cmt;
            _mth_id = mth_id;
            _run_syntax = run_syntax;
            _enforce_syntax = enforce_syntax;
            _proj_syntax = proj_syntax;
            _enforce_proj_syntax = enforce_proj_syntax;
            _instr_syntax = instr_syntax;
            _enforce_instr_syntax = enforce_instr_syntax;
            _mth_syntax = mth_syntax;
            _enforce_mth_syntax = enforce_mth_syntax;
            _create_method = create_method;
            _start_run_now = start_run_now;
            _enforce_start_run = enforce_start_run;
            _auth_user_id = auth_user_id;
            _auth_user_name = auth_user_name;
            _auth_date = auth_date;
            _auth_state = auth_state;
            _workbook_version = workbook_version;
            _template_id = template_id;
            _pause_run = pause_run;
            _imported = imported;
            _irc = irc;
            _on_error = on_error;
            _skip_bad_inj = skip_bad_inj;
        }
        
        /// <summary>
        /// Goes through the public setters, in the same order as CopyValues. A null fromPeak throws
        /// NullReferenceException on the first read. Strings are shared by reference, but string is
        /// immutable, so the two records cannot change each other's values.
        /// </summary>
        public cfs_ana_data(cfs_ana_data fromPeak)
        {
            ana_name = fromPeak.ana_name; 
            style = fromPeak.style; 
            x_field_width = fromPeak.x_field_width; 
            y_field_width = fromPeak.y_field_width; 
            use_style = fromPeak.use_style; 
            analyst_name = fromPeak.analyst_name; 
            cal_seq = fromPeak.cal_seq; 
            ana_cmt = fromPeak.ana_cmt; 
            mth_id = fromPeak.mth_id; 
            run_syntax = fromPeak.run_syntax; 
            enforce_syntax = fromPeak.enforce_syntax; 
            proj_syntax = fromPeak.proj_syntax; 
            enforce_proj_syntax = fromPeak.enforce_proj_syntax; 
            instr_syntax = fromPeak.instr_syntax; 
            enforce_instr_syntax = fromPeak.enforce_instr_syntax; 
            mth_syntax = fromPeak.mth_syntax; 
            enforce_mth_syntax = fromPeak.enforce_mth_syntax; 
            create_method = fromPeak.create_method; 
            start_run_now = fromPeak.start_run_now; 
            enforce_start_run = fromPeak.enforce_start_run; 
            auth_user_id = fromPeak.auth_user_id; 
            auth_user_name = fromPeak.auth_user_name; 
            auth_date = fromPeak.auth_date; 
            auth_state = fromPeak.auth_state; 
            workbook_version = fromPeak.workbook_version; 
            template_id = fromPeak.template_id;
            pause_run = fromPeak.pause_run;
            imported = fromPeak.imported;
            irc = fromPeak.irc;
            on_error = fromPeak.on_error;
            skip_bad_inj = fromPeak.skip_bad_inj;
        }

        /// <summary>
        /// Overwrites every value of an existing instance with the values from fromPeak, so nothing
        /// of the old state survives. Passing the instance itself leaves it unchanged. The list
        /// must match the copy constructor, or the two copy paths will differ.
        /// </summary>
        public void CopyValues(cfs_ana_data fromPeak)
        {
            ana_name = fromPeak.ana_name;
            style = fromPeak.style;
            x_field_width = fromPeak.x_field_width;
            y_field_width = fromPeak.y_field_width;
            use_style = fromPeak.use_style;
            analyst_name = fromPeak.analyst_name;
            cal_seq = fromPeak.cal_seq;
            ana_cmt = fromPeak.ana_cmt;
            mth_id = fromPeak.mth_id;
            run_syntax = fromPeak.run_syntax;
            enforce_syntax = fromPeak.enforce_syntax;
            proj_syntax = fromPeak.proj_syntax;
            enforce_proj_syntax = fromPeak.enforce_proj_syntax;
            instr_syntax = fromPeak.instr_syntax;
            enforce_instr_syntax = fromPeak.enforce_instr_syntax;
            mth_syntax = fromPeak.mth_syntax;
            enforce_mth_syntax = fromPeak.enforce_mth_syntax;
            create_method = fromPeak.create_method;
            start_run_now = fromPeak.start_run_now;
            enforce_start_run = fromPeak.enforce_start_run;
            auth_user_id = fromPeak.auth_user_id;
            auth_user_name = fromPeak.auth_user_name;
            auth_date = fromPeak.auth_date;
            auth_state = fromPeak.auth_state;
            workbook_version = fromPeak.workbook_version;
            template_id = fromPeak.template_id;
            pause_run = fromPeak.pause_run;
            imported = fromPeak.imported;
            irc = fromPeak.irc;
            on_error = fromPeak.on_error;
            skip_bad_inj = fromPeak.skip_bad_inj;
        }
        #endregion
    }
}
