/*
 * Holds one calibration-standard measurement as a serializable record. It keeps where the
 * measurement came from (sample, injection, channel, peak, standard, sample and worklist names),
 * the measured amount, area and height, internal-standard ratios, response factors, an exclusion
 * flag, and the standard's concentration, volume, purity and dilution. Instances are built empty,
 * from a 26-argument constructor, or as a copy through CopyValues, and ExportInitializer writes
 * them out as C# source for that same constructor. Compare matches records on identifying fields
 * only, InitialiseCalibrationValues resets measured and derived values, and
 * WriteCalibrationValueToGreyBoxOutput dumps every value as one tab-separated line when the
 * GreyBox setting selects detailed calibration data. Reading DilutionFactor turns a stored zero
 * into 1.0.
 */
using System;
using System.Globalization;
using Brimerel.Informatics.CDS.Processing.Common;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This class stores the calibration values region of the cfs file. 
    /// The data is usually in the cfs data arrays cfs_calv.
    /// </summary>
    [Serializable]
    internal class cfs_calv_data
    {
        // note: all fields must be written to the file in the order defined

        private int _sample_number;
        private int _injection_number;
        private int _channel_number;
        private string _pk_name;
        private double _std_amt;
        private double _std_area;
        private double _std_hght;
        private string _std_id;
        private double _istd_ratio_area;
        private double _istd_ratio_hght;
        private double _istd_ratio_area_disp;
        private double _istd_ratio_hght_disp;
        private InternalStandardRatioType _ratio_type;
        /// <summary>
        /// Written as a plain unsigned number in the export and in the diagnostic line;
        /// InitialiseCalibrationValues does not reset it.
        /// </summary>
        private uint _inj_stat;
        private double _rf_area;
        private double _rf_hght;
        private double _rrf_area;
        private double _rrf_hght;
        /// <summary>
        /// Also left unchanged by InitialiseCalibrationValues, so an exclusion remains in place
        /// after a reset.
        /// </summary>
        private bool _excluded;
        // additionally stored fields
        private double _std_conc;
        private double _std_volume;
        private double _std_purity;
        private string _atlas_data_id;
        private string _sample_name;
        private string _worklist_name;
        /// <summary>
        /// To readers, zero here means 1.0, because the DilutionFactor getter replaces it on the
        /// first read.
        /// </summary>
        private double _dilutionFactor;

        public int sample_number
        {
            get { return _sample_number; }
            set { _sample_number = value; }
        }

        public int injection_number
        {
            get { return _injection_number; }
            set { _injection_number = value; }
        }

        public int channel_number
        {
            get { return _channel_number; }
            set { _channel_number = value; }
        }

        public string pk_name
        {
            get { return _pk_name; }
            set { _pk_name = value; }
        }

        public double std_amt
        {
            get { return _std_amt; }
            set { _std_amt = value; }
        }

        public double std_area
        {
            get { return _std_area; }
            set { _std_area = value; }
        }

        public double std_hght
        {
            get { return _std_hght; }
            set { _std_hght = value; }
        }

        public string std_id
        {
            get { return _std_id; }
            set { _std_id = value; }
        }

        public double istd_ratio_area
        {
            get { return _istd_ratio_area; }
            set { _istd_ratio_area = value; }
        }

        public double istd_ratio_hght
        {
            get { return _istd_ratio_hght; }
            set { _istd_ratio_hght = value; }
        }

        public double istd_ratio_area_disp
        {
            get { return _istd_ratio_area_disp; }
            set { _istd_ratio_area_disp = value; }
        }

        public double istd_ratio_hght_disp
        {
            get { return _istd_ratio_hght_disp; }
            set { _istd_ratio_hght_disp = value; }
        }

        public InternalStandardRatioType ratio_type
        {
            get { return _ratio_type; }
            set { _ratio_type = value; }
        }

        public uint inj_stat
        {
            get { return _inj_stat; }
            set { _inj_stat = value; }
        }

        public double rf_area
        {
            get { return _rf_area; }
            set { _rf_area = value; }
        }

        public double rf_hght
        {
            get { return _rf_hght; }
            set { _rf_hght = value; }
        }

        public double rrf_area
        {
            get { return _rrf_area; }
            set { _rrf_area = value; }
        }

        public double rrf_hght
        {
            get { return _rrf_hght; }
            set { _rrf_hght = value; }
        }

        public bool excluded
        {
            get { return _excluded; }
            set { _excluded = value; }
        }

        public double std_conc
        {
            get { return _std_conc; }
            set { _std_conc = value; }
        }

        public double std_volume
        {
            get { return _std_volume; }
            set { _std_volume = value; }
        }

        public double std_purity
        {
            get { return _std_purity; }
            set { _std_purity = value; }
        }

        public string atlas_data_id
        {
            get { return _atlas_data_id; }
            set { _atlas_data_id = value; }
        }

        public string sample_name
        {
            get { return _sample_name; }
            set { _sample_name = value; }
        }

        public string worklist_name
        {
            get { return this._worklist_name; }
            set { this._worklist_name = value; }
        }

        public double DilutionFactor
        {
            get
            {
                // Any value that CDSMaths.Equal treats as equal to 0.0 is replaced by 1.0 and
                // stored, so the getter has a side effect. A default-constructed object holds 0
                // until the first read and 1.0 afterwards, so a later ExportInitializer writes 1
                // rather than 0.
                if (CDSMaths.Equal(_dilutionFactor, 0.0))
                    _dilutionFactor = 1.0;
                return _dilutionFactor;
            }
            set { _dilutionFactor = value; }
        }

        /// <summary>
        /// Leaves strings null, numbers zero and excluded false; _dilutionFactor stays 0 until
        /// DilutionFactor is first read.
        /// </summary>
        public cfs_calv_data()
        {
        }

        /// <summary>
        /// Stores every argument unchanged in its field, bypassing the DilutionFactor getter, so a
        /// dilutionFactor of 0 is kept as 0 until something reads the property.
        /// </summary>
        public cfs_calv_data(
            int sample_number,
            int injection_number,
            int channel_number,
            string pk_name,
            double std_amt,
            double std_area,
            double std_hght,
            string std_id,
            double istd_ratio_area,
            double istd_ratio_hght,
            double istd_ratio_area_disp,
            double istd_ratio_hght_disp,
            InternalStandardRatioType ratio_type,
            uint inj_stat,
            double rf_area,
            double rf_hght,
            double rrf_area,
            double rrf_hght,
            bool excluded,
            double std_conc,
            double std_volume,
            double std_purity,
            string atlas_data_id,
            string sample_name,
            string worklist_name, 
            double dilutionFactor)
        {
            this._sample_number = sample_number;
            this._injection_number = injection_number;
            this._channel_number = channel_number;
            this._pk_name = pk_name;
            this._std_amt = std_amt;
            this._std_area = std_area;
            this._std_hght = std_hght;
            this._std_id = std_id;
            this._istd_ratio_area = istd_ratio_area;
            this._istd_ratio_hght = istd_ratio_hght;
            this._istd_ratio_area_disp = istd_ratio_area_disp;
            this._istd_ratio_hght_disp = istd_ratio_hght_disp;
            this._ratio_type = ratio_type;
            this._inj_stat = inj_stat;
            this._rf_area = rf_area;
            this._rf_hght = rf_hght;
            this._rrf_area = rrf_area;
            this._rrf_hght = rrf_hght;
            this._excluded = excluded;
            this._std_conc = std_conc;
            this._std_volume = std_volume;
            this._std_purity = std_purity;
            this._atlas_data_id = atlas_data_id;
            this._sample_name = sample_name;
            this._worklist_name = worklist_name;
            this._dilutionFactor = dilutionFactor;
        }

        public cfs_calv_data(cfs_calv_data from)
        {
            this.CopyValues(from);
        }

        /// <summary>
        /// Print class as initializer statement (not supported in C++)
        /// </summary>
        /// <param name="writer">export utility to write to</param>
        public void ExportInitializer(ExportUtility writer)
        {
            // Arguments follow the parameter order of the 26-argument constructor, so any change
            // to the field list must be made here, in that constructor and in CopyValues.
            writer.Write("new cfs_calv_data(");
            writer.Write(_sample_number.ToString() + ", ");
            writer.Write(_injection_number.ToString() + ", ");
            writer.Write(_channel_number.ToString() + ", ");
            // ToString is called on pk_name and std_id, so both must be non-null here. The other
            // strings are concatenated directly, so a null among them becomes an empty literal.
            writer.Write("@\"" + _pk_name.ToString() + "\", ");
            // Doubles use the invariant culture, so the generated source always has '.' as its
            // decimal separator.
            writer.Write(_std_amt.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_std_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_std_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write("@\"" + _std_id.ToString() + "\", ");
            writer.Write(_istd_ratio_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_istd_ratio_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_istd_ratio_area_disp.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_istd_ratio_hght_disp.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(ExportUtility.describe_enum(_ratio_type) + ", ");
            writer.Write(_inj_stat.ToString() + ", ");
            writer.Write(_rf_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_rf_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_rrf_area.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_rrf_hght.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_excluded.ToString().ToLower() + ", ");
            writer.Write(_std_conc.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_std_volume.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_std_purity.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write("@\"" + _atlas_data_id + "\", ");
            // Quotes in sample_name are doubled, which is how a quote is written inside a verbatim
            // literal: a name ab"c is exported as @"ab""c". The ?. operator turns a null name into
            // null, which concatenates as an empty literal.
            writer.Write("@\"" + _sample_name?.Replace("\"", "\"\"") + "\", ");
            writer.Write("@\"" + _worklist_name + "\", ");
            // Writes the raw field, so a zero that has not yet been read through DilutionFactor is
            // exported as 0.
            writer.Write(_dilutionFactor.ToString(CultureInfo.InvariantCulture) + ")");
        }

        public void CopyValues(cfs_calv_data from)
        {
            _sample_number = from.sample_number;
            _injection_number = from.injection_number;
            _channel_number = from.channel_number;
            _pk_name = from.pk_name;
            _std_amt = from.std_amt;
            _std_area = from.std_area;
            _std_hght = from.std_hght;
            _std_id = from.std_id;
            _istd_ratio_area = from.istd_ratio_area;
            _istd_ratio_hght = from.istd_ratio_hght;
            _istd_ratio_area_disp = from.istd_ratio_area_disp;
            _istd_ratio_hght_disp = from.istd_ratio_hght_disp;
            _ratio_type = from.ratio_type;
            _inj_stat = from.inj_stat;
            _rf_area = from.rf_area;
            _rf_hght = from.rf_hght;
            _rrf_area = from.rrf_area;
            _rrf_hght = from.rrf_hght;
            _excluded = from.excluded;
            _std_conc = from.std_conc;
            _std_volume = from.std_volume;
            _std_purity = from.std_purity;
            _atlas_data_id = from.atlas_data_id;
            _sample_name = from.sample_name;
            _worklist_name = from.worklist_name;
            // Goes through the getter, so a source holding 0 gives 1.0 in the copy and also has
            // its own field changed to 1.0.
            _dilutionFactor = from.DilutionFactor;
        }

        public bool Compare(cfs_calv_data to)
        {
            // Two records match when all seven identifying fields are equal; measured values,
            // response factors, exclusion and preparation data are ignored. Strings compare by
            // value with ==, so two nulls match, but a null and an empty string do not, which
            // matters once InitialiseCalibrationValues has set the names to String.Empty.
            return (_sample_number == to.sample_number && _injection_number == to.injection_number && _channel_number == to.channel_number &&
                _pk_name == to.pk_name && _std_id == to.std_id && _sample_name == to.sample_name && _worklist_name == to.worklist_name);
        }

        /// <summary>
        /// Used to clear down the calculated values in the calibration.
        /// Called when re-calibrating the peaktable.
        /// </summary>
        public void InitialiseCalibrationValues()
        {
            // Sets values through the public properties; pk_name, std_id, inj_stat and excluded
            // are not touched, so the record keeps its peak, its standard and its exclusion state.
            this.sample_number = 0;
            this.injection_number = 0;
            this.channel_number = 0;
            this.std_amt = 0.0;
            this.std_area = 0.0;
            this.std_hght = 0.0;
            this.istd_ratio_area = 0.0;
            this.istd_ratio_hght = 0.0;
            this.istd_ratio_area_disp = 0.0;
            this.istd_ratio_hght_disp = 0.0;
            this.ratio_type = InternalStandardRatioType.CQ_RATIO_NOT_SET;
            this.rf_area = 0.0;
            this.rf_hght = 0.0;
            this.rrf_area = 0.0;
            this.rrf_hght = 0.0;
            this.std_conc = 0.0;
            // Volume and purity are reset to 1.0 and 100.0, not to zero like the other numbers.
            this.std_volume = 1.0;
            this.std_purity = 100.0;
            // Names become String.Empty rather than null, so a reset record exports empty literals
            // and does not match, under Compare, a record whose names are null.
            this.atlas_data_id = String.Empty;
            this.sample_name = String.Empty;
            this.worklist_name = String.Empty;
            // Setting through the property stores 1.0 directly; the getter's zero check plays no
            // part here.
            this.DilutionFactor = 1.0;
        }

        /// <summary>
        /// Writes the calibration data to the grey box
        /// </summary>
        public void WriteCalibrationValueToGreyBoxOutput()
        {
            // Both sides are cast to uint before comparing, so the test is on the numeric value;
            // for any other GreyBox setting the method writes nothing.
            if ((uint)GreyBox.GreyValue == (uint)GreyBoxTest.DetailedCalibrationData)
            {
                // The four calls build one line: the first three end with a tab, and only the
                // final WriteLine ends the line. The e5 specifier gives exponential form with five
                // decimals, so an area of 1234.5 appears as 1.23450e+003, and d prints ratio_type
                // as its underlying number.
                GreyBox.Write("{0:d}\t{1:d}\t{2:d}\t{3}\t{4:e5}\t{5:e5}\t{6:e5}\t{7}\t", sample_number, injection_number, channel_number, pk_name, std_amt,
                    std_area, std_hght, std_id);
                GreyBox.Write("{0:e5}\t{1:e5}\t{2:e5}\t{3:e5}\t{4:d}\t{5:d}\t", istd_ratio_area, istd_ratio_hght, istd_ratio_area_disp,
                    istd_ratio_hght_disp, ratio_type, inj_stat);
                GreyBox.Write("{0:e5}\t{1:e5}\t{2:e5}\t{3:e5}\t{4}\t", rf_area, rf_hght, rrf_area, rrf_hght,
                    excluded);
                // DilutionFactor is read through the getter here, so dumping a record with a
                // stored zero writes 1.00000e+000 and leaves the field set to 1.0.
                GreyBox.WriteLine("{0:e5}\t{1:e5}\t{2:e5}\t{3:e5}\t{4}\t{5}\t{6}", std_conc, std_volume,
                    std_purity, DilutionFactor, atlas_data_id, sample_name, worklist_name);
            }
        }
    }
}
