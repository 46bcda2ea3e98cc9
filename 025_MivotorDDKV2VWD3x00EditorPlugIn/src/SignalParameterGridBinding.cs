/*
 * Connects the calculator to a channel grid: activated rows supply the channel count and
 * wavelength spread, and every cell change recomputes the rate limits. The class also keeps a peak
 * width entered as text and parsed with the current culture. From that width it offers a preferred
 * rate and a time constant, either as numbers or as formatted strings. Each channel check also
 * records an error when activated channels exist but the first row is off, which HasError and
 * ErrorMessage expose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using FormatException = System.FormatException;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    /// <summary>
    /// Supports signal parameter form when using the ChannelGrid.
    /// </summary>
    internal class SignalParameterGridBinding : SignalParameterCalculatorBase
    {
        /// <summary>
        /// Peak width used until a valid value is set through PeakWidthBindingValue.
        /// </summary>
        private const double DefaultPeakWidth = 0.02; // min

        private readonly ChannelGridControl m_ChannelGrid;
        private string m_ErrorMessage = string.Empty;
        private double m_PeakWidth;

        public SignalParameterGridBinding(INumericProperty dcrProperty, INumericProperty timeConstantProperty,
                                          ChannelGridControl channelGrid)
            : base(dcrProperty, timeConstantProperty)
        {
            if (channelGrid == null)
                throw new ArgumentNullException(nameof(channelGrid));

            m_ChannelGrid = channelGrid;
            // Subscribed before the first update so that later edits keep MaxDcr and the error
            // message current; the base constructor has already set MinDcr, which the preferred
            // list filter needs.
            m_ChannelGrid.CellValueChanged += ChannelGrid_CellValueChanged;

            UpdateChannelConstraints();

            m_PeakWidth = DefaultPeakWidth;
        }

        private void ChannelGrid_CellValueChanged(object sender, EventArgs e)
        {
            UpdateChannelConstraints();
        }

        protected override CalculatorConstraint GetCurrentCalculatorConstraints()
        {
            // The sentinels make MaxWavelength minus MinWavelength negative when no activated row
            // has a wavelength, and the base class clamps that to zero.
            CalculatorConstraint constraint = new CalculatorConstraint
            {
                ActiveChannelsCount = 0,
                MaxWavelength = Double.MinValue,
                MinWavelength = Double.MaxValue
            };

            // Rows are matched by index between Channels and ChannelsEditors; activated rows
            // without a wavelength still add to ActiveChannelsCount.
            for (int i = 0; i < m_ChannelGrid.Channels.Count; i++)
            {
                if (m_ChannelGrid.ChannelsEditors[i].Activated)
                {
                    constraint.ActiveChannelsCount++;
                    double? wavelength = m_ChannelGrid.GetValue(SymbolName.Wavelength, i);
                    if (wavelength != null)
                    {
                        if (wavelength.Value < constraint.MinWavelength)
                            constraint.MinWavelength = wavelength.Value;

                        if (wavelength.Value > constraint.MaxWavelength)
                            constraint.MaxWavelength = wavelength.Value;
                    }
                }
            }

            // Flags any active channel configuration in which the first row is not activated.
            if (constraint.ActiveChannelsCount > 0 && !m_ChannelGrid.ChannelsEditors[0].Activated)
                m_ErrorMessage = string.Format(Resource.FirstChannelActivationErrorMessage, m_ChannelGrid.Channels[0].Symbol.Name);
            else
                m_ErrorMessage = string.Empty;

            return constraint;
        }

        #region Data Population
        /// <summary>
        /// Gets the label text that indicates the peak width range
        /// </summary>
        public string PeakWidthRangeBindingValue
        {
            get
            {
                // Formatted with the current culture; for example, a MinPeakWidth of 0.001 gives
                // "[0.001..min]".
                string dcrValue = MinPeakWidth.ToString(NumberFormatInfo.CurrentInfo);
                return string.Format("[{0}..min]", dcrValue);
            }
        }

        /// <summary>
        /// Gets or sets the peak width value.
        /// </summary>
        /// <value>The peak width.</value>
        public string PeakWidthBindingValue
        {
            get => m_PeakWidth.ToString(NumberFormatInfo.CurrentInfo);
            set
            {
                // Invalid text throws the parse error and leaves the stored peak width unchanged.
                Exception exception = TryParsePeakWidth(value, out var peakWidth);
                if (exception != null)
                    throw exception;

                m_PeakWidth = peakWidth;
            }
        }

        public FormatException TryParsePeakWidth(string text, out double peakWidth)
        {
            // Text that is empty or only whitespace is rejected before parsing and reports a width
            // of 0.
            if (text.Trim().Length == 0)
            {
                peakWidth = 0;
                return new FormatException(Resource.InvalidValueErrorMessage);
            }

            bool parsed = double.TryParse(text, NumberStyles.Float,
                                          Thread.CurrentThread.CurrentCulture.NumberFormat, out peakWidth);

            // The negated comparison also rejects NaN; zero passes and later makes the preferred
            // rate the last preferred value.
            if (!parsed || !(peakWidth >= 0))
                return new FormatException(Resource.InvalidValueErrorMessage);

            return null;
        }

        /// <summary>
        /// Gets the preferred data collection rate binging value
        /// </summary>
        public IEnumerable<string> PreferredDcrBindingList
        {
            get
            {
                // Lazy: each enumeration formats the list as it stands at that moment, so the
                // result follows changes to MaxDcr.
                foreach (var dataCollectionRate in PreferredDcrValues)
                {
                    yield return DcrType.ToString(dataCollectionRate);
                }
            }
        }

        /// <summary>
        /// Gets the data collection rate calculation range boundaries.
        /// </summary>
        public string DcrValueRange
        {
            get
            {
                string minDcr = DcrType.ToString(MinDcr);
                string maxDcr = DcrType.ToString(MaxDcr);
                // Shows the current rate bounds, with the rate type's default unit appended to the
                // maximum.
                return $"[{minDcr}..{maxDcr}{DcrType.DefaultUnit}]";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        /// <value><c>true</c> if this instance has error; otherwise, <c>false</c>.</value>
        public bool HasError => !string.IsNullOrEmpty(m_ErrorMessage);

        /// <summary>
        /// Gets the current error message.
        /// </summary>
        public string ErrorMessage => m_ErrorMessage;
        #endregion

        #region Properties
        /// <summary>
        /// These methods use the stored peak width, so they reflect the last value that parsed
        /// successfully.
        /// </summary>
        public double GetPreferredDcr()
        {
            return GetPreferredDcrFromPeakWidth(m_PeakWidth);
        }

        public double GetTimeConstant()
        {
            return GetTimeConstant(m_PeakWidth);
        }

        /// <summary>
        /// Returns the same values as GetPreferredDcr and GetTimeConstant, formatted by each
        /// property's type with the given format info.
        /// </summary>
        public string GetPreferredDcrBindingValue(FormatInfo formatInfo)
        {
            return DcrType.ToString(GetPreferredDcrFromPeakWidth(m_PeakWidth), formatInfo);
        }

        public string GetTimeConstantBindingValue(FormatInfo formatInfo)
        {
            return TimeConstantType.ToString(GetTimeConstant(m_PeakWidth), formatInfo);
        }

        #endregion
    }
}
