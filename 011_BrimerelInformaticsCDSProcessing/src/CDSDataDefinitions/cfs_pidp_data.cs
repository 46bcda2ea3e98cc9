/*
 * Holds one peak identification record: an expected position (pk_max_x) with minus and plus window
 * widths and the lower and upper limits derived from them, a retention update mode and count, a
 * relative peak reference, a channel, and group definitions. Group membership is kept in two
 * lists, component names and timed ranges, and the two string properties turn these lists into
 * newline-separated text and back, with each range written as "<start;end>". Records are built
 * empty, from the full argument list, as a copy, or from a cfs_gidm_data group definition through
 * SetPidpFromGidm. ExportInitializer writes a constructor expression that rebuilds the record.
 * UpdatePeakIdentificationMethod moves pk_max_x after a fit and then recomputes the limits through
 * SetIdentificationWindowlimits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    [Serializable]
    internal class cfs_pidp_data
    {

        private string _pk_name;
        private bool _ref_pk;
        private int _win_type;
        private IdentificationPeakIdMode _pk_id_mode;
        /// <summary>
        /// Centre of the identification window. Changing it through the setter does not move
        /// lower_limit or upper_limit until SetIdentificationWindowlimits runs.
        /// </summary>
        private double _pk_max_x;
        private double _loc_win_plus;
        private double _loc_win_minus;
        private double _lower_limit;
        private double _upper_limit;
        private RTUpdateModeType _rt_update_mode;
        /// <summary>
        /// Number of fitted positions folded into pk_max_x in Average mode. Initialise resets it to
        /// 1.
        /// </summary>
        private int _rt_update_count;
        private string _rel_to_pk;
        private double _rel_to_value;
        private double _ret_value;
        private int _channel_no;

        private ComponentType _comp_type;
        private GroupIdentType _group_type;
        /// <summary>
        /// Both group lists stay null after the parameterless constructor. The parameter and gidm
        /// constructors always create them.
        /// </summary>
        private List<string> _named_ident_group_components;
	    private List<TimedIdentGroupRange> _timed_ident_group_range;
        private bool _is_calibration_group;

        #region Public Interfaces

        public string pk_name { get { return _pk_name; } set { _pk_name = value; } }
        public bool ref_pk { get { return _ref_pk; } set { _ref_pk = value; } }
        public int win_type { get { return _win_type; } set { _win_type = value; } }
        public IdentificationPeakIdMode pk_id_mode { get {return _pk_id_mode;} set {_pk_id_mode = value;} }
        public double pk_max_x { get { return _pk_max_x; } set { _pk_max_x = value; } }
        public double loc_win_plus { get { return _loc_win_plus; } set { _loc_win_plus = value; } }
        public double loc_win_minus { get { return _loc_win_minus; } set { _loc_win_minus = value; } }
        public double lower_limit { get { return _lower_limit; } set { _lower_limit = value; } }
        public double upper_limit { get { return _upper_limit; } set { _upper_limit = value; } }
        public RTUpdateModeType rt_update_mode { get { return _rt_update_mode; } set { _rt_update_mode = value; } }
        public int rt_update_count { get { return _rt_update_count; } set { _rt_update_count = value; } }
        public string rel_to_pk { get { return _rel_to_pk; } set { _rel_to_pk = value; } }
        public double rel_to_value { get { return _rel_to_value; } set { _rel_to_value = value; } }
        public double ret_value { get { return _ret_value; } set { _ret_value = value; } }
        public int channel_no { get { return _channel_no; } set { _channel_no = value; } }

        public ComponentType comp_type { get { return _comp_type; } set { _comp_type = value; } }
        public GroupIdentType group_type { get { return _group_type; } set { _group_type = value; } }

        public List<string> named_ident_group_components { get { return _named_ident_group_components; } set { _named_ident_group_components = value; } }
        public List<TimedIdentGroupRange> timed_ident_group_range { get { return _timed_ident_group_range; } set { _timed_ident_group_range = value; } }
        public bool is_calibration_group { get { return _is_calibration_group; } set { _is_calibration_group = value; } }

        /// <summary>
        /// The getters need their list to be non-null. The setters append to the existing list
        /// rather than replace it, so assigning the same text twice duplicates every entry.
        /// </summary>
        public string named_ident_group_components_as_string { get { return GetNamedGroupComponentsAsString(); } set { SetNamedGroupComponentsFromString(value); } }
        public string timed_ident_group_range_as_string { get { return GetTimedGroupRangeAsString(); } set { SetTimedGroupRangeFromString(value); } }

        #endregion

        #region Constructors

        public cfs_pidp_data()
        {
        }

        #region Tables Helper Methods
        /// <summary>
        ///     Converts the Named group componnets into a seriies of names seperated by system new line 
        /// </summary>
        /// <returns> a string of the group names </returns> 
        private string GetNamedGroupComponentsAsString()
        {
            // Writes each name followed by Environment.NewLine, including the last one, so
            // ["A","B"] becomes "A", newline, "B", newline.
            StringBuilder t_group_component = new StringBuilder();
            foreach(string component_name in named_ident_group_components)
            {
                t_group_component.Append(component_name);
                t_group_component.Append(Environment.NewLine);
            }
            return t_group_component.ToString();
        }

        /// <summary>
        ///     sets the group names from the string 
        /// </summary>
        /// <param name="Components"></param>
        private void SetNamedGroupComponentsFromString(string Components)
        {
            if (named_ident_group_components == null)
            {
                named_ident_group_components = new List<string>();
            }
            // Splits on each separate character of Environment.NewLine, and RemoveEmptyEntries
            // drops the empty piece between a CR and LF pair as well as any blank line. A name
            // therefore cannot contain CR or LF.
            string[] t_components = Components.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach(string name in t_components)
            {
                named_ident_group_components.Add(name);
            }
        }

        /// <summary>
        ///     Creates the timed groups as a string 
        /// </summary>
        /// <returns> a string of the time ranges </returns> 
        private string GetTimedGroupRangeAsString()
        {
            StringBuilder t_timed_group = new StringBuilder();
            foreach (TimedIdentGroupRange range in timed_ident_group_range)
            {
                t_timed_group.Append(string.Format("<{0};{1}>", range.start, range.end));
                t_timed_group.Append(Environment.NewLine);
            }

            return t_timed_group.ToString();
        }

        /// <summary>
        ///     sets the timed group range from the incoming string 
        /// </summary>
        /// <param name="Ranges"></param>
        /// 
        private void SetTimedGroupRangeFromString(string Ranges)
        {
            if (timed_ident_group_range == null)
            {
                timed_ident_group_range = new List<TimedIdentGroupRange>();
            }
            // Each line should hold one range in the form written by GetTimedGroupRangeAsString.
            // Any line that does not split into exactly two parts on ';' is skipped silently.
            string[] t_timed_components = Ranges.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string timed_Range_component in t_timed_components)
            {
                string[] t_time_positions = timed_Range_component.Split(new char[] { ';' });
                if (t_time_positions.Length == 2)
                {
                    // Trimming '<' and '>' from both ends strips the brackets, so "<1.5;2.25>"
                    // splits into "<1.5" and "2.25>" and then gives start 1.5 and end 2.25.
                    t_time_positions[0] = t_time_positions[0].Trim(new char[] { '<', '>' });
                    t_time_positions[1] = t_time_positions[1].Trim(new char[] { '<', '>' });
                    TimedIdentGroupRange timed_range = new TimedIdentGroupRange(Convert.ToDouble(t_time_positions[0]), Convert.ToDouble(t_time_positions[1]));
                    timed_ident_group_range.Add(timed_range);
                }
            }
        }
        #endregion
        /// <summary>
        ///  intended for creation by parameters
        /// </summary>
        public cfs_pidp_data(string pk_name, bool ref_pk, int win_type, IdentificationPeakIdMode pk_id_mode, double pk_max_x, double loc_win_plus, double loc_win_minus,
            double lower_limit, double upper_limit, RTUpdateModeType rt_update_mode, int rt_update_count, string rel_to_pk, double rel_to_value, double ret_value,
            int channel_no, ComponentType comp_type, GroupIdentType group_type, string[] named_ident_group_components, TimedIdentGroupRange[] timed_ident_group_range, bool is_calibration_group)
        {
            // store the passed args.
            _pk_name = pk_name;
            _ref_pk = ref_pk;
            _win_type = win_type;
            _pk_id_mode = pk_id_mode;
            _pk_max_x = pk_max_x;
            _loc_win_plus = loc_win_plus;
            _loc_win_minus = loc_win_minus;
            _lower_limit = lower_limit;
            _upper_limit = upper_limit;
            _rt_update_mode = rt_update_mode;
            _rt_update_count = rt_update_count;
            _rel_to_pk = rel_to_pk;
            _rel_to_value = rel_to_value;
            _ret_value = ret_value;
            _channel_no = channel_no;

            _comp_type = comp_type;
            _group_type = group_type;
            
            // Array entries are copied into new lists. A null array gives an empty list, so
            // ExportInitializer and the string getters can iterate without a null check.
            _named_ident_group_components = new List<string>();
            if (named_ident_group_components != null)
            {
                for (int i = 0; i < named_ident_group_components.Length; i++)
                {
                    _named_ident_group_components.Add(named_ident_group_components[i]);
                }
            }

            _timed_ident_group_range = new List<TimedIdentGroupRange>();
            if(timed_ident_group_range != null)
            {
                for(int i = 0; i < timed_ident_group_range.Length; i++)
                {
                    _timed_ident_group_range.Add(timed_ident_group_range[i]);
                }
            }
            _is_calibration_group = is_calibration_group;
        }

        /// <summary>
        ///  intended for Copy Constructor
        ///  <param name="from" type="cfs_pidp_data">from</param>
        /// </summary>
        public cfs_pidp_data(cfs_pidp_data from)
        {
            // Every scalar is read through its property. In the copy, null lists stay null, and
            // lists that are not null get new List instances holding the same entries.
            this._pk_name = from.pk_name;
            this._ref_pk = from.ref_pk;
            this._win_type = from.win_type;
            this._pk_id_mode = from.pk_id_mode;
            this._pk_max_x = from.pk_max_x;
            this._loc_win_plus = from.loc_win_plus;
            this._loc_win_minus = from.loc_win_minus;
            this._lower_limit = from.lower_limit;
            this._upper_limit = from.upper_limit;
            this._rt_update_mode = from.rt_update_mode;
            this._rt_update_count = from.rt_update_count;
            this._rel_to_pk = from.rel_to_pk;
            this._rel_to_value = from.rel_to_value;
            this._ret_value = from.ret_value;
            this._channel_no = from.channel_no;

            this._comp_type = from.comp_type;
            this._group_type = from.group_type;

            // The copy gets its own lists holding the same entries, so adding to a list through
            // one object does not change the other.
            this._named_ident_group_components = from.named_ident_group_components == null ? null : new List<string>(from.named_ident_group_components);
            this._timed_ident_group_range = from.timed_ident_group_range == null ? null : new List<TimedIdentGroupRange>(from.timed_ident_group_range);
            this._is_calibration_group = from.is_calibration_group;
        }

        /// <summary>
        ///  intended for Copy Constructor from group definition for tabs compatibility
        ///  <param name="gidm" type="cfs_gidm_data">gidm</param>
        /// </summary>
        public cfs_pidp_data(cfs_gidm_data gidm)
        {
            // The lists are created before SetPidpFromGidm because it appends to them. pk_name
            // takes the group name, and SetPidpFromGidm then sets comp_type again and adds
            // gidm.pk_name or a time range.
            pk_name = gidm.gp_name;
            comp_type = ComponentType.Group;
            _named_ident_group_components = new List<string>();
            _timed_ident_group_range = new List<TimedIdentGroupRange>();
            SetPidpFromGidm(gidm);
        }

        #endregion
        
        /// <summary>
        /// Writes the arguments in the same order as the 20-parameter constructor, so the output
        /// compiles as a call to it. Strings are written as verbatim literals, bools are lowercased
        /// to the C# keywords, and doubles use the invariant culture so the decimal point is always
        /// '.'. Both lists must be non-null.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_pidp_data(");

            writer.Write("@\"" + this._pk_name + "\", ");
            writer.Write(this._ref_pk.ToString().ToLower() + ", ");
            writer.Write(this._win_type.ToString() + ", ");
            writer.Write(ExportUtility.describe_enum(this._pk_id_mode) + ", ");
            writer.Write(this._pk_max_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._loc_win_plus.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._loc_win_minus.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._lower_limit.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._upper_limit.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(this._rt_update_mode) + ", ");
            writer.Write(this._rt_update_count.ToString() + ", ");
            writer.Write("@\"" + this._rel_to_pk + "\", ");
            writer.Write(this._rel_to_value.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._ret_value.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(this._channel_no.ToString() + ", ");
            writer.Write(ExportUtility.describe_enum(this._comp_type) + ", ");
            writer.Write(ExportUtility.describe_enum(this._group_type) + ", ");
            writer.Write("new string[] {");
            // edge counts the items written so far, so ", " goes before every item except the
            // first.
            int edge = 0;

            foreach (string item in this._named_ident_group_components)
            {
                if (edge++ > 0) { writer.Write(", "); }
                writer.Write("@\"" + item + "\"");
            }
            writer.Write("}, ");
            writer.Write("new TimedIdentGroupRange[] {");
            edge = 0;
            foreach (TimedIdentGroupRange item in this._timed_ident_group_range)
            {
                if (edge++ > 0) { writer.Write(", "); }
                // Each range writes its own initializer expression into the same writer.
                item.ExportInitializer(writer);
            }
            writer.Write("}, ");
            writer.Write(this._is_calibration_group.ToString().ToLower() + ")");
        }

        /// <summary>
        /// Only reports the window and stores nothing. For example, pk_max_x 5.0 with loc_win_minus
        /// 0.2 and loc_win_plus 0.3 gives 4.8 and 5.3.
        /// </summary>
        public void GetWindowFrame(out double leftWindow, out double rightWindow)
        {
            leftWindow = pk_max_x - loc_win_minus;
            rightWindow = pk_max_x + loc_win_plus;
        }

        public void SetIdentificationWindowlimits()
        {
            // Overwrites both stored limits from the current centre and widths, using the same
            // arithmetic as GetWindowFrame.
            this.lower_limit = this.pk_max_x - this.loc_win_minus;
            this.upper_limit = this.pk_max_x + this.loc_win_plus;
        }

        public void UpdatePeakIdentificationMethod(double fit_max_x, RTUpdateModeType rtUpdateMode)
        {
            // With None the method returns without any change, and the pk_id_mode check is also
            // skipped. For any other mode, a record whose pk_id_mode is All throws before a field
            // is touched.
            if (rtUpdateMode != RTUpdateModeType.None)
            {
                if (this.pk_id_mode == IdentificationPeakIdMode.All)
                {
                    throw new Exception("Bad parameter in peak id peak data.");
                }
                switch (rtUpdateMode)
                {
                    case RTUpdateModeType.None: break;
                    // Replaces the position with the fitted one and starts the count again at one
                    // sample.
                    case RTUpdateModeType.Initialise:
                        {
                            this.rt_update_count = 1;
                            this.pk_max_x = fit_max_x;
                            SetIdentificationWindowlimits();
                            break;
                        }
                    case RTUpdateModeType.Average:
                        {
                            // A count of 0 is raised to 1 so the current pk_max_x still counts as
                            // one sample. The next lines keep a running mean: pk_max_x 5.0, count
                            // 2 and fit 5.6 give (5.6 + 2 × 5.0) / 3 = 5.2, and the count becomes
                            // 3.
                            if (this.rt_update_count == 0)
                            {
                                this.rt_update_count = 1;
                            }
                            this.pk_max_x = (fit_max_x + this.rt_update_count * this.pk_max_x);
                            this.rt_update_count += 1;
                            this.pk_max_x /= this.rt_update_count;
                            SetIdentificationWindowlimits();
                            break;
                        }
                    case RTUpdateModeType.Update:
                        {
                            // Takes the midpoint of the old and fitted positions and leaves
                            // rt_update_count unchanged. For example, 5.0 and 5.6 give 5.3.
                            this.pk_max_x = (this.pk_max_x + fit_max_x) / 2.0;
                            SetIdentificationWindowlimits();
                            break;
                        }
                    default:
                        {
                            // Reached only for RTUpdateModeType values other than the four cases
                            // named above.
                            throw new Exception("Invalid RT Udate Mode.");
                        }
                }
            }
        }

        /// <summary>
        /// Appends to the group lists, so they must already exist. The parameterless constructor
        /// leaves them null, and the cfs_gidm_data constructor creates them.
        /// </summary>
        public void SetPidpFromGidm(cfs_gidm_data gidm_data)
        {
            this.comp_type = ComponentType.Group;
            this.group_type = gidm_data.gp_type;
            // True only when quant_type is CQ_QUANT_CALIBRATE_GROUP. Every other quant type clears
            // the flag.
            this.is_calibration_group = (gidm_data.quant_type == GroupQuantType.CQ_QUANT_CALIBRATE_GROUP);
            // Only PP_ID_NAMED_GROUP adds a component name. Every other group type adds a time
            // range instead. Both are appended to the existing entries.
            if (gidm_data.gp_type == GroupIdentType.PP_ID_NAMED_GROUP)
            {
                this.named_ident_group_components.Add(gidm_data.pk_name);
            }
            else
            {
                // Copies the group definition's start and end values into a new range.
                TimedIdentGroupRange timedRange = new TimedIdentGroupRange(gidm_data.start, gidm_data.end);
                this.timed_ident_group_range.Add(timedRange);
            }
        }
    } /* class cfs_pidp_data */
}
