/*
 * Derives limits for the data collection rate, plus a time constant, from the active channels and
 * a peak width. A subclass reports the active channel count and wavelength spread through
 * GetCurrentCalculatorConstraints, and UpdateChannelConstraints turns that into MaxDcr. Setting
 * MaxDcr rebuilds the preferred rate list from a fixed ascending table before PropertyChanged
 * fires. Rate suggestions snap down to that list, so UpdateChannelConstraints must have run and
 * left it non-empty before GetPreferredDcrFromPeakWidth, GetMaxPreferredDcrValue or
 * CheckDataCollectionRate are used. The constructor fixes MinDcr and MinPeakWidth from the rate
 * property's range.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Math = System.Math;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    internal abstract class SignalParameterCalculatorBase : INotifyPropertyChanged
    {
        #region Constants
        private const double SecondsPerMinute = 60; // s
        private const double SingleChannelMaxDataRate = 200; // Hz

        /// <summary>
        /// Snapshot filled by the subclass: how many channels are activated and the lowest and
        /// highest wavelength among them.
        /// </summary>
        internal struct CalculatorConstraint
        {
            public double MinWavelength { get; set; }
            public double MaxWavelength { get; set; }
            public int ActiveChannelsCount { get; set; }
        }

        public static class PropertyName
        {
            public const string MinPeakWidth = "MinPeakWidth";
            public const string MinDcr = "MinDcr";
            public const string MaxDcr = "MaxDcr";
        }
        #endregion

        // All possible DCR values. Some of these values are this device is not capable of
        // but they are checked with respect to calculator constraints
        private static readonly double[] DataCollectionRateValues 
            = new double[] { 0.2, 0.5, 1, 2, 2.5, 4, 5, 10, 20, 25, 50, 100, 200 };

        private int m_ActivatedChannelsCount;
        private double m_MaxDcr;
        private double m_MinDcr;
        private double m_MinPeakWidth;

        private readonly List<double> m_PreferredDcrList = new List<double>();

        /// <summary>
        /// MaxDcr and the preferred list stay empty until UpdateChannelConstraints runs; the list
        /// changes with MaxDcr.
        /// </summary>
        public SignalParameterCalculatorBase(INumericProperty dcrProperty, INumericProperty timeConstantProperty)
        {
            if (dcrProperty == null)
                throw new ArgumentNullException(nameof(dcrProperty));

            if (timeConstantProperty == null)
                throw new ArgumentNullException(nameof(timeConstantProperty));

            DcrProperty = dcrProperty;
            TimeConstantProperty = timeConstantProperty;

            if (TimeConstantType.Range == null)
                throw new ArgumentException("Type of TimeConstant property doesn't have a valid range", nameof(timeConstantProperty));

            if (DcrType.Range == null)
                throw new ArgumentException("Type of Dcr property doesn't have a valid range", nameof(dcrProperty));

            MinDcr = DcrType.Range.Minimum;

            // The rate range maximum selects the lower bound for peak width; the comparison
            // against double.Epsilon in practice requires an exact match.
            if (Math.Abs(DcrType.Range.Maximum - SingleChannelMaxDataRate) < double.Epsilon)
            {
                // Usually, VWD has a short light path
                MinPeakWidth = 0.001; // min
            }
            else if (Math.Abs(DcrType.Range.Maximum - 100) < double.Epsilon)
            {
                // This may be an older VWD model with long light path cell
                MinPeakWidth = 0.002;
            }
            else
            {
                // Unknown model - very conservative calculations
                MinPeakWidth = 0.01;
            }
        }

        #region Properties

        public INumericProperty DcrProperty { get; }

        public INumericProperty TimeConstantProperty { get; }

        public ITypeNumeric DcrType => DcrProperty.DataType;

        public ITypeNumeric TimeConstantType => TimeConstantProperty.DataType;

        public double MinPeakWidth
        {
            get => m_MinPeakWidth;
            private set
            {
                // Exact comparison: PropertyChanged is raised only when the value actually
                // changes, so setting the same value again raises nothing.
                if (value != m_MinPeakWidth)
                {
                    m_MinPeakWidth = value;
                    RaisePropertyChanged(PropertyName.MinPeakWidth);
                }
            }
        }

        public double MinDcr
        {
            get => m_MinDcr;
            private set
            {
                if (value != m_MinDcr)
                {
                    m_MinDcr = value;
                    RaisePropertyChanged(PropertyName.MinDcr);
                }
            }
        }

        public double MaxDcr
        {
            get => m_MaxDcr;
            private set
            {
                // If MaxDcr keeps its value, the preferred list is neither rebuilt nor announced.
                if (value != m_MaxDcr)
                {
                    m_MaxDcr = value;
                    // Calculate preferred DCRs that are subsets of the allowed DCRs, before the
                    // listeners read them
                    m_PreferredDcrList.Clear();
                    m_PreferredDcrList.AddRange(GetAllowedDcrValues());
                    RaisePropertyChanged(PropertyName.MaxDcr);
                }
            }
        }

        public IList<double> PreferredDcrValues => m_PreferredDcrList;

        #endregion

        public double GetMaxPreferredDcrValue()
        {
            return GetPreferredDcrValue(MaxDcr);
        }

        /// <summary>
        /// Returns an empty string when dcr does not exceed MaxDcr, otherwise a message naming
        /// MaxDcr and the largest preferred rate; values below MinDcr are not checked here.
        /// </summary>
        public string CheckDataCollectionRate(double dcr)
        {
            if (dcr > MaxDcr)
            {
                return string.Format(Resource.DataCollectionRateConstraintErrorMessage,
                                     DcrType.ToString(MaxDcr), DcrType.ToString(GetMaxPreferredDcrValue()));
            }

            return string.Empty;
        }

        public double GetPreferredDcrFromPeakWidth(double peakWidth)
        {
            const double RECOMMENDED_PEAK_POINTS = 40; // peak points
            const double PEAK_WIDTH_FACTOR = 180;

            // Example: a peak width of 0.02 gives 40 / 3.6 ≈ 11.1, which snaps down to 10 if 10 is
            // in the preferred list; a width of zero gives positive infinity and returns the last
            // preferred value.
            double newDcr = (RECOMMENDED_PEAK_POINTS / (PEAK_WIDTH_FACTOR * peakWidth));
            return GetPreferredDcrValue(newDcr);
        }

        public double GetTimeConstant(double peakWidth)
        {
            GetPreferredDcrFromPeakWidth(peakWidth);
            const double PEAK_RATIO = 0.1;
            // Example: a peak width of 0.02 gives 0.02 × 0.1 × 60 = 0.12, which is then clamped
            // into the time constant type's range.
            double recommendedTimeConstant = peakWidth * PEAK_RATIO * SecondsPerMinute;

            double minimumTimeConstant = TimeConstantType.Range.Minimum;
            double maximumTimeConstant = TimeConstantType.Range.Maximum;

            if (recommendedTimeConstant > maximumTimeConstant)
                recommendedTimeConstant = maximumTimeConstant;

            if (recommendedTimeConstant < minimumTimeConstant)
                recommendedTimeConstant = minimumTimeConstant;

            return recommendedTimeConstant;
        }

        /// <summary>
        /// Recomputes MaxDcr from the subclass's current channel state; the grid binding calls it
        /// once on construction and again on every cell change.
        /// </summary>
        public void UpdateChannelConstraints()
        {
            CalculatorConstraint constraint = GetCurrentCalculatorConstraints();
            m_ActivatedChannelsCount = constraint.ActiveChannelsCount;

            // With no active channel the whole rate range is allowed; one channel gets 200, which
            // UpdateMaxDcr still caps at the range maximum.
            if (m_ActivatedChannelsCount == 0)
            {
                UpdateMaxDcr(DcrType.Range.Maximum);
            }
            else if (m_ActivatedChannelsCount == 1)
            {
                UpdateMaxDcr(SingleChannelMaxDataRate);
            }
            else // Number of active channels is [2,4]
            {
                double wavelengthDifference = constraint.MaxWavelength - constraint.MinWavelength;

                if (wavelengthDifference < 0) // When activated channel grid is empty
                    wavelengthDifference = 0;

                double wavelengthLimit = GetWavelengthLimit(m_ActivatedChannelsCount);

                double maxDcrConstraint;
                // Example within the limit: two channels 20 apart, against a limit of 30, give 10
                // / 2 = 5.
                if (wavelengthDifference <= wavelengthLimit)
                {
                    maxDcrConstraint = 10.0 / m_ActivatedChannelsCount;
                }
                else
                {
                    // Example beyond the limit: two channels 50 apart give a divisor of 200 + 10 +
                    // 10 = 220 and a rate of 1000 / 220 ≈ 4.545; the int cast drops any fraction,
                    // so a difference of 51 also yields 220.
                    int divisor = (int)((m_ActivatedChannelsCount * 100)
                                        + ((wavelengthDifference - wavelengthLimit) / 2)
                                        + ((4 - m_ActivatedChannelsCount) * 5));
                    maxDcrConstraint = 1000 / (double)divisor;
                }
                UpdateMaxDcr(maxDcrConstraint);
            }
        }

        protected abstract CalculatorConstraint GetCurrentCalculatorConstraints();

        #region Event dispatching

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Wavelength spread allowed before the rate drops further: 30 for two channels, 40 for
        /// three, 50 for four.
        /// </summary>
        private static double GetWavelengthLimit(int activatedChannelsCount)
        {
            return 10 + (activatedChannelsCount * 10);
        }

        /// <summary>
        /// Keeps table values within [MinDcr, MaxDcr] in their ascending order, which
        /// GetPreferredDcrValue relies on; if MaxDcr is below MinDcr the result is empty.
        /// </summary>
        private IEnumerable<double> GetAllowedDcrValues()
        {
            return DataCollectionRateValues.Where(value => (value >= MinDcr) && (value <= MaxDcr));
        }

        private void UpdateMaxDcr(double maxDcrConstraint)
        {
            // Example: with Digits of 2, a constraint of 4.5454 becomes floor(454.54) / 100 =
            // 4.54; flooring keeps the result at or below the computed limit before it is capped
            // at the range maximum.
            double multipler = Math.Pow(10, DcrType.Digits);

            // Take the n of the decimals
            maxDcrConstraint = Math.Floor(maxDcrConstraint * multipler) / multipler;

            // Decide on the max
            double maxLimitsDcrConstraint = DcrType.Range.Maximum;
            if (maxDcrConstraint < maxLimitsDcrConstraint)
                MaxDcr = maxDcrConstraint;
            else
                MaxDcr = maxLimitsDcrConstraint;
        }

        /// <summary>
        /// Returns the entry just before the first one larger than the rate. Example with {1, 2,
        /// 2.5, 4}: 3 returns 2.5, 10 returns 4, and 0.5 returns 1 even though 1 is above the rate.
        /// An empty list makes the final index -1, which throws.
        /// </summary>
        private double GetPreferredDcrValue(double dataCollectionRate)
        {
            for (int i = 1; i < m_PreferredDcrList.Count; i++)
            {
                if (dataCollectionRate < m_PreferredDcrList[i])
                    return m_PreferredDcrList[i - 1];
            }

            return m_PreferredDcrList[m_PreferredDcrList.Count - 1];
        }
    }
}
