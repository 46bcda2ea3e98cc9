using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;
using Mivotor.Chromeleon.Data;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// The <see cref="FractionCollectionLogic"/> calculates values for fraction collection properties based 
    /// on the current device configuration. 
    /// The <see cref="FractionCollectionLogic"/> does not manipulate the instrument method itself unless 
    /// setter properties or functions are invoked.
    /// </summary>
    /// <remarks>
    /// Mixing changing property values by setter properties or functions and querying properties within one transaction
    /// may result in undefined behavior.
    /// </remarks>
    public partial class FractionCollectionLogic : IFractionCollectionLogic
    {
        //names of some properties used in the code
        const string DetectionChannelPrefix = "DetectionChannel";
        const string Name = "Name";
        const string CollectFractions = "CollectFractions";
        const string cf_off = "No";
        const string cf_on = "Yes";
        const string cf_by_peak = "By_Peak";
        const string cf_by_time = "By_Time";
        const string PumpDevice = "PumpDevice";
        const string DelayTime = "DelayTime";
        const string DelayVolume = "DelayVolume";
        const string OnlineExtract = "OnlineExtract";
        const string VirtualChannel = "VirtualChannel";
        const string Evaluate = "Evaluate";
        const string OffsetTime = "OffsetTime";
        const string OffsetVolume = "OffsetVolume";
        const string DerivStep = "DerivStep";
        const string PeakStartTrueTime = "PeakStartTrueTime";
        const string PeakEndTrueTime = "PeakEndTrueTime";
        const string UseCustomizedSecureDelayTime = "UseCustomizedSecureDelayTime";
        const string DelayVolumeTubing = "DelayVolumeTubing";
        const string ResponseTime = "ResponseTime";
        const string NeedleVolume = "NeedleVolume";

        /// <summary>
        /// Gets the fraction collection device symbol.
        /// </summary>
        public ISymbol DeviceSymbol
        {
            get
            {
                return m_DeviceSymbol;
            }
        }
        
        /// <summary>
        /// Gets the edit method.
        /// </summary>
        public IEditMethod EditMethod
        {
            get
            {
                return _editMethod;
            }
        }

        /// <summary>
        /// Gets the editor component.
        /// </summary>
        public IEditorComponent EditorComponent
        {
            get
            {
                return _component;
            }
        }

        private IEditMethod _editMethod;
        private IEditorComponent _component;

        private readonly ISymbol m_DeviceSymbol;

        /// <summary>
        /// Absolute tolerance used both for zero tests and for equality; it does not scale with the
        /// size of the values compared.
        /// </summary>
        const double Epsilon = 1e-12;

        /// <summary>
        /// Safety offset time parameter.
        /// </summary>
        public readonly double SafetyOffsetTime = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="FractionCollectionLogic"/> class.
        /// </summary>
        /// <param name="fractionCollectionDeviceSymbol">The fraction collection device symbol.</param>
        public FractionCollectionLogic(ISymbol fractionCollectionDeviceSymbol)
        {
            m_DeviceSymbol = fractionCollectionDeviceSymbol;
        }

        #region private static methods

        /// <summary>
        /// Absolute tolerance, so negative values count as zero too.
        /// </summary>
        private static bool IsEpsilonZero(double value)
        {
            return (value <= Epsilon);
        }

        private static bool EpsilonEquals(double firstValue, double secondValue)
        {
            return (Math.Abs(firstValue - secondValue) <= Epsilon);
        }

        #endregion

        /// <summary>
        /// Null, zero and negative values all count as not specified.
        /// </summary>
        public static bool IsSpecified(double? value)
        {
            return value.HasValue && value.Value > Epsilon;
        }

        #region public static methods

        /// <summary>
        /// Gets the numeric value of a property.
        /// </summary>
        /// <param name="editMethod">The edit method, not null.</param>
        /// <param name="symbol">The symbol, not null. </param>
        /// <returns>The numeric value specified by <paramref name="symbol"/>.</returns>
        public static double? NumericPropertyValue(IEditMethod editMethod, ISymbol symbol)
        {
            double? value = null;
            INumericProperty numericSymbol = symbol as INumericProperty;
            if ((editMethod != null) && (numericSymbol != null))
            {
                // Only the first time step of the Initial stage is searched, so values set at
                // later method times are never read here. First() throws if that stage has no time
                // step. Null when the symbol is not numeric or has no step there.
                IStep step = editMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps.FirstOrDefault(
                    delegate(ISymbolStep step_)
                    {
                        return step_.Symbol == numericSymbol;
                    });
                IPropertyStep objectStep = step as IPropertyStep;
                if (objectStep != null)
                {
                    value = objectStep.ValueExpression.ValueAsConstantDouble;
                }
            }
            return value;
        }

        /// <summary>
        /// Sets the value of a numeric symbol using the <see cref="IEditMethod"/>.
        /// </summary>
        /// <param name="editMethod">The edit method, not null.</param>
        /// <param name="deviceSymbol">The symbol's parent.</param>
        /// <param name="symbolName">The symbol name, not null.</param>
        /// <param name="newValue">
        /// The value of the symbol to be set. If <paramref name="newValue"/> is <c>null</c> or not specified, 
        /// the symbol value will be removed from the stage.
        /// </param>
        public static void SetNumericPropertyValue(IEditMethod editMethod, ISymbol deviceSymbol, string symbolName, double? newValue)
        {
            SetNumericPropertyValue(editMethod, deviceSymbol.Child(symbolName), newValue);
        }
                
        /// <summary>
        /// Sets the value of a numeric symbol using the <see cref="IEditMethod"/>.
        /// </summary>
        /// <param name="editMethod">The edit method, not null.</param>
        /// <param name="symbol">The symbol, not null.</param>
        /// <param name="newValue">
        /// The value of the symbol to be set. If <paramref name="newValue"/> is <c>null</c> or not specified, 
        /// the symbol value will be removed from the stage.
        /// </param>
        public static void SetNumericPropertyValue(IEditMethod editMethod, ISymbol symbol, double? newValue)
        {
            INumericProperty numericSymbol = symbol as INumericProperty;
            if ((editMethod != null) && (numericSymbol != null))
            {
                // Unlike the instance overload, this only updates a step that already exists in
                // the first Initial time step; when there is none, nothing is written.
                IPropertyStep objectStep = editMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps.FirstOrDefault(
                    delegate(ISymbolStep step)
                    {
                        return step.Symbol == numericSymbol;
                    }) as IPropertyStep;
                if (objectStep != null)
                {
                    objectStep.ValueExpression.ValueAsConstantDouble = newValue;
                }
            }
        }

        #endregion


        #region public IFractionCollectionLogic interface implementation

        /// <summary>
        /// Perform initializations.
        /// </summary>
        /// <param name="parentComponent">The parent component.</param>
        /// <param name="editMethod">The edit method.</param>
        public void Initialize(IEditorComponent parentComponent, IEditMethod editMethod)
        {
            // Must run before any method that uses the edit method or editor component; the
            // constructor sets only the device symbol.
            _component = parentComponent;
            _editMethod = editMethod;
        }

        /// <summary>
        /// Gets the detection channel symbols of the fraction collection device.
        /// </summary>
        /// <returns>A list of detection channel symbols.</returns>
        public IList<ISymbol> GetDetectionChannelSymbols()
        {
            List<ISymbol> necessaryDetectionChannelSymbols = new List<ISymbol>();
            // Only Group children whose name starts with "DetectionChannel" count; the list keeps
            // the order of ChildrenOfType.
            foreach (ISymbol channelSymbol in m_DeviceSymbol.ChildrenOfType(SymbolType.Group))
            {
                if (channelSymbol.Name.StartsWith(DetectionChannelPrefix))
                {
                    necessaryDetectionChannelSymbols.Add(channelSymbol);
                }
            }
            return necessaryDetectionChannelSymbols;
        }

        /// <summary>
        /// Gets a numeric property value.
        /// </summary>
        /// <param name="symbolName">The symbol name, not null.</param>
        /// <returns>The numeric value of the fraction collection device symbol or null if the symbol was not found.</returns>
        public double? NumericPropertyValue(string symbolName)
        {
            return NumericPropertyValue(m_DeviceSymbol, symbolName);
        }

        /// <summary>
        /// Gets a numeric property value.
        /// </summary>
        /// <param name="deviceSymbol">The device symbol, not null.</param>
        /// <param name="symbolName">The symbol name, not null.</param>
        /// <returns>The numeric value of <paramref name="symbolName"/> or null if the symbol was not found.</returns>
        public double? NumericPropertyValue(ISymbol deviceSymbol, string symbolName)
        {
            return NumericPropertyValue(_editMethod, deviceSymbol.Child(symbolName));
        }

        /// <summary>
        /// Sets the value of a numeric symbol using the <see cref="IEditMethod"/>.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="stageType">The stage type.</param>
        /// <param name="time">The method time.</param>
        /// <param name="newValue">
        /// The value of the symbol to be set. If <paramref name="newValue"/> is <c>null</c> or not specified, 
        /// the symbol value will be removed from the stage.
        /// </param>
        public void SetNumericPropertyValue(ISymbol symbol, SeparationMethodStage stageType, MethodTime time, double? newValue)
        {
            INumericProperty numericSymbol = symbol as INumericProperty;
            if (numericSymbol != null)
            {
                // Reuses or creates the time step at the requested time and adds a step when the
                // symbol has none there, so a numeric symbol always gets the value. Non-numeric
                // symbols are ignored.
                ITimeStep timeStep = _editMethod.Stages.GetStage(stageType, true).TimeSteps.GetOrCreateTimeStep(time);
                ISymbolStep step = timeStep.SymbolSteps.FirstOrDefault(delegate(ISymbolStep step_)
                {
                    return step_.Symbol == numericSymbol;
                });
                if (step == null)
                {
                    step = _editMethod.CreateStep(numericSymbol, _component);
                    timeStep.SymbolSteps.Add(step);
                }
                IPropertyStep objectStep = step as IPropertyStep;
                if (objectStep != null)
                {
                    objectStep.ValueExpression.ValueAsConstantDouble = newValue;
                }
            }
        }

        /// <summary>
        /// Resolve the channel name of a detection channel symbol from the instrument method.
        /// </summary>
        /// <param name="detectionChannelSymbol">The detection channel.</param>
        /// <returns>
        /// The channel name of the detection channel symbol if specified or an empty string.
        /// </returns>
        public string ChannelName(ISymbol detectionChannelSymbol)
        {
            IStringProperty stringSymbol = detectionChannelSymbol.Child(Name) as IStringProperty;
            
            if (stringSymbol != null)
            {
                // Empty both when the channel has no string Name child and when the first Initial
                // time step holds no value for it.
                IPropertyStep step = _editMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps.FirstOrDefault(
                    delegate(ISymbolStep step_)
                    {
                        return step_.Symbol == stringSymbol;
                    }) as IPropertyStep;
                if (step != null)
                {
                    return step.SymbolValue.BindingValue;
                }
            }
            
            return string.Empty;
        }

        public IList<string> EvaluateAppropriateChannelNames(IInjection injection)
        {
            // Precedence: channels named in the method; else the first available channel that has
            // a signal in the injection; else the first available channel; else the first
            // evaluated signal of the injection; else an empty list. Every fallback yields at most
            // one name.
            IList<string> appropriateChannelNames = GetDetectionChannelsFromInstrumentMethod();

            if (appropriateChannelNames.Any())
            {
                return appropriateChannelNames;
            }

            IList<string> availableChannels = GetAvailableChannels();

            foreach (var availableChannel in availableChannels)
            {
                ISignal signal;
                if (injection != null && injection.Signals.TryGetValue(availableChannel, out signal))
                {
                    appropriateChannelNames.Add(availableChannel);
                    return appropriateChannelNames;
                }
            }

            var firstAvailableChannelName = availableChannels.FirstOrDefault();
            if (!string.IsNullOrEmpty(firstAvailableChannelName))
            {
                appropriateChannelNames.Add(firstAvailableChannelName);
                return appropriateChannelNames;
            }

            if (injection != null)
            {
                // NOTE: As ChromatogramView only checks the first element to determine whether it is an offline analysis.
                // So if availableChannels is null, it seems normal to check whether any signals in injection have been evaluated (detected).
                // In LC, it may not have any effect, because 'Off' entry exists in the availableChannels in most cases.

                foreach (var signal in injection.Signals)
                {
                    // A signal whose metadata throws is skipped, and the search goes on with the
                    // next one.
                    try
                    {
                        if (signal.Metadata.IsEvaluated)
                        {
                            appropriateChannelNames.Add(signal.Name);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // NOTE: Avoid crash and always show the default screen for FC.
                        // As this catch clause will definitely hide issues, it only serves as a last resort.
                    }
                }
            }

            return appropriateChannelNames;
        }

        /// <summary>
        /// Gets the detection channels data channel from the instrument method.
        /// </summary>
        /// <returns>
        /// A list of detection channels data channel names. The list is empty if not DetectionChannel is specified.
        /// </returns>
        public IList<string> GetDetectionChannelsFromInstrumentMethod()
        {
            List<string> detectionChannels = new List<string>();
            foreach (ISymbol detectionChannelSymbol in GetDetectionChannelSymbols())
            {
                string channelName = ChannelName(detectionChannelSymbol);
                // Channels without a name in the method are left out, so an empty list means no
                // channel is named.
                if (!string.IsNullOrEmpty(channelName))
                {
                    detectionChannels.Add(channelName);
                }
            }
            return detectionChannels;
        }

        /// <summary>
        /// Resolve the selected pump.
        /// </summary>
        /// <returns>The <see cref="IPumpDescription"/> of the pump device used for fraction collection.</returns>
        public IPumpDescription GetSelectedPump()
        {
            IStringProperty stringSymbol = m_DeviceSymbol.Child(PumpDevice) as IStringProperty;
           
            if (stringSymbol != null)
            {
                IPropertyStep step = EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps.FirstOrDefault(
                     delegate(ISymbolStep step_)
                     {
                         return step_.Symbol == stringSymbol;
                     }) as IPropertyStep;
                
                if (step != null)
                {
                    // The stored name is trimmed and must match a pump's device symbol name
                    // exactly, case included. Null when no pump matches or no PumpDevice step
                    // exists.
                    string selectedPump = step.SymbolValue.BindingValue.Trim();
                    return EditorComponent.SystemComponent.PumpSubsystem.Pumps.FirstOrDefault(delegate(IPumpDescription pump)
                    {
                        return selectedPump.Equals(pump.DeviceSymbol.Name, StringComparison.InvariantCulture);
                    });
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the current fraction collection pump device flow of the fraction collection pump.
        /// </summary>
        /// <returns>The device flow in ml/min or null if the device flow could not be evaluated.</returns>
        public double? GetPumpDeviceFlow()
        {
            return GetPumpDeviceFlow(GetSelectedPump());
        }

        /// <summary>
        /// Gets the current fraction collection pump device flow of the fraction collection pump.
        /// </summary>
        /// <param name="pumpDescription">The <see cref="IPumpDescription"/>.</param>
        /// <returns>
        /// The device flow in ml/min or null if the device flow could not be evaluated.
        /// </returns>
        public double? GetPumpDeviceFlow(IPumpDescription pumpDescription)
        {
            double? convertedFlow = null;

            if (pumpDescription != null)
            {
                ITimeStep firstTimeStep = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StartRun, false);
                
                // evaluate the method time 
                MethodTime start = (firstTimeStep != null) ? firstTimeStep.Time : MethodTime.Zero;
                // Flow is queried from StartRun's first time to StopRun's first time, defaulting
                // to Zero and Maximum. Unlike GetStopRunTime, there is no fallback to the last Run
                // time step.
                ITimeStep lastTimeStep = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StopRun, false);
                MethodTime stop = (lastTimeStep != null) ? lastTimeStep.Time : MethodTime.Maximum;

                INumericProperty flowSymbol = pumpDescription.FlowProperty.Property;
                double? convertedFlowInStandardUnits = EditMethod.Queries.GetConstantValue(flowSymbol, start, stop);
                
                double convertedFlowValue;
                // the device flow must be returned in ml/min
                if ((convertedFlowInStandardUnits != null) && TypeHelper.TryConvertUnit(flowSymbol.DataType.DefaultUnit, "ml/min", convertedFlowInStandardUnits.Value, out convertedFlowValue))
                {
                    convertedFlow = convertedFlowValue;
                }
            }
            return convertedFlow;
        }

        /// <summary>
        /// Evaluate the delay mode.
        /// </summary>
        /// <returns>
        /// The delay mode, either volume or time.
        /// </returns>
        /// <remarks>
        /// In volume mode the fraction collection delay is converted into time using the device flow. 
        /// If the volume delay is specified, the delay mode will always be set to Volume.
        /// </remarks>
        public DelayMode EvaluateDelayMode()
        {
            NumericPropertyValue(DelayTime);
            // Any delay volume step, even a zero one, selects Volume mode regardless of the delay
            // time.
            double? delayVolume = NumericPropertyValue(DelayVolume);
            if (delayVolume != null)
            {
                return DelayMode.Volume;
            }
            return DelayMode.Time;
        }

        /// <summary>
        /// Gets the fraction collection delay time.
        /// </summary>
        /// <returns>The fraction collection delay time.</returns>
        public double GetFractionCollectionDelayTime()
        {
            // A delay time step wins over a delay volume, whatever EvaluateDelayMode reports. The
            // volume is converted with the pump flow only when no delay time is set; an
            // unconvertible volume and an unset delay both yield 0.
            double? delayTime = NumericPropertyValue(DelayTime);
            double? delayVolume = NumericPropertyValue(DelayVolume);

            if (delayTime.HasValue)
            {
                return delayTime.Value;
            }

            if (delayVolume.HasValue)
            {
                return SafelyConvertToTime(delayVolume, GetPumpDeviceFlow()) ?? 0;
            }

            return 0;
        }

        /// <summary>
        /// Calculate the maximum of all offset time or volume values in time.
        /// </summary>
        /// <returns>The maximum offset time in minutes.</returns>
        public double CalculateMinimumFractionCollectionDelayTime()
        {
            // Returns the sum of the largest offset, the largest DerivStep, the largest
            // PeakStartTrueTime or PeakEndTrueTime over all detection channels, and
            // SafetyOffsetTime. E.g. offset time 0.2, DerivStep 0.1 and peak true times 0.5 and
            // 0.7 give 0.2 + 0.1 + 0.7 + 3 = 4.0.
            double? maxOffsetTime = null;
            double? maxOffsetVolume = null;

            // Starting at 0 means negative DerivStep or peak true times never lower the result,
            // while an offset given as time has no such floor.
            double maxDerivStep = 0;
            double maxSendDestinationTime = 0;

            foreach (ISymbol detectionChannelSymbol in GetDetectionChannelSymbols())
            {
                double? offsetTime = NumericPropertyValue(detectionChannelSymbol, OffsetTime);
                if (offsetTime != null)
                {
                    if ((maxOffsetTime == null) || (maxOffsetTime.Value < offsetTime.Value))
                    {
                        maxOffsetTime = offsetTime;
                    }
                }

                double? offetVolume = NumericPropertyValue(detectionChannelSymbol, OffsetVolume);
                if (offetVolume != null)
                {
                    if ((maxOffsetVolume == null) || (maxOffsetVolume.Value < offetVolume.Value))
                    {
                        maxOffsetVolume = offetVolume;
                    }
                }

                double? derivStep = NumericPropertyValue(detectionChannelSymbol, DerivStep);
                if (derivStep != null && derivStep.Value > maxDerivStep)
                {
                    maxDerivStep = derivStep.Value;
                }

                double? peakStartTrueTime = NumericPropertyValue(detectionChannelSymbol, PeakStartTrueTime);
                if (peakStartTrueTime != null && peakStartTrueTime.Value > maxSendDestinationTime)
                {
                    maxSendDestinationTime = peakStartTrueTime.Value;
                }

                double? peakEndTrueTime = NumericPropertyValue(detectionChannelSymbol, PeakEndTrueTime);
                if (peakEndTrueTime != null && peakEndTrueTime.Value > maxSendDestinationTime)
                {
                    maxSendDestinationTime = peakEndTrueTime.Value;
                }
            }

            double epsilon = 0;
            // An offset time on any channel wins, and offset volumes are then ignored, even on
            // channels that have no offset time. A volume is used only when positive, and it adds
            // 0 when the pump flow is unknown.
            if (maxOffsetTime != null)
            {
                epsilon = (double)maxOffsetTime;
            }
            else if ((maxOffsetVolume != null) && (maxOffsetVolume.Value > 0))
            {
                epsilon = SafelyConvertToTime(maxOffsetVolume, GetPumpDeviceFlow()) ?? 0;
            }

            return epsilon + maxDerivStep + maxSendDestinationTime + SafetyOffsetTime;
        }

        /// <summary>
        /// Evaluates the detection channel offset mode.
        /// </summary>
        /// <returns>The detection channel offset mode.</returns>
        public OffsetMode EvaluateOffsetMode() 
        {
            if (EvaluateDelayMode() == DelayMode.Volume)
            {
                return OffsetMode.Volume;
            }
            return OffsetMode.Time;
        }

        /// <summary>
        /// Calculates the offset time of the specified detection channel symbol.
        /// </summary>
        /// <param name="detectionChannelSymbol">The detection channel symbol.</param>
        /// <returns>The offset time of <paramref name="detectionChannelSymbol"/> or null if the value could not be evaluated.</returns>
        public double? CalculateOffsetTime(ISymbol detectionChannelSymbol)
        {
            double? volume = NumericPropertyValue(detectionChannelSymbol, OffsetVolume);
         
            if (volume != null)
            {
                // A zero offset volume yields 0 even when the pump flow is unknown; any other
                // volume needs a known flow, else null. Also null when the channel has no offset
                // volume step.
                if (IsEpsilonZero(volume.Value))
                {
                    return 0;
                }
                return FractionCollectionLogic.SafelyConvertToTime(volume, GetPumpDeviceFlow());
            }
            return null;
        }

        /// <summary>
        /// Calculates the offset volume of the specified detection channel symbol.
        /// </summary>
        /// <param name="detectionChannelSymbol">The detection channel symbol.</param>
        /// <returns>The offset volume of <paramref name="detectionChannelSymbol"/> or null if the value could not be evaluate.</returns>
        public double? CalculateOffsetVolume(ISymbol detectionChannelSymbol)
        {
            double? time = NumericPropertyValue(detectionChannelSymbol, OffsetTime);
            
            if (time != null)
            {
                // A zero offset time yields 0 without a flow; any other time needs a known flow,
                // else null.
                if (IsEpsilonZero(time.Value))
                {
                    return 0;
                }
                return SafelyConvertToVolume(time, GetPumpDeviceFlow());
            }
            return null;
        }

        /// <summary>
        /// Converts a volume into a time based on the specified flow.
        /// </summary>
        /// <param name="volume">The offset volume in nano liters.</param>
        /// <param name="flow">The flow in milli liters per minute.</param>
        /// <returns>
        /// The offset time in min or null if <paramref name="volume"/> or <paramref name="flow"/> were not specified or the <paramref name="flow"/> was zero .
        /// </returns>
        public static double? SafelyConvertToTime(double? volume, double? flow)
        {
            // A volume at or below 1e-12, negative included, gives 0 even without a flow. Any
            // other volume needs a flow above 1e-12, else null. E.g. volume 500 with flow 2 gives
            // 500 / 1000 / 2 * 60 = 15.
            if (volume != null)
            {
                if (IsEpsilonZero(volume.Value))
                {
                    return 0;
                }
                if (flow != null && flow.Value > Epsilon)
                {
                    return volume.Value / 1000 / flow.Value * 60;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a time into a volume depending on the specified flow.
        /// </summary>
        /// <param name="time">The offset time in min.</param>
        /// <param name="flow">The flow in milli liters per minute.</param>
        /// <returns>
        /// The offset volume in nano liters or null if <paramref name="time"/> or <paramref name="flow"/> were not specified or the <paramref name="flow"/> was zero .
        /// </returns>
        public static double? SafelyConvertToVolume(double? time, double? flow)
        {
            // Same zero and flow rules as SafelyConvertToTime, whose calculation this reverses:
            // flow 2 with time 15 gives 2 * 15 / 60 * 1000 = 500.
            if (time != null) 
            {
                if (IsEpsilonZero(time.Value))
                {
                    return 0;
                }
                if (flow != null && flow.Value > Epsilon)
                {
                    return flow.Value * time.Value / 60 * 1000;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the needle time.
        /// </summary>
        /// <returns>The fraction collection needle time.</returns>
        public double GetFractionCollectionNeedleTime()
        {
            // NeedleVolume, UseCustomizedSecureDelayTime and DelayVolumeTubing are read from the
            // symbol's own Value, not from the method's steps.
            INumericProperty numericSymbol = m_DeviceSymbol.Child(NeedleVolume) as INumericProperty;

            if (numericSymbol == null || numericSymbol.Value == null)
            {
                return 0;
            }

            // An unknown pump flow gives a needle time of 0.
            double? time = SafelyConvertToTime(numericSymbol.Value.Value, GetPumpDeviceFlow());

            return time ?? 0;
        }

        /// <summary>
        /// Determines whether [is use customized safety offset time].
        /// </summary>
        /// <returns> Whether use customized safety offset time.</returns>
        public bool IsUseCustomizedSecureDelayTime()
        {
            INumericProperty numericSymbol = m_DeviceSymbol.Child(UseCustomizedSecureDelayTime) as INumericProperty;

            // Any value above 1e-12 counts as enabled; a missing, zero or negative value counts as
            // disabled.
            if (numericSymbol == null || numericSymbol.Value == null || IsEpsilonZero(numericSymbol.Value.Value))
            {
                return false;
            }

            return true;
        }

        private IDetector GetSelectDetector(string selectChannelName)
        {
            IDetectorCollection detectors = EditorComponent.SystemComponent.DataAcquisition.Detectors;
            if (detectors == null)
            {
                return null;
            }

            foreach (IDetector detector in detectors)
            {
                foreach (IChannelDescription channeldes in detector.Channels)
                {
                    // Channel names are compared case-insensitively, and the first detector that
                    // owns a matching channel wins.
                    if (String.Equals(selectChannelName, channeldes.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        return detector;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the device response time specified by the operator.
        /// </summary>
        /// <returns>The detector device response time.</returns>
        public double? GetDetectorResponseTime(string selectChannelName)
        {
            IDetector selectedDetector = GetSelectDetector(selectChannelName);
            
            if (selectedDetector == null)
            {
                return null;
            }

            // Only the first Initial time step is searched, for a ResponseTime symbol (name
            // compared case-insensitively) directly under the detector symbol.
            foreach (ISymbolStep step in EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps)
            {
                // search the local acquisition symbol group
                if (step.Symbol.Parent == selectedDetector.Symbol && String.Equals(step.Symbol.Name, ResponseTime, StringComparison.OrdinalIgnoreCase))
                {
                    IPropertyStep objectStep = step as IPropertyStep;
                    if (objectStep != null) 
                    {
                        return objectStep.ValueExpression.ValueAsConstantDouble;
                    }
                }
            }

            // If the user does not specify the device response time, null is returned.
            return null;
        }

        private double? GetFcDetectorResponseTime(ISymbol symbol)
        {
            double? value = null;

            INumericProperty numericSymbol = symbol as INumericProperty;
            if (numericSymbol != null)
            {
                ISymbolStep step = EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.First().SymbolSteps.FirstOrDefault(
                    delegate(ISymbolStep step_)
                    {
                        return step_.Symbol == numericSymbol;
                    });
                
                // If the user does not specify the ResponseTime in Fraction Collection UI, the step may not exist and null is returned.
                if (step == null)
                {
                    return null;
                }

                IPropertyStep objectStep = step as IPropertyStep;
                if (objectStep != null)
                {
                    value = objectStep.ValueExpression.ValueAsConstantDouble;
                }
            }

            return value;
        }

        public void SetFcDetectorResponseTime(string selectChannelName, ISymbol responseTimeSymbol)
        {
            double? detectorResponseTime = GetDetectorResponseTime(selectChannelName);
            double? fcDetectorResponseTime = GetFcDetectorResponseTime(responseTimeSymbol);

            // If two ResponseTime values are both specified and they are the same, we don't need to set the step.
            // NOTE: The epsilon comparison is added to avoid rounding problems,
            // e.g. When the detectorResponseTime is 0.30000000000000004, the fcDeviceResponseTime's UI displayed string is inaccurate, 0.3.
            if (fcDetectorResponseTime != null && detectorResponseTime != null && EpsilonEquals(detectorResponseTime.Value, fcDetectorResponseTime.Value))
            {
                return;
            }

            // NOTE: The detector response time may not be specified by the user.
            // In this case, it is invalid to get its Value property directly.
            double value = detectorResponseTime ?? 0.0;
            // When the detector has no response time, an existing value here is overwritten with
            // 0. The step is created at the Initial time when missing.
            SetNumericPropertyValue(responseTimeSymbol, SeparationMethodStage.DeviceCommands, MethodTime.Initial, value);
        }

        public double? GetDelayVolumeTubing()
        {
            // Read from a sibling of the fraction collection device under the same parent symbol.
            // Null when it is missing, not numeric, or has no value.
            INumericProperty numericProperty = m_DeviceSymbol.Parent.Child(DelayVolumeTubing) as INumericProperty;
            if (numericProperty == null || numericProperty.Value == null)
            {
                return null;
            }

            double tubingValue = numericProperty.Value.Value;
            return tubingValue;
        }

        public bool IsDelayVolumeDeterminationError(double value)
        {
            // Values at or below 1e-12, negative included, are reported as a determination error.
            return IsEpsilonZero(value);
        }

        #endregion

        #region helper methods

        public string GetAppropriateChannelName(string selectedChannelName)
        {
            string appropriateChannelName = selectedChannelName;

            // Null or empty input falls back to the first available channel, which is null when
            // none are available.
            if (string.IsNullOrEmpty(selectedChannelName))
            {
                appropriateChannelName = GetAvailableChannels().FirstOrDefault();
            }

            return appropriateChannelName;
        }

        public MethodTime GetStartRunTime()
        {
            // Zero when the StartRun stage has no time step.
            ITimeStep firstTimeStep = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StartRun, false);

            if (firstTimeStep != null)
            {
                return firstTimeStep.Time;
            }

            return MethodTime.Zero;
        }

        public MethodTime GetStopRunTime()
        {
            // The stop time falls back from StopRun's first time step to the last Run time step,
            // and finally to Maximum.
            ITimeStep firstTimeStep = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StopRun, false);

            if (firstTimeStep != null)
            {
                return firstTimeStep.Time;
            }

            IStage runStage = EditMethod.Stages.GetStage(SeparationMethodStage.TimeProgram, false);

            if (runStage != null)
            {
                ITimeStep lastTimeStepInRunStage = runStage.TimeSteps.LastOrDefault();

                if (lastTimeStepInRunStage != null)
                {
                    return lastTimeStepInRunStage.Time;
                }
            }

            return MethodTime.Maximum;
        }

        public MethodTime GetFractionCollectionEndTime()
        {
            ISymbol collectFractionsSymbol = m_DeviceSymbol.Child(CollectFractions);
            List<ISymbolStep> symbolSteps = null;
            EvaluatePropertySteps(ref symbolSteps, collectFractionsSymbol);

            // The steps act as a two-state switch: the first non-initial "Yes", "By_Peak" or
            // "By_Time" arms it, and the next "No" records its time and disarms it. Steps at the
            // initial time are ignored, repeated on values while armed change nothing, and Initial
            // is returned when collection is never switched off. E.g. Yes at 1, By_Peak at 2, No
            // at 5, Yes at 6, No at 9 gives 9.
            bool collectFraction = false;
            MethodTime fcEndTime = MethodTime.Initial;
            // NOTE: This codes only calculate fraction collection end time based on the values set by the user.
            // Once the Send To Actuators checkbox is checked, and not modified(so no corresponding Yes entry),
            // it is invalid to add checking Initial or Maximum.
            foreach (ISymbolStep bStep in symbolSteps)
            {
                IPropertyStep step = bStep as IPropertyStep;
                if (step != null)
                {
                    MethodTime time = bStep.TimeStep.Time;

                    if (!time.IsInitial)
                    {
                        string stringValue = step.SymbolValue.BindingValue;

                        if (!collectFraction)
                        {
                            if (stringValue == cf_by_peak || stringValue == cf_by_time || stringValue == cf_on)
                            {
                                collectFraction = true;
                                continue;
                            }
                        }

                        if (collectFraction && stringValue == cf_off)
                        {
                            fcEndTime = time;
                            collectFraction = false;
                        }
                    }
                }
            }

            return fcEndTime;
        }
        #region methods to support PropertyStep deletion

        private void SetSymbolPropertyValue(ISymbol symbol, SeparationMethodStage stageType, MethodTime time, string value)
        {
            if (symbol == null)
            {
                return;
            }

            // Creates the time step and the symbol step when missing, then parses the value text
            // in strict mode, which may throw.
            try
            {
                ITimeStep timeStep = EditMethod.Stages.GetStage(stageType, true).TimeSteps.GetOrCreateTimeStep(time);
                ISymbolStep symbolStep = timeStep.SymbolSteps.FirstOrDefault(delegate(ISymbolStep step_)
                {
                    return step_.Symbol == symbol;
                });

                if (symbolStep == null)
                {
                    symbolStep = EditMethod.CreateStep(symbol, EditorComponent);
                    timeStep.SymbolSteps.Add(symbolStep);
                }

                IPropertyStep propertyStep = symbolStep as IPropertyStep;
                if (propertyStep != null)
                {
                    propertyStep.ValueExpression.Parse(value, ExpressionParseOptions.Strict);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a rejected value, is only shown to the user and not
                // rethrown, so the caller carries on as if the value had been set.
                MessageBox.Show(e.Message);
                //Get the error message either the property can not be changed or value out of range

            }
        }

        /// <summary>
        /// Deletes the property step from its corresponding list of symbol steps
        /// </summary>
        private void DeletePropertyStep(ISymbolStep symbolStep, bool deleteAlsoTimeStep)
        {
            // Removing a step that is already removed does nothing.
            if (symbolStep.Removed)
            {
                return; //already removed
            }

            // first: check if this is the only property step in the time step
            // if so delete the time step as well. Note that the initial time step must still be present as the root cause of any error message has vanished!
            if ( deleteAlsoTimeStep && (symbolStep.TimeStep.SymbolSteps.Count == 1))
            {
                IStage stage = symbolStep.TimeStep.Stage;
                if (symbolStep.TimeStep != stage.TimeSteps[0])
                {
                    symbolStep.TimeStep.Remove();
                }
            }

            symbolStep.Remove();
        }


        /// <summary>
        /// Keeps collection from running past the method: when the effective end lies after the
        /// stop time, a CollectFractions "No" step is placed in the PostRun stage at that end.
        /// Returns the effective end time.
        /// </summary>
        public MethodTime CheckPostRunFcProperty()
        {
            //----------------- first delete the Property symbol if necessary -----------------
            MethodTime fcEndTime = GetFractionCollectionEndTime();
            MethodTime runEndTime = GetStopRunTime();   // the stop object of run stage time

            //// using the delay time is sufficient, because delay volume is redundant
            double delayTime = GetFractionCollectionDelayTime();

            double needleTime = GetFractionCollectionNeedleTime();

            // Just as offset time description says:  Value is in minutes.
            MethodTime effectiveFcEndTime = fcEndTime.IsInitial ? MethodTime.Zero : MethodTime.FromSeconds(fcEndTime.Seconds + delayTime + needleTime + SafetyOffsetTime);

            // The effective end adds delay, needle and safety times to the seconds value of the
            // last switch-off, e.g. 120 + 0.5 + 0.2 + 3 gives 123.7 s. With no switch-off found it
            // is Zero.
            if (effectiveFcEndTime > runEndTime) 
            {
                ISymbol collectFractionsSymbol = m_DeviceSymbol.Child(CollectFractions);
                IStage postRunStage = EditMethod.Stages.GetStage(SeparationMethodStage.PostRun, false);
                ISymbolStep collfractionsStep = null;

                if (postRunStage != null)
                {
                    foreach (ITimeStep ts in postRunStage.TimeSteps) 
                    {
                        collfractionsStep = ts.SymbolSteps.FirstOrDefault(delegate(ISymbolStep ps) { return ps.Symbol == collectFractionsSymbol && !ps.Removed; }) ?? collfractionsStep;
                    }
                }
                // With no PostRun CollectFractions step present, a new "No" step is placed at the
                // effective end time.
                if (collfractionsStep == null)
                {
                    if (effectiveFcEndTime > runEndTime) 
                    {
                        // 1. Fraction Collector device stays active for the configured time and this time might exceed this method.
                        // 2. every method run has fraction collection ON at its very end,
                        // 3. the user sets Needle Volume thus adds needle time at the end of method.
                        // to avoid any of these situations, we add a CollectFraction: No property step at 'delay + needle' time AFTER end time.
                        SetSymbolPropertyValue(collectFractionsSymbol, SeparationMethodStage.PostRun, effectiveFcEndTime, FractionCollectionLogic.cf_off);
                    }
                }
                else if (collfractionsStep.TimeStep.Time < effectiveFcEndTime)
                {
                    // An existing PostRun step earlier than the effective end would stop
                    // collection too soon, so it is removed (with its time step if it was the only
                    // entry there) and set again at the effective end. A step at or after the
                    // effective end is kept as is.
                    DeletePropertyStep(collfractionsStep, true);

                    if (effectiveFcEndTime > runEndTime) 
                    {
                        // see above comment ...
                        SetSymbolPropertyValue(collectFractionsSymbol, SeparationMethodStage.PostRun, effectiveFcEndTime, FractionCollectionLogic.cf_off);
                    }
                }
            }

            return effectiveFcEndTime;
        }
        

        /// <summary>
        /// Collects the the IPropertyStep objects of the symbol in the StageList.
        /// </summary>
        /// <param name="symbolSteps">The list to be filled</param>
        /// <param name="symbol">The symbol to search for</param>
        private void EvaluatePropertySteps(ref List<ISymbolStep> symbolSteps, ISymbol symbol)
        {
            // The list is created when null and cleared otherwise, so the result never keeps
            // entries from an earlier call.
            if (symbolSteps == null)
            {
                symbolSteps = new List<ISymbolStep>();
            }
            else
            {
                symbolSteps.Clear();
            }

            // Steps are collected in the order in which stages, time steps and symbol steps
            // enumerate, which is the order the end-time switch logic walks them in. Only steps
            // whose symbol is the given one and a child of the fraction collection device are
            // taken.
            foreach (IStage stage in EditMethod.Stages)
            {
                foreach (ITimeStep ts in stage.TimeSteps)
                {
                    foreach (ISymbolStep step in ts.SymbolSteps)
                    {
                        if ((step.Symbol.Parent == m_DeviceSymbol) && (step.Symbol == symbol))
                        {
                            symbolSteps.Add(step);
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
