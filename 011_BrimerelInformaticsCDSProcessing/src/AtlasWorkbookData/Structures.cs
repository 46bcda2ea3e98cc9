/*
 * Holds workbook data in serializable containers that nest by level. An InjectionData owns one
 * injection record and an array of ChannelData. Each ChannelData holds one channel record,
 * raw-data and peak-result arrays, and a reader object that binary serialization skips. MethodData
 * gathers the tables of one processing method; most of them are filled in two steps, where a
 * Create call sizes the array and Set calls then place rows by index, so the Create call must come
 * first. Records passed to any Set method are stored as new instances built from the argument
 * through the record type's one-argument constructor.
 */
using System;
using System.Data.SqlTypes;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.AtlasWorkbookData
{
    /// <summary>
    /// Under binary serialization every field must be serializable; ReaderHelper, the reader that
    /// filled the channel, is left out of it.
    /// </summary>
    [Serializable]
    class ChannelData
    {
        /// <summary>
        /// Typed as object, so any reader instance can be attached here; because the backing field
        /// is NonSerialized, a deserialized ChannelData always returns null from this property.
        /// </summary>
        public object ReaderHelper
        {
            get { return _readerHelper; }
            set { _readerHelper = value; }
        }

        /// <summary>
        /// The setter stores the reference it is given, whereas SetChannelData stores a newly
        /// constructed record.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data ChannelEntries
        {
            get { return _ChannelEntries; }
            set { _ChannelEntries = value; }
        }

        /// <summary>
        /// Starts out null; nothing in this class sizes or fills this array or
        /// PeakResultsDataEntries, so both are assigned whole through their setters.
        /// </summary>
        public WorkbookRawData[] RawDataEntries
        {
            get { return _RawDataEntries; }
            set { _RawDataEntries = value; }
        }

        public PeakResultsData[] PeakResultsDataEntries
        {
            get { return _PeakResultsDataEntries; }
            set { _PeakResultsDataEntries = value; }
        }

        /// <summary>
        /// Builds a new cfs_channel_data from data through its one-argument constructor and stores
        /// that, so ChannelEntries ends up holding a different object from the argument.
        /// </summary>
        public void SetChannelData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data data)
        {
            this.ChannelEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data(data);
        }

        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data _ChannelEntries;
        private WorkbookRawData[] _RawDataEntries;
        private PeakResultsData[] _PeakResultsDataEntries;

        /// <summary>
        /// Removing this attribute would make binary serialization of a ChannelData fail whenever
        /// the attached reader's type is not itself marked serializable.
        /// </summary>
        [NonSerialized]
        private object _readerHelper;
    }

    /// <summary>
    /// Serializable container for one injection: its record plus one ChannelData per channel;
    /// serializing it walks into every ChannelData, each dropping its reader helper.
    /// </summary>
    [Serializable]
    class InjectionData
    {
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data InjEntries
        {
            get { return _InjEntries; }
            set { _InjEntries = value; }
        }

        /// <summary>
        /// Null until assigned; there is no sizing method here, so the caller builds and passes the
        /// whole array.
        /// </summary>
        public ChannelData[] ChannelDataEntries
        {
            get { return _ChannelDataEntries; }
            set { _ChannelDataEntries = value; }
        }
        /// <summary>
        /// Same pattern as SetChannelData: InjEntries receives a new record constructed from data,
        /// not the argument itself.
        /// </summary>
        public void SetInjData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data data)
        {
            this.InjEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data(data);
        }

        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_inj_data _InjEntries;
        private ChannelData[] _ChannelDataEntries;
    }

    /// <summary>
    /// Serializable set of tables for one processing method. Most tables are arrays filled through
    /// a Create/Set pair, CalmEntries is a single record set by SetCalmData, and MethodName and
    /// ChannelEntries are set only through their property setters.
    /// </summary>
    [Serializable]
    class MethodData
    {
        public string MethodName
        {
            get { return _MethodName; }
            set { _MethodName = value; }
        }

        /// <summary>
        /// Each array property stays null until its Create method or its setter runs; assigning an
        /// array through the setter skips the per-row construction that the Set methods perform.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa_data[] PpaEntries
        {
            get { return _PpaEntries; }
            set { _PpaEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa3_data[] Ppa3Entries
        {
            get { return _Ppa3Entries; }
            set { _Ppa3Entries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ss_data[] SsEntries
        {
            get { return _SsEntries; }
            set { _SsEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_scm_data[] ScmEntries
        {
            get { return _ScmEntries; }
            set { _ScmEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtic_data[] VticEntries
        {
            get { return _VticEntries; }
            set { _VticEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtie_data[] VtieEntries
        {
            get { return _VtieEntries; }
            set { _VtieEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_pidp_data[] PidpEntries
        {
            get { return _PidpEntries; }
            set { _PidpEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data[] GidmEntries
        {
            get { return _GidmEntries; }
            set { _GidmEntries = value; }
        }

        /// <summary>
        /// A single record rather than an array, which is why it has no Create method.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data CalmEntries
        {
            get { return _CalmEntries; }
            set { _CalmEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calc_data[] CalcEntries
        {
            get { return _CalcEntries; }
            set { _CalcEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[] CalvEntries
        {
            get { return _CalvEntries; }
            set { _CalvEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_cals_data[] CalsEntries
        {
            get { return _CalsEntries; }
            set { _CalsEntries = value; }
        }

        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_std_data[] StdEntries
        {
            get { return _StdEntries; }
            set { _StdEntries = value; }
        }

        /// <summary>
        /// Unlike the other tables, this array has no Create/Set pair in this class and can only be
        /// replaced whole.
        /// </summary>
        public Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data[] ChannelEntries
        {
            get { return _ChannelEntries; }
            set { _ChannelEntries = value; }
        }

        /// <summary>
        /// Replaces PpaEntries with a new array of numRows default slots, discarding any rows set
        /// before. numRows 0 gives an empty array on which every SetPpaData call throws, and a
        /// negative numRows throws OverflowException. Every Create method below follows the same
        /// rules for its own array.
        /// </summary>
        public void CreatePpaData(int numRows)
        {
            this.PpaEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa_data[numRows];
        }

        /// <summary>
        /// CreatePpaData must run first, because with PpaEntries still null this throws
        /// NullReferenceException. rowno must lie in 0..numRows-1: after CreatePpaData(3), rowno 2
        /// fills the last slot and rowno 3 throws IndexOutOfRangeException. The slot receives a new
        /// record built from data, and each Set method below works the same way on its own array.
        /// </summary>
        public void SetPpaData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa_data data, int rowno)
        {
            this.PpaEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa_data(data);
        }

        public void CreatePpa3Data(int numRows)
        {
            this.Ppa3Entries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa3_data[numRows];
        }

        public void SetPpa3Data(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa3_data data, int rowno)
        {
            this.Ppa3Entries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa3_data(data);
        }

        public void CreateScmData(int numRows)
        {
            this.ScmEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_scm_data[numRows];
        }

        public void SetScmData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_scm_data data, int rowno)
        {
            this.ScmEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_scm_data(data);
        }

        public void CreateSsData(int numRows)
        {
            this.SsEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ss_data[numRows];
        }

        public void SetSsData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ss_data data, int rowno)
        {
            this.SsEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ss_data(data);
        }

        public void CreateVticData(int numRows)
        {
            this.VticEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtic_data[numRows];
        }

        public void SetVticData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtic_data data, int rowno)
        {
            this.VticEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtic_data(data);
        }

        public void CreateVtieData(int numRows)
        {
            this.VtieEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtie_data[numRows];
        }

        public void SetVtieData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtie_data data, int rowno)
        {
            this.VtieEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtie_data(data);
        }

        public void CreatePidpData(int numRows)
        {
            this.PidpEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_pidp_data[numRows];
        }

        public void SetPidpData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_pidp_data data, int rowno)
        {
            this.PidpEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_pidp_data(data);
        }

        public void CreateGidmData(int numRows)
        {
            this.GidmEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data[numRows];
        }

        public void SetGidmData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data data, int rowno)
        {
            this.GidmEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data(data);
        }

        /// <summary>
        /// No Create step: each call replaces the single calibration record with a new one built
        /// from data.
        /// </summary>
        public void SetCalmData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data data)
        {
            this.CalmEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data(data);
        }

        public void CreateCalcData(int numRows)
        {
            this.CalcEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calc_data[numRows];
        }

        public void SetCalcData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calc_data data, int rowno)
        {
            this.CalcEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calc_data(data);
        }

        public void CreateCalvData(int numRows)
        {
            this.CalvEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[numRows];
        }

        public void SetCalvData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data data, int rowno)
        {
            this.CalvEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data(data);
        }

        public void CreateCalsData(int numRows)
        {
            this.CalsEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_cals_data[numRows];
        }

        public void SetCalsData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_cals_data data, int rowno)
        {
            this.CalsEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_cals_data(data);
        }

        /// <summary>
        /// Like every other Create method, calling CreateStdData again after rows are set clears
        /// them all, so each table is sized once before it is filled.
        /// </summary>
        public void CreateStdData(int numRows)
        {
            this.StdEntries = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_std_data[numRows];
        }

        public void SetStdData(Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_std_data data, int rowno)
        {
            this.StdEntries[rowno] = new Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_std_data(data);
        }

        /// <summary>
        /// Binary serialization writes every one of these fields, so for a MethodData to serialize,
        /// each non-null array's element type and the calm record's type must be serializable.
        /// </summary>
        private string _MethodName;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa_data[] _PpaEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ppa3_data[] _Ppa3Entries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_ss_data[] _SsEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_scm_data[] _ScmEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtic_data[] _VticEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_vtie_data[] _VtieEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_pidp_data[] _PidpEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_gidm_data[] _GidmEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calm_data _CalmEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calc_data[] _CalcEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_calv_data[] _CalvEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_cals_data[] _CalsEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_std_data[] _StdEntries;
        private Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.cfs_channel_data[] _ChannelEntries;
    }
}
