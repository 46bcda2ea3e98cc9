/*
 * Defines in-memory objects for a worklist. A Worklist holds Samples together with processing and
 * instrument methods, each Sample holds ChannelInfo entries and Injections, each Injection holds
 * Channels, and each Channel pairs raw data with a Result. ProcessingMethod groups calibration,
 * identification, search and event tables, with Component pairing an identification record with
 * its calibration record. Every constructor assigns its arguments straight to fields, so arrays
 * passed in are shared with the caller. Sample can also write part of a C# constructor call that
 * would rebuild it.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.API
{
    /// <summary>
    /// Groups the result tables of one channel; the constructor keeps each array reference as
    /// passed, null included, so later changes the caller makes to those arrays show through here.
    /// </summary>
    internal class Result
    {
        public Result(cfs_pk_data[] Peaks, cfs_pkg_data[] PeakGroups, cfs_pkm_data[] MissingPeaks, cfs_calv_data[] SQCalValues, cfs_pkt_data[] PeakTotals, cfs_ppa3_data[] BaselineEdits, cfs_ppres_data[] PeakPurity,
                      cfs_sqcst_data[] Calibration, cfs_ssres_data[] SysSuitability, cfs_libsrchres_data[] SpectralLibrarySearchResults)
        {
            this.Peaks = Peaks;
            this.PeakGroups = PeakGroups;
            this.MissingPeaks = MissingPeaks;
            this.SQCalValues = SQCalValues;
            this.PeakTotals = PeakTotals;
            this.BaselineEdits = BaselineEdits;
            this.PeakPurity = PeakPurity;
            this.Calibration = Calibration;
            this.SysSuitability = SysSuitability;
            this.SpectralLibrarySearchResults = SpectralLibrarySearchResults;
        }

        public cfs_pk_data[] Peaks;
        public cfs_pkg_data[] PeakGroups;
        public cfs_pkm_data[] MissingPeaks;
        public cfs_calv_data[] SQCalValues;
        public cfs_pkt_data[] PeakTotals;
        /// <summary>
        /// Uses cfs_ppa3_data, the same record type as ProcessingMethod.ManualActions and
        /// MethodData.Ppa3Entries.
        /// </summary>
        public cfs_ppa3_data[] BaselineEdits;
        public cfs_ppres_data[] PeakPurity;
        public cfs_sqcst_data[] Calibration;
        public cfs_ssres_data[] SysSuitability;
        public cfs_libsrchres_data[] SpectralLibrarySearchResults;
    }

    /// <summary>
    /// Pairs one identification record with one calibration record, whereas MethodData keeps these
    /// two record types in separate arrays, PidpEntries and CalcEntries.
    /// </summary>
    internal class Component
    {
        public Component(cfs_pidp_data Identification, cfs_calc_data Calibration)
        {
            this.Identification = Identification;
            this.Calibration = Calibration;
        }

        public cfs_pidp_data Identification;
        public cfs_calc_data Calibration;
    }

    /// <summary>
    /// Mixes single records such as CalibrationMethod, InitialCondition and SystemSuitability with
    /// arrays such as CalibrationValues and TimedEvents; the constructor only assigns, so null
    /// arguments stay null.
    /// </summary>
    internal class ProcessingMethod
    {
        public ProcessingMethod(string name, cfs_calm_data CalibrationMethod, cfs_calv_data[] CalibrationValues, cfs_vtic_data InitialCondition, cfs_libsrchlibs_data[] LibrarySearchLibs, cfs_libsrchprm_data LibSearchMethod,
                                cfs_ppa3_data[] ManualActions, Component[] Components, cfs_pkpur_data PeakPurityParameters, cfs_vtie_data[] TimedEvents, cfs_tse_data SpectralEnhancementParams, cfs_gss_data SystemSuitability, cfs_std_data[] StandardLevels)
        {
            Name = name;
            this.CalibrationMethod = CalibrationMethod;
            this.CalibrationValues = CalibrationValues;
            this.InitialCondition = InitialCondition;
            this.LibrarySearchLibs = LibrarySearchLibs;
            this.LibSearchMethod = LibSearchMethod;
            this.ManualActions = ManualActions;
            this.Components = Components;
            this.PeakPurityParameters = PeakPurityParameters;
            this.TimedEvents = TimedEvents;
            this.SpectralEnhancementParams = SpectralEnhancementParams;
            this.SystemSuitability = SystemSuitability;
            this.StandardLevels = StandardLevels;
        }

        public string Name;
        public cfs_calm_data CalibrationMethod;
        public cfs_calv_data[] CalibrationValues;
        public cfs_vtic_data InitialCondition;
        public cfs_libsrchlibs_data[] LibrarySearchLibs;
        public cfs_libsrchprm_data LibSearchMethod;
        public cfs_ppa3_data[] ManualActions;
        public Component[] Components;
        public cfs_pkpur_data PeakPurityParameters;
        public cfs_vtie_data[] TimedEvents;
        public cfs_tse_data SpectralEnhancementParams;
        public cfs_gss_data SystemSuitability;
        public cfs_std_data[] StandardLevels;
    }

    /// <summary>
    /// Holds three strings per channel; ProcessingMethod and StandardId are text rather than
    /// references to ProcessingMethod objects, so any lookup by these values happens outside this
    /// class.
    /// </summary>
    internal class ChannelInfo
    {
        public ChannelInfo(string name, string processingMethod, string standardId)
        {
            _name = name;
            _processingMethod = processingMethod;
            _standardId = standardId;
        }

        private string _name;
        private string _processingMethod;
        private string _standardId;

        public string Name { get => _name; set => _name = value; }
        public string ProcessingMethod { get => _processingMethod; set => _processingMethod = value; }
        public string StandardId { get => _standardId; set => _standardId = value; }
    }

    /// <summary>
    /// Mutable sample row: every constructor argument goes into a backing field and is exposed
    /// again through a property with the matching snake_case name.
    /// </summary>
    internal class Sample
    {
        public Sample(string sample_name, int sample_status, GlobalSampleType sample_type, int number_of_injections, int seq_no, string sam_id, decimal inj_vol, string vial_num, string desc, decimal dilution_factor, string instr_method,
                       string report_method, RTUpdateModeType rt_update_mode, ResponseFactorUpdateMode rf_update_mode, decimal sample_conc, double run_length, StandardPatternType standard_pattern, ChannelInfo[] channel_infos, Injection[] injections)
        {
            _sample_name = sample_name;
            _sample_status = sample_status;
            _sample_type = sample_type;
            _number_of_injections = number_of_injections;
            _seq_no = seq_no;
            _sam_id = sam_id;
            _inj_vol = inj_vol;
            _vial_num = vial_num;
            _desc = desc;
            _dilution_factor = dilution_factor;
            _instr_method = instr_method;
            _report_method = report_method;
            _rt_update_mode = rt_update_mode;
            _rf_update_mode = rf_update_mode;
            _sample_conc = sample_conc;
            _run_length = run_length;
            _standard_pattern = standard_pattern;
            _channel_infos = channel_infos;
            _injections = injections;
        }

        private String _sample_name;
        private Int32 _sample_status;
        private GlobalSampleType _sample_type;
        private Int32 _number_of_injections;
        private Int32 _seq_no;
        private String _sam_id;
        private Decimal _inj_vol;
        private String _vial_num;
        private String _desc;
        private Decimal _dilution_factor;
        private String _instr_method;
        private String _report_method;
        private RTUpdateModeType _rt_update_mode;
        private ResponseFactorUpdateMode _rf_update_mode;
        private decimal _sample_conc;
        private double _run_length;
        private StandardPatternType _standard_pattern;
        private ChannelInfo[] _channel_infos;
        private Injection[] _injections;

        public string sample_name { get => _sample_name; set => _sample_name = value; }
        public int sample_status { get => _sample_status; set => _sample_status = value; }
        public GlobalSampleType sample_type { get => _sample_type; set => _sample_type = value; }
        public int number_of_injections { get => _number_of_injections; set => _number_of_injections = value; }
        public int seq_no { get => _seq_no; set => _seq_no = value; }
        public string sam_id { get => _sam_id; set => _sam_id = value; }
        public decimal inj_vol { get => _inj_vol; set => _inj_vol = value; }
        public string vial_num { get => _vial_num; set => _vial_num = value; }
        public string desc { get => _desc; set => _desc = value; }
        public decimal dilution_factor { get => _dilution_factor; set => _dilution_factor = value; }
        public string instr_method { get => _instr_method; set => _instr_method = value; }
        public string report_method { get => _report_method; set => _report_method = value; }
        public RTUpdateModeType rt_update_mode { get => _rt_update_mode; set => _rt_update_mode = value; }
        public ResponseFactorUpdateMode rf_update_mode { get => _rf_update_mode; set => _rf_update_mode = value; }
        public decimal sample_conc { get => _sample_conc; set => _sample_conc = value; }
        public double run_length { get => _run_length; set => _run_length = value; }
        public StandardPatternType standard_pattern { get => _standard_pattern; set => _standard_pattern = value; }
        public ChannelInfo[] channel_infos { get => _channel_infos; set => _channel_infos = value; }
        public Injection[] injections { get => _injections; set => _injections = value; }

        /// <summary>
        /// Writes C# source text for a "new Sample(" call, giving the arguments in the
        /// constructor's parameter order from sample_name through standard_pattern, each followed
        /// by a comma and a space. Enum values are rendered by ExportUtility.describe_enum.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new Sample(");
            // Strings become verbatim literals with each quote doubled, so desc a"b is written as
            // @"a""b". A null string makes the concatenation produce @"", so null comes back as an
            // empty string when the text is compiled.
            writer.Write("@\"" + sample_name?.Replace("\"", "\"\"") + "\", ");
            writer.Write(sample_status.ToString() + ", ");
            writer.Write(ExportUtility.describe_enum(sample_type) + ", ");
            writer.Write(number_of_injections.ToString() + ", ");
            writer.Write(seq_no.ToString() + ", ");
            writer.Write("@\"" + sam_id?.Replace("\"", "\"\"") + "\", ");
            // InvariantCulture keeps a period as the decimal separator, so the text stays valid C#
            // under any current culture; the m suffix makes it a decimal literal, e.g. inj_vol
            // 10.5 is written as 10.5m.
            writer.Write(inj_vol.ToString(CultureInfo.InvariantCulture) + "m, ");
            writer.Write("@\"" + vial_num?.Replace("\"", "\"\"") + "\", ");
            writer.Write("@\"" + desc?.Replace("\"", "\"\"") + "\", ");
            writer.Write(dilution_factor.ToString(CultureInfo.InvariantCulture) + "m, ");
            writer.Write("@\"" + instr_method?.Replace("\"", "\"\"") + "\", ");
            writer.Write("@\"" + report_method?.Replace("\"", "\"\"") + "\", ");
            writer.Write(ExportUtility.describe_enum(rt_update_mode) + ", ");
            writer.Write(ExportUtility.describe_enum(rf_update_mode) + ", ");
            writer.Write(sample_conc.ToString(CultureInfo.InvariantCulture) + "m, ");
            // run_length is a double, so it gets no suffix; a whole value such as 30 is written as
            // 30, which C# still accepts for a double parameter.
            writer.Write(run_length.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(standard_pattern) + ", ");
        }
    }

    /// <summary>
    /// Top of the hierarchy: the samples plus the processing and instrument methods carried with
    /// this worklist, all stored as the arrays passed in.
    /// </summary>
    internal class Worklist
    {
        public Worklist(Sample[] samples, ProcessingMethod[] ProcMeth, cfs_instrmth_data[] InstrumentMethods)
        {
            Samples                 = samples;
            LocalProcessingMethods  = ProcMeth;
            LocalInstrumentMethods  = InstrumentMethods;
        }

        public Sample[]                 Samples;
        public ProcessingMethod[]       LocalProcessingMethods;
        public cfs_instrmth_data[]      LocalInstrumentMethods;

    }

    /// <summary>
    /// One channel of an injection: its status, raw data, results and the processing method held by
    /// name as a string, not as a ProcessingMethod object.
    /// </summary>
    internal class Channel
    {
        public Channel(int sample_status, RawData rawdata, Result results, string ProcessingMethod)
        {
            this.sample_status          = sample_status;
            this.RawData                = rawdata;
            Results                     = results;
            this.ProcessingMethod       = ProcessingMethod;
        }
        public int      sample_status;
        public RawData  RawData;
        public Result   Results;
		public string	ProcessingMethod;
    }

    /// <summary>
    /// One injection with its own status and its channels; Sample.number_of_injections is a
    /// separate field and is not derived from any injections array.
    /// </summary>
    internal class Injection
    {
        public Injection(int sample_status, Channel[] Channels)
        {
            this.sample_status = sample_status;
            this.Channels = Channels;
        }
        public int          sample_status;
        public Channel[]    Channels;
    }

}
