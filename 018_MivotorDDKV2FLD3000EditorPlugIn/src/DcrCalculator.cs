using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    /// <summary>
    /// This class is a helper class to calculate DCR and Response Time based on Peak Width.
    /// </summary>
    class DcrCalculator : IDcrCalculator
    {
        #region constants
        private const double DefaultMaxDcrFLD3400 = 100;
        private const double DefaultMaxDcrFLD3100 = 20; //Hz (1/s)
        /// <summary>
        /// Peak widths are in minutes, while rates (Hz) and response times work in seconds.
        /// </summary>
        private const double ConvertMinToSecConst = 60;
        private const double ResponseTimeDivisorConst = 3;
        private const double InitialPeakWidthConst = 0.1;
        private const double DcrConstantConst = 20;

        private static readonly double[] FLD3400RS_DataCollectionRateValues100Hz = new[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 25.0, 50.0, 100.0 };
        private static readonly double[] FLD3100_DataCollectionRateValues = new[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0 };
        private static readonly double[] FLD3400_DataCollectionRateValues200Hz = new[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 25.0, 50.0, 100.0, 150.0, 200.0 };
        private static readonly double s_MinimumPeakWidth = 0.001;
        #endregion

        #region private fields
        private double m_PeakWidth;
        private readonly bool m_IsRs;
        private double[] m_DataCollectionRates;
        private double[] m_ResponseTimes;
        #endregion
        #region public members
        /// <summary>
        /// Response Time Property that was passed in at construction.
        /// <see cref="DcrCalculator"/>
        /// </summary>
        public INumericProperty ResponseTimeProperty { get; private set; }

        /// <summary>
        /// Dcr Property that was passed in at construction.
        /// <see cref="DcrCalculator"/>
        /// </summary>
        public INumericProperty DcrProperty { get; private set; }

        /// <summary>
        /// Response time property type.
        /// </summary>
        public ITypeNumeric TypeResponseTime
        {
            // null when the property's value type is not numeric.
            get
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                return ResponseTimeProperty.ValueType as ITypeNumeric;
            }
        }

        /// <summary>
        /// Dcr property type.
        /// </summary>
        public ITypeNumeric TypeDcr
        {
            get
            {
                return DcrProperty.ValueType as ITypeNumeric;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Creates a DcrCalculator instance. This however requires that types queried are not customized.
        /// </summary>
        public DcrCalculator(INumericProperty resonseTimeProperty, INumericProperty dcrProperty, bool isRs)
        {
            ResponseTimeProperty = resonseTimeProperty;
            DcrProperty = dcrProperty;
            // The peak width is held in minutes and starts at 0.1 min, which gives 3.33 Hz and 2.0
            // s before snapping.
            m_PeakWidth = InitialPeakWidthConst;
            m_IsRs = isRs;
            // The lists are read once here, so later changes to the property types are not picked
            // up.
            SetupDcrAndResponseTimeArrays();
        }
        #endregion

        #region binding APIs
        /// <summary>
        /// Returns System.FormatException in case of an error, else null is returned.
        /// </summary>
        public static FormatException TryParsePeakWidth(string text, out double peakWidth)
        {
            // Whitespace-only text is rejected. text must not be null, because Trim is called on
            // it.
            if (text.Trim().Length == 0)
            {
                peakWidth = 0;
                return new FormatException(Resources.InvalidPeakWidthValue);
            }
            // Zero is accepted. The 0.001 minimum is only applied when a width is derived from DCR
            // and response time.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out peakWidth) && peakWidth >= 0)
                return null;

            return new FormatException(Resources.InvalidPeakWidthValue);
        }

        /// <summary>
        /// Returns the value used to display the current range of PeakWidth in a label.
        /// </summary>
        public string PeakWidthRangeBindingValue
        {
            get
            {
                var textMin = s_MinimumPeakWidth.ToString("N3", CultureInfo.CurrentCulture);
                // Shows only the lower bound. Example: "[0.001..min]".
                return $"[{textMin}..min]";
            }
        }

        /// <summary>
        /// Returns the value for the input box to display the value in.
        /// </summary>
        public string PeakWidthBindingValue
        {
            get
            {
                return m_PeakWidth.ToString("N3", CultureInfo.CurrentCulture);
            }
            set
            {
                double temp;
                var exception = TryParsePeakWidth(value, out temp); //don't limit the value here since user could potentially mistype twice
                if (exception != null)
                    throw exception;
                // Only a successful parse changes the stored width. A failed one throws and keeps
                // the previous value.
                m_PeakWidth = temp;
            }
        }

        /// <summary>
        /// Returns the Response time depending on the user entered peak width.
        /// </summary>
        public string GetResponseTimeBindingValue(FormatInfo formatInfo)
        {
            return TypeResponseTime.ToString(GetResponseTime(), formatInfo);
        }

        /// <summary>
        /// Returns the dcr depending on the user entered peak width.
        /// </summary>
        public string GetDcrBindingValue(FormatInfo formatInfo)
        {
            return TypeDcr.ToString(GetDcr(), formatInfo);
        }
        #endregion

        #region Expression functions APIs
        /// <summary>
        /// Returns the response time depending on the user entered peak width.
        /// </summary>
        public double GetResponseTime()
        {
            return GetResponseTime(m_PeakWidth);
        }

        /// <summary>
        /// Returns the response time depending on the peak width.
        /// </summary>
        double GetResponseTime(double peakWidth)
        {
            // Order matters: derive the time, snap it to a list entry, then clamp it to the type
            // range.
            return LimitValue(TypeResponseTime, SelectRecordResponseTime(ComputeResponsetimeFromPeakWidth(peakWidth)));
        }

        /// <summary>
        /// Returns the dcr depending on the user entered peak width.
        /// </summary>
        public double GetDcr()
        {
            return GetDcr(m_PeakWidth);
        }

        /// <summary>
        /// Returns the Dcr depending on the peak width.
        /// </summary>
        double GetDcr(double peakWidth)
        {
            // Same order as for the response time: derive the rate, snap it, then clamp it.
            return LimitValue(TypeDcr, SelectRecordDcr(ComputeDcrFromPeakWidth(peakWidth)));
        }

        /// <summary>
        /// Fills the combo with Dcr Discreet values.
        /// </summary>
        public void FillComboWithPreferredDcrValues(ComboBox combo)
        {
            if (combo == null)
            {
                throw new ArgumentNullException("combo");
            }
            // Replaces any existing items with the current rates, in ascending order.
            combo.Items.Clear();
            foreach (var dcrVales in m_DataCollectionRates)
            {
                var str = TypeDcr.ToString(dcrVales, NumericFormatInfo.DefaultFormat);
                combo.Items.Add(str);
            }
        }

        /// <summary>
        /// Fills the combo with Response time Discreet values.
        /// </summary>
        public void FillComboWithPreferredRetentionTimeValues(ComboBox combo)
        {
            if (combo == null)
            {
                throw new ArgumentNullException("combo");
            }
            combo.Items.Clear();
            foreach (var resTime in m_ResponseTimes)
            {
                var str = TypeDcr.ToString(resTime, NumericFormatInfo.DefaultFormat);
                combo.Items.Add(str);
            }
        }

        /// <summary>
        /// Returns peak width from dcr and response time.
        /// </summary>
        public string GetPeakWidthFromDcrAndResponseTime(double? responseTime, double? dcr, ref bool check)
        {
            if ((null == responseTime) || (null == dcr) || (!responseTime.HasValue) || (!dcr.HasValue))
            {
                check = false;
                return null;
            }

            double newPeakWidth;
            var dcrOld = dcr.Value;
            var responseTimeOld = responseTime.Value;
            dcr = SelectRecordDcr(dcr.Value);
            responseTime = SelectRecordResponseTime(responseTime.Value);
            // check is true only when both inputs already were exact list entries, because
            // snapping left them unchanged.
            check = (((Math.Abs(dcr.Value - dcrOld) < double.Epsilon) && (Math.Abs(responseTimeOld - responseTime.Value) < double.Epsilon)) ? true : false);
            if (check)
                newPeakWidth = (responseTime.Value * ResponseTimeDivisorConst) / ConvertMinToSecConst;
            else
            {
                // Needs at least two response times. When the snapped response time is the first
                // entry, the peak width comes from the rate: 20 / (dcr * 60). Example: 5 Hz gives
                // 0.0667, shown as 0.067.
                if (m_ResponseTimes == null || responseTime.Value < m_ResponseTimes[1])
                {
                    // In case the response time is extremely small, use DataCollectionRate as priority to compute
                    // the peak width. Otherwise, the peak width could be converted to a non-integer value. 
                    // The value after conversion is incorrect.
                    newPeakWidth = DcrConstantConst / (dcr.Value * ConvertMinToSecConst);
                }
                else
                {
                    newPeakWidth = (responseTime.Value * ResponseTimeDivisorConst) / ConvertMinToSecConst;
                }
            }
            // Rounded to the three decimals the input box shows, then raised to at least 0.001
            // min.
            newPeakWidth = Math.Round(newPeakWidth, 3);
            newPeakWidth = (newPeakWidth > s_MinimumPeakWidth) ? newPeakWidth : s_MinimumPeakWidth;
            return newPeakWidth.ToString("N3", CultureInfo.CurrentCulture);
        }
        #endregion

        #region private utitilty api
        /// <summary>
        /// return value if no boundary is crossed. If any boundary is crossed the boundary itself is returned.
        /// </summary>
        static double LimitValue(ITypeNumeric type, double value)
        {
            // A missing type or range leaves the value unclamped.
            var range = type?.Range;
            if (range != null)
            {
                if (value > range.Maximum)
                    return range.Maximum;
                if (value < range.Minimum)
                    return range.Minimum;
            }
            return value;
        }

        /// <summary>
        /// Select optimal Dcr value.
        /// </summary>
        internal double SelectRecordDcr(double dcr)
        {
            try
            {
                // Rounds up to the first rate that is at least dcr, so the scan needs the
                // ascending order set up in SetupDcrAndResponseTimeArrays. Example: 3.33 Hz
                // becomes 5.0 with the default lists.
                for (var i = 0; i < m_DataCollectionRates.Length; ++i)
                {
                    if (dcr <= m_DataCollectionRates[i])
                    {
                        return m_DataCollectionRates[i];
                    }
                }
                // A rate above every entry is capped at the largest one.
                return m_DataCollectionRates[m_DataCollectionRates.Length - 1];
            }
            catch (IndexOutOfRangeException)
            {
                return m_DataCollectionRates[0];
            }
        }

        /// <summary>
        /// Select optimal response time.
        /// </summary>
        internal double SelectRecordResponseTime(double respTime)
        {
            if (m_ResponseTimes == null)
            {
                return 0;
            }

            try
            {
                // Starts at index 1 and returns the entry before the first one that exceeds
                // respTime, so the result rounds down. Anything below the second entry gives the
                // first entry, and a one-entry list always gives that entry.
                for (var i = 1; i < m_ResponseTimes.Length; ++i)
                {
                    if (respTime < m_ResponseTimes[i])
                    {
                        return m_ResponseTimes[i - 1];
                    }
                }
                return m_ResponseTimes[m_ResponseTimes.Length - 1];
            }
            catch (IndexOutOfRangeException)
            {
                return m_ResponseTimes[0];
            }
        }

        /// <summary>
        /// Return Dcr.
        /// </summary>
        /// <param name="peakWidth">peak width</param>
        static double ComputeDcrFromPeakWidth(double peakWidth)
        {
            // Rate in Hz is 20 / (peak width in seconds). Example: 0.1 min is 6 s, and 20 / 6
            // rounds to 3.33 Hz. A zero, negative or NaN width gives 0, which SelectRecordDcr
            // turns into the smallest rate.
            return !(peakWidth > 0) ? 0 : Math.Round(DcrConstantConst / (peakWidth * ConvertMinToSecConst), 2);
        }

        /// <summary>
        /// Return response time.
        /// </summary>
        /// <param name="peakWidth">The peak width</param>
        static double ComputeResponsetimeFromPeakWidth(double peakWidth)
        {
            // Response time in seconds is a third of the peak width in seconds. Example: 0.1 min
            // is 6 s, so 2.0 s. A zero, negative or NaN width gives 0.
            return !(peakWidth > 0)
                ? 0
                : Math.Round((peakWidth * ConvertMinToSecConst) / ResponseTimeDivisorConst, 3);
        }

        private void SetupDcrAndResponseTimeArrays()
        {
            m_DataCollectionRates = null;
            if (DcrProperty != null)
            {
                var typeNumeric = DcrProperty.DataType;
                if (typeNumeric?.DiscreteValues != null)
                {
                    m_DataCollectionRates = new double[typeNumeric.DiscreteValues.Count];
                    var i = 0;
                    foreach (var discreteValue in typeNumeric.DiscreteValues)
                    {
                        m_DataCollectionRates[i] = discreteValue.Value;
                        ++i;
                    }
                    // Sorted ascending for the round-up scan in SelectRecordDcr. Response times
                    // are kept in the order the type delivers them.
                    Array.Sort(m_DataCollectionRates);
                }
            }

            m_ResponseTimes = null;

            if (ResponseTimeProperty != null)
            {
                var typeNumeric = ResponseTimeProperty.DataType;
                if (typeNumeric?.DiscreteValues != null)
                {
                    m_ResponseTimes = new double[typeNumeric.DiscreteValues.Count];
                    var i = 0;
                    foreach (var discreteValue in typeNumeric.DiscreteValues)
                    {
                        m_ResponseTimes[i] = discreteValue.Value;
                        ++i;
                    }
                }
            }
            // If either list is missing or empty, the fallback replaces the data collection rates
            // too, even when the property supplied some.
            if (m_DataCollectionRates == null || m_DataCollectionRates.Length == 0 ||
                m_ResponseTimes == null || m_ResponseTimes.Length == 0)
            {
                SetupDefaultDcrAndResponseTimes();
            }
        }

        private void SetupDefaultDcrAndResponseTimes()
        {
            // Without a range on the DCR type, the 20 Hz limit decides which default list is used.
            double maxDcr = DefaultMaxDcrFLD3100;
            if (DcrProperty != null)
            {
                var typeNumeric = DcrProperty.DataType;
                if (typeNumeric != null)
                {
                    if (typeNumeric.Range != null)
                    {
                        maxDcr = typeNumeric.Range.Maximum;
                    }
                }
            }
            // When isRs is set, a maximum above 100 Hz selects the 200 Hz list, otherwise the 100
            // Hz list. Otherwise, a maximum above 20 Hz selects the 100 Hz list, otherwise the 20
            // Hz list.
            if (m_IsRs)
            {
                if (maxDcr > DefaultMaxDcrFLD3400)
                {
                    m_DataCollectionRates = FLD3400_DataCollectionRateValues200Hz;
                }
                else
                {
                    m_DataCollectionRates = FLD3400RS_DataCollectionRateValues100Hz;
                }
            }
            else if (maxDcr > DefaultMaxDcrFLD3100)
            {
                m_DataCollectionRates = FLD3400RS_DataCollectionRateValues100Hz;
            }
            else
            {
                m_DataCollectionRates = FLD3100_DataCollectionRateValues;
            }

            // Can stay null, in which case SelectRecordResponseTime returns 0.
            m_ResponseTimes = null;
            if (ResponseTimeProperty != null)
            {
                var typeNumeric = ResponseTimeProperty.DataType;
                if (typeNumeric?.DiscreteValues != null)
                {
                    m_ResponseTimes = new double[typeNumeric.DiscreteValues.Count];
                    var i = 0;
                    foreach (var discreteValue in typeNumeric.DiscreteValues)
                    {
                        m_ResponseTimes[i] = discreteValue.Value;
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the value
        /// </summary>
        /// <returns>The value for the given INumericProperty</returns>
        public double? CalcValue(double peakWidthMinutes, INumericProperty property)
        {
            // Properties are matched by reference. Any other property yields null.
            if (property == DcrProperty)
            {
                return GetDcr(peakWidthMinutes);
            }

            if (property == ResponseTimeProperty)
            {
                return GetResponseTime(peakWidthMinutes);
            }
            return null;
        }

        /// <summary>
        /// Returns the INumericProperties that are used by this DcrCalculator
        /// </summary>
        /// <returns>Enumerator for the used INumericProperties</returns>
        public IEnumerable<INumericProperty> GetProperties()
        {
            // DCR first, then response time.
            yield return DcrProperty;
            yield return ResponseTimeProperty;
        }

        /// <summary>
        /// Returns the display name for the given property, if it is part of this DcrCalculator.
        /// If not an InvalidOperationException is thrown.
        /// </summary>
        /// <param name="property">The property</param>
        /// <exception cref="InvalidOperationException">The property is not used by this DcrCalculator</exception>
        /// <returns>The display name of the given property</returns>
        public string GetDisplayName(INumericProperty property)
        {
            if (property == DcrProperty)
            {
                return Resources.DataCollectionRateDisplayName;
            }

            if (property == ResponseTimeProperty)
            {
                return Resources.ResponseTimeDisplayName;
            }
            // Thrown for any property other than the two passed to the constructor.
            throw new InvalidOperationException("Unsupported property.");
        }

        #endregion
    }
}
