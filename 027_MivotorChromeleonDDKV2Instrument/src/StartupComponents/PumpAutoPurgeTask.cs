using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// ISmartXTask implementation of pump automatic purging. It registers the PurgePump stage and adds the purge steps to it.
    /// </summary>
    /// <remarks>
    /// This task is for a pump using a general HPG purge mode. In other
    /// words this task doesn't work for pumps with a custom purge mode. Client code must configure its purge settings on its
    /// own. Actually these configurations could always be done by a smart task (SmartXTask). However in most cases providing
    /// this class's functionality significantly simplify client code.
    /// </remarks>
    public class PumpAutoPurgeTask : ISmartXTask
    {
        /// <summary>
        /// Additional delay in seconds added after each single purge.
        /// </summary>
        private const double PurgeEndDelaySeconds = 12;

        /// <summary>
        /// Structure aggregates all propeties required by PumpAutoPurgeTask.
        /// </summary>
        public struct PurgeProperties
        {
            /// <summary>
            /// Child symbol names are looked up under the pump device. A missing child leaves the
            /// matching property null.
            /// </summary>
            internal const string SymbolNameSamplerDevice = "SamplerDevice";
            internal const string SymbolNamePurgeViaSampler = "PurgeViaSampler";
            internal const string SymbolNamePurgeFlow = "PurgeFlow";
            internal const string SymbolNamePurgeTime = "PurgeTime";
            internal const string SymbolNamePurge = "Purge";
            internal const string SymbolNameMaximumFlowRampUp = "MaximumFlowRampUp";
            internal const string SymbolNameMaximumFlowRampDown = "MaximumFlowRampDown";
            internal const string SymbolNameMaximumFlowRamp = "MaximumFlowRamp";

            /// <summary>
            /// Chaining to this() zero-initializes the struct, so the auto-properties can be
            /// assigned in the constructor body.
            /// </summary>
            public PurgeProperties(ISymbol pumpDevice) : this()
            {
                if (pumpDevice == null)
                {
                    throw new ArgumentNullException("pumpDevice");
                }
                PumpDevice = pumpDevice;

                Purge = pumpDevice.Child(SymbolNamePurge) as INumericProperty;
                PurgeViaSampler = pumpDevice.Child(SymbolNamePurgeViaSampler) as INumericProperty;
                PurgeFlow = pumpDevice.Child(SymbolNamePurgeFlow) as INumericProperty;
                PurgeTime = pumpDevice.Child(SymbolNamePurgeTime) as INumericProperty;
                SamplerDevice = pumpDevice.Child(SymbolNameSamplerDevice) as IStringProperty;
                // The ramp properties are optional. IsValid does not require them, and every write
                // or read skips them when null.
                MaxFlowRampUp = pumpDevice.Child(SymbolNameMaximumFlowRampUp) as INumericProperty;
                MaxFlowRampDown = pumpDevice.Child(SymbolNameMaximumFlowRampDown) as INumericProperty;
                MaxFlowRamp = pumpDevice.Child(SymbolNameMaximumFlowRamp) as INumericProperty;
            }

            internal ISymbol PumpDevice { get; set; }
            internal INumericProperty Purge { get; set; }
            internal INumericProperty PurgeViaSampler { get; set; }
            internal INumericProperty PurgeFlow { get; set; }
            internal INumericProperty PurgeTime { get; set; }
            internal IStringProperty SamplerDevice { get; set; }
            internal INumericProperty MaxFlowRampUp { get; set; }
            internal INumericProperty MaxFlowRampDown { get; set; }
            internal INumericProperty MaxFlowRamp { get; set; }

            /// <summary>
            /// Returns whether property instance is valid.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    // Only these five are required. The ramp properties may be null.
                    return Purge != null &&
                      PurgeViaSampler != null &&
                      PurgeFlow != null &&
                      PurgeTime != null &&
                      SamplerDevice != null;
                }
            }
        }

        /// <summary>
        /// Utility structure to collected initial online values of all required device properties.
        /// </summary>
        private struct StoredOnlineValues
        {
            /// <summary>
            /// Each value is nullable, so a missing property or an unset online value produces no
            /// restore step.
            /// </summary>
            public string SamplerDevice { get; set; }
            public double? PurgeFlow { get; set; }
            public double? PurgeTime { get; set; }
            public double? PurgeViaSampler { get; set; }
            public double? MaxFlowRampUp { get; set; }
            public double? MaxFlowRampDown { get; set; }
            public double? MaxFlowRamp { get; set; }
        }

        private readonly ISymbol m_PumpDevice;
        private readonly SymbolSelector m_SamplerSelector;
        private readonly Func<bool> m_Enabler;
        private double m_PurgeFlow;
        private readonly PurgeSolventSettings m_SolventSettings;
        private PurgeProperties m_PurgeProperties;
        private readonly ISmartXParameterNode m_PurgeDurationSetting;
        private readonly ISmartXParameterNode m_PurgeFlowSetting;
        private readonly PumpSolventState m_SolventState;

        /// <summary>
        /// Initializes new instance.
        /// </summary>
        /// <param name="properties">Properties for pump purge.</param>
        /// <param name="samplerSelector">Symbol selector to select sampler device to finish purging its injection valve.</param>
        /// <param name="solventSettings">Purge solvent configuration. Null to set no solvent settings.</param>
        /// <param name="purgeDurationSetting">Setting to select and configure single purge duration.</param>
        /// <param name="solventState">
        /// Controller for solvents which tracks the solvent composition written into the method.
        /// </param>
        /// <param name="enabler">Task enabler to verify startup method setting.</param>
        /// <param name="purgeFlow">Default pump purge flow.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if a null argument is passed to parameter <paramref name="purgeDurationSetting"/>.
        /// </exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="properties"/> is not valid.</exception>
        public PumpAutoPurgeTask(PurgeProperties properties, SymbolSelector samplerSelector, PurgeSolventSettings solventSettings,
          ISmartXParameterNode purgeDurationSetting, PumpSolventState solventState, Func<bool> enabler, double purgeFlow) :
          this(properties, samplerSelector, solventSettings, purgeDurationSetting, solventState, enabler, purgeFlow, null)
        {
        }

        /// <summary>
        /// Initializes new instance.
        /// </summary>
        /// <param name="properties">Properties for pump purge.</param>
        /// <param name="samplerSelector">Symbol selector to select sampler device to finish purging its injection valve.</param>
        /// <param name="solventSettings">Purge solvent configuration. Null to set no solvent settings.</param>
        /// <param name="purgeDurationSetting">Setting to select and configure single purge duration.</param>
        /// <param name="solventState">
        /// Controller for solvents which tracks the solvent composition written into the method.
        /// </param>
        /// <param name="enabler">Task enabler to verify startup method setting.</param>
        /// <param name="purgeFlow">Default pump purge flow.</param>
        /// <param name="purgeFlowSetting">Setting to configure the purge flow. Null to always use the default purge flow.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if a null argument is passed to parameter <paramref name="purgeDurationSetting"/>.
        /// </exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="properties"/> is not valid.</exception>
        public PumpAutoPurgeTask(PurgeProperties properties, SymbolSelector samplerSelector, PurgeSolventSettings solventSettings,
          ISmartXParameterNode purgeDurationSetting, PumpSolventState solventState, Func<bool> enabler, double purgeFlow, ISmartXParameterNode purgeFlowSetting)
        {
            if (purgeDurationSetting == null)
            {
                throw new ArgumentNullException("purgeDurationSetting");
            }

            m_SamplerSelector = samplerSelector;
            m_Enabler = enabler;
            m_PumpDevice = properties.PumpDevice;
            m_PurgeDurationSetting = purgeDurationSetting;
            m_SolventState = solventState;

            // Must pass before DefaultPurgeFlow is set below, because its setter reads the
            // PurgeFlow property's data type.
            if (!properties.IsValid)
            {
                throw new ArgumentException("properties aren't valid", "properties");
            }

            m_PurgeProperties = properties;
            m_SolventSettings = solventSettings;
            // The setter validates the range, so an out-of-range purgeFlow makes the constructor
            // throw ArgumentOutOfRangeException.
            DefaultPurgeFlow = purgeFlow;
            m_PurgeFlowSetting = purgeFlowSetting;

            PurgePumpFlowRampDelayTime = MethodTime.FromMinutes(0.5);
        }

        /// <summary>
        /// Gets or sets purge flow to write into method steps in µl/min.
        /// Setting to value out of valid range (see <see cref="ITypeNumeric.IsValueInRange"/>) causes
        /// <see cref="ArgumentOutOfRangeException"/> being thrown.
        /// </summary>
        public double DefaultPurgeFlow
        {
            get { return m_PurgeFlow; }
            set
            {
                // Checked against the device property's range, so the stored default is always a
                // value PurgeFlow accepts.
                if (!(m_PurgeProperties.PurgeFlow.DataType.IsValueInRange(value)))
                {
                    throw new ArgumentOutOfRangeException();
                }

                // Save value.
                m_PurgeFlow = value;

                if (m_PurgeFlowSetting != null)
                {
                    // Keeps the setting's default in line with the task default. A value entered
                    // in the setting still wins in PurgeFlow.
                    m_PurgeFlowSetting.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Get purge flow. Default value unless a setting for the purge flow has been supplied.
        /// </summary>
        /// <value>Purge flow to write into method steps in µl/min.</value>
        public double PurgeFlow
        {
            get
            {
                // A setting that holds no value falls back to the default rather than failing.
                if (m_PurgeFlowSetting != null && m_PurgeFlowSetting.ValueAsDouble != null)
                {
                    return m_PurgeFlowSetting.ValueAsDouble.Value;
                }

                return DefaultPurgeFlow;
            }
        }

        /// <summary>
        /// Gets or sets a delay time before purge pump device ramps down from max flow to flow zero.
        /// </summary>
        public MethodTime PurgePumpFlowRampDelayTime
        {
            get;
            set;
        }

        /// <summary>
        /// Implementation of ISmartXTask.OnDefineStages.
        /// </summary>
        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // The stage length must cover every wait step written in OnCreateSteps, which uses the
            // same per-purge duration.
            args.RegisterStage(SmartStartupStage.PurgePump, MethodTime.FromSeconds(GetTotalPurgeDurationSeconds()));
        }

        private double GetTotalPurgeDurationSeconds()
        {
            // Each purge lasts its configured duration plus a fixed 12 s delay. For example, a 60
            // s purge gives 72 s, and 144 s when two purge steps are needed.
            var seconds = SinglePurgeDurationSeconds + PurgeEndDelaySeconds;
            if (m_SolventSettings != null && m_SolventSettings.NeedGenerateTwoPurgeSteps())
            {
                seconds *= 2;
            }

            return seconds;
        }

        /// <summary>
        /// Implementation of ISmartXTask.OnCreateSteps.
        /// </summary>
        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var method = args.Method;
            var stage = args.Stage;

            // Getting values to rollback has to be done before the first step is written.
            var onlineValues = StoreOnlineValues();

            // This is the first time step of the stage, and all setup steps go here.
            var timeStep = stage.TimeSteps[0];

            if (m_SolventSettings != null)
            {
                // Null solvent settings leave the composition untouched.
                m_SolventState.WritePumpPurgeSolventComposition(method, timeStep, m_SolventSettings.GetFirstSolventsToPurge());
            }

            // Max flow rates have to be written before step with start flow, and after the solvent composition steps.
            WriteRampMaxValues(method, timeStep);

            // Select injection valve of known sampler device.
            var samplerDevice = m_SamplerSelector.SelectedSymbol;
            // Tells the pump which sampler to purge through. SelectedSymbol is non-null whenever
            // CanCreateSteps holds.
            method.AddPropertyStep(timeStep, m_PurgeProperties.SamplerDevice, samplerDevice.Name);

            // Wait for selected sampler device to be ready before continuing purging.
            var clause = string.Format("{0}.{1}", samplerDevice.Name, "Ready");
            // Builds a clause of the form "<sampler name>.Ready".
            method.AddSystemCommandStep(timeStep, "Wait", clause);

            // Add pump source-valve settings.
            method.AddPropertyStep(timeStep, m_PurgeProperties.PurgeViaSampler, 1);
            // Uses the setting value when present, otherwise the default purge flow.
            method.AddPropertyStep(timeStep, m_PurgeProperties.PurgeFlow, PurgeFlow);
            // This is the same duration GetTotalPurgeDurationSeconds uses, so the wait step below
            // stays within the registered stage.
            method.AddPropertyStep(timeStep, m_PurgeProperties.PurgeTime, SinglePurgeDurationSeconds);

            // Activate purge on next step and wait until this step completes.
            method.AddPropertyStep(stage, m_PurgeProperties.Purge, 1);

            // Wait for the purge duration plus an additional delay.
            var endTimeDelay = MethodTime.FromSeconds(SinglePurgeDurationSeconds + PurgeEndDelaySeconds);
            // The first purge ends at stage start plus duration plus 12 s. For a 60 s purge this
            // is 72 s, matching the stage length.
            timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time + endTimeDelay);

            // Add no-more-purge-steps.
            clause = string.Format("{0} = {1}", m_PurgeProperties.Purge.Path, "Off");
            // Builds a clause of the form "<Purge path> = Off". The method waits until the device
            // reports the purge off.
            method.AddSystemCommandStep(timeStep, "Wait", clause);

            // Generate second solvent composition step and second purge step.
            if (m_SolventSettings != null && m_SolventSettings.NeedGenerateTwoPurgeSteps())
            {
                // The second composition and the second Purge On share the time step of the first
                // wait, so they follow once the first purge is off.
                m_SolventState.WritePumpPurgeSolventComposition(method, timeStep, m_SolventSettings.GetSecondSolventsToPurge());
                method.AddPropertyStep(timeStep, m_PurgeProperties.Purge, 1);

                // The delay accumulates. With a 60 s purge the second wait lands at 144 s, the end
                // of the registered stage.
                endTimeDelay += MethodTime.FromSeconds(SinglePurgeDurationSeconds + PurgeEndDelaySeconds);
                timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time + endTimeDelay);

                // Add no-more-purge-steps.
                method.AddSystemCommandStep(timeStep, "Wait", clause);
            }

            // Write stored device values right after purge ends on its defined stage.
            ApplyStoredValues(onlineValues, method, timeStep);
        }

        /// <summary>
        /// Gets purge duration from target settings item.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if target settings item returns null.</exception>
        private double SinglePurgeDurationSeconds
        {
            get
            {
                return m_PurgeDurationSetting.ValueAsDouble.Value;
            }
        }

        /// <summary>
        /// Implementation of ISmartXTask.CanCreateSteps.
        /// </summary>
        public bool CanCreateSteps
        {
            get
            {
                // A sampler must be selected, because OnCreateSteps uses its name. An absent purge
                // flow setting does not block the task.
                return m_Enabler.Invoke() &&
                       m_SamplerSelector.SelectedSymbol != null &&
                       m_PurgeDurationSetting.CanCreateSteps &&
                       (m_PurgeFlowSetting == null || m_PurgeFlowSetting.CanCreateSteps);
            }
        }

        private double? GetMaximumValue(INumericProperty property)
        {
            // Without a range there is no maximum, and the caller writes nothing.
            if (property != null && property.DataType.Range != null)
            {
                return property.DataType.Range.Maximum;
            }
            return null;
        }

        private void WriteRampMaxValues(IEditSmartXMethod method, ITimeStep timeStep)
        {
            // Write flow ramp up constraint.
            WriteRampPropertyMaximumValue(method, timeStep, m_PurgeProperties.MaxFlowRampUp);

            // Write flow ramp down constraint.
            WriteRampPropertyMaximumValue(method, timeStep, m_PurgeProperties.MaxFlowRampDown);

            // Write flow ramp constraint.
            WriteRampPropertyMaximumValue(method, timeStep, m_PurgeProperties.MaxFlowRamp);
        }

        private void WriteRampPropertyMaximumValue(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property)
        {
            if (property == null)
            {
                return;
            }

            // If the type has a discrete "Infinite" value, it is preferred over the numeric range
            // maximum.
            var infinite = property.DataType.DiscreteValues.FindByName("Infinite");
            var maxFlowRamp = (infinite != null) ? infinite.Value : GetMaximumValue(property);
            // With neither an Infinite value nor a range, no step is written and the device keeps
            // its current ramp limit.
            if (maxFlowRamp != null)
            {
                method.AddPropertyStep(timeStep, property, (double)maxFlowRamp);
            }
        }

        /// <summary>
        /// Reads the device's current online values. These are the values written back once the
        /// purge ends.
        /// </summary>
        private StoredOnlineValues StoreOnlineValues()
        {
            StoredOnlineValues onlineValues = new StoredOnlineValues();
            // Device's sampler device string property.
            var samplerDeviceProperty = m_PumpDevice.Child(PurgeProperties.SymbolNameSamplerDevice) as IStringProperty;
            onlineValues.SamplerDevice = GetOnlineValue(samplerDeviceProperty);
            onlineValues.PurgeFlow = GetOnlineValue(m_PurgeProperties.PurgeFlow);
            onlineValues.PurgeTime = GetOnlineValue(m_PurgeProperties.PurgeTime);
            onlineValues.PurgeViaSampler = GetOnlineValue(m_PurgeProperties.PurgeViaSampler);
            onlineValues.MaxFlowRampUp = GetOnlineValue(m_PurgeProperties.MaxFlowRampUp);
            onlineValues.MaxFlowRampDown = GetOnlineValue(m_PurgeProperties.MaxFlowRampDown);
            onlineValues.MaxFlowRamp = GetOnlineValue(m_PurgeProperties.MaxFlowRamp);
            return onlineValues;
        }

        private void ApplyStoredValues(StoredOnlineValues values, IEditSmartXMethod method, ITimeStep timeStep)
        {
            // Device's sampler device string property.
            var samplerDeviceProperty = m_PumpDevice.Child(PurgeProperties.SymbolNameSamplerDevice) as IStringProperty;
            ApplyStoredValue(method, timeStep, samplerDeviceProperty, values.SamplerDevice);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.PurgeFlow, values.PurgeFlow);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.PurgeTime, values.PurgeTime);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.PurgeViaSampler, values.PurgeViaSampler);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.MaxFlowRampUp, values.MaxFlowRampUp);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.MaxFlowRampDown, values.MaxFlowRampDown);
            ApplyStoredValue(method, timeStep, m_PurgeProperties.MaxFlowRamp, values.MaxFlowRamp);
        }

        private double? GetOnlineValue(INumericProperty property)
        {
            // A missing optional property gives null, which ApplyStoredValue then skips.
            return property != null ? property.OnlineValue : (double?)null;
        }

        private string GetOnlineValue(IStringProperty property)
        {
            return property != null ? property.OnlineValue : null;
        }

        private void ApplyStoredValue(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property, double? value)
        {
            // A null value means there is nothing to restore, so no step is written rather than a
            // default.
            if (property != null && value != null)
            {
                method.AddPropertyStep(timeStep, property, value.Value);
            }
        }

        private void ApplyStoredValue(IEditSmartXMethod method, ITimeStep timeStep, IStringProperty property, string value)
        {
            if (property != null && value != null)
            {
                method.AddPropertyStep(timeStep, property, value);
            }
        }
    }
}
