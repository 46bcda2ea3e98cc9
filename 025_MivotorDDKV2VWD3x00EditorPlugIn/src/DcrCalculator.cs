/*
 * Supplies signal-parameter recommendations, namely a preferred data collection rate and a time
 * constant, for a given peak width, limited by the detector's active channels.
 * GetCurrentCalculatorConstraints gives the base class the count of active channels and the
 * smallest and largest constant wavelengths set for them in the first device-commands time step.
 * CalcValue refreshes these constraints and then dispatches on the property requested.
 * GetProperties and GetDisplayName expose the same two properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    class DcrCalculator : SignalParameterCalculatorBase, IDcrCalculator
    {
        public DcrCalculator(IEditMethod editMethod, IDetector detector, INumericProperty dcrProperty, INumericProperty timeConstantProperty)
            : base(dcrProperty, timeConstantProperty)
        {
            EditMethod = editMethod;
            Detector = detector;
        }

        public IEditMethod EditMethod { get; private set; }
        public IDetector Detector { get; private set; }
        /// <summary>
        /// The minimum starts at double.MaxValue and the maximum at double.MinValue, so the first
        /// wavelength found sets both; if no active channel has a constant wavelength, both stay at
        /// those extremes. For example, active channels at 254 and 280 give a min of 254, a max of
        /// 280 and a count of 2. A channel without a constant value still adds to the count.
        /// </summary>
        protected override CalculatorConstraint GetCurrentCalculatorConstraints()
        {
            CalculatorConstraint calculatorConstraint = new CalculatorConstraint();
            calculatorConstraint.ActiveChannelsCount = 0; // no channel has been activated
            calculatorConstraint.MaxWavelength = Double.MinValue;
            calculatorConstraint.MinWavelength = double.MaxValue;
            foreach (var channel in GetActiveChannels())
            {
                calculatorConstraint.ActiveChannelsCount++;
                ISymbol wavelengthChild = channel.Symbol.Child("Wavelength");
                double? initialValue = GetInitialValue(wavelengthChild);
                if (initialValue != null)
                {
                    if (initialValue.Value < calculatorConstraint.MinWavelength)
                    {
                        calculatorConstraint.MinWavelength = initialValue.Value;
                    }
                    if (initialValue.Value > calculatorConstraint.MaxWavelength)
                    {
                        calculatorConstraint.MaxWavelength = initialValue.Value;
                    }
                }
            }
            return calculatorConstraint;
        }

        IEnumerable<IChannelDescription> GetActiveChannels()
        {
            // The query is evaluated lazily, so activation is read afresh on each enumeration.
            return Detector.Channels.Where(channel => EditMethod.Queries.IsChannelActivated(channel));
        }

        /// <summary>
        /// Looks only at the first time step of the device-commands stage and takes the last
        /// property step for this symbol whose value is a constant, so a later assignment wins over
        /// an earlier one. Steps whose value is not a constant are skipped, and finding no match
        /// returns null.
        /// </summary>
        double? GetInitialValue(ISymbol symbol)
        {
            var props = EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands).TimeSteps[0].SymbolSteps
                .Where(step => step.Symbol == symbol)
                .OfType<IPropertyStep>()
                .LastOrDefault(pstep => pstep.ValueExpression.ValueAsConstantDouble != null);
            if (props != null)
            {
                return props.ValueExpression.ValueAsConstantDouble;
            }
            return null;
        }


        /// <summary>
        /// Constraints are refreshed on every call before calculating; a property other than the
        /// two known ones returns null.
        /// </summary>
        public double? CalcValue(double peakWidthMinutes, INumericProperty property)
        {
            this.UpdateChannelConstraints();
            if (property == this.DcrProperty)
            {
                return GetPreferredDcrFromPeakWidth(peakWidthMinutes);
            }
            if (property == this.TimeConstantProperty)
            {
                return GetTimeConstant(peakWidthMinutes);
            }
            return null;
        }

        public IEnumerable<INumericProperty> GetProperties()
        {
            yield return this.DcrProperty;
            yield return this.TimeConstantProperty;
        }

        public string GetDisplayName(INumericProperty property)
        {
            if (property == this.DcrProperty)
            {
                return Resource.DataCollectionRateDisplayName;
            }
            if (property == this.TimeConstantProperty)
            {
                return Resource.TimeConstantDisplayName;
            }
            // Unlike CalcValue, an unknown property here throws instead of returning null.
            throw new InvalidOperationException("Unsupported property.");
        }
    }
}
