/*
 * Tracks how much eluent is left in one solvent bottle of a pump flow unit, shows the level,
 * limits, remaining run time and the estimated use for a sequence as device symbols, and raises
 * audit messages when the level falls below its limits. Firmware status packages reach
 * OnStatusChange, which caches consumption counters, flow and gradient share per flow unit and
 * then calls the abstract UpdateValues. In standalone mode the level and limits come from firmware
 * counters and user input. When an SLM channel mapping names this solvent, SlmConnection events
 * supply the level and limits instead. The constructor builds the firmware tokens, and Init must
 * run before Connect because it creates every symbol that later calls use.
 */
using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Pump.Helper_Classes;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Utils;


namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Handles the eluent consumption for the 4000 based pumps.
    /// </summary>
    internal abstract class Pump4000_ModuleEluentConsumptionBase : IVanquish_Module,
                                                                                    IEluentConsumptionModule
    {
        #region Constants

        /// <summary>
        /// Named "Unknown" value of the remaining-time symbol; it is written whenever flow or level
        /// is missing, and PublishWarningCurrentLevelBelowLimit checks for it to pick the message
        /// without a time.
        /// </summary>
        protected const double CUnknown = 1000;

        /// <summary>
        /// Level written into the eluent value symbol at creation, and the value behind its "Empty"
        /// named value.
        /// </summary>
        protected const double CEmpty = 0;

        protected const double CElapsed = 0;

        /// <summary>
        /// Value behind the "Disable" named value of the lower limit; ErrorLimitInLiter at or below
        /// 0 turns the error checks off.
        /// </summary>
        protected const double CDisabled = 0.0;

        /// <summary>
        /// Factor between liters (symbols, limits) and milliliters (firmware counters, queue
        /// estimates).
        /// </summary>
        protected const double CMilliLitersPerLiter = 1000.0;

        #endregion
 
        #region Protected Fields

        // see set...Tokens()
        protected IVanquishPump_DriverInfo m_Driver;
        /// <summary>
        /// Same object as m_Driver but kept uncast, so the DDK property works even if the cast to
        /// IVanquishPump_DriverInfo fails.
        /// </summary>
        protected IDriverInfo m_DriverInfo;
        protected IVanquish_CommunicationLink m_CommLink;

        protected IDevice m_DDKDevice;

        /// <summary>
        /// Index of this module's entry in m_flowHandlerModule and in every per-flow-unit array
        /// below; read only through ThisFlowUnitIndex.
        /// </summary>
        protected int m_flowUnitIndex;
        /// <summary>
        /// One entry per flow unit; its length sets the size of all per-flow-unit arrays built in
        /// the constructor, and null entries get no firmware tokens.
        /// </summary>
        protected IVanquishPump_FlowHandlerModule[] m_flowHandlerModule;
        /// <summary>
        /// Firmware symbol names built by SetFirmwareTokens, one per flow unit; OnStatusChange
        /// matches incoming packages against them.
        /// </summary>
        protected string[] m_internalWellnessPolicyName;
        protected string[] m_totalConsumptionName;
        protected string[] m_resetCommand;
        protected string[] m_internalFlowStr;
        protected string[] m_solventString;
        /// <summary>
        /// Consumption values in liters, taken from the milliliter firmware counters; null until
        /// the first matching status package arrives.
        /// </summary>
        protected double?[] m_lastResetTotalConsumptionInLiter;
        protected double?[] m_currentTotalConsumptionInLiter;
        /// <summary>
        /// Flow from the firmware, scaled by one millionth; with m_relativeEluent it gives this
        /// solvent's share of the flow for the remaining-time estimate.
        /// </summary>
        protected double?[] m_currentFlow;
        /// <summary>
        /// This eluent's share of the gradient as a fraction from 0 to 1, computed by
        /// GetRelativeEluent.
        /// </summary>
        protected double?[] m_relativeEluent;
        /// <summary>
        /// Must be assigned before Init, because every symbol name and the SLM pump channel
        /// identifier are built from it.
        /// </summary>
        protected string m_SolventName;
        protected int m_eluentIndex;
        /// <summary>
        /// Amount in milliliters that the queue needs; the Publish methods stay silent while it is
        /// null or not above 0.000001.
        /// </summary>
        protected double? m_solventNeeded;
        /// <summary>
        /// Properties that OnStatusChange hands every package to before it checks its own symbols.
        /// </summary>
        protected Queue<IVanquish_Property> m_parameterQueue;
        protected IStruct m_SolventValueLimits;

        protected IDoubleProperty m_prop_EluentValue;
        protected Vanquish_PropertyDouble m_prop_Warning;
        protected Vanquish_PropertyDouble m_prop_Limit;

        protected IDoubleProperty m_prop_RemainTime;

        /// <summary>
        /// Estimate in milliliters from the queue ready check; it is copied into
        /// m_estimatedSolventUseAtOrigin when a sequence starts or changes.
        /// </summary>
        protected double? m_estimatedSolventUseCalculatedByQueueReadyCheck;
        protected double? m_estimatedSolventUseAtOrigin;
        /// <summary>
        /// Total consumption counter in milliliters taken at the same moment as
        /// m_estimatedSolventUseAtOrigin, so the amount used since then can be subtracted.
        /// </summary>
        protected double? m_consumptionAtOrigin;
        protected IDoubleProperty m_prop_EstimatedUseInSequence;

        protected bool m_connected;
        /// <summary>
        /// Latches that stop repeated warning and error audit messages; Connect, a new level set by
        /// the user and limit changes clear them again.
        /// </summary>
        protected bool m_suppressWarning;
        protected bool m_suppressError;

        protected SlmConnection m_SlmConnection;
        protected IStringProperty m_prop_SlmSource;

        private enum Limits
        {
            Disable = 0
        }

        #endregion

        /// <summary>
        /// Gets the ready for queue warning limit in Liter, which can be set for SLM mode or standalone.
        /// </summary>
        public double WarningLimitInLiter
        {
            get
            {
                if (SlmModeActive)
                {                
                    return m_WarningLimitInLiter;
                }
                else
                {
                    double error = ErrorLimitInLiter;
                    double warning = m_prop_Warning.Property.Value.HasValue
                                        ? m_prop_Warning.Property.Value.Value
                                        : 0;
                    // The warning property holds a percentage above the error limit. Example:
                    // error limit 2 L and warning 10 give 2 + 2 * 10 / 100 = 2.2 L; with warning 0
                    // the result equals the error limit, and no level warning is then raised.
                    return error + (error * warning / 100.0);
                }
            }

            // In standalone mode the value is derived from the properties, so assignments are
            // ignored there.
            set
            {
                if (SlmModeActive)
                {
                    m_WarningLimitInLiter = value;
                }
            }
        }

        /// <summary>
        /// Gets the error limit in Liter, which can be set for SLM mode or standalone.
        /// </summary>
        protected double ErrorLimitInLiter
        {
            // Any value at or below 0 means no error limit; PublishErrorCurrentLevelBelowLimit and
            // NotifyDiagnosticsAboutSolventInformation depend on this.
            get
            {
                if (SlmModeActive)
                {
                    return m_ErrorLimitInLiter;
                }
                else if (m_prop_Limit != null && m_prop_Limit.Property.Value.HasValue)
                {
                    return m_prop_Limit.Property.Value.Value;
                }
                else
                {
                    return 0;
                }
            }

            // Stored only in SLM mode; in standalone mode the limit comes from m_prop_Limit.
            set
            {
                if (SlmModeActive)
                {
                    m_ErrorLimitInLiter = value;
                }
            }
        }

        /// <summary>
        /// Eluent index from which on the channel counts as waste; lower indices get solvent help
        /// texts and the estimated-use symbol.
        /// </summary>
        protected abstract int WasteIndex { get; }

        // Standard constructor
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="flowHandlerModule">flow handler module object: normaly one, only for monolith variant two in one instance</param>
        /// <param name="eluentIndex">always zero for none monolith variant</param>
        /// <param name="slmConnection">as given by the creator, which solvents are under SLM control</param>
        protected Pump4000_ModuleEluentConsumptionBase(IVanquishPump_FlowHandlerModule[] flowHandlerModule, int eluentIndex, SlmConnection slmConnection)
        {
            // Every per-flow-unit array is sized from this array's length, so it must not be null.
            m_flowHandlerModule = flowHandlerModule;
            m_eluentIndex = eluentIndex;

            m_SlmConnection = slmConnection;
            m_Driver = null;
            m_parameterQueue = new Queue<IVanquish_Property>();
            m_connected = false;

            m_internalFlowStr = new string[m_flowHandlerModule.Length];
            m_internalWellnessPolicyName = new string[m_flowHandlerModule.Length];
            m_totalConsumptionName = new string[m_flowHandlerModule.Length];
            m_resetCommand = new string[m_flowHandlerModule.Length];
            m_solventString = new string[m_flowHandlerModule.Length];
            m_lastResetTotalConsumptionInLiter = new double?[m_flowHandlerModule.Length];
            m_currentTotalConsumptionInLiter = new double?[m_flowHandlerModule.Length];
            m_currentFlow = new double?[m_flowHandlerModule.Length];
            m_relativeEluent = new double?[m_flowHandlerModule.Length];

            // Tokens are built here, before Init, because Init already reads
            // m_internalWellnessPolicyName for the symbol bindings.
            SetFirmwareTokens();
        }

        #region IVanquish_Module implementation

        // IVanquish_Module
        /// <summary>
        /// Create the module's additional symbols and initialize
        /// them with the values from the configuration parser
        /// </summary>
        public void Init(IDriverInfo driverInfo, 
                         IVanquish_CommunicationLink commLink, 
                         IDevice owner)
        {
            // CreateSLMSourcePropertySubscribeToSlmEvents later reads m_Driver.DDK, so Init relies
            // on this cast producing a non-null value.
            m_Driver = driverInfo as IVanquishPump_DriverInfo;
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;
            m_DDKDevice = owner;

            // liter as default
            ITypeDouble literTypeLevel = DDK.CreateDouble(0, 100, 3);
            // Levels are in liters with 0 to 100 and three digits; the lower-limit type is copied
            // from this one.
            literTypeLevel.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Liter);
            literTypeLevel.AddNamedValue("Empty", CEmpty);

            // Must come first: it creates m_SolventValueLimits and m_prop_EluentValue, which
            // CreateEluentLimitProperty and later handlers use.
            CreateSolventValueLimitsProperty(m_SolventName, literTypeLevel);

            CreateEluentWarningProperty(m_SolventName, m_internalWellnessPolicyName[ThisFlowUnitIndex]);

            CreateEluentLimitProperty(m_internalWellnessPolicyName[ThisFlowUnitIndex], literTypeLevel);

            CreateRemainTimeProperty(m_SolventName, WasteIndex);
           
            // Creates m_prop_SlmSource; until it exists SlmModeActive is false, so all earlier
            // properties start in standalone mode.
            CreateSLMSourcePropertySubscribeToSlmEvents();

            CreateEstimatedUseInSequenceProperty(m_SolventName, WasteIndex);

            SubscribeToDDKDeviceEvents();

            // The derived class handles the batch pre-flight consumption updates from this flow
            // unit.
            m_flowHandlerModule[ThisFlowUnitIndex].MyEluentConsumptionHandler.OnBatchPreflightEluentConsumptionUpdate += MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate;

            if (m_SlmConnection != null)
            {
                m_SlmConnection.BottleUnconfirmedChanged += M_SlmConnection_BottleUnconfirmedChanged;
            }
        }

        // IVanquish_Module
        /// <summary>
        /// Connect to the module
        /// </summary>
        public bool Connect()
        {     
            // Setting the flag first lets the ValueUpdated handlers and OnStatusChange call
            // UpdateValues from now on.
            m_connected = true;

            // Both latches are cleared so a level still below a limit is reported again after a
            // reconnect.
            m_suppressWarning = false;

            m_suppressError = false;

            UpdateValues();

            NotifyDiagnosticsAboutSolventInformation();

            return true;
        }

        // IVanquish_Module
        /// <summary>
        /// Disconnect from the module
        /// </summary>
        public bool Disconnect()
        {
            m_connected = false;
            return true;
        }

        // IVanquish_Module
        /// <summary>
        /// Is it OK to inject?
        /// </summary>
        public bool ReadyForInject()
        {
            return true;
        }

        // IVanquish_Module
        /// <summary>
        /// Used for error messages. Can be the driver name, the name
        /// of a subsystem, etc. which is returned by this method
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        // IVanquish_Module
        /// <summary>
        /// Gets the object which owns this module
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        // IVanquish_Module
        /// <summary>
        /// To be called when the DDK port is revoked by the Port_Manager DDK
        /// </summary>
        public void OnRevoked(IPort_User port)
        {            
        }

        // IVanquish_Module
        /// <summary>
        /// Gets the modules childs: not existing
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            // Callers get null rather than an empty sequence.
            get { return null; }
        }

        // IVanquish_Module
        /// <summary>
        /// Updates all the properties to reflect the current state
        /// </summary>
        public void OnStatusChange(VanquishCommPackage package)
        {
            bool parameterUpdated = false;

            // Every queued property sees every package before this module checks for its own
            // symbols.
            foreach (var property in m_parameterQueue)
            {
                if (property != null)
                    property.UpdateParameter(package);
            }

            // Check the parameters to see if it is of our interest.
            if (package.IsStatusFromProperty(m_internalWellnessPolicyName[ThisFlowUnitIndex]))
            {
                // Parameter 3 of the response holds the counter in milliliters; it is stored in
                // liters, e.g. 5200 becomes 5.2.
                int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response, 3);
                m_lastResetTotalConsumptionInLiter[ThisFlowUnitIndex] = value.HasValue ? value.Value / CMilliLitersPerLiter : (double?)null;

                // In SLM mode the warning and limit symbols stay at the values SLM set and are not
                // overwritten from firmware.
                if (!SlmModeActive)
                {
                    m_prop_Warning.UpdateParameter(package);
                    m_prop_Limit.UpdateParameter(package);
                }

                NotifyDiagnosticsAboutSolventInformation();

                parameterUpdated = true;
            }
            else if (package.IsStatusFromProperty(m_totalConsumptionName[ThisFlowUnitIndex]))
            {
                int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                m_currentTotalConsumptionInLiter[ThisFlowUnitIndex] = value.HasValue ? value.Value / CMilliLitersPerLiter : (double?)null;
                parameterUpdated = true;
            }
            else if (package.IsStatusFromProperty(m_internalFlowStr[ThisFlowUnitIndex]))
            {
                int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                // Example: a raw value of 1500000 becomes 1.5.
                m_currentFlow[ThisFlowUnitIndex] = value.HasValue ? value.Value / 1000000.0 : (double?)null;
                parameterUpdated = true;
            }
            else if (package.IsStatusFromProperty(m_solventString[ThisFlowUnitIndex]))
            {
                // A new gradient share can switch this eluent between enabled and disabled, so
                // diagnostics are told right away.
                m_relativeEluent[ThisFlowUnitIndex] = GetRelativeEluent(package.Response);
                parameterUpdated = true;

                // if this solvent becomes inactive, the warning and error level properties are disabled via SLM
                // if this solvent becomes active, the warning and error level properties are enabled via SLM
                NotifyDiagnosticsAboutSolventInformation();
            }

            // Values are recalculated only while connected and only when one of this module's
            // symbols changed.
            if (parameterUpdated && m_connected)
            {
                UpdateValues();
            }
        }

        #endregion

        #region Batch Pre-flight handling

        public void ResetForBatchPreflightBegin()
        {
            // Setting the needed amount to 0 keeps the Publish methods silent until a new amount
            // is set.
            m_solventNeeded = 0.0;
        }

        protected abstract void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args);

        /// <summary>
        /// Basic warning of the chromeleon audit message, in case the user has added a minimal amount. <br />
        /// The message can be too frequent, if the minimum has been chosen to come with milliliter as unit. <br />
        /// This inconvience got accepted after discussing with the Service department, that the amount is only one information aspects, which user should notice.<br />
        /// The description of the property should add the information, that the value must be high enough, to cover the whole sequence.
        /// </summary>
        protected void PublishErrorWarningMessageIfNotEnoughSolventForQueue()
        {
            // The needed amount is in milliliters and is compared in liters with what lies above
            // the error limit. Example: 500 mL needed, level 1.2 L, limit 1 L: 0.5 > 0.2, so an
            // error is logged. A null m_solventNeeded fails these comparisons and nothing is
            // logged.
            if (ErrorLimitInLiter > 0
                && m_prop_EluentValue.Value.HasValue
                && m_solventNeeded > 0.000001
                && m_solventNeeded/CMilliLitersPerLiter > m_prop_EluentValue.Value.Value - ErrorLimitInLiter)
            {
                string solvent = m_flowHandlerModule[ThisFlowUnitIndex].GetCurrentEluentName(m_eluentIndex);

                var valueTypeDouble = m_prop_Limit.Property.ValueType as ITypeDouble;
                var unit = (valueTypeDouble == null) ? string.Empty : valueTypeDouble.Unit;

                var remainingSolventForQueue = m_prop_EluentValue.Value.Value - ErrorLimitInLiter;
                string message = string.Empty;
                // If the level is still above the limit, the message states the need and the
                // usable rest, clamped at 0; otherwise the level-below-limit message is used.
                if (m_prop_EluentValue.Value.Value > ErrorLimitInLiter)
                {
                    message = string.Format(Resources.ErrPf_Not_EnoughSolvent_F, m_solventNeeded / CMilliLitersPerLiter, unit, solvent, (remainingSolventForQueue > 0) ? remainingSolventForQueue : 0);
                }
                else
                {
                    message = string.Format(Resources.ErrorSolventLevel_F, m_SolventName, solvent, ErrorLimitInLiter, unit);
                }

                // Log audit message.
                m_DDKDevice.AuditMessage(AuditLevel.Error, message);
            }
            else if (WarningLimitInLiter > 0
                && m_prop_EluentValue.Value.HasValue
                && m_solventNeeded > 0.000001
                && m_prop_EluentValue.Value.Value <= WarningLimitInLiter)
            {
                string solvent = m_flowHandlerModule[ThisFlowUnitIndex].GetCurrentEluentName(m_eluentIndex);

                var message = string.Format(Resources.WarningSolventLevelReached, m_SolventName, solvent);

                // Log audit message.
                m_DDKDevice.AuditMessage(AuditLevel.Warning, message);
            }
        }

        /// <summary>
        /// After discussing with dev.management, that nobody likes the noise of the warning messages each time, a SEQ will be started:
        /// a warning is issued, in case the chemical in this bottle is to be monitored with SLM, but this pump channel is not in use
        /// at all.
        /// </summary>
        protected void PublishWarningIfPumpChannelNotMonitoredByVSM()
        {
            // Fires only when the SLM source equals NotUsed exactly; SlmModeActive treats any
            // value containing NotUsed as standalone.
            if (m_prop_EluentValue.Value.HasValue
                && m_solventNeeded > 0.000001
                && m_prop_SlmSource != null
                && !string.IsNullOrEmpty(m_prop_SlmSource.Value)
                && m_prop_SlmSource.Value == SlmConnection.NotUsed)
            {
                DDKDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.Warn_PumpChannelNotUsed, m_SolventName));
            }
        }

        protected void PublishWarningIfBottleChangeUnconfirmed()
        {
            // m_bottleChangeUnconfirmed is set only by SLM bottle events for this pump channel.
            if (m_prop_EluentValue.Value.HasValue
                && m_solventNeeded > 0.000001
                && SlmModeActive
                && m_bottleChangeUnconfirmed)
            {
                DDKDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.Warn_BottleChangeUnconfirmed, m_SolventName));
            }
        }

        private void DdkDevice_OnPreflightBegin(PreflightEventArgs args)
        {
            // Only sample runs in the pre-execution check with a known sequence estimate are
            // checked. The warning is published only if no error was published. The suppress
            // latches are not touched here.
            if (args.RunContext.IsSample && args.RunContext.IsPreExecCheck && m_estimatedSolventUseAtOrigin.HasValue)
            {
                if (m_estimatedSolventUseAtOrigin > double.Epsilon && !PublishErrorCurrentLevelBelowLimit())
                {
                    PublishWarningCurrentLevelBelowLimit();
                }
            }
        }

        /// <summary>
        /// These preflight handlers only log an error in SLM mode, since there SLM owns the level
        /// and limits.
        /// </summary>
        private void M_prop_Warning_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            if (SlmModeActive)
            {
                DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_SolventWarningLimitChangedBySLM);
            }
        }

        private void MPropEluentValueOnPreflightSetProperty(SetPropertyEventArgs args)
        {
            if (SlmModeActive)
            {
                DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_SolventLevelChangedBySLM);
            }
        }

        private void M_prop_Limit_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            if (SlmModeActive)
            {
                DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_SolventErrorLimitChangedBySLM);
            }
        }

        protected double? TotalConsumptionCounterValueMilliLiters
        {
            get
            {
                double? counter = m_currentTotalConsumptionInLiter[ThisFlowUnitIndex];
                // Null stays null, so callers must check HasValue; e.g. 3.2 L gives 3200 mL.
                return counter * CMilliLitersPerLiter;
            }
        }

        private void DDKDevice_OnBroadcast(BroadcastEventArgs args)
        {
            if (args.Broadcast == Broadcast.SequenceSubmitted)
            {
                // Shows how much of the sequence estimate is left. Example: estimate 800 mL,
                // counter 1000 mL at origin and 1300 mL now: 300 mL used, so 500 is shown. Usage
                // beyond the estimate shows 0.
                if (TotalConsumptionCounterValueMilliLiters.HasValue && m_consumptionAtOrigin.HasValue && m_estimatedSolventUseAtOrigin.HasValue)
                {
                    var runningValue = TotalConsumptionCounterValueMilliLiters.Value - m_consumptionAtOrigin.Value;
                    var sequenceValue = m_estimatedSolventUseAtOrigin.Value > runningValue ? m_estimatedSolventUseAtOrigin.Value - runningValue : 0;

                    // The property exists only for non-waste channels, so it may be null.
                    if (m_prop_EstimatedUseInSequence != null)
                        m_prop_EstimatedUseInSequence.Update(sequenceValue);
                }
            }
        }

        private void DDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            if (m_prop_EstimatedUseInSequence != null)
                m_prop_EstimatedUseInSequence.Update(null);
        }

        private void DDKDevice_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            // Start and change both take a new snapshot of the estimate and the counter, which
            // later SequenceSubmitted broadcasts count from.
            m_estimatedSolventUseAtOrigin = m_estimatedSolventUseCalculatedByQueueReadyCheck;
            m_consumptionAtOrigin = TotalConsumptionCounterValueMilliLiters;

            if (m_prop_EstimatedUseInSequence != null)
                m_prop_EstimatedUseInSequence.Update(m_estimatedSolventUseAtOrigin);
        }

        private void DDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            m_estimatedSolventUseAtOrigin = m_estimatedSolventUseCalculatedByQueueReadyCheck;
            m_consumptionAtOrigin = TotalConsumptionCounterValueMilliLiters;

            if (m_prop_EstimatedUseInSequence != null)
                m_prop_EstimatedUseInSequence.Update(m_estimatedSolventUseAtOrigin);
        }

        #endregion

        private double m_WarningLimitInLiter;
        private double m_ErrorLimitInLiter;

        /// <summary>
        /// Set only by SLM bottle events for this channel; read by
        /// PublishWarningIfBottleChangeUnconfirmed.
        /// </summary>
        private bool m_bottleChangeUnconfirmed;


        #region SLM activation SLM modes

        private void SlmConnectionOnChannelMappingChanged(SlmConnection.ChannelMappingChangedEventArgs args)
        {
            // Kept so the mode switch below runs only on a real change, which stops the level
            // handler from being subscribed twice.
            bool oldSlmMode = SlmModeActive;

            // The pump channel identifier has the form owner name, device name and solvent name
            // joined by dots; the SLM events below filter on the same form.
            string myIdentifier = m_DDKDevice.Owner.Name + "." + m_DDKDevice.Name + "." + m_SolventName;
            if (args != null
                && args.ChannelMapping != null)
            {
                if (args.ChannelMapping.ContainsKey(myIdentifier))
                {
                    m_prop_SlmSource.Update(args.ChannelMapping[myIdentifier]);
                }
                else
                {
                    // Without a mapping entry the source becomes empty, which SlmModeActive reads
                    // as standalone.
                    m_prop_SlmSource.Update(string.Empty);
                }
            }

            // now handle the mode changes
            if (m_SlmConnection != null && (SlmModeActive != oldSlmMode))
            {
                if (SlmModeActive)
                {
                    m_SlmConnection.SolventLevelChanged += SlmConnectionOnFluidLevelChanged;

                    // On entering SLM mode the standalone limits are set to 0 both in the hardware
                    // and in the symbols, so only the SLM limits apply.
                    m_prop_Warning.SendNewValue(0); // reset the hardware
                    m_prop_Warning.Property.Update(0);
                    m_prop_Limit.SendNewValue(0); // reset hardware
                    m_prop_Limit.Property.Update(0);
                }
                else
                {
                    m_SlmConnection.SolventLevelChanged -= SlmConnectionOnFluidLevelChanged;
                    // On leaving SLM mode UpdateValues recalculates the values from the firmware
                    // counters.
                    UpdateValues();
                }
            }

            NotifyDiagnosticsAboutSolventInformation();
        }

        protected void SlmConnectionOnFluidLevelChanged(SlmConnection.SolventLevelChangedEventArgs args)
        {
            string myIdentifier = m_DDKDevice.Owner.Name + "." + m_DDKDevice.Name + "." + m_SolventName;
            if (args != null
                && args.PumpChannel == myIdentifier)
            {
                UpdateSolventLevel(args.SolventLevel);
            }
        }

        private void M_SlmConnection_WarningLimitChanged(SlmConnection.WarningLimitChangedEventArgs args)
        {
            string myIdentifier = m_DDKDevice.Owner.Name + "." + m_DDKDevice.Name + "." + m_SolventName;
            if (args != null
                && args.PumpChannel == myIdentifier)
            {
                // A missing limit becomes 0, which turns that check off.
                double limit = (args.WarningLimit == null) ? 0 : (double)args.WarningLimit.Value;
                // The setter stores the value only in SLM mode, so the event has no effect in
                // standalone mode.
                WarningLimitInLiter = limit;
                UpdateValues();
            }
        }

        private void M_SlmConnection_ErrorLimitChanged(SlmConnection.ErrorLimitChangedEventArgs args)
        {
            string myIdentifier = m_DDKDevice.Owner.Name + "." + m_DDKDevice.Name + "." + m_SolventName;
            if (args != null
                && args.PumpChannel == myIdentifier)
            {
                double limit = (args.ErrorLimit == null) ? 0 : (double)args.ErrorLimit.Value;
                ErrorLimitInLiter = limit;
                UpdateValues();
                NotifyDiagnosticsAboutSolventInformation();
            }
        }

        private void M_SlmConnection_BottleUnconfirmedChanged(SlmConnection.BottleUnconfirmedChangedEventArgs args)
        {
            string myIdentifier = m_DDKDevice.Owner.Name + "." + m_DDKDevice.Name + "." + m_SolventName;
            if (args != null
                && args.PumpChannel == myIdentifier)
            {
                m_bottleChangeUnconfirmed = args.BottleChangeUnconfirmed;
            }
        }

        protected bool SlmModeActive
        {
            get
            {
                // True only for a non-empty source that does not contain NotUsed; a null property
                // before Init also counts as standalone.
                return !(m_prop_SlmSource == null || string.IsNullOrEmpty(m_prop_SlmSource.Value) || m_prop_SlmSource.Value.Contains(SlmConnection.NotUsed));
            }
        }

        private void m_prop_Value_OnSetProperty(SetPropertyEventArgs args)
        {
            // In standalone mode a level typed in by the user resets the firmware counter through
            // the derived SendResetCommand, and both latches are cleared so alerts can appear
            // again for the new level.
            if (!SlmModeActive)
            {
                // This handler is attached only to the double level property, so the cast is
                // expected to succeed.
                var value = args as SetDoublePropertyEventArgs;
                if (value.NewValue.HasValue)
                {
                    SendResetCommand(args.RunContext.UserInfo.Name, value.NewValue.Value);
                    m_suppressWarning = false;
                    m_suppressError = false;
                }
            }
        }

        private void m_prop_Limit_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            var valueDouble = args as ValueUpdatedEventArgsDouble;
            // Events before Connect or with non-double arguments are ignored.
            if (m_connected && valueDouble != null)
            {
                // Added since changed limits need to cause the audit messages to appear again if they're alerted.
                m_suppressWarning = false;
                m_suppressError = false;

                UpdateValues();
            }
        }

        private void m_prop_Warning_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            var valueDouble = args as ValueUpdatedEventArgsDouble;
            if (m_connected && valueDouble != null)
            {
                // A new warning percentage clears only the warning latch; an error already
                // reported stays latched.
                m_suppressWarning = false;
                UpdateValues();
            }
        }

        #endregion

        #region Class Organisation

        protected abstract void SendResetCommand(string userName, double newLevel);

        #endregion

        protected abstract void UpdateValues();

        #region Derived hardware information and update

        private void SetFirmwareTokens()
        {
            // One set of tokens per flow unit; the eluent letter comes from m_eluentIndex, so 0
            // gives 'A' and 2 gives 'C'.
            for (int i = 0; i < m_flowHandlerModule.Length; i++)
            {
                if (m_flowHandlerModule[i] != null)
                {
                    char eluent = (char)('A' + m_eluentIndex);

                    m_internalFlowStr[i] = string.Format("Flow{0:d}.Value", m_flowHandlerModule[i].FlowIndex);
                    // Example: FlowIndex 1 and eluent index 1 give "Flow1.ConsumptionB".
                    m_internalWellnessPolicyName[i] = string.Format("Flow{0:d}.Consumption{1}", m_flowHandlerModule[i].FlowIndex, eluent);
                    m_totalConsumptionName[i] = string.Format("Flow{0:d}.TotalConsumption{1}", m_flowHandlerModule[i].FlowIndex, eluent);
                    m_resetCommand[i] = string.Format("Flow{0:d}.Consumption{1}Reset", m_flowHandlerModule[i].FlowIndex, eluent);
                    m_solventString[i] = string.Format("Flow{0:d}.GradBCD", m_flowHandlerModule[i].FlowIndex);
                }
            }
        }

        protected void UpdateFluidLevelRemainingTimeNonSharedBottle()
        {
            double? remainingTimeCalculationFlow = null;
            // Get the calculated value for this solvent and update the GUI.
            if (!SlmModeActive)
            {
                if (m_currentTotalConsumptionInLiter[ThisFlowUnitIndex].HasValue && m_lastResetTotalConsumptionInLiter[ThisFlowUnitIndex].HasValue)
                {
                    // Level = reset value minus current counter, clamped at 0. Example: 5.0 and
                    // 3.2 give 1.8 L; 3.0 and 3.2 give 0. A missing counter clears the level to
                    // null.
                    double calculatedSolvent = m_lastResetTotalConsumptionInLiter[ThisFlowUnitIndex].Value - m_currentTotalConsumptionInLiter[ThisFlowUnitIndex].Value;
                    if (calculatedSolvent > 0)
                    {
                        UpdateSolventLevel(calculatedSolvent);
                    }
                    else
                    {
                        UpdateSolventLevel(0.0);
                    }
                }
                else
                {
                    UpdateSolventLevel(null);
                }
            }

            // The flow is computed in both modes, even when SLM supplies the level.
            if (m_currentFlow[ThisFlowUnitIndex].HasValue && m_relativeEluent[ThisFlowUnitIndex].HasValue)
            {
                // calculation needed for the remaining time only
                remainingTimeCalculationFlow = m_currentFlow[ThisFlowUnitIndex].Value * m_relativeEluent[ThisFlowUnitIndex].Value;
            }

            // Remaining time uses the level just written, so the two values stay consistent.
            CalculateRemainingTimeUpdateProperty(remainingTimeCalculationFlow, m_prop_EluentValue.Value);
        }

        protected void CalculateRemainingTimeUpdateProperty(double? flow, double? remainingEluent)
        {
            // Time runs to the error limit, not to empty. The result is divided by 60 for the
            // minute symbol. Example: 1.5 L left, 0.5 L limit, flow 1: 1000 * 1.0 / 1 = 1000,
            // shown as 16.7. A level at or below the limit shows 0; no flow or level shows
            // Unknown.
            if (flow.HasValue && flow.Value > 0 && remainingEluent.HasValue)
            {
                // calculate the remaining time to reach the minimum, take care of the lower limit
                double remainingTime = CMilliLitersPerLiter * ((double) remainingEluent.Value - ErrorLimitInLiter) / flow.Value;

                if (remainingTime > 0)
                {
                    m_prop_RemainTime.Update(remainingTime/60);
                }
                else
                {
                    m_prop_RemainTime.Update(0);
                }
            }
            else
            {
                m_prop_RemainTime.Update(CUnknown);
            }
        }

        protected void CheckCurrentSolventLevelAgainstLimits()
        {
            // An error also sets the warning latch, so a level below both limits reports only the
            // error until the latches are cleared.
            if (!m_suppressError && PublishErrorCurrentLevelBelowLimit())
            {
                m_suppressError = true;
                m_suppressWarning = true;
            }

            if (!m_suppressWarning && PublishWarningCurrentLevelBelowLimit())
            {
                m_suppressWarning = true;
            }
        }

        private bool PublishErrorCurrentLevelBelowLimit()
        {
            if (ErrorLimitInLiter > 0)
            {
                string solventName;
                // Strictly below: a level equal to the limit raises no error.
                if (m_prop_EluentValue.Value.HasValue && m_prop_EluentValue.Value.Value < ErrorLimitInLiter)
                {
                    solventName = m_flowHandlerModule[ThisFlowUnitIndex].GetCurrentEluentName(m_eluentIndex);

                    var valueTypeDouble = m_prop_Limit.Property.ValueType as ITypeDouble;
                    var unit = (valueTypeDouble == null) ? "Unknown" : valueTypeDouble.Unit;

                    string message = string.Format(Resources.ErrorSolventLevel_F, m_SolventName, solventName, ErrorLimitInLiter, unit);

                    // Log audit message.
                    m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Error, message);

                    return true;
                }
            }
            return false;
        }

        private bool PublishWarningCurrentLevelBelowLimit()
        {
            // The warning needs a warning limit above the error limit; in standalone mode this
            // holds only when the warning percentage is above 0.
            if (WarningLimitInLiter > ErrorLimitInLiter)
            {
                string solventName;
                if (m_prop_EluentValue.Value.HasValue && m_prop_EluentValue.Value.Value < WarningLimitInLiter)
                {
                    solventName = m_flowHandlerModule[ThisFlowUnitIndex].GetCurrentEluentName(m_eluentIndex);

                    var valueTypeDouble = m_prop_Limit.Property.ValueType as ITypeDouble;

                    string message = string.Empty;

                    // The message includes the remaining time only when it is known.
                    if (m_prop_RemainTime.Value.HasValue && m_prop_RemainTime.Value.Value != CUnknown)
                    {
                        var remainTimeValueType = (m_prop_RemainTime.ValueType as ITypeDouble);
                        message = string.Format(Resources.WarningSolventLeveWithTime_F, m_SolventName, solventName, ErrorLimitInLiter,
                                                valueTypeDouble.Unit, m_prop_RemainTime.Value.Value, remainTimeValueType.Unit);
                    }
                    else
                    {
                        message = string.Format(Resources.WarningSolventLevel_F, m_SolventName, solventName, ErrorLimitInLiter, valueTypeDouble.Unit);
                    }
                    
                    // Log audit message.
                    m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Warning, message);

                    return true;
                }
            }
            return false;
        }

        private void NotifyDiagnosticsAboutSolventInformation()
        {
            var eluentIndex = m_eluentIndex;
            var eluentName = m_flowHandlerModule[ThisFlowUnitIndex].GetCurrentEluentName(m_eluentIndex);
            var slmMode = SlmModeActive;
            // Comparing a null share with 0 gives false, so an unknown share reports the eluent as
            // disabled.
            var eluentEnabled = m_relativeEluent[ThisFlowUnitIndex] > 0;
            var eluentAvailableLevel = m_prop_EluentValue.Value;
            // A limit of 0 or less is passed as null, meaning no limit.
            var eluentLimit = (ErrorLimitInLiter > 0) ? (double?) ErrorLimitInLiter : null;

            var solventInformation = new SolventInformation(eluentIndex, eluentName, slmMode, eluentEnabled, eluentAvailableLevel, eluentLimit);
            
            foreach (var consumer in m_flowHandlerModule[ThisFlowUnitIndex].SolventInformationConsumers)
            {
                consumer.SolventAvailabilityChanged(solventInformation);
            }
        }

        #endregion

        #region Symbol creation

        private void CreateSolventValueLimitsProperty(string solventName, ITypeDouble literTypeLevel)
        {
            string structName = string.Format("{0}_Level", solventName);
            // The level struct groups the level and the lower limit; its default get and set go to
            // the level.
            m_SolventValueLimits = m_DDKDevice.CreateStruct(structName, Resources.HID_EluentLevelStruct);

            m_prop_EluentValue = m_SolventValueLimits.CreateStandardProperty(StandardPropertyID.UsedValue, literTypeLevel);
            m_prop_EluentValue.HelpText = Resources.HID_EluentLevel;
            m_prop_EluentValue.Writeable = true;
            m_prop_EluentValue.AuditLevel = AuditLevel.Informational;
            m_prop_EluentValue.OnSetProperty += m_prop_Value_OnSetProperty;
            m_prop_EluentValue.OnPreflightSetProperty += MPropEluentValueOnPreflightSetProperty;
            // The level starts as Empty until the first calculation or SLM update.
            m_prop_EluentValue.Update(CEmpty);

            m_SolventValueLimits.DefaultGetProperty = m_prop_EluentValue;
            m_SolventValueLimits.DefaultSetProperty = m_prop_EluentValue;
        }

        private void CreateRemainTimeProperty(string solventName, int wasteIndex)
        {
            var secondTypeDouble = DDK.CreateDouble(0.0, 999.9, 1);
            secondTypeDouble.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Minute);
            secondTypeDouble.AddNamedValue("Unknown", CUnknown);

            // Help text depends on whether this index is a solvent or the waste channel.
            m_prop_RemainTime = m_DDKDevice.CreateProperty(
                                                solventName + "_RemainTime",
                                                (m_eluentIndex < wasteIndex)
                                                    ? Resources.HID_RemainTimeSolvent
                                                    : Resources.HID_RemainTimeWaste, secondTypeDouble);

            m_prop_RemainTime.Writeable = false;

            m_prop_RemainTime.Update(CUnknown);
        }

        private void CreateEstimatedUseInSequenceProperty(string solventName, int wasteIndex)
        {
            // Waste channels get no estimated-use symbol, so m_prop_EstimatedUseInSequence stays
            // null for them.
            if (m_eluentIndex < wasteIndex)
            {
                var milliLiterTypeDouble = DDK.CreateDouble(0.0, 50000, 0);
                milliLiterTypeDouble.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.milliLiter);

                m_prop_EstimatedUseInSequence = m_DDKDevice.CreateProperty(
                                                    solventName + "_EstimatedUseInSequence",
                                                    Resources.HID_EstimatedUseInSequence, 
                                                    milliLiterTypeDouble);

                m_prop_EstimatedUseInSequence.Writeable = false;
                // Null means no sequence is running; the sequence handlers fill it.
                m_prop_EstimatedUseInSequence.Update(null);

                m_prop_EstimatedUseInSequence.AuditLevel = AuditLevel.Varied;
            }
        }

        private void CreateEluentWarningProperty(string solventName, string symbolInternalName)
        {
            // Percentage from 0 to 100 above the error limit, not a liter value;
            // WarningLimitInLiter converts it.
            m_prop_Warning = new Vanquish_PropertyDouble(DDK, m_DDKDevice, 
                                                                solventName + "_WarningLimit", 
                                                                Resources.HID_EluentLevelWarning, 
                                                                AuditLevel.Informational, 0, 100, 1,
                                                                UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Percent), 
                                                                typeof(Limits));

            // Binds the symbol to this flow unit's consumption firmware symbol built in
            // SetFirmwareTokens.
            m_prop_Warning.InitSymbol(m_CommLink, symbolInternalName, 5, false, 0, 10);
            m_prop_Warning.ValueUpdated += m_prop_Warning_ValueUpdated;
            m_prop_Warning.Property.Update(0);
            m_prop_Warning.PreflightValueToUpdate += M_prop_Warning_PreflightValueToUpdate;

            if (m_SlmConnection != null)
            {
                m_SlmConnection.WarningLimitChanged += M_SlmConnection_WarningLimitChanged;
            }
        }

        private void CreateEluentLimitProperty(string symbolInternalName, ITypeDouble literTypeLevel)
        {
            // Same range, digits and unit as the level, plus a "Disable" named value at 0.
            var typeDouble = DDK.CreateDouble(literTypeLevel.Minimum.Value, literTypeLevel.Maximum.Value, literTypeLevel.Digits);
            typeDouble.Unit = literTypeLevel.Unit;
            typeDouble.AddNamedValue("Disable", CDisabled);

            IDoubleProperty liquidLifeLimit = m_SolventValueLimits.CreateStandardProperty(StandardPropertyID.LowerLimit, typeDouble);
            
            liquidLifeLimit.AuditLevel = AuditLevel.Informational;
            liquidLifeLimit.HelpText = Resources.HID_EluentLevelLimit;

            m_prop_Limit = new Vanquish_PropertyDouble(liquidLifeLimit);
         
            // Shares the firmware symbol name with the warning property; OnStatusChange updates
            // both from the same package.
            m_prop_Limit.InitSymbol(m_CommLink, symbolInternalName, 6, false, 0, 1000);
            m_prop_Limit.ValueUpdated += m_prop_Limit_ValueUpdated;
            m_prop_Limit.Property.Update(0);
            m_prop_Limit.PreflightValueToUpdate += M_prop_Limit_PreflightValueToUpdate;

            if (m_SlmConnection != null)
            {
                m_SlmConnection.ErrorLimitChanged += M_SlmConnection_ErrorLimitChanged;
            }
        }

        private void CreateSLMSourcePropertySubscribeToSlmEvents()
        {
            var typeString = m_Driver.DDK.CreateString(50);
            var identifier = string.Format("{0}_SlmSource", m_SolventName);
            m_prop_SlmSource = m_DDKDevice.CreateProperty(identifier, Resources.HID_SlmChannel, typeString);
            m_prop_SlmSource.AuditLevel = AuditLevel.InformationalExtended;
     
            if (m_SlmConnection != null)
            {
                // The SLM mode can only change through this event, since it alone writes
                // m_prop_SlmSource.
                m_SlmConnection.ChannelMappingChanged += SlmConnectionOnChannelMappingChanged;
            }
        }

        private void SubscribeToDDKDeviceEvents()
        {
            DDKDevice.OnSequenceStart += DDKDevice_OnSequenceStart;
            DDKDevice.OnSequenceChange += DDKDevice_OnSequenceChange;
            DDKDevice.OnSequenceEnd += DDKDevice_OnSequenceEnd;
            DDKDevice.OnBroadcast += DDKDevice_OnBroadcast;
            DDKDevice.OnPreflightBegin += DdkDevice_OnPreflightBegin;
        }

        #endregion
        
        #region Common functionality

        /// <summary>
        /// Selects this module's slot in m_flowHandlerModule and every per-flow-unit array.
        /// </summary>
        protected int ThisFlowUnitIndex
        {
            get { return m_flowUnitIndex; }
        }

        protected IVanquishPump_DriverInfo Driver
        {
            get { return m_Driver; }
        }

        protected IDDK DDK
        {
            get { return (m_DriverInfo == null) ? null : m_DriverInfo.DDK; }
        }

        protected VanquishPump_ConfigurationParser Cfg
        {
            get { return (m_Driver == null) ? null : m_Driver.Cfg; }
        }

        protected double GetRelativeEluent(string response)
        {
            double value = 0.0;

            // For eluents after the first, parameter eluentIndex - 1 of the gradient response
            // holds the share scaled by 10000. Example: 250000 gives 25 %.
            if (m_eluentIndex > 0)
            {
                int? actual = VanquishUtilities.GetIntParameterFromResponse(response, m_eluentIndex - 1);
                if (actual != null)
                {
                    value = Convert.ToDouble(actual)/10000;
                }
            }
            else
            {
                value = 100.0; // start with the entire eluent
                for (int i = 0; i < 3; i++)
                {
                    int? actual = VanquishUtilities.GetIntParameterFromResponse(response, i);
                    value -= Convert.ToDouble(actual)/10000;
                }
            }

            // Converts the percentage to a fraction, e.g. 50 becomes 0.5.
            return (value / 100.0);
        }

        /// <summary>
        /// Every level change, from firmware counters or SLM, goes through here, so diagnostics
        /// always get the new level.
        /// </summary>
        protected void UpdateSolventLevel(double? remainingEluent)
        {
            m_prop_EluentValue.Update(remainingEluent);
            NotifyDiagnosticsAboutSolventInformation();
        }
        #endregion
    }
}
