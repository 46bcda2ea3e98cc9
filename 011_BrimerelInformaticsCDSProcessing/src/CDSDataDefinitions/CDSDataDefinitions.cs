using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Container of PkData Properties.
    /// </summary>
    [Serializable()] //for remoting
    internal class cfs_pkt_data
    {
        /// <summary>ID of the peak</summary>
        public string total_id
        {
            get { return _total_id; }
            set { _total_id = value; }
        }
        /// <summary>
        /// Binary serialization of a [Serializable] class records private fields by name. Renaming
        /// a backing field such as this one therefore changes the serialized form, and data
        /// streamed under the old name no longer matches the class. Public property names play no
        /// part in that form.
        /// </summary>
        private string _total_id;

        /// <summary>Number of peaks</summary>
        public int num_pks
        {
            get { return _num_pks; }
            set { _num_pks = value; }
        }
        private int _num_pks;

        /// <summary>Total area under the peak</summary>
        public double area
        {
            get { return _area; }
            set { _area = value; }
        }
        private double _area;

        /// <summary>Height of the peak</summary>
        public double hght
        {
            get { return _hght; }
            set { _hght = value; }
        }
        private double _hght;

        /// <summary>Absolute amount of the peak (AREA)</summary>
        public double amt_abs_area
        {
            get { return _amt_abs_area; }
            set { _amt_abs_area = value; }
        }
        private double _amt_abs_area;

        /// <summary>Percent compound of total amount of peaks with the same ID (AREA)</summary>
        public double amt_pc_area
        {
            get { return _amt_pc_area; }
            set { _amt_pc_area = value; }
        }
        private double _amt_pc_area;

        /// <summary>Percent normalised (AREA)</summary>
        public double amt_norm_area
        {
            get { return _amt_norm_area; }
            set { _amt_norm_area = value; }
        }
        private double _amt_norm_area;

        /// <summary>Percent modified by response factors to convert to wt/wt, vol/vol etc. (AREA)</summary>
        public double amt_mod_area
        {
            get { return _amt_mod_area; }
            set { _amt_mod_area = value; }
        }
        private double _amt_mod_area;

        /// <summary>Absolute amount of the peak (HEIGHT)</summary>
        public double amt_abs_hght
        {
            get { return _amt_abs_hght; }
            set { _amt_abs_hght = value; }
        }
        private double _amt_abs_hght;

        /// <summary>Percent compound of total amount of peaks with the same ID (HEIGHT)</summary>
        public double amt_pc_hght
        {
            get { return _amt_pc_hght; }
            set { _amt_pc_hght = value; }
        }
        private double _amt_pc_hght;

        /// <summary>Percent normalised (HEIGHT)</summary>
        public double amt_norm_hght
        {
            get { return _amt_norm_hght; }
            set { _amt_norm_hght = value; }
        }
        private double _amt_norm_hght;

        /// <summary>Percent modified by response factors to convert to wt/wt, vol/vol etc. (HEIGHT)</summary>
        public double amt_mod_hght
        {
            get { return _amt_mod_hght; }
            set { _amt_mod_hght = value; }
        }
        private double _amt_mod_hght;

        /// <summary>Quant Results DP2</summary>
        public double amt_mod_user3
        {
            get { return _amt_mod_user3; }
            set { _amt_mod_user3 = value; }
        }
        private double _amt_mod_user3;

        /// <summary>Quant Results DP3</summary>
        public double amt_mod_user4
        {
            get { return _amt_mod_user4; }
            set { _amt_mod_user4 = value; }
        }
        private double _amt_mod_user4;

        /// <summary>Quant Results DP4</summary>
        public double amt_mod_user5
        {
            get { return _amt_mod_user5; }
            set { _amt_mod_user5 = value; }
        }
        private double _amt_mod_user5;

        /// <summary>
        /// Constructor for only initializers (to support streaming)
        /// </summary>
        public cfs_pkt_data() { }

        /// <summary>
        /// Constructor that takes all fields as peramiter.
        /// </summary>
        /// <param name="total_id">ID of the peak</param>
        /// <param name="num_pks">Number of peaks</param>
        /// <param name="area">Total area under the peak</param>
        /// <param name="hght">Height of the peak</param>
        /// <param name="amt_abs_area">Absolute amount of the peak (AREA)</param>
        /// <param name="amt_pc_area">Percent compound of total amount of peaks with the same ID (AREA)</param>
        /// <param name="amt_norm_area">Percent normalised (AREA)</param>
        /// <param name="amt_mod_area">Percent modified by response factors to convert to wt/wt, vol/vol etc. (AREA)</param>
        /// <param name="amt_abs_hght">Absolute amount of the peak (HEIGHT)</param>
        /// <param name="amt_pc_hght">Percent compound of total amount of peaks with the same ID (HEIGHT)</param>
        /// <param name="amt_norm_hght">Percent normalised (HEIGHT)</param>
        /// <param name="amt_mod_hght">Percent modified by response factors to convert to wt/wt, vol/vol etc. (HEIGHT)</param>
        /// <param name="amt_mod_user3">Quant Results DP2</param>
        /// <param name="amt_mod_user4">Quant Results DP3</param>
        /// <param name="amt_mod_user5">Quant Results DP4</param>
        public cfs_pkt_data(
            string total_id,
            int num_pks,
            double area,
            double hght,
            double amt_abs_area,
            double amt_pc_area,
            double amt_norm_area,
            double amt_mod_area,
            double amt_abs_hght,
            double amt_pc_hght,
            double amt_norm_hght,
            double amt_mod_hght,
            double amt_mod_user3,
            double amt_mod_user4,
            double amt_mod_user5)
        {
            // Fields are assigned in parameter order, and ExportInitializer writes its arguments
            // in this same order.
            _total_id = total_id;
            _num_pks = num_pks;
            _area = area;
            _hght = hght;
            _amt_abs_area = amt_abs_area;
            _amt_pc_area = amt_pc_area;
            _amt_norm_area = amt_norm_area;
            _amt_mod_area = amt_mod_area;
            _amt_abs_hght = amt_abs_hght;
            _amt_pc_hght = amt_pc_hght;
            _amt_norm_hght = amt_norm_hght;
            _amt_mod_hght = amt_mod_hght;
            _amt_mod_user3 = amt_mod_user3;
            _amt_mod_user4 = amt_mod_user4;
            _amt_mod_user5 = amt_mod_user5;
        }

        /// <summary>
        /// Constructor that takes a cfs_pkt_data peramiter.
        /// </summary>
        /// <param name="from">Instance of type cfs_pkt_data</param>
        public cfs_pkt_data(cfs_pkt_data from)
        {
            // Copies every value field by field. A null from throws NullReferenceException on the
            // first line. total_id ends up shared with from, which is harmless because .NET
            // strings are immutable.
            _total_id = from.total_id;
            _num_pks = from.num_pks;
            _area = from.area;
            _hght = from.hght;
            _amt_abs_area = from.amt_abs_area;
            _amt_pc_area = from.amt_pc_area;
            _amt_norm_area = from.amt_norm_area;
            _amt_mod_area = from.amt_mod_area;
            _amt_abs_hght = from.amt_abs_hght;
            _amt_pc_hght = from.amt_pc_hght;
            _amt_norm_hght = from.amt_norm_hght;
            _amt_mod_hght = from.amt_mod_hght;
            _amt_mod_user3 = from.amt_mod_user3;
            _amt_mod_user4 = from.amt_mod_user4;
            _amt_mod_user5 = from.amt_mod_user5;
        }

        /// <summary>
        /// Writes a C# constructor call that recreates this object, with the arguments in the same
        /// order as the 15-parameter constructor. Adding, removing or reordering a field means
        /// changing both together. For total_id "X1", num_pks 3, area 12.5 and every other value 0,
        /// the output starts new cfs_pkt_data(@"X1", 3, 12.5, 0, and ends 0). Nothing is written
        /// before or after the expression, so the caller supplies any separator or semicolon.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_pkt_data(");
            // The @ prefix makes the generated literal a verbatim string, so backslashes in
            // total_id are kept as plain characters. String concatenation treats a null total_id
            // as empty, so null is written as an empty literal.
            writer.Write("@\"" + _total_id + "\", ");
            writer.Write(_num_pks.ToString() + ", ");
            // double.ToString() drops a zero fraction, so an area of 40.0 is written as 40. The
            // generated call still compiles because an int literal converts to the double
            // parameter.
            writer.Write(_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_abs_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_pc_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_norm_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_mod_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_abs_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_pc_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_norm_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_mod_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_mod_user3.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_amt_mod_user4.ToString(CultureInfo.InvariantCulture) + ", ");
            // The last argument closes the call with ")" instead of the ", " that follows every
            // earlier one.
            writer.Write(_amt_mod_user5.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }

    /// <summary>
    /// Container of IIFData Properties
    /// </summary>
    [Serializable()] //for remoting
    internal class cfs_iif_data
    {
        /// <summary>4465 Line Frequency</summary>
        public int LineFrequency
        {
            get { return _LineFrequency; }
            set { _LineFrequency = value; }
        }
        private int _LineFrequency;

        /// <summary>3d fsd setting</summary>
        public int FSD
        {
            get { return _FSD; }
            set { _FSD = value; }
        }
        private int _FSD;

        /// <summary>data rate setting</summary>
        public int DataRate
        {
            get { return _DataRate; }
            set { _DataRate = value; }
        }
        private int _DataRate;

        /// <summary>Elapsed time after the instrument is started before acquisition is turned on.</summary>
        public long AcquisitionTime
        {
            get { return _AcquisitionTime; }
            set { _AcquisitionTime = value; }
        }
        private long _AcquisitionTime;

        /// <summary>Acquisition time set from the operator</summary>
        public long RunTime
        {
            get { return _RunTime; }
            set { _RunTime = value; }
        }
        private long _RunTime;

        /// <summary>Acquisition after the instrument turns on from when the solvent has been exhausted.
        /// This is defaulted equal to NextTime</summary>
        public long WaitSolventTime
        {
            // The default named above is not applied in this class. After the parameterless
            // constructor, both WaitSolventTime and WaitNextTime are 0, and each setter changes
            // only its own value.
            get { return _WaitSolventTime; }
            set { _WaitSolventTime = value; }
        }
        private long _WaitSolventTime;

        /// <summary>
        /// Acquisition after the instrument turns on from when the next injection is done.
        /// This is defaulted equal to SolventTime
        /// </summary>
        public long WaitNextTime
        {
            get { return _WaitNextTime; }
            set { _WaitNextTime = value; }
        }
        private long _WaitNextTime;

        /// <summary>Data rate set while acquiring</summary>
        public int AcquisitionDataRate
        {
            get { return _AcquisitionDataRate; }
            set { _AcquisitionDataRate = value; }
        }
        private int _AcquisitionDataRate;

        /// <summary>Actual number of data points acquired. This is the same as AcquisitionTime*AcquisitionDataRate</summary>
        public long DataPoints
        {
            // Stored exactly as set. Nothing here computes it or checks it against AcquisitionTime
            // * AcquisitionDataRate. For an AcquisitionTime of 60 and an AcquisitionDataRate of
            // 10, the comment above implies 600, but only the caller can make that hold.
            get { return _DataPoints; }
            set { _DataPoints = value; }
        }
        private long _DataPoints;

        /// <summary>Maximum chart value in DataCounts</summary>
        public long DataMax
        {
            get { return _DataMax; }
            set { _DataMax = value; }
        }
        private long _DataMax;

        /// <summary>Minimum chart value in DataCounts</summary>
        public long DataMin
        {
            get { return _DataMin; }
            set { _DataMin = value; }
        }
        private long _DataMin;

        /// <summary>Indicates whether the Source detectors are digital or analog</summary>
        public int Digital
        {
            get { return _Digital; }
            set { _Digital = value; }
        }
        private int _Digital;

        /// <summary>Instrument bottle number</summary>
        public int BottleNumber
        {
            get { return _BottleNumber; }
            set { _BottleNumber = value; }
        }
        private int _BottleNumber;

        /// <summary>Value for the last calculated crc (currently unused).</summary>
        public int CRCValue
        {
            get { return _CRCValue; }
            set { _CRCValue = value; }
        }
        private int _CRCValue;

        /// <summary>65535 indicates crc is valid a 0 indicates crc is invalid.  Currently Unused.</summary>
        public int CRCFlag
        {
            // Kept as an int, so 65535 (0xFFFF) fits without wrapping into a negative value. The
            // setter accepts any other value as well.
            get { return _CRCFlag; }
            set { _CRCFlag = value; }
        }
        private int _CRCFlag;

        /// <summary>
        /// The maximum positive DEFFINED (%) value.  Instrument units must be %. 
        /// This value applies for the whole run.
        /// </summary>
        public int PosMax
        {
            get { return _PosMax; }
            set { _PosMax = value; }
        }
        private int _PosMax;

        /// <summary>
        /// The minimum postive DEFINED (%) value.  Instrument units must be %. 
        /// This value applies for the whole run.
        /// </summary>
        public int PosMin
        {
            get { return _PosMin; }
            set { _PosMin = value; }
        }
        private int _PosMin;
        
        /// <summary>
        /// The maximum negative DEFINED (%) value.  Instrument units must be %. 
        /// This value applies for the whole run.
        /// </summary>
        public int NegMax
        {
            get { return _NegMax; }
            set { _NegMax = value; }
        }
        private int _NegMax;

        /// <summary>
        /// The minimum negative DEFINED (%) value.  Instrument units must be %. 
        /// This value applies for the whole run.
        /// </summary>
        public int NegMin
        {
            get { return _NegMin; }
            set { _NegMin = value; }
        }
        private int _NegMin;

        /// <summary>
        /// Point to Point noise on the chart after calibration.  
        /// Instrument units must be percent
        /// </summary>
        public int Noise
        {
            get { return _Noise; }
            set { _Noise = value; }
        }
        private int _Noise;

        /// <summary>Instrument serial number</summary>
        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }
        private string _SerialNumber;

        /// <summary>IIF data version number</summary>
        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        private int _Version;

        /// <summary>Data rsample rate (NB this is a fraction and not an integer)</summary>
        public float AcquisitionFrequency
        {
            // A float can hold a fractional rate such as 2.5, which the int DataRate and
            // AcquisitionDataRate cannot.
            get { return _AcquisitionFrequency; }
            set { _AcquisitionFrequency = value; }
        }
        private float _AcquisitionFrequency;
        
        /// <summary>Y Axis Label (NB DP recommend this is kept to %) This is used to graph unconcentrated data</summary>
        public string YAxisLabel
        {
            get { return _YAxisLabel; }
            set { _YAxisLabel = value; }
        }
        private string _YAxisLabel;

        /// <summary>3d flag</summary>
        public bool ThreedFlag
        {
            // The field is called _3dFlag while the property is ThreedFlag because a C# identifier
            // cannot start with a digit. _3dFlag is legal because it starts with an underscore.
            get { return _3dFlag; }
            set { _3dFlag = value; }
        }
        private bool _3dFlag;

        /// <summary>Data descriptor </summary>
        public string DataDescriptor
        {
            get { return _DataDescriptor; }
            set { _DataDescriptor = value; }
        }
        private string _DataDescriptor;

        /// <summary>Data provider number</summary>
        public RawDataProvider ProviderNo
        {
            // The enum is kept in an int field, so any int round-trips through this property,
            // including values with no named RawDataProvider member, because a C# enum cast does
            // not check range. A new instance reads as (RawDataProvider)0.
            get { return (RawDataProvider)_ProviderNo; }
            set { _ProviderNo = (int)value; }
        }
        /// <summary>
        /// The serialized form holds this int, not the enum, so the stored number stays the same if
        /// RawDataProvider member names change.
        /// </summary>
        private int _ProviderNo;

        /// <summary>
        /// Constructor for only initializers (to support streaming);
        /// </summary>
        public cfs_iif_data() { }

        /// <summary>
        /// Constructor that takes all fields
        /// </summary>
        /// <param name="LineFrequency">4465 Line Frequency</param>
        /// <param name="FSD">3d fsd setting</param>
        /// <param name="DataRate">data rate setting</param>
        /// <param name="AcquisitionTime">Elapsed time after the instrument is started before acquisition is turned on.</param>
        /// <param name="RunTime">Acquisition time set from the operator</param>
        /// <param name="WaitSolventTime">
        /// Acquisition after the instrument turns on from when the solvent has been exhausted.  
        /// This is defaulted equal to NextTime.
        /// </param>
        /// <param name="WaitNextTime">
        /// Acquisition after the instrument turns on from when the next injection is done.  
        /// This is defaulted equal to SolventTime.
        /// </param>
        /// <param name="AcquisitionDataRate">Data rate set while acquiring</param>
        /// <param name="DataPoints">Actual number of data points acquired. 
        /// This is the same as AcquisitionTime*AcquisitionDataRate.
        /// </param>
        /// <param name="DataMax">Maximum chart value in DataCounts</param>
        /// <param name="DataMin">Minimum chart value in DataCounts</param>
        /// <param name="Digital">Indicates whether the Source detectors are digital or analog</param>
        /// <param name="BottleNumber">Instrument bottle number</param>
        /// <param name="CRCValue">Value for the last calculated crc (currently unused).</param>
        /// <param name="CRCFlag">65535 indicates crc is valid a 0 indicates crc is invalid.  Currently Unused.</param>
        /// <param name="PosMax">
        /// The maximum positive DEFFINED (%) value.  Instrument units must be %.  This value applies for the whole run.
        /// </param>
        /// <param name="PosMin">
        /// The minimum postive DEFINED (%) value.  Instrument units must be %.  This value applies for the whole run.
        /// </param>
        /// <param name="NegMax">
        /// The maximum negative DEFINED (%) value.  Instrument units must be %.  This value applies for the whole run.
        /// </param>
        /// <param name="NegMin">
        /// The minimum negative DEFINED (%) value.  Instrument units must be %.  This value applies for the whole run.
        /// </param>
        /// <param name="Noise">
        /// Point to Point noise on the chart after calibration.  Instrument units must be percent.
        /// </param>
        /// <param name="SerialNumber">Instrument serial number</param>
        /// <param name="Version">IIF data version number</param>
        /// <param name="AcquisitionFrequency">Data rsample rate (NB this is a fraction and not an integer)</param>
        /// <param name="YAxisLabel">Y Axis Label (NB DP recommend this is kept to %)
        /// This is used to graph unconcentrated data.</param>
        public cfs_iif_data(
            int LineFrequency,
            int FSD,
            int DataRate,
            long AcquisitionTime,
            long RunTime,
            long WaitSolventTime,
            long WaitNextTime,
            int AcquisitionDataRate,
            long DataPoints,
            long DataMax,
            long DataMin,
            int Digital,
            int BottleNumber,
            int CRCValue,
            int CRCFlag,
            int PosMax,
            int PosMin,
            int NegMax,
            int NegMin,
            int Noise,
            string SerialNumber,
            int Version,
            float AcquisitionFrequency,
            string YAxisLabel
        )
        {
            _LineFrequency = LineFrequency;
            _FSD = FSD;
            _DataRate = DataRate;
            _AcquisitionTime = AcquisitionTime;
            _RunTime = RunTime;
            _WaitSolventTime = WaitSolventTime;
            _WaitNextTime = WaitNextTime;
            _AcquisitionDataRate = AcquisitionDataRate;
            _DataPoints = DataPoints;
            _DataMax = DataMax;
            _DataMin = DataMin;
            _Digital = Digital;
            _BottleNumber = BottleNumber;
            _CRCValue = CRCValue;
            _CRCFlag = CRCFlag;
            _PosMax = PosMax;
            _PosMin = PosMin;
            _NegMax = NegMax;
            _NegMin = NegMin;
            _Noise = Noise;
            _SerialNumber = SerialNumber;
            _Version = Version;
            _AcquisitionFrequency = AcquisitionFrequency;
            _YAxisLabel = YAxisLabel;
        }

        /// <summary>
        /// Constructor that takes an instance.
        /// </summary>
        /// <param name="fromIIF">Instance of type cfs_iif_data</param>
        public cfs_iif_data(cfs_iif_data fromIIF)
        {
            // Goes through the property setters, which only store the value, so the effect is the
            // same as assigning the fields directly. A null fromIIF throws NullReferenceException
            // on this first line.
            LineFrequency = fromIIF.LineFrequency;
            FSD = fromIIF.FSD;
            DataRate = fromIIF.DataRate;
            AcquisitionTime = fromIIF.AcquisitionTime;
            RunTime = fromIIF.RunTime;
            WaitSolventTime = fromIIF.WaitSolventTime;
            WaitNextTime = fromIIF.WaitNextTime;
            AcquisitionDataRate = fromIIF.AcquisitionDataRate;
            DataPoints = fromIIF.DataPoints;
            DataMax = fromIIF.DataMax;
            DataMin = fromIIF.DataMin;
            Digital = fromIIF.Digital;
            BottleNumber = fromIIF.BottleNumber;
            CRCValue = fromIIF.CRCValue;
            CRCFlag = fromIIF.CRCFlag;
            PosMax = fromIIF.PosMax;
            PosMin = fromIIF.PosMin;
            NegMax = fromIIF.NegMax;
            NegMin = fromIIF.NegMin;
            Noise = fromIIF.Noise;
            SerialNumber = fromIIF.SerialNumber;
            Version = fromIIF.Version;
            AcquisitionFrequency = fromIIF.AcquisitionFrequency;
            YAxisLabel = fromIIF.YAxisLabel;
            ThreedFlag = fromIIF.ThreedFlag;
            DataDescriptor = fromIIF.DataDescriptor;
            ProviderNo = fromIIF.ProviderNo;
        }

        /// <summary>
        /// This is what the data template stores will overwrite IIFData 
        /// with the values from the data template stores.
        /// NB If any new fields are added to the data template store, then
        /// they need to be added here, in CopyValues for the data template store, and
        /// DataStoreFieldFactory.MapFieldValues.
        /// NB No methods exist within DataTemplateStore for copying all values into a new
        /// DataTemplateStore or for comparing against another DataTemplateStore, so care needs
        /// to be taken to keep those functions in sync with this file.
        /// </summary>
        /// <param name="fromIIF">Data you want to copy into IIF data</param>
        public void CopyValues(cfs_iif_data fromIIF)
        {
            // Overwrites this instance in place, so every holder of a reference to it sees the new
            // values. The copy constructor gives a separate object instead. A null fromIIF throws
            // NullReferenceException on the first assignment, before any value has changed. The
            // assignments here match the copy constructor's, less ThreedFlag, DataDescriptor and
            // ProviderNo, which keep this instance's values, so the two lists need to be kept
            // equal when fields are added.
            LineFrequency = fromIIF.LineFrequency;
            FSD = fromIIF.FSD;
            DataRate = fromIIF.DataRate;
            AcquisitionTime = fromIIF.AcquisitionTime;
            RunTime = fromIIF.RunTime;
            WaitSolventTime = fromIIF.WaitSolventTime;
            WaitNextTime = fromIIF.WaitNextTime;
            AcquisitionDataRate = fromIIF.AcquisitionDataRate;
            DataPoints = fromIIF.DataPoints;
            DataMax = fromIIF.DataMax;
            DataMin = fromIIF.DataMin;
            Digital = fromIIF.Digital;
            BottleNumber = fromIIF.BottleNumber;
            CRCValue = fromIIF.CRCValue;
            CRCFlag = fromIIF.CRCFlag;
            PosMax = fromIIF.PosMax;
            PosMin = fromIIF.PosMin;
            NegMax = fromIIF.NegMax;
            NegMin = fromIIF.NegMin;
            Noise = fromIIF.Noise;
            SerialNumber = fromIIF.SerialNumber;
            Version = fromIIF.Version;
            AcquisitionFrequency = fromIIF.AcquisitionFrequency;
            YAxisLabel = fromIIF.YAxisLabel;
        }
    }

    /// <summary>
    /// Container for CFSInjData Properties
    /// </summary>
    [Serializable] //for remoting
    internal class cfs_inj_data
    {
        /// <summary>Primary key</summary>
        public int sam_no
        {
            get { return _sam_no; }
            set { _sam_no = value; }
        }
        private int _sam_no;

        /// <summary>original sample injection number, used when creating sequences from other sequences</summary>
        public int sam_inj_no
        {
            get { return _sam_inj_no; }
            set { _sam_inj_no = value; }
        }
        private int _sam_inj_no;

        /// <summary>Detector number</summary>
        public int det_no
        {
            get { return _det_no; }
            set { _det_no = value; }
        }
        private int _det_no;

        /// <summary>Injection number</summary>
        public int inj_no
        {
            get { return _inj_no; }
            set { _inj_no = value; }
        }
        private int _inj_no;

        /// <summary>Actual injection volume (from LIMS)</summary>
        public double inj_vol
        {
            get { return _inj_vol; }
            set { _inj_vol = value; }
        }
        private double _inj_vol;

        /// <summary>Type of sample (eg Calibration, Check, Unknown)</summary>
        public GlobalSampleType sam_type
        {
            get { return _sam_type; }
            set { _sam_type = value; }
        }
        private GlobalSampleType _sam_type;

        /// <summary>Sample concentration (from LIMS)</summary>
        public double sam_conc
        {
            get { return _sam_conc; }
            set { _sam_conc = value; }
        }
        private double _sam_conc;

        /// <summary>Sequence type for standards</summary>
        public StandardSequenceType std_seq
        {
            get { return _std_seq; }
            set { _std_seq = value; }
        }
        private StandardSequenceType _std_seq;

        /// <summary>Sample name (from LIMS, required for DP)</summary>
        public string sam_name
        {
            get { return _sam_name; }
            set { _sam_name = value; }
        }
        private string _sam_name;

        /// <summary>Update response factor flag</summary>
        public ResponseFactorUpdateMode rf_update_mode
        {
            get { return _rf_update_mode; }
            set { _rf_update_mode = value; }
        }
        private ResponseFactorUpdateMode _rf_update_mode;

        /// <summary>Update retention time flag</summary>
        public RTUpdateModeType rt_update_mode
        {
            get { return _rt_update_mode; }
            set { _rt_update_mode = value; }
        }
        private  RTUpdateModeType _rt_update_mode;

        /// <summary>Corrected differentially with blank flag</summary>
        public int subtracted
        {
            get { return _subtracted; }
            set { _subtracted = value; }
        }
        private int _subtracted;

        /// <summary>Primary LIMS field</summary>
        public double sup1
        {
            get { return _sup1; }
            set { _sup1 = value; }
        }
        private double _sup1;

        /// <summary>Secondary LIMS field</summary>
        public double sup2
        {
            get { return _sup2; }
            set { _sup2 = value; }
        }
        private double _sup2;

        /// <summary>GLP Status field</summary>
        public uint inj_stat
        {
            get { return _inj_stat; }
            set { _inj_stat = value; }
        }
        private uint _inj_stat;

        /// <summary>Standard Pattern Type</summary>
        public StandardPatternType std_pattern_type
        {
            get { return _std_pattern_type; }
            set { _std_pattern_type = value; }
        }
        private StandardPatternType _std_pattern_type;

        /// <summary>Sample ID</summary>
        public string sam_id
        {
            get { return _sam_id; }
            set { _sam_id = value; }
        }
        private string _sam_id;

        /// <summary>Method ID</summary>
        public string mth_id
        {
            get { return _mth_id; }
            set { _mth_id = value; }
        }
        private string _mth_id;

        /// <summary>Bottle ID</summary>
        public string bot_id
        {
            get { return _bot_id; }
            set { _bot_id = value; }
        }
        private string _bot_id;

        /// <summary>Standard ID</summary>
        public string std_id
        {
            get { return _std_id; }
            set { _std_id = value; }
        }
        private string _std_id;

        /// <summary>Grade Name (from LIMS)</summary>
        public string grade_name
        {
            get { return _grade_name; }
            set { _grade_name = value; }
        }
        private string _grade_name;

        /// <summary>LIMS ID</summary>
        public string lims_id
        {
            get { return _lims_id; }
            set { _lims_id = value; }
        }
        private string _lims_id;

        /// <summary>Acquisition Status of the sample</summary>
        public AcquisitionState acq_status
        {
            // Same pattern over a uint field. The all-fields constructor takes the raw uint
            // directly, while this property casts to and from AcquisitionState. A value with no
            // named member still round-trips.
            get { return (AcquisitionState)_acq_status; }
            set { _acq_status = (uint)value; }
        }
        private uint _acq_status;

        /// <summary>Tertiary LIMS field</summary>
        public double sup3
        {
            get { return _sup3; }
            set { _sup3 = value; }
        }
        private double _sup3;

        /// <summary>Fourth LIMS field</summary>
        public double sup4
        {
            get { return _sup4; }
            set { _sup4 = value; }
        }
        private double _sup4;

        /// <summary>Fifth LIMS field</summary>
        public double sup5
        {
            get { return _sup5; }
            set { _sup5 = value; }
        }
        private double _sup5;

        /// <summary>Blank detector ID</summary>
        public string blank_di
        {
            get { return _blank_di; }
            set { _blank_di = value; }
        }
        private string _blank_di;

        /// <summary>User sample type</summary>
        public string user_sam_type
        {
            get { return _user_sam_type; }
            set { _user_sam_type = value; }
        }
        private string _user_sam_type;

        /// <summary>Sample group1</summary>
        public string sut1
        {
            get { return _sut1; }
            set { _sut1 = value; }
        }
        private string _sut1;

        /// <summary>Sample group2</summary>
        public string sut2
        {
            get { return _sut2; }
            set { _sut2 = value; }
        }
        private string _sut2;

        /// <summary>Sample group3</summary>
        public string sut3
        {
            get { return _sut3; }
            set { _sut3 = value; }
        }
        private string _sut3;

        /// <summary>Acquisition Time</summary>
        public double acq_time
        {
            get { return _acq_time; }
            set { _acq_time = value; }
        }
        private double _acq_time;

        /// <summary>Instrument Method ID</summary>
        public string instr_mth_id
        {
            get { return _instr_mth_id; }
            set { _instr_mth_id = value; }
        }
        private string _instr_mth_id;

        /// <summary>Integration Method ID</summary>
        public string integ_mth_id
        {
            get { return _integ_mth_id; }
            set { _integ_mth_id = value; }
        }
        private string _integ_mth_id;

        /// <summary>instructions for integrating samples</summary>
        public string calib_mth_id
        {
            get { return _calib_mth_id; }
            set { _calib_mth_id = value; }
        }
        private string _calib_mth_id;

        /// <summary>name of reports associated with sample</summary>
        public string rept_file
        {
            get { return _rept_file; }
            set { _rept_file = value; }
        }
        private string _rept_file;

        /// <summary>injection identifier</summary>
        public string chrom_label
        {
            get { return _chrom_label; }
            set { _chrom_label = value; }
        }
        private string _chrom_label;

        /// <summary>Injector unit index if multiple injector units are installed in the instrument</summary>
        public int injector_id
        {
            get { return _injector_id; }
            set { _injector_id = value; }
        }
        private int _injector_id;

        /// <summary>A set of commands that are run whilst the data is being acquired</summary>
        public string action_set
        {
            get { return _action_set; }
            set { _action_set = value; }
        }
        private string _action_set;

        /// <summary>Status to state whether a sample should be re-injected from an IRC</summary>
        public IRCReinjectType reinject
        {
            get { return _reinject; }
            set { _reinject = value; }
        }
        private IRCReinjectType _reinject;

        /// <summary>Reinjection count (number of times a particular sample has been reinjected)</summary>
        public int reinject_count
        {
            get { return _reinject_count; }
            set { _reinject_count = value; }
        }
        private int _reinject_count;

        /// <summary>Allows diluted samples of the original sample to be run in the same sequence</summary>
        public double dilution_factor
        {
            get { return _dilution_factor; }
            set { _dilution_factor = value; }
        }
        private double _dilution_factor;
                        
        /// <summary>
        /// Default Constructor (to support streaming)
        /// </summary>
        public cfs_inj_data() { }

        /// <summary>
        /// Constructor taking all fields as paramiters
        /// </summary>
        /// <param name="sam_no">Primary key</param>
        /// <param name="sam_inj_no">original sample injection number, used when creating sequences from other sequences</param>
        /// <param name="det_no">Detector number</param>
        /// <param name="inj_no">Injection number</param>
        /// <param name="inj_vol">Actual injection volume (from LIMS)</param>
        /// <param name="sam_type">Type of sample (eg Calibration, Check, Unknown)</param>
        /// <param name="sam_conc">Sample concentration (from LIMS)</param>
        /// <param name="std_seq">Sequence type for standards</param>
        /// <param name="sam_name">Sample name (from LIMS, required for DP)</param>
        /// <param name="rf_update_mode">Update response factor flag</param>
        /// <param name="rt_update_mode">Update retention time flag</param>
        /// <param name="subtracted">Corrected differentially with blank flag</param>
        /// <param name="sup1">Primary LIMS field</param>
        /// <param name="sup2">Secondary LIMS field</param>
        /// <param name="inj_stat">GLP Status field</param>
        /// <param name="std_pattern_type">Standard Pattern Type</param>
        /// <param name="sam_id">Sample ID</param>
        /// <param name="mth_id">Method ID</param>
        /// <param name="bot_id">Bottle ID</param>
        /// <param name="std_id">Standard ID</param>
        /// <param name="grade_name">Grade Name (from LIMS)</param>
        /// <param name="lims_id">LIMS ID</param>
        /// <param name="acq_status">Acquisition Status of the sample</param>
        /// <param name="sup3">Tertiary LIMS field</param>
        /// <param name="sup4">Fourth LIMS field</param>
        /// <param name="sup5">Fifth LIMS field</param>
        /// <param name="blank_di">Blank detector ID</param>
        /// <param name="user_sam_type">User sample type</param>
        /// <param name="sut1">Sample group1</param>
        /// <param name="sut2">Sample group2</param>
        /// <param name="sut3">Sample group3</param>
        /// <param name="acq_time">Acquisition Time</param>
        /// <param name="instr_mth_id">Instrument Method ID</param>
        /// <param name="integ_mth_id">Integration Method ID</param>
        /// <param name="calib_mth_id">instructions for integrating samples</param>
        /// <param name="rept_file">name of reports associated with sample</param>
        /// <param name="chrom_label">injection identifier</param>
        /// <param name="injector_id">Injector unit index if multiple injector units are installed in the instrument</param>
        /// <param name="action_set">A set of commands that are run whilst the data is being acquired</param>
        /// <param name="reinject">Status to state whether a sample should be re-injected from an IRC</param>
        /// <param name="reinject_count">Reinjection count (number of times a particular sample has been reinjected)</param>
        /// <param name="dilution_factor">Allows diluted samples of the original sample to be run in the same sequence</param>
        public cfs_inj_data(
            int sam_no,
            int sam_inj_no,
            int det_no,
            int inj_no,
            double inj_vol,
            GlobalSampleType sam_type,
            double sam_conc,
            StandardSequenceType std_seq,
            string sam_name,
            ResponseFactorUpdateMode rf_update_mode,
            RTUpdateModeType rt_update_mode,
            int subtracted,
            double sup1,
            double sup2,
            uint inj_stat,
            StandardPatternType std_pattern_type,
            string sam_id,
            string mth_id,
            string bot_id,
            string std_id,
            string grade_name,
            string lims_id,
            uint acq_status,
            double sup3,
            double sup4,
            double sup5,
            string blank_di,
            string user_sam_type,
            string sut1,
            string sut2,
            string sut3,
            double acq_time,
            string instr_mth_id,
            string integ_mth_id,
            string calib_mth_id,
            string rept_file,
            string chrom_label,
            int injector_id,
            string action_set,
            IRCReinjectType reinject,
            int reinject_count,
            double dilution_factor)
        {
            // The all-fields constructor writes the backing fields directly. Here acq_status
            // arrives as the raw uint rather than as an AcquisitionState.
            _sam_no = sam_no;
            _sam_inj_no = sam_inj_no;
            _det_no = det_no;
            _inj_no = inj_no;
            _inj_vol = inj_vol;
            _sam_type = sam_type;
            _sam_conc = sam_conc;
            _std_seq = std_seq;
            _sam_name = sam_name;
            _rf_update_mode = rf_update_mode;
            _rt_update_mode = rt_update_mode;
            _subtracted = subtracted;
            _sup1 = sup1;
            _sup2 = sup2;
            _inj_stat = inj_stat;
            _std_pattern_type = std_pattern_type;
            _sam_id = sam_id;
            _mth_id = mth_id;
            _bot_id = bot_id;
            _std_id = std_id;
            _grade_name = grade_name;
            _lims_id = lims_id;
            _acq_status = acq_status;
            _sup3 = sup3;
            _sup4 = sup4;
            _sup5 = sup5;
            _blank_di = blank_di;
            _user_sam_type = user_sam_type;
            _sut1 = sut1;
            _sut2 = sut2;
            _sut3 = sut3;
            _acq_time = acq_time;
            _instr_mth_id = instr_mth_id;
            _integ_mth_id = integ_mth_id;
            _calib_mth_id = calib_mth_id;
            _rept_file = rept_file;
            _chrom_label = chrom_label;
            _injector_id = injector_id;
            _action_set = action_set;
            _reinject = reinject;
            _reinject_count = reinject_count;
            _dilution_factor = dilution_factor;
        }

        /// <summary>
        /// Constructor Taking an instance of CFSInjData as a paramiter
        /// </summary>
        /// <param name="fromTable">Instance of type CFSInjData</param>
        public cfs_inj_data(cfs_inj_data fromTable)
        {            
            // Delegates to CopyValues, so the copy constructor and the in-place copy always assign
            // the same list of fields.
            CopyValues(fromTable);
        }

        /// <summary>
        /// Overwrites every field of this instance from fromTable through the property setters. A
        /// null fromTable throws NullReferenceException on the first line, before any value
        /// changes. String values end up shared with fromTable, which is harmless because .NET
        /// strings are immutable; enum and numeric values are copied.
        /// </summary>
        public void CopyValues(cfs_inj_data fromTable)
        {
            sam_no = fromTable.sam_no;
            sam_inj_no = fromTable.sam_inj_no;
            det_no = fromTable.det_no;
            inj_no = fromTable.inj_no;
            inj_vol = fromTable.inj_vol;
            sam_type = fromTable.sam_type;
            sam_conc = fromTable.sam_conc;
            std_seq = fromTable.std_seq;
            sam_name = fromTable.sam_name;
            rf_update_mode = fromTable.rf_update_mode;
            rt_update_mode = fromTable.rt_update_mode;
            subtracted = fromTable.subtracted;
            sup1 = fromTable.sup1;
            sup2 = fromTable.sup2;
            inj_stat = fromTable.inj_stat;
            std_pattern_type = fromTable.std_pattern_type;
            sam_id = fromTable.sam_id;
            mth_id = fromTable.mth_id;
            bot_id = fromTable.bot_id;
            std_id = fromTable.std_id;
            grade_name = fromTable.grade_name;
            lims_id = fromTable.lims_id;
            acq_status = fromTable.acq_status;
            sup3 = fromTable.sup3;
            sup4 = fromTable.sup4;
            sup5 = fromTable.sup5;
            blank_di = fromTable.blank_di;
            user_sam_type = fromTable.user_sam_type;
            sut1 = fromTable.sut1;
            sut2 = fromTable.sut2;
            sut3 = fromTable.sut3;
            acq_time = fromTable.acq_time;
            instr_mth_id = fromTable.instr_mth_id;
            integ_mth_id = fromTable.integ_mth_id;
            calib_mth_id = fromTable.calib_mth_id;
            rept_file = fromTable.rept_file;
            chrom_label = fromTable.chrom_label;
            injector_id = fromTable.injector_id;
            action_set = fromTable.action_set;
            reinject = fromTable.reinject;
            reinject_count = fromTable.reinject_count;
            dilution_factor = fromTable.dilution_factor;
        }
    }

    /// <summary>
    /// Container for CFSISTDData Properties
    /// </summary>
    [Serializable] //for remoting
    internal class cfs_istd_data
    {
        /// <summary>Injection to which this ISTD Conc corresponds</summary>
        public int sample_number
        {
            get { return _sample_number; }
            set { _sample_number = value; }
        }
        private int _sample_number;

        /// <summary>Peak to which this ISTD Conc corresponds</summary>
        public string pk_name
        {
            get { return _pk_name; }
            set { _pk_name = value; }
        }
        private string _pk_name;

        /// <summary>internal standardisation sample concentrations</summary>
        public double pk_conc
        {
            get { return _pk_conc; }
            set { _pk_conc = value; }
        }
        private double _pk_conc;

        /// <summary>
        /// Default Constructor (to support streaming)
        /// </summary>
        public cfs_istd_data() { }

        /// <summary>
        /// Constructor taking all fields as paramiters
        /// </summary>
        /// <param name="sample_number">Injection to which this ISTD Conc corresponds</param>
        /// <param name="pk_name">Peak to which this ISTD Conc corresponds</param>
        /// <param name="pk_conc">internal standardisation sample concentrations</param>
        public cfs_istd_data(int sample_number, string pk_name, double pk_conc)
        {
            _sample_number = sample_number;
            _pk_name = pk_name;
            _pk_conc = pk_conc;
        }

        /// <summary>
        /// Constructor taking an instance of CFSISTDData as a paramiter
        /// </summary>
        /// <param name="from">instance of type CFSISTDData</param>
        public cfs_istd_data(cfs_istd_data from)
        {
            // Delegates to CopyValues, so the copy constructor and the in-place copy assign the
            // same fields.
            CopyValues(from);
        }
        /// <summary>
        /// Copy all data from another instance into the current one
        /// </summary>
        /// <param name="from">instance to copy from</param>
        public void CopyValues(cfs_istd_data from)
        {
            // A null from throws NullReferenceException on this first line, before anything is
            // overwritten.
            _sample_number = from.sample_number;
            _pk_name = from.pk_name;
            _pk_conc = from.pk_conc;
        }
    }

    /// <summary>
    /// container for PEAK Data
    /// </summary>
    [Serializable()] //for remoting
        internal class PeakData
    {
        /// <summary>
        /// PkData from RecordSet
        /// </summary>
        public cfs_pk_data[] PkResults
        {
            // Returns the internal array itself, not a copy, so a caller can replace rows here
            // without going through SetPkData. It is null until CreatePkData runs, and any row
            // never set stays null.
            get { return _PkEntries; }
        }
        private cfs_pk_data[] _PkEntries;

        /// <summary>
        /// PkgData from RecordSet
        /// </summary>
        public cfs_pkg_data[] PkgResults
        {
              // Returns the internal array itself. It is null until CreatePkgData runs.
              get { return _PkgEntries; }
        }
        private cfs_pkg_data[] _PkgEntries;

        /// <summary>
        /// PkpData from RecordSet
        /// </summary>
        public cfs_pidp_data[] PidpResults
        {
              // Returns the internal array itself. It is null until CreatePidpData runs.
              get { return _PidpEntries; }
        }
        private cfs_pidp_data[] _PidpEntries;

        /// <summary>
        /// PkmData from RecordSet
        /// </summary>
        public cfs_pkm_data[] PkmResults
        {
            // Returns the internal array itself. It is null until CreatePkmData runs.
            get { return _PkmEntries; }
        }
        private cfs_pkm_data[] _PkmEntries;

        /// <summary>
        /// Used to Create the PkData; So that it can be updated from outside
        /// </summary>
        /// <param name="numRows"></param>
        public void CreatePkData(int numRows)
        {
            // Replaces any earlier array, so every row set before is dropped and all rows read as
            // null until SetPkData fills them. A numRows of 0 gives an empty array, and a negative
            // value throws OverflowException.
            _PkEntries = new cfs_pk_data[numRows];
        }
        /// <summary>
        /// Set the PkData;
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rowno"></param>
        public void SetPkData(cfs_pk_data data, int rowno)
        {
            // The array keeps a new cfs_pk_data built from data rather than the caller's object,
            // so the stored row is a separate instance from data. CreatePkData must have run
            // first; until then _PkEntries is null and this line throws NullReferenceException.
            // rowno must lie between 0 and numRows - 1, or IndexOutOfRangeException is thrown.
            _PkEntries[rowno] = new cfs_pk_data(data);
        }

        /// <summary>
        /// Used to Create the PkgData; So that it can be updated from outside
        /// </summary>
        /// <param name="numRows"></param>
        public void CreatePkgData(int numRows)
        {
            // Replaces any earlier array. All rows read as null until SetPkgData fills them, and a
            // negative numRows throws OverflowException.
            _PkgEntries = new cfs_pkg_data[numRows];
        }
        /// <summary>
        /// Set the PkgData;
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rowno"></param>
        public void SetPkgData(cfs_pkg_data data, int rowno)
        {
            // Same rules as SetPkData: CreatePkgData must have run first, rowno must be in range,
            // and the row stored is a new cfs_pkg_data built from data.
            _PkgEntries[rowno] = new cfs_pkg_data(data);
        }

        /// <summary>
        /// Used to Create the PidpData; So that it can be updated from outside
        /// </summary>
        /// <param name="numRows"></param>
        public void CreatePidpData(int numRows)
        {
            // Replaces any earlier array. All rows read as null until SetPidpData fills them, and
            // a negative numRows throws OverflowException.
            _PidpEntries = new cfs_pidp_data[numRows];
        }
        /// <summary>
        /// Set the PidpData;
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rowno"></param>
        public void SetPidpData(cfs_pidp_data data, int rowno)
        {
            // Same rules as SetPkData: CreatePidpData must have run first, rowno must be in range,
            // and the row stored is a new cfs_pidp_data built from data.
            _PidpEntries[rowno] = new cfs_pidp_data(data);
        }

        /// <summary>
        /// Used to Create the PkmData; So that it can be updated from outside
        /// </summary>
        /// <param name="numRows"></param>
        public void CreatePkmData(int numRows)
        {
            // Replaces any earlier array. All rows read as null until SetPkmData fills them, and a
            // negative numRows throws OverflowException.
            _PkmEntries = new cfs_pkm_data[numRows];
        }
        /// <summary>
        /// Set the PkmData;
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rowno"></param>
        public void SetPkmData(cfs_pkm_data data, int rowno)
        {
            // Same rules as SetPkData: CreatePkmData must have run first, rowno must be in range,
            // and the row stored is a new cfs_pkm_data built from data.
            _PkmEntries[rowno] = new cfs_pkm_data(data);
        }
    }

    /// <summary>
    /// Container of TimedIdentGroupRange Properties
    /// </summary>
    [Serializable()] //for remoting
        internal class TimedIdentGroupRange
    {
        /// <summary>Range start time</summary>
        public double start
        {
            get { return _start; }
            set { _start = value; }
        }
        private double _start;

        /// <summary>Range end time</summary>
        public double end
        {
            get { return _end; }
            set { _end = value; }
        }
        private double _end;

        /// <summary>
        /// Constructor that takes all fields as peramiter.
        /// </summary>
        /// <param name="start">Range start time</param>
        /// <param name="end">Range end time</param>
        public TimedIdentGroupRange(
            double start,
            double end)
        {
            // Values are stored as given. Neither this constructor nor the setters require start
            // to be at or before end. Unlike the other containers here, this class has no
            // parameterless constructor.
            _start = start;
            _end = end;
        }

        /// <summary>
        /// Follows the same pattern as cfs_pkt_data.ExportInitializer. A start of 0.5 and an end of
        /// 2.0 produce new TimedIdentGroupRange(0.5, 2). The argument order must match the
        /// two-parameter constructor.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new TimedIdentGroupRange(");
            writer.Write(_start.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_end.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }
}
