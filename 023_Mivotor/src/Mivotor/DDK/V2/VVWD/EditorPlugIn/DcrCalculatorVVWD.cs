using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Vanquish.VWD;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    /// <summary>
    /// Keeps data collection rate, response time and peak width consistent. Each legal rate of the
    /// model (VwdConstants) has one record: a peak width of 40 data points (40 / rate seconds) and a
    /// response time of a tenth of it (4 / rate seconds). A value given for one of the three picks
    /// the record of the largest legal rate it allows, which gives the other two.
    /// </summary>
    internal class DcrCalculatorVVWD
    {
        /// <summary>Data points across a peak.</summary>
        private const double PointsPerPeak = 40;
        /// <summary>The response time is this part of the peak width.</summary>
        private const double ResponseTimePerPeakWidth = 0.1;
        private const double SecondsPerMinute = 60;

        private readonly INumericProperty m_DcrProperty;
        private readonly INumericProperty m_ResponseTimeProperty;
        private readonly INumericProperty m_PeakWidthProperty;
        private readonly ModelSelectorModelType m_Model;
        private DcrRecord m_Current;

        public DcrCalculatorVVWD(INumericProperty dcrProperty, INumericProperty responseTimeProperty, INumericProperty peakWidthProperty,
                                 INumericProperty modelTypeProperty, IEditMethod editMethod, IDetector detector = null)
        {
            m_DcrProperty = dcrProperty;
            m_ResponseTimeProperty = responseTimeProperty;
            m_PeakWidthProperty = peakWidthProperty;
            m_Model = modelTypeProperty != null && modelTypeProperty.Value.HasValue
                ? (ModelSelectorModelType)(int)modelTypeProperty.Value.Value : ModelSelectorModelType.DualChannelDetector;
            DcrRecordsEx = LegalDcrs.Where(d => d <= GetMaxPossibleDcr()).Select(d => new DcrRecord(d)).ToList();
        }

        /// <summary>One record per legal rate, rising.</summary>
        public IList<DcrRecord> DcrRecordsEx { get; private set; }

        private double[] LegalDcrs
        {
            get { return m_Model == ModelSelectorModelType.MultiChannelDetector ? VwdConstants.DcrsLegal250 : VwdConstants.DcrsLegal125; }
        }

        private double[] ProposedDcrs
        {
            get { return m_Model == ModelSelectorModelType.MultiChannelDetector ? VwdConstants.DcrsProposed250 : VwdConstants.DcrsProposed125; }
        }

        /// <summary>The model's largest rate, within the rate property's range.</summary>
        public double GetMaxPossibleDcr()
        {
            double max = m_Model == ModelSelectorModelType.MultiChannelDetector ? VwdConstants.CDcrMaxMultiChannelDetector : VwdConstants.CDcrMaxDualChannelDetector;
            return m_DcrProperty != null && m_DcrProperty.DataType.Range != null ? Math.Min(max, m_DcrProperty.DataType.Range.Maximum) : max;
        }

        public void FillComboWithPreferredDcrValues(ComboBox comboBox)
        {
            FillComboWithPreferredDcrValues(comboBox, GetMaxPossibleDcr());
        }

        /// <summary>The proposed rates up to the maximum, as the rate property writes them.</summary>
        public void FillComboWithPreferredDcrValues(ComboBox comboBox, double maxDcr)
        {
            comboBox.Items.Clear();
            foreach (double dcr in ProposedDcrs.Where(d => d <= maxDcr))
                comboBox.Items.Add(Format(m_DcrProperty, dcr, null));
        }

        /// <summary>True when the three texts are the values of one record.</summary>
        public bool IsMatchingDcrListItem(string dcrText, string responseTimeText, string peakWidthText)
        {
            double? dcr = Parse(dcrText), responseTime = Parse(responseTimeText), peakWidth = Parse(peakWidthText);
            var record = Find(dcr);
            return record != null && Same(m_ResponseTimeProperty, record.ResponseTime, responseTime) && Same(m_PeakWidthProperty, record.PeakWidth, peakWidth);
        }

        /// <summary>The peak width of the record with that rate and response time, or null.</summary>
        public double? GetPeakWidthFromDcrAndResponseTime(double? dcr, double? responseTime)
        {
            var record = Find(dcr);
            return record != null && Same(m_ResponseTimeProperty, record.ResponseTime, responseTime) ? record.PeakWidth : (double?)null;
        }

        public void CalcFromDcr(string dcrText)
        {
            double? dcr = Parse(dcrText);
            m_Current = dcr.HasValue ? Snap(dcr.Value) : null;
        }

        public void CalcFromPeakWidth(string peakWidthText)
        {
            double? peakWidth = Parse(peakWidthText);
            m_Current = peakWidth.HasValue && peakWidth.Value > 0 ? Snap(PointsPerPeak / (peakWidth.Value * SecondsPerMinute)) : null;
        }

        public void CalcFromResponseTime(string responseTimeText)
        {
            double? responseTime = Parse(responseTimeText);
            m_Current = responseTime.HasValue && responseTime.Value > 0 ? Snap(PointsPerPeak * ResponseTimePerPeakWidth / responseTime.Value) : null;
        }

        public double? CalcPeakWidth()
        {
            return m_Current == null ? (double?)null : m_Current.PeakWidth;
        }

        public double? CalcResponseTime()
        {
            return m_Current == null ? (double?)null : m_Current.ResponseTime;
        }

        public string GetDcrBindingValue(FormatInfo format)
        {
            return m_Current == null ? string.Empty : Format(m_DcrProperty, m_Current.DataCollectionRate, format);
        }

        public string GetPeakWidthBindingValue(FormatInfo format)
        {
            return m_Current == null ? string.Empty : Format(m_PeakWidthProperty, m_Current.PeakWidth, format);
        }

        public string GetResponseTimeBindingValue(FormatInfo format)
        {
            return m_Current == null ? string.Empty : Format(m_ResponseTimeProperty, m_Current.ResponseTime, format);
        }

        /// <summary>The record of the largest legal rate not above the rate (the smallest one below all).</summary>
        private DcrRecord Snap(double dcr)
        {
            return DcrRecordsEx.LastOrDefault(r => r.DataCollectionRate <= dcr) ?? DcrRecordsEx.FirstOrDefault();
        }

        private DcrRecord Find(double? dcr)
        {
            return dcr.HasValue ? DcrRecordsEx.FirstOrDefault(r => Same(m_DcrProperty, r.DataCollectionRate, dcr)) : null;
        }

        /// <summary>Equal as the property writes them.</summary>
        private static bool Same(INumericProperty property, double value, double? other)
        {
            return other.HasValue && Format(property, value, null) == Format(property, other.Value, null);
        }

        private static string Format(INumericProperty property, double value, FormatInfo format)
        {
            return property != null ? property.DataType.ToString(value, format) : value.ToString(CultureInfo.CurrentCulture);
        }

        private static double? Parse(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : (double?)null;
        }

        /// <summary>A rate with the response time and peak width that go with it.</summary>
        internal class DcrRecord
        {
            public DcrRecord(double dataCollectionRate)
            {
                DataCollectionRate = dataCollectionRate;
                PeakWidth = PointsPerPeak / dataCollectionRate / SecondsPerMinute;
                ResponseTime = PointsPerPeak * ResponseTimePerPeakWidth / dataCollectionRate;
            }

            public double DataCollectionRate { get; private set; }
            /// <summary>Seconds.</summary>
            public double ResponseTime { get; private set; }
            /// <summary>Minutes.</summary>
            public double PeakWidth { get; private set; }
        }
    }
}
