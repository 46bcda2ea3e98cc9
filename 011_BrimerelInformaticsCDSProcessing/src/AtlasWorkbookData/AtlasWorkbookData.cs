/*
 * Keeps a workbook's table rows in memory as serializable object graphs. WorkbookData is the root:
 * it holds the project, instrument and workbook names, one cfs_ana_data, an array of SampleData
 * and further row arrays, while PeakResultsData and WorkbookRawData hold other tables as typed
 * arrays. Many tables are filled in two steps: Create...Data(numRows) allocates an array whose
 * elements all start null, then each Set...Data(data, rowno) stores a new object built from the
 * passed row by that row type's constructor. Calling Set before Create throws
 * NullReferenceException, and a rowno outside 0 to numRows-1 throws IndexOutOfRangeException. The
 * classes are marked Serializable so BinaryFormatter can write them, which also needs every object
 * reachable through their fields to be serializable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.DataSetManager;

namespace Brimerel.Informatics.CDS.Processing.AtlasWorkbookData
{
    #region Peak Results

    /// <summary>
    /// Each array holds the rows of one result table. The prefixes SQ, SC, SP, SI and SU group the
    /// arrays, and each group keeps its own cfs_inj_data array, so injection rows are held per
    /// group rather than shared. IRCResultEntries, LibSrchResEntries and GidgEntries have no
    /// Create/Set pair and are filled by assigning a whole array through their setters.
    /// </summary>
    [Serializable]
    class PeakResultsData
    {

        private cfs_pk_data[] _PkEntries;
        public cfs_pk_data[] PkEntries
        {
            get { return _PkEntries; }
            set { _PkEntries = value; }
        }

        private cfs_pkg_data[] _PkgEntries;
        public cfs_pkg_data[] PkgEntries
        {
            get { return _PkgEntries; }
            set { _PkgEntries = value; }
        }

        private cfs_pkm_data[] _PkmEntries;
        public cfs_pkm_data[] PkmEntries
        {
            get { return _PkmEntries; }
            set { _PkmEntries = value; }
        }

        private cfs_pkt_data[] _PktEntries;
        public cfs_pkt_data[] PktEntries
        {
            get { return _PktEntries; }
            set { _PktEntries = value; }
        }

        private cfs_calv_data[] _SQCalvEntries;
        public cfs_calv_data[] SQCalvEntries
        {
            get { return _SQCalvEntries; }
            set { _SQCalvEntries = value; }
        }

        private cfs_calc_data[] _SQCalcEntries;
        public cfs_calc_data[] SQCalcEntries
        {
            get { return _SQCalcEntries; }
            set { _SQCalcEntries = value; }
        }

        private cfs_calm_data[] _SQCalmEntries;
        public cfs_calm_data[] SQCalmEntries
        {
            get { return _SQCalmEntries; }
            set { _SQCalmEntries = value; }
        }

        private cfs_inj_data[] _SQInjEntries;
        public cfs_inj_data[] SQInjEntries
        {
            get { return _SQInjEntries; }
            set { _SQInjEntries = value; }
        }

        private cfs_istd_data[] _SCIstdEntries;
        public cfs_istd_data[] SCIstdEntries
        {
            get { return _SCIstdEntries; }
            set { _SCIstdEntries = value; }
        }

        private cfs_cals_data[] _SCCalsEntries;
        public cfs_cals_data[] SCCalsEntries
        {
            get { return _SCCalsEntries; }
            set { _SCCalsEntries = value; }
        }

        private cfs_inj_data[] _SCInjEntries;
        public cfs_inj_data[] SCInjEntries
        {
            get { return _SCInjEntries; }
            set { _SCInjEntries = value; }
        }
        
        private cfs_pidp_data[] _SPPidpEntries;
        public cfs_pidp_data[] SPPidpEntries
        {
            get { return _SPPidpEntries; }
            set { _SPPidpEntries = value; }
        }

        private cfs_inj_data[] _SPInjEntries;
        public cfs_inj_data[] SPInjEntries
        {
            get { return _SPInjEntries; }
            set { _SPInjEntries = value; }
        }
        private cfs_ppa3_data[] _SIPpa3Entries;
        public cfs_ppa3_data[] SIPpa3Entries
        {
            get { return _SIPpa3Entries; }
            set { _SIPpa3Entries = value; }
        }

        private cfs_ppa_data[] _SIPpaEntries;
        public cfs_ppa_data[] SIPpaEntries
        {
            get { return _SIPpaEntries; }
            set { _SIPpaEntries = value; }
        }

        private cfs_inj_data[] _SIInjEntries;
        public cfs_inj_data[] SIInjEntries
        {
            get { return _SIInjEntries; }
            set { _SIInjEntries = value; }
        }

        private cfs_ppa3_data[] _SUPpa3Entries;
        public cfs_ppa3_data[] SUPpa3Entries
        {
            get { return _SUPpa3Entries; }
            set { _SUPpa3Entries = value; }
        }

        private cfs_inj_data[] _SUInjEntries;
        public cfs_inj_data[] SUInjEntries
        {
            get { return _SUInjEntries; }
            set { _SUInjEntries = value; }
        }

        private cfs_sqcst_data[] _SqcstEntries;
        public cfs_sqcst_data[] SqcstEntries
        {
            get { return _SqcstEntries; }
            set { _SqcstEntries = value; }
        }

        public cfs_ircresult_data[] IRCResultEntries { get; set; }

        public cfs_libsrchres_data[] LibSrchResEntries { get; set; }

        private cfs_gidg_data[] _GidgEntries;
        public cfs_gidg_data[] GidgEntries
        {
            get { return _GidgEntries; }
            set { _GidgEntries = value; }
        }


        /// <summary>
        /// Replaces any earlier array, so rows set before a second call are discarded. A numRows of
        /// 0 gives an empty array that every SetPkData call will reject, and a negative numRows
        /// throws OverflowException. The same holds for every other Create...Data(numRows) method
        /// in this file.
        /// </summary>
        public void CreatePkData(int numRows)
        {
            PkEntries = new cfs_pk_data[numRows];
        }
        /// <summary>
        /// A row that is never set stays null, so readers of PkEntries meet null elements after
        /// fewer than numRows calls. Setting the same rowno twice keeps only the second row.
        /// </summary>
        public void SetPkData(cfs_pk_data data, int rowno)
        {
            PkEntries[rowno] = new cfs_pk_data(data);
        }

        public void CreatePkgData(int numRows)
        {
            PkgEntries = new cfs_pkg_data[numRows];
        }
        public void SetPkgData(cfs_pkg_data data, int rowno)
        {
            PkgEntries[rowno] = new cfs_pkg_data(data);
        }

        public void CreatePkmData(int numRows)
        {
            PkmEntries = new cfs_pkm_data[numRows];
        }
        public void SetPkmData(cfs_pkm_data data, int rowno)
        {
            PkmEntries[rowno] = new cfs_pkm_data(data);
        }

        public void CreatePktData(int numRows)
        {
            PktEntries = new cfs_pkt_data[numRows];
        }
        public void SetPktData(cfs_pkt_data data, int rowno)
        {
            PktEntries[rowno] = new cfs_pkt_data(data);
        }

        public void CreateSQCalvData(int numRows)
        {
            SQCalvEntries = new cfs_calv_data[numRows];
        }
        public void SetSQCalvData(cfs_calv_data data, int rowno)
        {
            SQCalvEntries[rowno] = new cfs_calv_data(data);
        }

        public void CreateSQCalcData(int numRows)
        {
            SQCalcEntries = new cfs_calc_data[numRows];
        }
        public void SetSQCalcData(cfs_calc_data data, int rowno)
        {
            SQCalcEntries[rowno] = new cfs_calc_data(data);
        }

        public void CreateSQCalmData(int numRows)
        {
            SQCalmEntries = new cfs_calm_data[numRows];
        }
        public void SetSQCalmData(cfs_calm_data data, int rowno)
        {
            SQCalmEntries[rowno] = new cfs_calm_data(data);
        }

        public void CreateSQInjData(int numRows)
        {
            SQInjEntries = new cfs_inj_data[numRows];
        }
        public void SetSQInjData(cfs_inj_data data, int rowno)
        {
            SQInjEntries[rowno] = new cfs_inj_data(data);
        }

        public void CreateSCIstdData(int numRows)
        {
            SCIstdEntries = new cfs_istd_data[numRows];
        }
        public void SetSCIstdData(cfs_istd_data data, int rowno)
        {
            SCIstdEntries[rowno] = new cfs_istd_data(data);
        }

        public void CreateSCCalsData(int numRows)
        {
            SCCalsEntries = new cfs_cals_data[numRows];
        }
        public void SetSCCalsData(cfs_cals_data data, int rowno)
        {
            SCCalsEntries[rowno] = new cfs_cals_data(data);
        }

        public void CreateSCInjData(int numRows)
        {
            SCInjEntries = new cfs_inj_data[numRows];
        }
        public void SetSCInjData(cfs_inj_data data, int rowno)
        {
            SCInjEntries[rowno] = new cfs_inj_data(data);
        }

        public void CreateSPPidpData(int numRows)
        {
            SPPidpEntries = new cfs_pidp_data[numRows];
        }
        public void SetSPPidpData(cfs_pidp_data data, int rowno)
        {
            SPPidpEntries[rowno] = new cfs_pidp_data(data);
        }

        public void CreateSPInjData(int numRows)
        {
            SPInjEntries = new cfs_inj_data[numRows];
        }
        public void SetSPInjData(cfs_inj_data data, int rowno)
        {
            SPInjEntries[rowno] = new cfs_inj_data(data);
        }
        public void CreateSIPpa3Data(int numRows)
        {
            SIPpa3Entries = new cfs_ppa3_data[numRows];
        }
        public void SetSIPpa3Data(cfs_ppa3_data data, int rowno)
        {
            SIPpa3Entries[rowno] = new cfs_ppa3_data(data);
        }

        public void CreateSIPpaData(int numRows)
        {
            SIPpaEntries = new cfs_ppa_data[numRows];
        }
        public void SetSIPpaData(cfs_ppa_data data, int rowno)
        {
            SIPpaEntries[rowno] = new cfs_ppa_data(data);
        }

        public void CreateSIInjData(int numRows)
        {
            SIInjEntries = new cfs_inj_data[numRows];
        }
        public void SetSIInjData(cfs_inj_data data, int rowno)
        {
            SIInjEntries[rowno] = new cfs_inj_data(data);
        }

        public void CreateSUPpa3Data(int numRows)
        {
            SUPpa3Entries = new cfs_ppa3_data[numRows];
        }
        public void SetSUPpa3Data(cfs_ppa3_data data, int rowno)
        {
            SUPpa3Entries[rowno] = new cfs_ppa3_data(data);
        }

        public void CreateSUInjData(int numRows)
        {
            SUInjEntries = new cfs_inj_data[numRows];
        }
        public void SetSUInjData(cfs_inj_data data, int rowno)
        {
            SUInjEntries[rowno] = new cfs_inj_data(data);
        }

        public void CreateSqcstData(int numRows)
        {
            SqcstEntries = new cfs_sqcst_data[numRows];
        }
        /// <summary>
        /// As with the other Set methods, the element stored is a new instance built by the
        /// constructor, not the caller's object itself.
        /// </summary>
        public void SetSqcstData(cfs_sqcst_data data, int rowno)
        {
            SqcstEntries[rowno] = new cfs_sqcst_data(data);
        }
    }
    #endregion
    #region Raw Data entries

    /// <summary>
    /// Holds exactly one cfs_iif_data row. CreateRawData allocates a one-element array and
    /// SetRawData always writes index 0, so calling SetRawData again replaces the row, the file
    /// name and the blob together. Neither method touches RawDataFileIsTemp, which stays false
    /// unless it is assigned directly.
    /// </summary>
    [Serializable]
    class WorkbookRawData
    {
        private cfs_iif_data[] _IifEntries;
        public cfs_iif_data[] IifEntries
        {
            get { return _IifEntries; }
            set { _IifEntries = value; }
        }

        private String _RawDataFile;
        public String RawDataFile
        {
            get { return _RawDataFile; }
            set { _RawDataFile = value; }
        }

        private Boolean _RawDataFileIsTemp;
        public Boolean RawDataFileIsTemp
        {
            get { return _RawDataFileIsTemp; }
            set { _RawDataFileIsTemp = value; }
        }

        private byte[] _SPCBlob;
        public byte[] SPCBlob
        {
            get { return _SPCBlob; }
            set { _SPCBlob = value; }
        }
        public void CreateRawData()
        {
            IifEntries = new cfs_iif_data[1];
        }
        /// <summary>
        /// Must follow CreateRawData, otherwise IifEntries is null and the first line throws
        /// NullReferenceException. Only the iif row is rebuilt through its constructor. spcBlob is
        /// stored as the same array reference, so later writes to the caller's array show up in
        /// SPCBlob.
        /// </summary>
        public void SetRawData(cfs_iif_data iif_data, String rawDataFile, byte[] spcBlob)
        {
            IifEntries[0] = new cfs_iif_data(iif_data);
            RawDataFile = rawDataFile;
            SPCBlob = spcBlob;
        }
    }
    #endregion

    #region Sample Data

    /// <summary>
    /// One sample consists of a single cfs_vsam_data (not an array, despite the plural name), its
    /// cfs_istd_data rows and its InjectionData entries. InjectionDataEntries has no Create/Set
    /// pair and is filled by assigning a whole array.
    /// </summary>
    [Serializable]
    class SampleData
    {
        private cfs_vsam_data _VsamEntries;
        public cfs_vsam_data VsamEntries
        {
            get { return _VsamEntries; }
            set { _VsamEntries = value; }
        }

        private cfs_istd_data[] _IstdEntries;
        public cfs_istd_data[] IstdEntries
        {
            get { return _IstdEntries; }
            set { _IstdEntries = value; }
        }

        private InjectionData[] _InjectionDataEntries;
        public InjectionData[] InjectionDataEntries
        {
            get { return _InjectionDataEntries; }
            set { _InjectionDataEntries = value; }
        }

        /// <summary>
        /// Needs no Create call because it holds a single object. Each call replaces the previous
        /// row with a new instance built from data.
        /// </summary>
        public void SetVsamData(cfs_vsam_data data)
        {
            VsamEntries = new cfs_vsam_data(data);
        }

        public void CreateIstdData(int numRows)
        {
            IstdEntries = new cfs_istd_data[numRows];
        }
        public void SetIstdData(cfs_istd_data data, int rowno)
        {
            IstdEntries[rowno] = new cfs_istd_data(data);
        }
    }
    #endregion

    #region Workbook data
    /// <summary>
    /// Root of the graph that WorkbookDataManager writes to and reads from a .dat file, so
    /// BinaryFormatter saves every field here, including the ArrayList contents and the
    /// InstrMethodInfo list. MethodDataEntries is a plain public field and, like the dictionary,
    /// field and injst arrays, is filled by direct assignment.
    /// </summary>
    [Serializable]
    class WorkbookData
    {
        private String _ProjectName;
        public String ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }

        private String _InstrumentName;
        public String InstrumentName
        {
            get { return _InstrumentName; }
            set { _InstrumentName = value; }
        }

        private String _WorkbookName;
        public String WorkbookName
        {
            get { return _WorkbookName; }
            set { _WorkbookName = value; }
        }

        private cfs_ana_data _AnaEntries;
        public cfs_ana_data AnaEntries
        {
            get { return _AnaEntries; }
            set { _AnaEntries = value; }
        }

        private SampleData[] _SampleDataEntries;
        public SampleData[] SampleDataEntries
        {
            get { return _SampleDataEntries; }
            set { _SampleDataEntries = value; }
        }

        public MethodData[] MethodDataEntries;

        public ArrayList _ProcessingLog;
        public ArrayList ProcessingLog
        {
            get { return _ProcessingLog; }
            set { _ProcessingLog = value; }
        }

        private cfs_cps_data[] _CpsEntries;
        public cfs_cps_data[] CpsEntries
        {
            get { return _CpsEntries; }
            set { _CpsEntries = value; }
        }

        private DataId _dataIdFromFilename;
        public DataId DataIdFromFilename
        {
            get { return _dataIdFromFilename; }
            set { _dataIdFromFilename = value; }
        }

        private cfs_wbmth_data _workbookMethodInfo;
        public cfs_wbmth_data WorkbookMethodInfo
        {
            get { return _workbookMethodInfo; }
            set { _workbookMethodInfo = value; }
        }

        public cfs_exdd_data[] ExtendedDictionary { get; set; }

        public cfs_exdd_data[] ExtendedDictionaryMth { get; set; }

        public cfs_exdi_data[] ExtendedDictionaryDisplayInformation { get; set; }

        public cfs_injst_data[] InjstEntries { get; set; }

        /// <summary>
        /// The ArrayList properties hold untyped elements. Readers must cast each element, and
        /// serialization fails with SerializationException if any element's type is not
        /// serializable.
        /// </summary>
        public ArrayList VhistEntries { get; set; }

        public ArrayList AudevtEntries { get; set; }

        public ArrayList AnastEntries { get; set; }

        public cfs_field_data[] FieldEntries { get; set; }

        /// <summary>
        /// Stores a new instance built from data rather than the caller's object;
        /// SetWorkbookMethodInfo below does the same for cfs_wbmth_data.
        /// </summary>
        public void SetAnaData(cfs_ana_data data)
        {
            _AnaEntries = new cfs_ana_data(data);
        }

        public void CreateCpsData(int numRows)
        {
            CpsEntries = new cfs_cps_data[numRows];
        }
        public void SetCpsData(cfs_cps_data data, int rowno)
        {
            CpsEntries[rowno] = new cfs_cps_data(data);
        }

        public void SetWorkbookMethodInfo(cfs_wbmth_data data)
        {
            _workbookMethodInfo = new cfs_wbmth_data(data);
        }

        /// <summary>
        /// Stays null until the first AddInstrumentMethodInfo call, so InstrMethods returns null
        /// for a workbook with no entries and callers must check for that. The property has no
        /// setter; the add methods below create and fill the list.
        /// </summary>
        private List<InstrMethodInfo> _instrMethods;
        public List<InstrMethodInfo> InstrMethods
        {
            get { return _instrMethods; }
        }

        /// <summary>
        /// Builds a method entry with IsMessagePlaceHolder false and Message left null, then
        /// appends it. Entries keep call order, and nothing checks for an existing entry with the
        /// same sample and injection numbers, so duplicates are kept.
        /// </summary>
        public void AddInstrumentMethodInfo(String methodId, UInt32 snapshotType, int sampleNumber, int injectionNumber, String methodCfsml)
        {
            InstrMethodInfo i = new InstrMethodInfo
            {
                IsMessagePlaceHolder = false,
                MethodId = methodId,
                SnapshotType = snapshotType,
                SampleNumber = sampleNumber,
                InjectionNumber = injectionNumber,
                MethodCfsml = methodCfsml
            };
            AddInstrumentMethodInfo(i);
        }

        /// <summary>
        /// Records a message in place of a method for one sample and injection.
        /// IsMessagePlaceHolder is true, SnapshotType is fixed at 1, and MethodId and MethodCfsml
        /// stay null, so readers should test IsMessagePlaceHolder before using the method fields.
        /// </summary>
        public void AddInstrumentMethodInfoMessagePlaceholder(int sampleNumber, int injectionNumber, String message, bool isWarning)
        {
            InstrMethodInfo i = new InstrMethodInfo
            {
                IsMessagePlaceHolder = true,
                Message = message,
                MessageIsWarning = isWarning,
                SnapshotType = 1,
                SampleNumber = sampleNumber,
                InjectionNumber = injectionNumber
            };
            AddInstrumentMethodInfo(i);
        }

        /// <summary>
        /// Shared by both public add methods. It creates the list lazily, so a workbook with no
        /// entries serializes with a null list.
        /// </summary>
        private void AddInstrumentMethodInfo(InstrMethodInfo instrMethodInfo)
        {
            if (_instrMethods == null)
                _instrMethods = new List<InstrMethodInfo>();

            _instrMethods.Add(instrMethodInfo);
        }

        /// <summary>
        /// Marked Serializable because instances are reached through WorkbookData's list, and
        /// BinaryFormatter would reject the graph otherwise. MethodId and MethodCfsml are set only
        /// for method entries, while Message and MessageIsWarning are set only for placeholder
        /// entries.
        /// </summary>
        [Serializable]
        public class InstrMethodInfo
        {
            public String MethodId { get; set; }
            public UInt32 SnapshotType { get; set; }
            public int SampleNumber { get; set; }
            public int InjectionNumber { get; set; }
            public String MethodCfsml { get; set; }

            public Boolean IsMessagePlaceHolder { get; set; }
            public String Message { get; set; }
            public Boolean MessageIsWarning { get; set; }
        }
    }
    #endregion

    #region Extension methods

    internal static class WorkbookDataExtensions
    {
        /// <summary>
        /// Evaluates eagerly with ToList, so the result is a snapshot that later changes to items
        /// do not affect. The snapshot is wrapped read-only, so callers cannot add or remove
        /// through it. It keeps source order and is empty when nothing matches; for example, items
        /// with TableId 3, 5, 3 and tableId 3 give the first and third items.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<T> FilterByTableId<T>(this IEnumerable<T> items,
            uint tableId)
            where T : ITableColumn
        {
            List<T> list = items.Where(item => item.TableId == tableId).ToList();
            return new System.Collections.ObjectModel.ReadOnlyCollection<T>(list);
        }

        /// <summary>
        /// Returns the first element of items with the same TableId as t and a ColumnId that is
        /// equal ignoring case under the invariant culture. When none matches it returns
        /// default(U), which is null for reference types. For example, t with TableId 7 and
        /// ColumnId "Area" matches an item with 7 and "AREA" but not one with 8 and "Area". The
        /// TableId test runs first, so a null t.ColumnId throws NullReferenceException only when
        /// some item's TableId matches, and an item whose ColumnId is null simply does not match.
        /// </summary>
        public static U GetEquivalentTableColumn<T, U>(this T t, IEnumerable<U> items)
            where T : ITableColumn
            where U : ITableColumn
        {
            uint tableId = t.TableId;
            string columnId = t.ColumnId;
            U unique = items.Where(
                item => tableId == item.TableId
                    && columnId.Equals(item.ColumnId, StringComparison.InvariantCultureIgnoreCase)
            ).FirstOrDefault();
            return unique;
        }
    }
    #endregion
}
