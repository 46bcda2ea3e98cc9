/*
 * Checks an instrument method script for this headspace sampler before it runs, and reports errors
 * and warnings through the PreflightMessage event. The constructor reads the pressure unit and
 * missing-vial setting from the configuration under its lock. It also reads the carrier, mode and
 * temperature-control values from the current properties, or sets the six mode values to -1 in a
 * semantic check. OnSetProperty records each accepted set-property event in m_EventList, and
 * OnBroadcast marks when an instrument setup broadcast has been seen. OnPreflightEnd then runs
 * every check against that list, so events and broadcasts must arrive before it for the checks to
 * see them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.Units;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    internal class SemanticAndReadyCheckPreflightHandler : IPreflightHandler
    {
        /// <summary>
        /// Accepted events in arrival order; every check filters this list by property, and value
        /// lookups take the last match, so a later event for a property overrides an earlier one.
        /// </summary>
        private readonly List<SetPropertyEventArgs> m_EventList;
        /// <summary>
        /// Set by OnBroadcast and never cleared in this class; once true, only events for
        /// properties in m_RampProperties are still recorded.
        /// </summary>
        private bool m_AfterInstrumentSetup;
        private readonly ITriPlus300HSAllProperties m_AllProperties;
        /// <summary>
        /// Properties that may still be set after instrument setup; the middle entry is null unless
        /// carrier gas control is Flow, so in that case the nominal flow property is not exempt.
        /// </summary>
        private readonly List<IProperty> m_RampProperties;
        private readonly IRunContext m_RunContext;
        /// <summary>
        /// True when the configuration says a missing vial is skipped; only the MHE injection check
        /// reads it.
        /// </summary>
        private readonly bool m_SkipVialActive;
        /// <summary>
        /// Configured pressure unit, used only to express the pressure ramp-rate limit in the same
        /// unit as the script values.
        /// </summary>
        private readonly Unit m_pressureUnit;
        /// <summary>
        /// Set when any recorded event has a negative retention time; OnPreflightEnd reports it as
        /// one error however many such events there were.
        /// </summary>
        private bool m_NegativeTimeInScript;

        #region public functions

        /// <summary>
        /// In a semantic check the six mode fields are set to -1 instead of read from the
        /// properties. GetIntValueFromProperty also gives -1 for a null or unset property, so the
        /// later mode switches see -1 in both cases.
        /// </summary>
        public SemanticAndReadyCheckPreflightHandler(
            ITriPlus300HSAllProperties allProperties, 
            ParametersProvider<ConfigurationParameters> configuration,
            IRunContext runContext)
        {
            // The configuration values are read only inside this block, while the lock object is
            // held; it is disposed at the closing brace.
            using (var parameters = configuration.Lock)
            {
                switch (parameters.Parameters.PressureUnit)
                {
                    // Psi and any value not listed below both map to PSI.
                    case PressureUnitType.Psi:
                    default:
                        m_pressureUnit = Unit.PSI;
                        break;
                    case PressureUnitType.Bar:
                        m_pressureUnit = Unit.Bar;
                        break;
                    case PressureUnitType.Kpa:
                        m_pressureUnit = Unit.KPascal;
                        break;
                }

                m_SkipVialActive = parameters.Parameters.MissingVial == MissingVialInRun.Skip;
            }

            m_EventList = new List<SetPropertyEventArgs>();
            m_AllProperties = allProperties;
            m_RunContext = runContext;
            // Read before the ramp list is built, because that list depends on it; an unset
            // property counts as None.
            CarrierGasControl = m_AllProperties.CarrierGasControlProperty.Value.HasValue ? m_AllProperties.CarrierGasControlProperty.Value.Value : (int) CarrierGasControlType.None;

            // A null run context takes the else branch, so the modes are then read from the
            // current property values.
            if (runContext != null && runContext.IsSemanticCheck)
            {
                LoopFillMode = -1;
                PressurizationMode = -1;
                InjectionMode = -1;
                TransferLineControl = -1;
                OvenControl = -1;
                ManifoldControl = -1;
            }
            else
            {
                LoopFillMode = GetIntValueFromProperty(allProperties.LoopFillModeProperty);
                PressurizationMode = GetIntValueFromProperty(allProperties.PressurizationModeProperty);
                InjectionMode = GetIntValueFromProperty(allProperties.InjectionModeProperty);
                TransferLineControl = GetIntValueFromProperty(allProperties.TransferLineTemperatureControlProperty);
                OvenControl = GetIntValueFromProperty(allProperties.OvenTemperatureControlProperty);
                ManifoldControl = GetIntValueFromProperty(allProperties.ManifoldTemperatureControlProperty);
            }

            m_RampProperties = new List<IProperty>
                               	{
                                    allProperties.GCNominalTemperatureProperty,
                                    CarrierGasControl == (int) CarrierGasControlType.Flow ? allProperties.CarrierNominalFlowProperty : null,
                                    allProperties.CarrierNominalPressureProperty
                               	};


            // Copied once here; CheckIndependentParameters uses it to decide whether barcode
            // reading must be set.
            Barcode = allProperties.BarcodeActiveInConfiguration;
            m_AfterInstrumentSetup = false;
            m_NegativeTimeInScript = false;
        }

        /// <summary>
        /// The negative-time error is raised before the parameter checks, so it comes first among
        /// the messages.
        /// </summary>
        public void OnPreflightEnd()
        {
            if (m_NegativeTimeInScript)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.TheInstrumentDoesNotSupportNegativeTime);
            }
            CheckAllParametersDefined();
        }

        /// <summary>
        /// After instrument setup, an event for a non-ramp property raises an error and returns
        /// before being recorded. Such an event then counts for no later check, and its retention
        /// time is not tested.
        /// </summary>
        public void OnSetProperty(SetPropertyEventArgs args)
        {
            if (m_AfterInstrumentSetup && !m_RampProperties.Contains(args.Property))
            {
                OnPreflightMessage(
                    AuditLevel.Error,
                    Resources.ItIsForbiddenToChangeParameterInOtherStage);

                return;
            }
            // Ramp properties set after setup are still tested here and recorded, so their ramps
            // take part in the rate checks.
            if (args.RetentionTime.Minutes < 0)
            {
                m_NegativeTimeInScript = true;
            }
            m_EventList.Add(args);
        }


        public void OnDisconnect(double timeInMinutes)
        {
        }

        /// <summary>
        /// Either setup broadcast turns on the post-setup restriction; other broadcasts leave the
        /// flag unchanged.
        /// </summary>
        public void OnBroadcast(Broadcast broadcast)
        {
            if (broadcast == Broadcast.InstrumentSetup
                || broadcast == Broadcast.InstrumentSetupNoDflt)
            {
                m_AfterInstrumentSetup = true;
            }
        }

        public void OnTransferPreflightToRun()
        {
        }

        /// <summary>
        /// Both OnPreflightMessage overloads raise this event and do nothing when it has no
        /// subscriber.
        /// </summary>
        public event EventHandler<PreflightMessageEventArgs> PreflightMessage;

        #endregion

        #region public properties

        public int LoopFillMode { get; set; }

        public int InjectionMode { get; set; }

        public int PressurizationMode { get; set; }

        public int OvenControl { get; set; }

        public int ManifoldControl { get; set; }

        public int TransferLineControl { get; set; }

        public int CarrierGasControl { get; set; }

        public bool Barcode { get; set; }

        /// <summary>
        /// When true, the parameter checks run even if no set-property event was recorded.
        /// </summary>
        public bool SawInjectCmd { get; set; }
        public int? InjectPosition { get; set; }
        public double? InjectVolume { get; set; }
        public bool BlankRunErrorReported { get; set; }


        #endregion

        #region private functions
        /// <summary>
        /// Passes the resource text with no format arguments.
        /// </summary>
        private void OnPreflightMessage(AuditLevel level, string message)
        {
            if (PreflightMessage != null)
            {
                PreflightMessage(this, new PreflightMessageEventArgs(level, message));
            }
        }

        /// <summary>
        /// Passes the format arguments separately so the receiver of the event builds the final
        /// text.
        /// </summary>
        private void OnPreflightMessage(AuditLevel level, string message, params object[] args)
        {
            if (PreflightMessage != null)
            {
                PreflightMessage(this, new PreflightMessageEventArgs(level, message, args));
            }
        }
        
        /// <summary>
        /// Raises an error when the script recorded no event at all for the property; the value of
        /// any event is not looked at.
        /// </summary>
        private void CheckMustExist(IProperty property, string propertyName)
        {
            if (GetAllPreflightEvents(property).Count == 0)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.XXXMustBePresent, propertyName);
            }
        }

        /// <summary>
        /// Missing property gives only a warning here, in contrast to the CheckMustExist overloads,
        /// which raise errors.
        /// </summary>
        private void CheckShouldExist(IProperty property, string propertyName, string dependendPropertyName)
        {
            if (GetAllPreflightEvents(property).Count == 0)
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.XXXShouldBePresentWhenXXX, propertyName, dependendPropertyName);
            }
        }

        /// <summary>
        /// Warns when the property was set although the named dependent property does not call for
        /// it.
        /// </summary>
        private void CheckShouldNotExist(IProperty property, string propertyName, string dependendPropertyName)
        {
            if (GetAllPreflightEvents(property).Count > 0)
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.XXXShouldNotBePresentWhenXXX, propertyName, dependendPropertyName);
            }
        }

        /// <summary>
        /// Same test as CheckShouldExist, but the message also names the value of the dependent
        /// property.
        /// </summary>
        private void CheckShouldExistIfValue(IProperty property, string propertyName, string dependendPropertyName, string dependentPropertyValue)
        {
            if (GetAllPreflightEvents(property).Count == 0)
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.XXXShouldBePresentWhenXXXHasValue, propertyName, dependendPropertyName, dependentPropertyValue);
            }
        }

        /// <summary>
        /// Warns when the property was set although the dependent property has a value that rules
        /// it out.
        /// </summary>
        private void CheckShouldNotExistIfValue(IProperty property, string propertyName, string dependendPropertyName, string dependentPropertyValue)
        {
            if (GetAllPreflightEvents(property).Count > 0)
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.XXXShouldNotBePresentWhenXXXHasValue, propertyName, dependendPropertyName, dependentPropertyValue);
            }
        }

        /// <summary>
        /// Warns when the property was set while its control does not take values from the script.
        /// </summary>
        private void CheckMightNotBehaveAsExpected(IProperty property, string propertyName, string checkedNameProperty)
        {
            if (GetAllPreflightEvents(property).Count > 0)
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.XXXMightNotBehaveAsExpectedWhenXXXIsNotChecked, propertyName, checkedNameProperty);
            }
        }

        /// <summary>
        /// Error when missing, with the mode name added so the message says in which mode the
        /// property is required.
        /// </summary>
        private void CheckMustExist(IProperty property, string propertyName, string modeName)
        {
            if (GetAllPreflightEvents(property).Count == 0)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.XXXMustbePresentInXXX, propertyName, modeName);
            }
        }

        /// <summary>
        /// Error when missing while the named control takes its value from the script.
        /// </summary>
        private void CheckMustExistWhenChecked(IProperty property, string propertyName, string checkedNameProperty)
        {
            if (GetAllPreflightEvents(property).Count == 0)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.XXXMustBePresentWhenXXXIsChecked, propertyName, checkedNameProperty);
            }
        }

        /// <summary>
        /// Only ramp events with a start value, an end value and a duration are looked at, and
        /// ramps whose start and end differ by no more than 1e-6 are ignored. Each non-flat ramp is
        /// checked against maxRate and counts as one step, as it takes one row of the rate table.
        /// </summary>
        private void CheckRampRatesInRange(IProperty property, string propertyName, double maxRate)
        {
            // Counts non-flat ramps that have all three parts, whether or not their rate passed.
            int ramps = 0;
            foreach (var arg in GetAllPreflightEvents(property))
            {
                var rampArgs = arg as SetDoubleRampEventArgs;
                if (rampArgs != null)
                {
                    if (rampArgs.StartValue.HasValue && rampArgs.EndValue.HasValue && rampArgs.Duration != null)
                    {
                        if (Math.Abs(rampArgs.StartValue.Value - rampArgs.EndValue.Value) > 1e-6)
                        {
                            // A ramp of zero or negative duration skips the rate test, which also
                            // keeps the division below from being by zero, but it still counts as
                            // a step.
                            if (rampArgs.Duration.Minutes > 0)
                            {
                                // Rate is the absolute change per minute; for example, a
                                // temperature ramp from 50 to 190 over 1 minute gives 140, which
                                // is not above the 140 limit, while 50 to 191 gives 141 and raises
                                // an error naming the ramp's retention time.
                                if ((Math.Abs(rampArgs.StartValue.Value - rampArgs.EndValue.Value) / rampArgs.Duration.Minutes) > maxRate)
                                {
                                    OnPreflightMessage(AuditLevel.Error, Resources.XXXRampRateExceededAtXXX, propertyName, rampArgs.RetentionTime.Minutes);
                                }
                            }
                            ramps++;
                        }
                    }
                }
            }

            // Up to 25 counted ramps pass; a 26th raises one error for the property, however many
            // more follow.
            if (ramps > 25)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.XXXMaxRampStepsExceeded, propertyName);
            }
        }

        private void CheckAllParametersDefined()
        {
            // With no recorded events and no inject command, no check runs at all, including the
            // temperature checks below.
            if ((m_EventList == null || m_EventList.Count == 0) && !SawInjectCmd)
            {
                return;
            }

            // During a power failure or emergency the mode, cycle-time and carrier checks are
            // skipped; a null run context still gets them.
            if (m_RunContext == null || (!m_RunContext.IsPowerFailure && !m_RunContext.IsEmergency))
            {
                CheckLoopFillModeParameters(LoopFillMode);
                CheckInjectionModeParameters(InjectionMode);
                CheckPressurizationModeParameters(PressurizationMode);
                CheckIndependentParameters();        
                CheckGcCycleTime();
                CheckInjectionDuration();
                CheckCarrierControlParameters();
            }
            // The temperature checks run in every case that gets past the early return, including
            // power failure and emergency.
            CheckTemperatureParameters(OvenControl, m_AllProperties.OvenTemperatureNominalProperty, Resources.OvenTemperatureNominal, Resources.OvenControl);
            CheckTemperatureParameters(ManifoldControl, m_AllProperties.ManifoldTemperatureNominalProperty, Resources.ManifoldTemperatureNominal, Resources.ManifoldControl);
            CheckTemperatureParameters(TransferLineControl, m_AllProperties.TransferLineTemperatureNominalProperty, Resources.TransferLineTemperatureNominal, Resources.TransferLineControl);
        }

        /// <summary>
        /// These parameters are required whatever the modes are; each missing one gives its own
        /// error.
        /// </summary>
        private void CheckIndependentParameters()
        {
            CheckMustExist(m_AllProperties.VialEquilibrationTimeProperty, Resources.VialEquilibrationTime);
            CheckMustExist(m_AllProperties.ShakingProperty, Resources.Shaking);
            CheckMustExist(m_AllProperties.GCNotReadyActionProperty, Resources.GCNotReady);
            CheckMustExist(m_AllProperties.PurgeTimeProperty, Resources.PurgeTime);
            CheckMustExist(m_AllProperties.PurgeFlowProperty, Resources.PurgeFlow);
            CheckMustExist(m_AllProperties.GCCycleTimeProperty, Resources.GCCycleTime);
            CheckMustExist(m_AllProperties.VialSizeProperty, Resources.VialSize);
            CheckMustExist(m_AllProperties.PressurizationModeProperty, Resources.PressurizationMode);
            CheckMustExist(m_AllProperties.InjectionModeProperty, Resources.InjectionMode);
            CheckMustExist(m_AllProperties.LoopFillModeProperty, Resources.LoopFillMode);

            // Barcode reading is required only when barcode is active in the configuration. The
            // read-error action is then required only if the property's current value, not a
            // script event, is Mount_and_read.
            if (Barcode)
            {
                CheckMustExist(m_AllProperties.BarcodeReadingProperty, Resources.BarcodeReading);
                if (m_AllProperties.BarcodeReadingProperty.Value.HasValue)
                {
                    if (m_AllProperties.BarcodeReadingProperty.Value.Value == (int) BarcodeReadingType.Mount_and_read)
                    {
                        CheckMustExist(m_AllProperties.BarcodeReadErrorActionProperty, Resources.BarcodeReadErrorAction);
                    }
                }
            }

            // For the manifold a missing wait setting gives only a warning, while the
            // transfer-line one below gives an error.
            if (ManifoldControl == (int) MachinePartTemperatureControl.ByFlowListParameters)
            {
                CheckShouldExist(m_AllProperties.WaitForManifoldTempReadyProperty, Resources.WaitForManifoldTempReady, Resources.ManifoldControl);
            }

            if (TransferLineControl == (int) MachinePartTemperatureControl.ByFlowListParameters)
            {
                CheckMustExist(m_AllProperties.WaitForTransferLineTempReadyProperty, Resources.WaitForTransferLineTempReady);
            }
        }

        /// <summary>
        /// Carrier gas control comes from the value read at construction. The other three values
        /// come from the last script event, or from the current property in a ready or pre-exec
        /// check, and are otherwise null.
        /// </summary>
        private void CheckCarrierControlParameters()
        {
            var carrierGasControl = (CarrierGasControlType) CarrierGasControl;
            var carrierCtrl = GetIntValueFromPreflight(m_AllProperties.CarrierCtrlProperty);
            var columnFlowMode = GetIntValueFromPreflight(m_AllProperties.CarrierColumnTypeProperty);
            var flowMode = GetIntValueFromPreflight(m_AllProperties.FlowModeProperty);


            // A null carrier control, or one set to None, takes the else branch, where any flow or
            // pressure setting only draws a warning.
            if (carrierCtrl.HasValue && carrierCtrl.Value != (int) CarrierCtrlType.None)
            {
                if (carrierGasControl == CarrierGasControlType.Pressure)
                {
                    CheckShouldExist(m_AllProperties.InjectionFlowProperty, "InjectionFlow", "CarrierCtrl");
                    CheckShouldExist(m_AllProperties.InjectionTimeProperty, "InjectionTime", "CarrierCtrl");
                }

                // Pressure events are counted from both the GC pressure and the nominal pressure
                // property; nominal flow counts as a flow event only when carrier gas control is
                // Flow.
                int numPressureEvnetsFound = GetAllPreflightEvents(m_AllProperties.GCPressureProperty).Count + GetAllPreflightEvents(m_AllProperties.CarrierNominalPressureProperty).Count;
                int numFlowEventsFound = GetAllPreflightEvents(m_AllProperties.GCFlowProperty).Count;

                if (carrierGasControl == CarrierGasControlType.Flow)
                {
                    numFlowEventsFound += GetAllPreflightEvents(m_AllProperties.CarrierNominalFlowProperty).Count;
                }

                // Flow events need FlowMode set to Carrier, and a null FlowMode fails too.
                if (numFlowEventsFound > 0)
                {
                    if (flowMode == null || flowMode.Value != (int)FlowModeType.Carrier)
                    {
                        OnPreflightMessage(AuditLevel.Error, Resources.IncorrectFlowMode);
                    }
                }

                // Pressure events need FlowMode ColumnOutlet, so a script with both kinds of event
                // always fails one of these two tests. For example, one GCFlow and one GCPressure
                // event with FlowMode Carrier raise IncorrectFlowMode once and
                // CombinedPressureFlowNotAllowed once.
                if (numPressureEvnetsFound > 0)
                {
                    if (flowMode == null || flowMode.Value != (int)FlowModeType.ColumnOutlet)
                    {
                        OnPreflightMessage(AuditLevel.Error, Resources.IncorrectFlowMode);
                    }
                }

                // A null column type skips this test; any value other than Capillary fails it when
                // pressure is set.
                if (numPressureEvnetsFound > 0 && columnFlowMode != null && columnFlowMode != (int)ColumnType.Capillary)
                {
                    OnPreflightMessage(AuditLevel.Error, Resources.IncorrectColumnFlowMode);
                }

                if (numFlowEventsFound > 0 && numPressureEvnetsFound > 0)
                {
                    OnPreflightMessage(AuditLevel.Error, Resources.CombinedPressureFlowNotAllowed);
                }
            }
            else
            {
                CheckShouldNotExist(m_AllProperties.InjectionFlowProperty, "InjectionFlow", "CarrierCtrl");
                CheckShouldNotExist(m_AllProperties.InjectionTimeProperty, "InjectionTime", "CarrierCtrl");
                CheckShouldNotExist(m_AllProperties.GCFlowProperty, "GCFlow", "CarrierCtrl");
                CheckShouldNotExist(m_AllProperties.CarrierNominalFlowProperty, "Flow", "CarrierCtrl");
                CheckShouldNotExist(m_AllProperties.GCPressureProperty, "GCPressure", "CarrierCtrl");
                CheckShouldNotExist(m_AllProperties.CarrierNominalPressureProperty, "Pressure", "CarrierCtrl");
            }

            // Any column type other than Capillary is handled as packed, and the messages name
            // Packed.
            if (columnFlowMode != null)
            {
                if (columnFlowMode.Value == (int) ColumnType.Capillary)
                {
                    CheckShouldExistIfValue(m_AllProperties.ColumnDiameterProperty, "ColumnDiameter", "ColumnType", ColumnType.Capillary.ToString());
                    CheckShouldExistIfValue(m_AllProperties.ColumnLengthProperty, "ColumnLength", "ColumnType", ColumnType.Capillary.ToString());
                    CheckShouldExistIfValue(m_AllProperties.CarrierColumnOutputProperty, "ColumnOutput", "ColumnType", ColumnType.Capillary.ToString());
                    CheckShouldExistIfValue(m_AllProperties.FilmThicknessProperty, "FilmThickness", "ColumnType", ColumnType.Capillary.ToString());
                    CheckShouldNotExistIfValue(m_AllProperties.MaxPressureProperty, "MaxPressure", "ColumnType", ColumnType.Capillary.ToString());
                }
                else
                {
                    CheckShouldNotExistIfValue(m_AllProperties.ColumnDiameterProperty, "ColumnDiameter", "ColumnType", ColumnType.Packed.ToString());
                    CheckShouldNotExistIfValue(m_AllProperties.ColumnLengthProperty, "ColumnLength", "ColumnType", ColumnType.Packed.ToString());
                    CheckShouldNotExistIfValue(m_AllProperties.CarrierColumnOutputProperty, "ColumnOutput", "ColumnType", ColumnType.Packed.ToString());
                    CheckShouldNotExistIfValue(m_AllProperties.FilmThicknessProperty, "FilmThickness", "ColumnType", ColumnType.Packed.ToString());
                    CheckShouldExistIfValue(m_AllProperties.MaxPressureProperty, "MaxPressure", "ColumnType", ColumnType.Packed.ToString());
                }
            }
            else
            {
                // Without a column type, every column parameter that was set draws a warning.
                CheckShouldNotExist(m_AllProperties.ColumnDiameterProperty, "ColumnDiameter", "ColumnType");
                CheckShouldNotExist(m_AllProperties.ColumnLengthProperty, "ColumnLength", "ColumnType");
                CheckShouldNotExist(m_AllProperties.CarrierColumnOutputProperty, "ColumnOutput", "ColumnType");
                CheckShouldNotExist(m_AllProperties.FilmThicknessProperty, "FilmThickness", "ColumnType");
                CheckShouldNotExist(m_AllProperties.MaxPressureProperty, "MaxPressure", "ColumnType");
            }

            // The pressure ramp limit is 1 converted from Unit.PSI into the configured unit, per
            // minute.
            CheckRampRatesInRange(m_AllProperties.CarrierNominalPressureProperty, "Pressure", PressureConversion.ConvertTo(1,Unit.PSI, m_pressureUnit));
            // Flow and temperature limits are fixed numbers per minute in whatever units the ramp
            // events carry.
            CheckRampRatesInRange(m_AllProperties.CarrierNominalFlowProperty, "Flow", 100);
            CheckRampRatesInRange(m_AllProperties.GCNominalTemperatureProperty, "Temperature", 140);
        }

        /// <summary>
        /// ByFlowListParameters makes the nominal temperature required, an error when missing.
        /// FollowInstrumentTemperatureController warns when it was set anyway, and any other value,
        /// including -1, checks nothing.
        /// </summary>
        private void CheckTemperatureParameters(int control, IProperty property, string propertyName, string controlName)
        {
            if (control == (int)MachinePartTemperatureControl.ByFlowListParameters)
            {
                CheckMustExistWhenChecked(property, propertyName, controlName);
                return;
            }
            if (control == (int)MachinePartTemperatureControl.FollowInstrumentTemperatureController)
            {
                CheckMightNotBehaveAsExpected(property, propertyName, controlName);
            }
        }

        /// <summary>
        /// Compares by reference, because == on an interface type is reference equality; returns a
        /// new list in arrival order, empty when nothing matches.
        /// </summary>
        private List<SetPropertyEventArgs> GetAllPreflightEvents(IProperty property)
        {

            return m_EventList.FindAll(args => args.Property == property);
        }

        /// <summary>
        /// -1 or any value not listed falls into the default branch, so no loop-fill parameters are
        /// checked.
        /// </summary>
        private void CheckLoopFillModeParameters(int loopFillMode)
        {
            switch ((LoopFillModeType) loopFillMode)
            {
                case LoopFillModeType.Standard:
                    CheckLoopFillModeStandardParameters();
          	        break;
                case LoopFillModeType.Pressure:
                    CheckLoopFillModePressureParameters();
                    break;
                case LoopFillModeType.Custom:
                    CheckLoopFillModeCustomParameters();
                    break;
                default:
                    //Unknown value (maybe empty) - can't check further
          	        break;
            }
        }

        /// <summary>
        /// Loop pressure may equal aux pressure but not exceed it. For example, loop 20 with aux 15
        /// raises an error, while 15 with 15 passes, and if either value is unknown the comparison
        /// is skipped.
        /// </summary>
        private void CheckLoopFillModeCustomParameters()
        {
            CheckMustExist(m_AllProperties.LoopPressureProperty, Resources.LoopPressure, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Custom));
            CheckMustExist(m_AllProperties.LoopRateProperty, Resources.LoopRate, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Custom));
            CheckMustExist(m_AllProperties.LoopEquilibrationTimeProperty, Resources.LoopEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Custom));

            var loopPressure = GetDoubleValueFromPreflight(m_AllProperties.LoopPressureProperty);
            var auxPressure = GetDoubleValueFromPreflight(m_AllProperties.AuxPressureProperty);

            if (loopPressure.HasValue && auxPressure.HasValue && loopPressure > auxPressure)
            {
                OnPreflightMessage(AuditLevel.Error, Resources.LoopPressureMustBeSmallerOrEqualThanAuxPressure);
            }
        }

        /// <summary>
        /// Pressure loop fill needs loop pressure and equilibration time, but no loop rate.
        /// </summary>
        private void CheckLoopFillModePressureParameters()
        {
            CheckMustExist(m_AllProperties.LoopPressureProperty, Resources.LoopPressure, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Pressure));
            CheckMustExist(m_AllProperties.LoopEquilibrationTimeProperty, Resources.LoopEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Pressure));
        }

        /// <summary>
        /// Standard loop fill uses a fill time instead of a loop pressure.
        /// </summary>
        private void CheckLoopFillModeStandardParameters()
        {
            CheckMustExist(m_AllProperties.LoopFillTimeProperty, Resources.LoopFillTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Standard));
            CheckMustExist(m_AllProperties.LoopEquilibrationTimeProperty, Resources.LoopEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXLoopFillMode, Resources.Standard));
        }

        /// <summary>
        /// -1 or any unlisted value checks nothing further for injection.
        /// </summary>
        private void CheckInjectionModeParameters(int injectionMode)
        {
            switch ((InjectionModeType) injectionMode)
            {
                case InjectionModeType.Standard:
                    CheckInjectionModeStandardParameters();
                    break;
                case InjectionModeType.MHE:
                    CheckInjectionModeMheParameters();
                    break;
                case InjectionModeType.MHI:
                    CheckInjectionModeMhiParameters();
                    break;
                default:
                    //Unknown value (maybe empty) - can't check further
                    break;
            }
        }

        /// <summary>
        /// MHI needs the injection count but not vial venting.
        /// </summary>
        private void CheckInjectionModeMhiParameters()
        {
            CheckMustExist(m_AllProperties.InjectTimeProperty, Resources.InjectTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.MHI));
            CheckMustExist(m_AllProperties.InjectionNumberProperty, Resources.InjectionNumber, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.MHI));
        }

        /// <summary>
        /// MHE adds the puncture setting, and rejects a skip-vial configuration only in a ready or
        /// pre-exec check, not in a semantic check.
        /// </summary>
        private void CheckInjectionModeMheParameters()
        {
            CheckMustExist(m_AllProperties.InjectTimeProperty, Resources.InjectTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.MHE));
            CheckMustExist(m_AllProperties.VialVentingProperty, Resources.VialVenting, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.MHE));
            CheckMustExist(m_AllProperties.PunctureProperty, Resources.Puncture, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.MHE));
            if (m_RunContext != null)
            {
                if (m_RunContext.IsReadyCheck || m_RunContext.IsPreExecCheck)
                {
                    if (m_SkipVialActive)
                    {
                        OnPreflightMessage(AuditLevel.Error, Resources.SkipVialNotSupportForMHE);
                    }
                }
            }
        }

        /// <summary>
        /// Standard injection needs only the inject time and vial venting.
        /// </summary>
        private void CheckInjectionModeStandardParameters()
        {
            CheckMustExist(m_AllProperties.InjectTimeProperty, Resources.InjectTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.Standard));
            CheckMustExist(m_AllProperties.VialVentingProperty, Resources.VialVenting, String.Format(CultureInfo.CurrentCulture, Resources.XXXInjectionMode, Resources.Standard));
        }

        /// <summary>
        /// -1 or any unlisted value checks nothing further for pressurization.
        /// </summary>
        private void CheckPressurizationModeParameters(int perssurizationMode)
        {
            switch ((PressurizationModeType) perssurizationMode)
            {
                case PressurizationModeType.Standard:
                    CheckPressurizationModeStandardParameters();
                    break;
                case PressurizationModeType.Flow:
                    CheckPressurizationModeFlowParameters();
                    break;
                case PressurizationModeType.Pressure:
                    CheckPressurizationModePressureParameters();
                    break;
                case PressurizationModeType.Volume:
                    CheckPressurizationModeVolumeParameters();
                    break;
                default:
                    //Unknown value (maybe empty) - can't check further
                    break;
            }
        }

        /// <summary>
        /// Volume mode uses aux volume where the other modes use aux pressure.
        /// </summary>
        private void CheckPressurizationModeVolumeParameters()
        {
            CheckMustExist(m_AllProperties.AuxVolumeProperty, Resources.AuxVolume, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Volume));
            CheckMustExist(m_AllProperties.AuxTimeProperty, Resources.AuxTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Volume));
            CheckMustExist(m_AllProperties.PressureEquilibrationTimeProperty, Resources.PressureEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Volume));
        }

        /// <summary>
        /// Standard mode needs aux pressure, aux time and the pressure equilibration time.
        /// </summary>
        private void CheckPressurizationModeStandardParameters()
        {
            CheckMustExist(m_AllProperties.AuxPressureProperty, Resources.AuxPressure, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Standard));
            CheckMustExist(m_AllProperties.AuxTimeProperty, Resources.AuxTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Standard));
            CheckMustExist(m_AllProperties.PressureEquilibrationTimeProperty, Resources.PressureEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Standard));
        }

        /// <summary>
        /// Flow mode replaces aux time with aux flow.
        /// </summary>
        private void CheckPressurizationModeFlowParameters()
        {
            CheckMustExist(m_AllProperties.AuxPressureProperty, Resources.AuxPressure, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Flow));
            CheckMustExist(m_AllProperties.AuxFlowProperty, Resources.AuxFlow, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Flow));
            CheckMustExist(m_AllProperties.PressureEquilibrationTimeProperty, Resources.PressureEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Flow));
        }

        /// <summary>
        /// Pressure mode needs only aux pressure and the equilibration time.
        /// </summary>
        private void CheckPressurizationModePressureParameters()
        {
            CheckMustExist(m_AllProperties.AuxPressureProperty, Resources.AuxPressure,String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Pressure));
            CheckMustExist(m_AllProperties.PressureEquilibrationTimeProperty, Resources.PressureEquilibrationTime, String.Format(CultureInfo.CurrentCulture, Resources.XXXPressurizationMode, Resources.Pressure));
        }

        /// <summary>
        /// Reads the property's current value, not a script event; a null property or unset value
        /// gives -1.
        /// </summary>
        private int GetIntValueFromProperty(IIntProperty intProperty)
        {
            if (intProperty == null || !intProperty.Value.HasValue)
            {
                return -1;
            }
            return intProperty.Value.Value;
        }

        /// <summary>
        /// Returns the value of the last recorded event for the property; for example, events
        /// setting 10 then 12 give 12. If there is none, it falls back to the property's current
        /// value, but only in a ready or pre-exec check, and otherwise returns null.
        /// </summary>
        private double? GetDoubleValueFromPreflight(IProperty property)
        {
            // ReSharper disable once UseNullPropagation
            if (property != null)
            {
                var values = GetAllPreflightEvents(property);
                if (values.Count > 0)
                {
                    // Only the last event is looked at; if it is not a plain double set, earlier
                    // events are ignored and the fallback below is used.
                    var args = values[values.Count - 1] as SetDoublePropertyEventArgs;
                    if (args != null)
                    {
                        return args.NewValue;
                    }
                }
// ReSharper disable once PossibleUnintendedReferenceComparison
				if(m_RunContext != null)
                {
// ReSharper disable once PossibleUnintendedReferenceComparison
					if(m_RunContext.IsReadyCheck || m_RunContext.IsPreExecCheck)
                    {
 				        // A property that is not a double property gives null rather than a value
 				        // of another type.
 				        var doubleProperty = property as IDoubleProperty;
                        if (doubleProperty == null)
                        {
                            return null;
                        }
                        return doubleProperty.Value;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Integer counterpart of GetDoubleValueFromPreflight, with the same last-event rule and
        /// the same ready or pre-exec fallback.
        /// </summary>
        private int? GetIntValueFromPreflight(IProperty property)
        {
            // ReSharper disable once UseNullPropagation
            if (property != null)
            {
                var values = GetAllPreflightEvents(property);
                if (values.Count > 0)
                {
                    // If the last event for the property is not an integer set, earlier integer
                    // events are ignored.
                    var args = values[values.Count-1] as SetIntPropertyEventArgs;
                    if (args != null)
                    {
                        return args.NewValue;
                    }
                }
// ReSharper disable once PossibleUnintendedReferenceComparison
				if(m_RunContext != null)
                {
// ReSharper disable once PossibleUnintendedReferenceComparison
					if(m_RunContext.IsReadyCheck || m_RunContext.IsPreExecCheck)
                    {
 				        // A property that is not an integer property gives null.
 				        var intProperty = property as IIntProperty;
                        if (intProperty == null)
                        {
                            return null;
                        }
                        return intProperty.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Warns when the GC cycle time is shorter than the program time; for example, 10 against a
        /// 12-minute program gives -2 and warns, while equal values pass.
        /// </summary>
        private void CheckGcCycleTime()
        {
            var gcCycleTime = GetDoubleValueFromPreflight(m_AllProperties.GCCycleTimeProperty);
            if (gcCycleTime.HasValue && m_RunContext != null && ((gcCycleTime.Value - m_RunContext.ProgramTime.Minutes) < 0))
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.GCCycleTimeSmallerPgmRunTime);
            }
        }

        /// <summary>
        /// Warns when the inject time is longer than the program time; for example, 3 against a
        /// 2.5-minute program warns. Unknown values or a null run context skip the test.
        /// </summary>
        private void CheckInjectionDuration()
        {
            var runTime = GetDoubleValueFromPreflight(m_AllProperties.InjectTimeProperty);
            if (runTime.HasValue && m_RunContext != null && ((runTime.Value - m_RunContext.ProgramTime.Minutes) > 0))
            {
                OnPreflightMessage(AuditLevel.Warning, Resources.InjectDurationGreaterPgmRuntime);
            }
        }
        #endregion
    }
}
