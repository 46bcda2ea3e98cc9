using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Task to add pump's manual purge method steps. It adds steps for a pump which supports purging. This is for a pump
    /// using a general HPG purge mode. In other
    /// words this task doesn't work for pumps with a custom purge mode. Client code must configure its purge settings on its
    /// own. Actually these configurations could always be done by a smart task (SmartXTask). However in most cases providing
    /// this class's functionality significantly simplify client code.
    /// </summary>
    public class PumpManualPurgeTask : ISmartXTask
    {
        /// <summary>
        /// Holds the ramp limits read in Prepare and written back in Finish.
        /// </summary>
        internal struct FlowRampValues
        {
            // These symbols will be hidden when they aren't supported.
            public double? MaximumFlowRampUp { get; set; }
            public double? MaximumFlowRampDown { get; set; }
            public double? MaximumFlowRamp { get; set; }
        }

        private const string SymbolNameMaximumFlowRampUp = "MaximumFlowRampUp";
        private const string SymbolNameMaximumFlowRampDown = "MaximumFlowRampDown";
        private const string SymbolNameMaximumFlowRamp = "MaximumFlowRamp";

        private ISymbol m_PumpSymbol;
        private INumericProperty m_Flow;
        /// <summary>
        /// Stays 0 unless MinFlow is assigned. It is the flow written at the low end of each ramp.
        /// </summary>
        private double m_MinFlow;
        private double m_PurgeFlow;
        private Func<bool> m_Enabler;
        private INumericProperty m_MaximumFlowRampUp;
        private INumericProperty m_MaximumFlowRampDown;
        private INumericProperty m_MaximumFlowRamp;
        private FlowRampValues m_StoredFlowRampValues;
        private PurgeSolventSettings m_PurgeSolventSettings;
        private PumpSolventState m_SolventState;

        /// <summary>
        /// Initializes new instance.
        /// </summary>
        /// <param name="pumpSymbol">Symbol of pump device to generate purge steps.</param>
        /// <param name="purgeSolventSettings">Purge solvent configuration. Null to set no solvent settings.</param>
        /// <param name="solventState">Controller for solvents which tracks the solvent composition written into the method.</param>
        /// <param name="enabler">Task enabler to verify startup method setting.</param>
        /// <param name="purgeFlow">Default pump purge flow.</param>
        /// <exception cref="ArgumentNullException">Thrown if a null argument is passed to parameters <paramref name="pumpSymbol"/> or <paramref name="enabler"/>.</exception>
        /// <exception cref="ArgumentException">Thrown if pump symbol has no flow property or struct.</exception>
        public PumpManualPurgeTask(ISymbol pumpSymbol, PurgeSolventSettings purgeSolventSettings, PumpSolventState solventState, Func<bool> enabler, double purgeFlow)
        {
            if (pumpSymbol == null)
            {
                throw new ArgumentNullException("pumpSymbol");
            }
            if (enabler == null)
            {
                throw new ArgumentNullException("enabler");
            }

            m_PumpSymbol = pumpSymbol;
            m_PurgeSolventSettings = purgeSolventSettings;
            m_SolventState = solventState;
            m_Enabler = enabler;
            // Must be resolved before PurgeFlow is set, because the setter validates against this
            // property's range.
            m_Flow = GenericPump.GetFlowSymbol(m_PumpSymbol);
            if (m_Flow == null)
            {
                throw new ArgumentException("Pump device must have a flow property or struct.", "pumpSymbol");
            }
            // An out-of-range purgeFlow makes the constructor throw ArgumentOutOfRangeException.
            PurgeFlow = purgeFlow;

            // Early init of optional symbols.
            m_MaximumFlowRamp = m_PumpSymbol.Child(SymbolNameMaximumFlowRamp) as INumericProperty;
            // These are optional and left null when the pump lacks them. Every write skips a null
            // property.
            m_MaximumFlowRampUp = m_PumpSymbol.Child(SymbolNameMaximumFlowRampUp) as INumericProperty;
            m_MaximumFlowRampDown = m_PumpSymbol.Child(SymbolNameMaximumFlowRampDown) as INumericProperty;

            PurgePumpFlowRampDelayTime = MethodTime.FromMinutes(0.5);
        }

        /// <summary>
        /// Gets or sets minimum flow to write into method steps in µl/min.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Setting to value out of valid range (see <see cref="ITypeNumeric.IsValueInRange"/>).</exception>
        public double MinFlow
        {
            get { return m_MinFlow; }
            set
            {
                // Validated against the pump flow range, so the value is always one the flow
                // property accepts.
                if (!(m_Flow.DataType.IsValueInRange(value)))
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_MinFlow = value;
            }
        }

        /// <summary>
        /// Gets or sets purge flow to write into method steps in µl/min.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Setting to value out of valid range (see <see cref="ITypeNumeric.IsValueInRange"/>).</exception>
        public double PurgeFlow
        {
            get { return m_PurgeFlow; }
            set
            {
                if (!(m_Flow.DataType.IsValueInRange(value)))
                {
                    throw new ArgumentOutOfRangeException();
                }
                m_PurgeFlow = value;
            }
        }

        /// <summary>
        /// Gets or sets a delay time in method steps before purge pump device ramps down from max flow to flow zero.
        /// </summary>
        public MethodTime PurgePumpFlowRampDelayTime
        {
            get;
            set;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // The common manual purge task drives the purge, and this task only answers its
            // sub-task events, which is why OnCreateSteps is empty. Handlers are added on each
            // call.
            ICommonPumpManualPurgeTask commonPurgeTask = args.SystemTasks.Find(SystemTaskId.ManualPurge) as ICommonPumpManualPurgeTask;
            commonPurgeTask.OnSubTaskCanCreateSteps += new EventHandler<PumpManualPurgeCanCreateStepsArgs>(commonPurgeTask_OnSubTaskCanCreateSteps);
            commonPurgeTask.OnSubTaskGetPumpProperties += new EventHandler<PumpManualPurgeGetPumpPropertiesArgs>(commonPurgeTask_OnSubTaskGetPumpProperties);
            commonPurgeTask.OnSubTaskCreateSteps += new EventHandler<PumpManualPurgeCreateStepsArgs>(commonPurgeTask_OnSubTaskCreateSteps);
        }

        private void commonPurgeTask_OnSubTaskGetPumpProperties(object sender, PumpManualPurgeGetPumpPropertiesArgs e)
        {
            e.PumpName = m_PumpSymbol.Name;
            e.FlowType = m_Flow.DataType;
            e.PurgeFlow = PurgeFlow;
            // Without purge solvent settings, a single purge step is requested.
            e.NeedSecondPurgeStep = m_PurgeSolventSettings != null ? m_PurgeSolventSettings.NeedGenerateTwoPurgeSteps() : false;
        }

        private void commonPurgeTask_OnSubTaskCreateSteps(object sender, PumpManualPurgeCreateStepsArgs e)
        {
            switch (e.Id)
            {
                // Prepare captures the ramp limits that Finish writes back, so on this instance it
                // must run before Finish.
                case PumpManualPurgeSubTask.Prepare:
                    // Getting values to rollback has to be done before the first step is written.
                    m_StoredFlowRampValues = GetCurrentFlowRampValues();

                    // Max flow rates are written before the solvent composition steps and the step with start flow.
                    WriteRampPropertyMaximumValue(e.Method, e.BeginTimeStep, m_MaximumFlowRamp);
                    WriteRampPropertyMaximumValue(e.Method, e.BeginTimeStep, m_MaximumFlowRampUp);
                    WriteRampPropertyMaximumValue(e.Method, e.BeginTimeStep, m_MaximumFlowRampDown);

                    if (m_PurgeSolventSettings != null)
                    {
                        m_SolventState.WritePumpPurgeSolventComposition(e.Method, e.BeginTimeStep, m_PurgeSolventSettings.GetFirstSolventsToPurge());
                    }

                    // Write minimum flow.
                    e.Method.AddPropertyStep(e.BeginTimeStep, m_Flow, m_MinFlow);
                    break;
                // Flow goes from MinFlow at the begin step to the purge flow at the end step.
                // RampDownFlow does the reverse.
                case PumpManualPurgeSubTask.RampUpFlow:
                    // Write minimum flow.
                    e.Method.AddPropertyStep(e.BeginTimeStep, m_Flow, m_MinFlow);
                    // Write purge flow.
                    e.Method.AddPropertyStep(e.EndTimeStep, m_Flow, PurgeFlow);
                    break;
                case PumpManualPurgeSubTask.ChangeSolvents:
                    // Generate second solvent composition step.
                    if (m_PurgeSolventSettings != null)
                    {
                        m_SolventState.WritePumpPurgeSolventComposition(e.Method, e.BeginTimeStep, m_PurgeSolventSettings.GetSecondSolventsToPurge());
                    }
                    break;
                case PumpManualPurgeSubTask.RampDownFlow:
                    // Write purge flow.
                    e.Method.AddPropertyStep(e.BeginTimeStep, m_Flow, PurgeFlow);
                    // Write minimum flow.
                    e.Method.AddPropertyStep(e.EndTimeStep, m_Flow, m_MinFlow);
                    break;
                // Restores only limits whose property exists and whose online value was read. The
                // flow itself is not written here.
                case PumpManualPurgeSubTask.Finish:
                    // Write stored properties.
                    WritePropertyValue(e.Method, e.BeginTimeStep, m_MaximumFlowRamp, m_StoredFlowRampValues.MaximumFlowRamp);
                    WritePropertyValue(e.Method, e.BeginTimeStep, m_MaximumFlowRampUp, m_StoredFlowRampValues.MaximumFlowRampUp);
                    WritePropertyValue(e.Method, e.BeginTimeStep, m_MaximumFlowRampDown, m_StoredFlowRampValues.MaximumFlowRampDown);
                    break;
                default:
                    // Any sub-task id not handled above aborts step creation.
                    throw new InvalidOperationException("Unknown sub task id");
            }
        }

        private void commonPurgeTask_OnSubTaskCanCreateSteps(object sender, PumpManualPurgeCanCreateStepsArgs e)
        {
            // Uses the same enabler as CanCreateSteps, so both answers agree.
            e.CanCreateSteps = m_Enabler.Invoke();
        }

        /// <summary>
        /// Implementation of ISmartXTask.OnCreateSteps.
        /// </summary>
        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
        }

        /// <summary>
        /// Implementation of ISmartXTask.CanCreateSteps.
        /// </summary>
        public bool CanCreateSteps
        {
            get
            {
                return m_Enabler.Invoke();
            }
        }

        private FlowRampValues GetCurrentFlowRampValues()
        {
            FlowRampValues onlineValues = new FlowRampValues();

            // These properties are optional and may be null.
            if (m_MaximumFlowRamp != null)
            {
                onlineValues.MaximumFlowRamp = m_MaximumFlowRamp.OnlineValue;
            }
            if (m_MaximumFlowRampUp != null)
            {
                onlineValues.MaximumFlowRampUp = m_MaximumFlowRampUp.OnlineValue;
            }
            if (m_MaximumFlowRampDown != null)
            {
                onlineValues.MaximumFlowRampDown = m_MaximumFlowRampDown.OnlineValue;
            }
            return onlineValues;
        }

        private double? GetMaximumValue(INumericProperty property)
        {
            if (property != null && property.DataType.Range != null)
            {
                return property.DataType.Range.Maximum;
            }
            return null;
        }

        private void WriteRampPropertyMaximumValue(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property)
        {
            if (property == null)
            {
                return;
            }

            var infinite = property.DataType.DiscreteValues.FindByName("Infinite");
            // Prefers the discrete "Infinite" value over the range maximum. With neither, no step
            // is written and the limit stays as it was.
            var maxFlowRamp = (infinite != null) ? infinite.Value : GetMaximumValue(property);
            if (maxFlowRamp != null)
            {
                method.AddPropertyStep(timeStep, property, (double)maxFlowRamp);
            }
        }

        private void WritePropertyValue(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property, double? value)
        {
            // A null stored value means nothing was read, so no step is written.
            if (property != null && value != null)
            {
                method.AddPropertyStep(timeStep, property, (double)value);
            }
        }
    }
}
