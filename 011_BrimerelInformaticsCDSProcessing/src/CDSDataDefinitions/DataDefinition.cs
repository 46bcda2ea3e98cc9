/*
 * Holds settings and results as plain data objects: library search libraries, search parameters
 * and hits, peak purity settings, raw acquisition data, subtraction settings, history records and
 * method selections. Each object keeps its fields behind get/set properties. Most of these types
 * can write themselves out as C# source through ExportInitializer, which sends a "new Type(arg,
 * arg, ...)" constructor call to an ExportUtility so that compiling that text rebuilds the same
 * object. For that text to compile with the same values, each ExportInitializer writes its
 * arguments in exactly the parameter order of the matching full constructor, turns booleans into
 * lowercase literals and formats floating-point values with the invariant culture. Two of the
 * types also offer a copy constructor and CopyValues, which copy every field from another
 * instance.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
	#region cfs_libsrchlibs_data
	/// <summary>
	/// Wraps one library name; ExportInitializer rebuilds it through the one-argument constructor.
	/// </summary>
	[Serializable]
	class cfs_libsrchlibs_data
	{
		string _lib_name ;

		public string lib_name
		{
			get
			{
				return _lib_name;
			}
			set
			{
				_lib_name = value ;
			}
		}

		public cfs_libsrchlibs_data ()
		{
		}
		public cfs_libsrchlibs_data (
			string lib_name)
		{
			_lib_name = lib_name;
		}

		public void ExportInitializer (ExportUtility writer)
		{
			// The output is a single call with one verbatim string argument; for lib_name C:\Lib
			// it reads new cfs_libsrchlibs_data(@"C:\Lib").
			writer.Write ("new cfs_libsrchlibs_data(");
			// A verbatim literal (@"...") is used so backslashes in the name are written unchanged
			// instead of being read as escape sequences.
			writer.Write ("@\""+_lib_name.ToString() + "\")");
		}
	}
	#endregion

	#region cfs_libsrchprm_data
	/// <summary>
	/// Library search parameters; the full constructor's parameter order is also the order in which
	/// ExportInitializer writes its arguments.
	/// </summary>
	[Serializable]
	class cfs_libsrchprm_data
	{
		bool _enable_lib_search ;
		int _hit_count ;
		int _hit_threshold ;
		bool _search_all_libraries ;
		string _search_instrument ;
		SearchPeakType _search_type ;

		public bool enable_lib_search
		{
			get
			{
				return _enable_lib_search;
			}
			set
			{
				_enable_lib_search = value ;
			}
		}

		public int hit_count
		{
			get
			{
				return _hit_count;
			}
			set
			{
				_hit_count = value ;
			}
		}

		public int hit_threshold
		{
			get
			{
				return _hit_threshold;
			}
			set
			{
				_hit_threshold = value ;
			}
		}

		public bool search_all_libraries
		{
			get
			{
				return _search_all_libraries;
			}
			set
			{
				_search_all_libraries = value ;
			}
		}

		public string search_instrument
		{
			get
			{
				return _search_instrument;
			}
			set
			{
				_search_instrument = value ;
			}
		}

		public SearchPeakType search_type
		{
			get
			{
				return _search_type;
			}
			set
			{
				_search_type = value ;
			}
		}

		public cfs_libsrchprm_data ()
		{
		}
		public cfs_libsrchprm_data (
			bool enable_lib_search,
			int hit_count,
			int hit_threshold,
			bool search_all_libraries,
			string search_instrument,
			SearchPeakType search_type)
		{
			_enable_lib_search = enable_lib_search;
			_hit_count = hit_count;
			_hit_threshold = hit_threshold;
			_search_all_libraries = search_all_libraries;
			_search_instrument = search_instrument;
			_search_type = search_type;
		}

		/// <summary>
		/// Writes the arguments in the constructor's parameter order. If the two orders drift
		/// apart, the generated call either fails to compile on a type mismatch or silently binds
		/// same-typed values (hit_count and hit_threshold, or the two bools) to the wrong
		/// parameters.
		/// </summary>
		public void ExportInitializer (ExportUtility writer)
		{
			writer.Write ("new cfs_libsrchprm_data(");
			// bool.ToString gives "True" or "False"; lowering it yields the C# literals true and
			// false.
			writer.Write (_enable_lib_search.ToString().ToLower() +", ");
			writer.Write (_hit_count.ToString() +", ");
			writer.Write (_hit_threshold.ToString() +", ");
			writer.Write (_search_all_libraries.ToString().ToLower() +", ");
			// A null instrument is written as the keyword null instead of @"", so the rebuilt
			// object keeps null rather than an empty string.
			writer.Write ((_search_instrument==null?"null":"@\""+_search_instrument.ToString()+"\"")+", ");
			// The enum text from ExportUtility.describe_enum is written without a class prefix,
			// unlike the enums nested in cfs_pkpur_data and cfs_tse_data.
			writer.Write (ExportUtility.describe_enum(_search_type)+")");
		}
	}
	#endregion

	#region cfs_libsrchres_data
	/// <summary>
	/// Record for one library search hit: peak and hit numbers, a quality value, the library
	/// location and entry, text, two flags and six boundary values.
	/// </summary>
	[Serializable]
	class cfs_libsrchres_data
	{
		double _peak_rt ;
		int _peak_no ;
		int _hit_no ;
		double _hit_quality_index ;
		string _compound_name ;
		string _library_path ;
		string _library_name ;
		int _library_entry_no ;
		string _hit_text_info ;
		int _return_type ;
		bool _selected_hit ;
		bool _spec_processed ;
		double _peak_zone_start ;
		double _peak_zone_end ;
		double _front_regs_start ;
		double _front_reg_end ;
		double _back_reg_start ;
		double _back_reg_end ;

		public double peak_rt
		{
			get
			{
				return _peak_rt;
			}
			set
			{
				_peak_rt = value ;
			}
		}

		public int peak_no
		{
			get
			{
				return _peak_no;
			}
			set
			{
				_peak_no = value ;
			}
		}

		public int hit_no
		{
			get
			{
				return _hit_no;
			}
			set
			{
				_hit_no = value ;
			}
		}

		public double hit_quality_index
		{
			get
			{
				return _hit_quality_index;
			}
			set
			{
				_hit_quality_index = value ;
			}
		}

		public string compound_name
		{
			get
			{
				return _compound_name;
			}
			set
			{
				_compound_name = value ;
			}
		}

		public string library_path
		{
			get
			{
				return _library_path;
			}
			set
			{
				_library_path = value ;
			}
		}

		public string library_name
		{
			get
			{
				return _library_name;
			}
			set
			{
				_library_name = value ;
			}
		}

		public int library_entry_no
		{
			get
			{
				return _library_entry_no;
			}
			set
			{
				_library_entry_no = value ;
			}
		}

		public string hit_text_info
		{
			get
			{
				return _hit_text_info;
			}
			set
			{
				_hit_text_info = value ;
			}
		}

		public int return_type
		{
			get
			{
				return _return_type;
			}
			set
			{
				_return_type = value ;
			}
		}

		public bool selected_hit
		{
			get
			{
				return _selected_hit;
			}
			set
			{
				_selected_hit = value ;
			}
		}

		public bool spec_processed
		{
			get
			{
				return _spec_processed;
			}
			set
			{
				_spec_processed = value ;
			}
		}

		public double peak_zone_start
		{
			get
			{
				return _peak_zone_start;
			}
			set
			{
				_peak_zone_start = value ;
			}
		}

		public double peak_zone_end
		{
			get
			{
				return _peak_zone_end;
			}
			set
			{
				_peak_zone_end = value ;
			}
		}

		public double front_regs_start
		{
			get
			{
				return _front_regs_start;
			}
			set
			{
				_front_regs_start = value ;
			}
		}

		public double front_reg_end
		{
			get
			{
				return _front_reg_end;
			}
			set
			{
				_front_reg_end = value ;
			}
		}

		public double back_reg_start
		{
			get
			{
				return _back_reg_start;
			}
			set
			{
				_back_reg_start = value ;
			}
		}

		public double back_reg_end
		{
			get
			{
				return _back_reg_end;
			}
			set
			{
				_back_reg_end = value ;
			}
		}

		public cfs_libsrchres_data ()
		{
		}
		public cfs_libsrchres_data (
			double peak_rt,
			int peak_no,
			int hit_no,
			double hit_quality_index,
			string compound_name,
			string library_path,
			string library_name,
			int library_entry_no,
			string hit_text_info,
			int return_type,
			bool selected_hit,
			bool spec_processed,
			double peak_zone_start,
			double peak_zone_end,
			double front_regs_start,
			double front_reg_end,
			double back_reg_start,
			double back_reg_end)
		{
			_peak_rt = peak_rt;
			_peak_no = peak_no;
			_hit_no = hit_no;
			_hit_quality_index = hit_quality_index;
			_compound_name = compound_name;
			_library_path = library_path;
			_library_name = library_name;
			_library_entry_no = library_entry_no;
			_hit_text_info = hit_text_info;
			_return_type = return_type;
			_selected_hit = selected_hit;
			_spec_processed = spec_processed;
			_peak_zone_start = peak_zone_start;
			_peak_zone_end = peak_zone_end;
			_front_regs_start = front_regs_start;
			_front_reg_end = front_reg_end;
			_back_reg_start = back_reg_start;
			_back_reg_end = back_reg_end;
		}

		/// <summary>
		/// Copy constructor; it delegates to CopyValues so that both stay in step when a field is
		/// added.
		/// </summary>
		public cfs_libsrchres_data (cfs_libsrchres_data fromTable)
		{
			CopyValues(fromTable);
		}

		/// <summary>
		/// Copies all eighteen fields by reading the source's properties. The copy shares the
		/// source's string instances, which cannot change. A null fromTable throws
		/// NullReferenceException on the first read.
		/// </summary>
		public void CopyValues(cfs_libsrchres_data fromTable)
		{
			_peak_rt = fromTable.peak_rt;
			_peak_no = fromTable.peak_no;
			_hit_no = fromTable.hit_no;
			_hit_quality_index = fromTable.hit_quality_index;
			_compound_name = fromTable.compound_name;
			_library_path = fromTable.library_path;
			_library_name = fromTable.library_name;
			_library_entry_no = fromTable.library_entry_no;
			_hit_text_info = fromTable.hit_text_info;
			_return_type = fromTable.return_type;
			_selected_hit = fromTable.selected_hit;
			_spec_processed = fromTable.spec_processed;
			_peak_zone_start = fromTable.peak_zone_start;
			_peak_zone_end = fromTable.peak_zone_end;
			_front_regs_start = fromTable.front_regs_start;
			_front_reg_end = fromTable.front_reg_end;
			_back_reg_start = fromTable.back_reg_start;
			_back_reg_end = fromTable.back_reg_end;
		}

		public void ExportInitializer (ExportUtility writer)
		{
			writer.Write ("new cfs_libsrchres_data(");
			// The invariant culture keeps '.' as the decimal separator, so 12.5 is written as
			// 12.5. A comma culture would write 12,5, and the generated call would then receive an
			// extra argument.
			writer.Write (_peak_rt.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_peak_no.ToString() +", ");
			writer.Write (_hit_no.ToString() +", ");
			writer.Write (_hit_quality_index.ToString(CultureInfo.InvariantCulture) +", ");
			// The strings are concatenated directly, so a null name becomes @"" and the rebuilt
			// object holds an empty string instead of null.
			writer.Write ("@\""+_compound_name +"\", ");
			writer.Write ("@\""+_library_path +"\", ");
			writer.Write ("@\""+_library_name +"\", ");
			writer.Write (_library_entry_no.ToString() +", ");
			writer.Write ("@\""+_hit_text_info +"\", ");
			// return_type is a plain int here, so it is written as a number and not as an enum
			// name.
			writer.Write (_return_type.ToString() +", ");
			writer.Write (_selected_hit.ToString().ToLower() +", ");
			writer.Write (_spec_processed.ToString().ToLower() +", ");
			writer.Write (_peak_zone_start.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_peak_zone_end.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_front_regs_start.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_front_reg_end.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_back_reg_start.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_back_reg_end.ToString(CultureInfo.InvariantCulture)+")");
		}
	}
	#endregion

	#region cfs_pkpur_data
	/// <summary>
	/// Peak purity settings. This class has no parameterless constructor, so every instance comes
	/// from the full eight-argument constructor.
	/// </summary>
	[Serializable]
	class cfs_pkpur_data
	{
		/// <summary>
		/// Nested enum with members three, five, seven and nine, holding the implicit values 0 to 3
		/// in that order; reordering them changes the stored numeric values.
		/// </summary>
		internal enum spectra_num
		{
			three,
			five,
			seven,
			nine
		}
		bool  _lim_scan_wavelength  ;
		double  _peak_coverage  ;
		bool  _peak_pur_enable  ;
		int  _scan_threshold  ;
		bool  _show_spectra  ;
		spectra_num _spectra_per_peak  ;
		double  _wavelength1  ;
		double  _wavelength2  ;

		public bool LimScanWavelength
		{
			get
			{
				return _lim_scan_wavelength;
			}
			set
			{
				_lim_scan_wavelength = value ;
			}
		}

		public double PeakCoverage
		{
			get
			{
				return _peak_coverage;
			}
			set
			{
				_peak_coverage = value ;
			}
		}

		public bool PeakPurEnable
		{
			get
			{
				return _peak_pur_enable;
			}
			set
			{
				_peak_pur_enable = value ;
			}
		}

		public int ScanThreshold
		{
			get
			{
				return _scan_threshold;
			}
			set
			{
				_scan_threshold = value ;
			}
		}

		public bool ShowSpectra
		{
			get
			{
				return _show_spectra;
			}
			set
			{
				_show_spectra = value ;
			}
		}

		public spectra_num SpectraPerPeak
		{
			get
			{
				return _spectra_per_peak;
			}
			set
			{
				_spectra_per_peak = value ;
			}
		}

		public double Wavelength1
		{
			get
			{
				return _wavelength1;
			}
			set
			{
				_wavelength1 = value ;
			}
		}

		public double Wavelength2
		{
			get
			{
				return _wavelength2;
			}
			set
			{
				_wavelength2 = value ;
			}
		}

		public cfs_pkpur_data (
			bool LimScanWavelength,
			double PeakCoverage,
			bool PeakPurEnable,
			int ScanThreshold,
			bool ShowSpectra,
			spectra_num SpectraPerPeak,
			double Wavelength1,
			double Wavelength2)
		{
			_lim_scan_wavelength = LimScanWavelength;
			_peak_coverage = PeakCoverage;
			_peak_pur_enable = PeakPurEnable;
			_scan_threshold = ScanThreshold;
			_show_spectra = ShowSpectra;
			_spectra_per_peak = SpectraPerPeak;
			_wavelength1 = Wavelength1;
			_wavelength2 = Wavelength2;
		}

		public void ExportInitializer (ExportUtility writer)
		{
			writer.Write ("new cfs_pkpur_data(");
			writer.Write (_lim_scan_wavelength.ToString().ToLower() +", ");
			writer.Write (_peak_coverage.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_peak_pur_enable.ToString().ToLower() +", ");
			writer.Write (_scan_threshold.ToString() +", ");
			writer.Write (_show_spectra.ToString().ToLower() +", ");
			// The enum type is nested in this class, so the written text is qualified with
			// "cfs_pkpur_data." to resolve in the generated code.
			writer.Write ("cfs_pkpur_data."+ExportUtility.describe_enum(_spectra_per_peak)+", ");
			writer.Write (_wavelength1.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_wavelength2.ToString(CultureInfo.InvariantCulture) +")");
		}
	}
	#endregion

	#region RawData
	/// <summary>
	/// Raw acquisition record: a byte buffer plus timing, scaling, range, CRC and descriptive
	/// fields. Unlike the other classes here it carries no [Serializable] attribute. Both
	/// constructors assign through the properties, so raw_data always passes through the copying
	/// setter.
	/// </summary>
	class RawData
	{
		byte[] _raw_data;
		int _line_freq;
		int _fsd;
		float _acq_freq;
		int _data_rate;
		long _acq_time;
		long _run_time;
		long _wait_solv_time;
		long _wait_next_time;
		int _digital;
		long _data_points;
		double _data_max;
		double _data_min;
		int _crc_value;
		int _crc_flag;
		int _acq_data_rate;
		int _pos_max;
		int _pos_min;
		int _neg_max;
		int _neg_min;
		int _noise;
		string _bottle;
		uint _serial_no;
		int _version;
		string _y_axis_label;
		bool _three_d_flag;
		string _data_descriptor;
		int _provider_no;

		/// <summary>
		/// Defaults are an empty byte array (not null), zeros, false and empty strings, so the
		/// string steps of ExportInitializer see empty text rather than null.
		/// </summary>
		public RawData ()
		{
			raw_data = new byte[0];
			line_freq = 0;
			fsd = 0;
			acq_freq = 0.0f;
			data_rate = 0;
			acq_time = 0;
			run_time = 0;
			wait_solv_time = 0;
			wait_next_time = 0;
			digital = 0;
			data_points = 0;
			data_max = 0.0;
			data_min = 0.0;
			crc_value = 0;
			crc_flag = 0;
			acq_data_rate = 0;
			pos_max = 0;
			pos_min = 0;
			neg_max = 0;
			neg_min = 0;
			noise = 0;
			bottle = string.Empty;
			serial_no = 0;
			version = 0;
			y_axis_label = string.Empty;
			three_d_flag = false;
			data_descriptor = string.Empty;
			provider_no = 0;
		}

		/// <summary>
		/// Assigns through the properties rather than the fields, so the passed array is cloned and
		/// not kept by reference.
		/// </summary>
		public RawData (
			byte[] raw_data,
			int line_freq,
			int fsd,
			float acq_freq,
			int data_rate,
			long acq_time,
			long run_time,
			long wait_solv_time,
			long wait_next_time,
			int digital,
			long data_points,
			double data_max,
			double data_min,
			int crc_value,
			int crc_flag,
			int acq_data_rate,
			int pos_max,
			int pos_min,
			int neg_max,
			int neg_min,
			int noise,
			string bottle,
			uint serial_no,
			int version,
			string y_axis_label,
			bool three_d_flag,
			string data_descriptor,
			int provider_no)
		{
			this.raw_data = raw_data;
			this.line_freq = line_freq;
			this.fsd = fsd;
			this.acq_freq = acq_freq;
			this.data_rate = data_rate;
			this.acq_time = acq_time;
			this.run_time = run_time;
			this.wait_solv_time = wait_solv_time;
			this.wait_next_time = wait_next_time;
			this.digital = digital;
			this.data_points = data_points;
			this.data_max = data_max;
			this.data_min = data_min;
			this.crc_value = crc_value;
			this.crc_flag = crc_flag;
			this.acq_data_rate = acq_data_rate;
			this.pos_max = pos_max;
			this.pos_min = pos_min;
			this.neg_max = neg_max;
			this.neg_min = neg_min;
			this.noise = noise;
			this.bottle = bottle;
			this.serial_no = serial_no;
			this.version = version;
			this.y_axis_label = y_axis_label;
			this.three_d_flag = three_d_flag;
			this.data_descriptor = data_descriptor;
			this.provider_no = provider_no;
		}

		/// <summary>
		/// The setter stores a clone, so later edits to the caller's array do not reach this
		/// object, and null is stored as null. The getter returns the stored array itself, so
		/// element changes made through it do alter this object.
		/// </summary>
		public byte[] raw_data
		{
			get { return _raw_data; }
			set
			{
				if (value != null)
				{
					_raw_data = (byte[]) value.Clone();
				}
				else
				{
					_raw_data = null;
				}
			}
		}
		public int line_freq
		{
			get { return _line_freq; }
			set { _line_freq = value; }
		}
		public int fsd
		{
			get { return _fsd; }
			set { _fsd = value; }
		}
		public float acq_freq
		{
			get { return _acq_freq; }
			set { _acq_freq = value; }
		}
		public int data_rate
		{
			get { return _data_rate; }
			set { _data_rate = value; }
		}
		public long acq_time
		{
			get { return _acq_time; }
			set { _acq_time = value; }
		}
		public long run_time
		{
			get { return _run_time; }
			set { _run_time = value; }
		}
		public long wait_solv_time
		{
			get { return _wait_solv_time; }
			set { _wait_solv_time = value; }
		}
		public long wait_next_time
		{
			get { return _wait_next_time; }
			set { _wait_next_time = value; }
		}
		public int digital
		{
			get { return _digital; }
			set { _digital = value; }
		}
		public long data_points
		{
			get { return _data_points; }
			set { _data_points = value; }
		}
		public double data_max
		{
			get { return _data_max; }
			set { _data_max = value; }
		}
		public double data_min
		{
			get { return _data_min; }
			set { _data_min = value; }
		}
		public int crc_value
		{
			get { return _crc_value; }
			set { _crc_value = value; }
		}
		public int crc_flag
		{
			get { return _crc_flag; }
			set { _crc_flag = value; }
		}
		public int acq_data_rate
		{
			get { return _acq_data_rate; }
			set { _acq_data_rate = value; }
		}
		public int pos_max
		{
			get { return _pos_max; }
			set { _pos_max = value; }
		}
		public int pos_min
		{
			get { return _pos_min; }
			set { _pos_min = value; }
		}
		public int neg_max
		{
			get { return _neg_max; }
			set { _neg_max = value; }
		}
		public int neg_min
		{
			get { return _neg_min; }
			set { _neg_min = value; }
		}
		public int noise
		{
			get { return _noise; }
			set { _noise = value; }
		}
		public string bottle
		{
			get { return _bottle; }
			set { _bottle = value; }
		}
		public uint serial_no
		{
			get { return _serial_no; }
			set { _serial_no = value; }
		}
		public int version
		{
			get { return _version; }
			set { _version = value; }
		}
		public string y_axis_label
		{
			get { return _y_axis_label; }
			set { _y_axis_label = value; }
		}
		public bool three_d_flag
		{
			get { return _three_d_flag; }
			set { _three_d_flag = value; }
		}
		public string data_descriptor
		{
			get { return _data_descriptor; }
			set { _data_descriptor = value; }
		}
		public int provider_no
		{
			get { return _provider_no; }
			set { _provider_no = value; }
		}

		/// <summary>
		/// Writes arr as C# array-creation text, spreading the values over several lines; null is
		/// written as the null literal.
		/// </summary>
		private void export_byte_array (byte[] arr, ExportUtility writer)
		{
			if (arr != null)
			{
				writer.WriteLine ("new byte[] {"); writer.Indent++;

				for (int i=0; i<arr.Length; i++)
				{
					writer.Write (arr[i].ToString());
					// The separator is skipped after the last element, so the list never ends with
					// a trailing comma.
					if (i < (arr.Length-1))
					{
						// Breaks the line after every sixtieth value (index 59, 119, ...). For
						// example, 130 bytes give lines of 60, 60 and 10 values.
						if ((i%60)==59)
						{
							writer.WriteLine(",");
						}
						else
						{
							writer.Write (", ");
						}
					}
				}
				// Ends the last value line and steps back one indent level before the closing
				// brace. An empty array gives "new byte[] {", an empty line, then "}".
				writer.WriteLine (); writer.Indent--;
				writer.Write ("}");
			}
			else
			{
				// The generated constructor call then passes null to the raw_data setter, which
				// stores null.
				writer.Write ("null");
			}
		}

		public void ExportInitializer (ExportUtility writer)
		{
			writer.Write ("new RawData(");
			// The byte array is exported first because raw_data is the first constructor
			// parameter; the separator follows the closing brace on the same line.
			export_byte_array (raw_data, writer); writer.Write (", ");
			writer.Write (line_freq.ToString() +", ");
			writer.Write (fsd.ToString() +", ");
			// The "f" suffix makes the literal a float matching the float parameter; without it
			// 2.5 would be a double, which does not convert implicitly to float.
			writer.Write (acq_freq.ToString(CultureInfo.InvariantCulture) +"f, ");
			writer.Write (data_rate.ToString() +", ");
			// long values need no suffix because an integer literal converts implicitly to the
			// long parameter.
			writer.Write (acq_time.ToString() +", ");
			writer.Write (run_time.ToString() +", ");
			writer.Write (wait_solv_time.ToString() +", ");
			writer.Write (wait_next_time.ToString() +", ");
			writer.Write (digital.ToString() +", ");
			writer.Write (data_points.ToString() +", ");
			writer.Write (data_max.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (data_min.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (crc_value.ToString() +", ");
			writer.Write (crc_flag.ToString() +", ");
			writer.Write (acq_data_rate.ToString() +", ");
			writer.Write (pos_max.ToString() +", ");
			writer.Write (pos_min.ToString() +", ");
			writer.Write (neg_max.ToString() +", ");
			writer.Write (neg_min.ToString() +", ");
			writer.Write (noise.ToString() +", ");
			// Doubles every quote, which is how a verbatim literal escapes one, so ab"c is written
			// as @"ab""c". The ?. yields null for a null bottle, and concatenation then gives @"".
			writer.Write ("@\"" + bottle?.Replace("\"", "\"\"") + "\", ");
			writer.Write (serial_no.ToString() +", ");
			writer.Write (version.ToString() +", ");
			writer.Write ("@\"" + y_axis_label + "\", ");
			writer.Write (three_d_flag.ToString().ToLower() +", ");
			writer.Write ("@\""+data_descriptor.ToString()+"\", ");
			writer.Write (provider_no.ToString()+")");
		}
	}
	#endregion

	#region cfs_tse_data
	/// <summary>
	/// Subtraction settings: two time values, a use flag for each, and a mode.
	/// </summary>
	[Serializable]
	class cfs_tse_data
	{
		/// <summary>
		/// Nested enum: Off, Auto and Manual hold the implicit values 0, 1 and 2.
		/// </summary>
		internal enum SubType_num
		{
			Off,
			Auto,
			Manual
		}
		double  _sub1_time  ;
		double  _sub2_time  ;
		SubType_num _subtraction_type  ;
		bool  _use_time1  ;
		bool  _use_time2  ;

		public double Sub1Time
		{
			get
			{
				return _sub1_time;
			}
			set
			{
				_sub1_time = value ;
			}
		}

		public double Sub2Time
		{
			get
			{
				return _sub2_time;
			}
			set
			{
				_sub2_time = value ;
			}
		}

		public SubType_num SubtractionType
		{
			get
			{
				return _subtraction_type;
			}
			set
			{
				_subtraction_type = value ;
			}
		}

		public bool UseTime1
		{
			get
			{
				return _use_time1;
			}
			set
			{
				_use_time1 = value ;
			}
		}

		public bool UseTime2
		{
			get
			{
				return _use_time2;
			}
			set
			{
				_use_time2 = value ;
			}
		}

		public cfs_tse_data (
			double Sub1Time,
			double Sub2Time,
			SubType_num SubtractionType,
			bool UseTime1,
			bool UseTime2)
		{
			_sub1_time = Sub1Time;
			_sub2_time = Sub2Time;
			_subtraction_type = SubtractionType;
			_use_time1 = UseTime1;
			_use_time2 = UseTime2;
		}

		public void ExportInitializer (ExportUtility writer)
		{
			writer.Write ("new cfs_tse_data(");
			writer.Write (_sub1_time.ToString(CultureInfo.InvariantCulture) +", ");
			writer.Write (_sub2_time.ToString(CultureInfo.InvariantCulture) +", ");
			// Qualified with the class name because SubType_num is nested in this class.
			writer.Write ("cfs_tse_data."+ExportUtility.describe_enum(_subtraction_type)+", ");
			writer.Write (_use_time1.ToString().ToLower() +", ");
			writer.Write (_use_time2.ToString().ToLower() +")");
		}
	}
	#endregion

	#region cfs_vhist_data
	/// <summary>
	/// History record of one change: who made it and when, which table, rows and field, old and new
	/// values, and related identifiers. It has plain auto-properties and no export or copy methods.
	/// Change is stored as an Int32, not as HistoryChangeType.
	/// </summary>
	[Serializable]
	class cfs_vhist_data
	{
		public DateTime Date { get; set; }
		public string Who { get; set; }
		public string From { get; set; }
		public Int32 Change { get; set; }
		public string TableId { get; set; }
		public UInt32 Row { get; set; }
		public UInt32 ToRow { get; set; }
		public string Field { get; set; }
		public string NewValue { get; set; }
		public string OldValue { get; set; }
		public string TransUserName { get; set; }
		public string TransDataId { get; set; }
		public bool UserField { get; set; }
		public string Description { get; set; }
		public string MethodId { get; set; }

		/// <summary>
		/// Implicit values: Change 0, RowInsert 1, RowDelete 2.
		/// </summary>
		internal enum HistoryChangeType
		{
			Change,
			RowInsert,
			RowDelete
		}
		/// <summary>
		/// Returns a display label for a change kind and uses no instance state.
		/// </summary>
		internal string GetChangeDisplayName(HistoryChangeType change)
		{
			switch (change)
			{
				case HistoryChangeType.Change:
					return "Change";
				case HistoryChangeType.RowInsert:
					// The label is spaced for display, unlike the enum member name.
					return "Row Insert";
				case HistoryChangeType.RowDelete:
					return "Row Delete";
				default:
					// Covers values outside the three members, for example (HistoryChangeType)5.
					// Enum.ToString returns the number as text for an undefined value, so that
					// call gives "5".
					return change.ToString();
			}
		}
	}
	#endregion

	#region cfs_wbmth_data
	/// <summary>
	/// Method selection: a scope, type and id for each of three methods, only a scope for the
	/// fourth, and an active inlet id. Unlike most classes here it has no ExportInitializer.
	/// </summary>
	[Serializable]
	class cfs_wbmth_data
	{
		MethodScope _instrMthScope ;
		MethodType _instrMthType ;
		string _instrMthId ;
		MethodScope _integMthScope ;
		MethodType _integMthType ;
		string _integMthId ;
		MethodScope _calibMthScope ;
		MethodType _calibMthType ;
		string _calibMthId ;
		MethodScope _reptMthScope ;
		int _activeInletId ;

		public MethodScope InstrMthScope
		{
			get
			{
				return _instrMthScope;
			}
			set
			{
				_instrMthScope = value ;
			}
		}

		public MethodType InstrMthType
		{
			get
			{
				return _instrMthType;
			}
			set
			{
				_instrMthType = value ;
			}
		}

		public string InstrMthId
		{
			get
			{
				return _instrMthId;
			}
			set
			{
				_instrMthId = value ;
			}
		}

		public MethodScope IntegMthScope
		{
			get
			{
				return _integMthScope;
			}
			set
			{
				_integMthScope = value ;
			}
		}

		public MethodType IntegMthType
		{
			get
			{
				return _integMthType;
			}
			set
			{
				_integMthType = value ;
			}
		}

		public string IntegMthId
		{
			get
			{
				return _integMthId;
			}
			set
			{
				_integMthId = value ;
			}
		}

		public MethodScope CalibMthScope
		{
			get
			{
				return _calibMthScope;
			}
			set
			{
				_calibMthScope = value ;
			}
		}

		public MethodType CalibMthType
		{
			get
			{
				return _calibMthType;
			}
			set
			{
				_calibMthType = value ;
			}
		}

		public string CalibMthId
		{
			get
			{
				return _calibMthId;
			}
			set
			{
				_calibMthId = value ;
			}
		}

		public MethodScope ReptMthScope
		{
			get
			{
				return _reptMthScope;
			}
			set
			{
				_reptMthScope = value ;
			}
		}

		public int ActiveInletId
		{
			get
			{
				return _activeInletId;
			}
			set
			{
				_activeInletId = value ;
			}
		}

		public cfs_wbmth_data ()
		{
		}
		public cfs_wbmth_data (
			MethodScope instrMthScope,
			MethodType instrMthType,
			string instrMthId,
			MethodScope integMthScope,
			MethodType integMthType,
			string integMthId,
			MethodScope calibMthScope,
			MethodType calibMthType,
			string calibMthId,
			MethodScope reptMthScope,
			int activeInletId)
		{
			_instrMthScope = instrMthScope;
			_instrMthType = instrMthType;
			_instrMthId = instrMthId;
			_integMthScope = integMthScope;
			_integMthType = integMthType;
			_integMthId = integMthId;
			_calibMthScope = calibMthScope;
			_calibMthType = calibMthType;
			_calibMthId = calibMthId;
			_reptMthScope = reptMthScope;
			_activeInletId = activeInletId;
		}

		/// <summary>
		/// Copy constructor; it delegates to CopyValues so that both copy the same set of fields.
		/// </summary>
		public cfs_wbmth_data (cfs_wbmth_data from)
		{
			CopyValues(from);
		}

		/// <summary>
		/// Copies all eleven fields through the source's properties. A null source throws
		/// NullReferenceException on the first read.
		/// </summary>
		public void CopyValues(cfs_wbmth_data from)
		{
			_instrMthScope = from.InstrMthScope;
			_instrMthType = from.InstrMthType;
			_instrMthId = from.InstrMthId;
			_integMthScope = from.IntegMthScope;
			_integMthType = from.IntegMthType;
			_integMthId = from.IntegMthId;
			_calibMthScope = from.CalibMthScope;
			_calibMthType = from.CalibMthType;
			_calibMthId = from.CalibMthId;
			_reptMthScope = from.ReptMthScope;
			_activeInletId = from.ActiveInletId;
		}
	}
	#endregion
}
