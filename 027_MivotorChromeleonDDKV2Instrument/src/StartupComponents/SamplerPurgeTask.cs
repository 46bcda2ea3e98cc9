/*
 * Builds the purge stage for a sampler device at time zero. One time step receives, in order: a
 * wait for the device's Ready, speed settings, the optional prime-syringe (startup methods only),
 * wash-buffer-loop and wash-needle actions each followed by a wait, and a valve-to-inject switch
 * plus delay for pulled-loop types. The speeds are restored at the end. The constructor looks up
 * command and speed symbols by name on the device. Any that are absent stay null, and their steps
 * are skipped. Speeds are raised to a default from the dictionary or to the range maximum. They
 * are restored to the base method's last initial value or to the online value.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Creates command steps to prime and wash the sampler. 
    /// </summary>

    public class SamplerPurgeTask : ISmartXTask
    {
        /// <summary>
        /// In the shown code, only the two pulled-loop values change the emitted steps.
        /// </summary>
        public enum SamplerType
        {
            SplitLoop_WPS,
            AnalyticalPulledLoop_WPS,
            PulledLoop_ACC,
            AS,
        }

        private const string SymbolNameInjectValveToInject = "InjectValveToInject";
        private const string SymbolNameDelay = "Delay";
        private const string SymbolPrimeSyringe = "PrimeSyringe";
        private const string SymbolNameWashBufferLoop = "WashBufferLoop";
        private const string SymbolNameWash = "Wash";
        private const string SymbolNameDispSpeed = "DispSpeed";
        private const string SymbolNameWashSpeed = "WashSpeed";
        private const string SymbolNameWasteSpeed = "WasteSpeed";
        private const string SymbolNameSyringeVolume = "SyringeVolume";
        private const string ReadySymbolName = "Ready";
        private const string WaitSymbolName = "Wait";
        /// <summary>
        /// Passed as the Delay command's parameter after the valve switch for pulled-loop samplers.
        /// </summary>
        private const double PulledLoopSamplerInjectDelayTime = 2;

        public SamplerPurgeTask(ISymbol deviceSymbol, ISmartXPropertyNode primeSyringeSetting,
            ISmartXValueNode washBufferLoopSetting, ISmartXPropertyNode washNeedleSetting, SamplerType samplerType, 
            IDictionary<string, double> defaultPropertyValues)
        {
            m_DeviceSymbol = deviceSymbol;
            m_PrimeSyringeSetting = primeSyringeSetting;
            m_WashBufferLoopVolumeSetting = washBufferLoopSetting;
            m_WashNeedleVolumeSetting = washNeedleSetting;
            m_SamplerType = samplerType;
            m_DefaultPropertyValues = defaultPropertyValues;

            // Each lookup gives null when the child is missing or has another kind. The Can
            // properties and the null checks in SetWashAndPrimeCondition and
            // ResetWashAndPrimeCondition then skip those steps.
            m_InjectValveToInject = deviceSymbol.Child(SymbolNameInjectValveToInject) as ICommand;
            m_PrimeSyringe = deviceSymbol.Child(SymbolPrimeSyringe) as ICommand;
            m_WashBufferLoop = deviceSymbol.Child(SymbolNameWashBufferLoop) as ICommand;
            m_WasteSpeed = deviceSymbol.Child(SymbolNameWasteSpeed) as INumericProperty;
            m_WashSpeed = deviceSymbol.Child(SymbolNameWashSpeed) as INumericProperty;
            m_DispSpeed = deviceSymbol.Child(SymbolNameDispSpeed) as INumericProperty;
            m_Wash = deviceSymbol.Child(SymbolNameWash) as ICommand;

            // Only this command is mandatory, because pulled-loop samplers always switch the
            // valve.
            if (m_InjectValveToInject == null)
                throw new ArgumentException(string.Format("The device must define a command '{0}'", SymbolNameInjectValveToInject), "deviceSymbol");
        }

        private bool IsPulledLoopSampler
        {
            get
            {
                return m_SamplerType == SamplerType.PulledLoop_ACC || m_SamplerType == SamplerType.AnalyticalPulledLoop_WPS;
            }
        }

        /// <summary>
        /// Covers only the three optional actions. A pulled-loop sampler with none of them produces
        /// no steps at all, even though the valve switch would not depend on them.
        /// </summary>
        public bool CanCreateSteps
        {
            get { return CanPrimeSyringe || CanWashBufferLoop || CanWashNeedle; }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.Purge, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            IEditSmartXMethod method = args.Method;
            ITimeStep timeStep = args.Stage.TimeSteps[0];
            // The initial wait uses the device's full Path, whereas AddWaitCommand builds its
            // expression from the device Name.
            var readySymbol = string.Format("{0}.{1}", m_DeviceSymbol.Path, ReadySymbolName);
            args.Method.AddSystemCommandStep(timeStep, WaitSymbolName, readySymbol);
            // The speed steps are placed in the time step before any prime or wash command, so
            // those commands come after the new speeds.
            SetWashAndPrimeCondition(method, timeStep, m_DispSpeed);
            SetWashAndPrimeCondition(method, timeStep, m_WashSpeed);
            SetWashAndPrimeCondition(method, timeStep, m_WasteSpeed);
            // Priming happens only in startup methods, while the two wash actions run for any
            // method type.
            if (CanPrimeSyringe && args.MethodType == SmartXMethodType.Startup)
            {
                // The setting's binding value is copied, so the step stays bound rather than
                // holding a fixed number.
                IPropertyStep propertyStep = args.Method.CreateStep(m_PrimeSyringeSetting.Property) as IPropertyStep;
                propertyStep.SymbolValue.BindingValue = m_PrimeSyringeSetting.Value.BindingValue;
                timeStep.SymbolSteps.Add(propertyStep);

                ICommandStep commandStep = args.Method.CreateStep(m_PrimeSyringe) as ICommandStep;
                timeStep.SymbolSteps.Add(commandStep);

                AddWaitCommand(method, timeStep);
            }

            if (CanWashBufferLoop)
            {
                ICommandStep commandStep = args.Method.CreateStep(m_WashBufferLoop) as ICommandStep;
                // The wash volume fills the command's first parameter. The parse accepts scalar
                // constants and binding values.
                commandStep.Parameters[0].ValueExpression.Parse(m_WashBufferLoopVolumeSetting.Value.BindingValue,
                    ExpressionParseOptions.ScalarConstants | ExpressionParseOptions.BindingValues);
                timeStep.SymbolSteps.Add(commandStep);
                AddWaitCommand(method, timeStep);
            }

            if (CanWashNeedle)
            {
                // Writes the needle-wash volume as a number into the setting's property, then
                // issues the Wash command.
                IPropertyStep propertyStep = args.Method.CreateStep(m_WashNeedleVolumeSetting.Property) as IPropertyStep;
                (propertyStep.SymbolValue as INumericSymbolValue).Value = m_WashNeedleVolumeSetting.ValueAsDouble;
                timeStep.SymbolSteps.Add(propertyStep);

                ICommandStep commandStep = args.Method.CreateStep(m_Wash) as ICommandStep;
                timeStep.SymbolSteps.Add(commandStep);

                AddWaitCommand(method, timeStep);
            }

            // Pulled-loop types end with the valve in the inject position, followed by a delay of
            // 2.
            if (m_SamplerType == SamplerType.AnalyticalPulledLoop_WPS || m_SamplerType == SamplerType.PulledLoop_ACC)
            {
                ICommandStep commandStep = args.Method.CreateStep(m_InjectValveToInject) as ICommandStep;
                timeStep.SymbolSteps.Add(commandStep);
                AddDelayCommand(args.Method, timeStep, PulledLoopSamplerInjectDelayTime);
            }

            // The speeds are restored in the same order they were set, as the last steps of the
            // time step.
            ResetWashAndPrimeCondition(method, timeStep, m_DispSpeed);
            ResetWashAndPrimeCondition(method, timeStep, m_WashSpeed);
            ResetWashAndPrimeCondition(method, timeStep, m_WasteSpeed);
        }

        /// <summary>
        /// Adds a wait whose first parameter is the expression "&lt;device name&gt;.Ready".
        /// </summary>
        private void AddWaitCommand(IEditSmartXMethod method, ITimeStep timeStep)
        {
            var waitCommand = method.SymbolTable.Child(WaitSymbolName) as ICommand;
            var commandStep = method.CreateStep(waitCommand) as ICommandStep;
            commandStep.Parameters[0].ValueExpression.Parse(string.Format("{0}.Ready", m_DeviceSymbol.Name));
            timeStep.SymbolSteps.Add(commandStep);
        }

        /// <summary>
        /// AddCommandStep places the step in the time step directly, unlike the CreateStep-then-Add
        /// pattern used elsewhere.
        /// </summary>
        private void AddDelayCommand(IEditSmartXMethod method, ITimeStep timeStep, double delayTime)
        {
            var delayCommand = method.SymbolTable.Child(SymbolNameDelay) as ICommand;
            var delayStep = method.AddCommandStep(timeStep, delayCommand);
            (delayStep.Parameters[0].SymbolValue as INumericSymbolValue).Value = delayTime;
        }

        /// <summary>
        /// A null value adds no step at all.
        /// </summary>
        private void SetNumProperty(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property, double? value)
        {
            if (value != null)
            {
                IPropertyStep propertyStep = method.CreateStep(property) as IPropertyStep;
                (propertyStep.SymbolValue as INumericSymbolValue).Value = value;
                timeStep.SymbolSteps.Add(propertyStep);
            }
        }

        private void SetWashAndPrimeCondition(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property)
        {
            if (property != null)
            {
                // Despite the variable name, the value is a speed taken from
                // GetWashAndPrimeSpeedValue.
                double? delayTime = GetWashAndPrimeSpeedValue(property);
                SetNumProperty(method, timeStep, property, delayTime);
            }
        }

        private void ResetWashAndPrimeCondition(IEditSmartXMethod method, ITimeStep timeStep, INumericProperty property)
        {
            if (property != null) // Split loop samplers do not have all the properties
            {
                double? delayTime = null;

                // The base method is reached through the prime-syringe setting. Without that
                // setting, the value falls back to the property's online value.
                if (m_PrimeSyringeSetting != null)
                {
                    delayTime = m_PrimeSyringeSetting.BaseMethod.GetLastInitialPropertyStepValue(property);
                }

                if (delayTime == null)
                {
                    delayTime = property.OnlineValue;
                }

                SetNumProperty(method, timeStep, property, delayTime);
            }
        }

        /// <summary>
        /// A dictionary entry wins and is converted from µl/s to the property's unit; for example,
        /// {"WashSpeed": 10} converts 10. Without an entry, the range maximum is returned. The
        /// method throws if there is no range or the maximum is positive infinity.
        /// </summary>
        private double? GetWashAndPrimeSpeedValue(INumericProperty property)
        {
            double value;
            if (m_DefaultPropertyValues != null && m_DefaultPropertyValues.TryGetValue(property.Name, out value))
            {
                return Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(property.DataType, "µl/s", value, true);
            }

            IRange<double> range = property.DataType.Range;
            if (range == null)
                throw new InvalidOperationException("Property must have a range.");

            if (double.IsPositiveInfinity(range.Maximum))
                throw new InvalidOperationException("Property upper limit must not be infinity.");

            return range.Maximum;
        }

        private ISmartXPropertyNode m_PrimeSyringeSetting;
        private ISmartXValueNode m_WashBufferLoopVolumeSetting;
        private ISmartXPropertyNode m_WashNeedleVolumeSetting;
        private ISymbol m_DeviceSymbol;

        private ICommand m_InjectValveToInject;
        private ICommand m_PrimeSyringe;
        private ICommand m_WashBufferLoop;
        private ICommand m_Wash;
        private INumericProperty m_WasteSpeed;
        private INumericProperty m_WashSpeed;
        private INumericProperty m_DispSpeed;

        /// <summary>
        /// Requires the setting, the setting's own CanCreateSteps, and the PrimeSyringe command on
        /// the device. The other two Can properties follow the same pattern.
        /// </summary>
        private bool CanPrimeSyringe
        {
            get { return m_PrimeSyringeSetting != null && m_PrimeSyringeSetting.CanCreateSteps && m_PrimeSyringe != null; }
        }

        private bool CanWashBufferLoop
        {
            get { return m_WashBufferLoopVolumeSetting != null && m_WashBufferLoopVolumeSetting.CanCreateSteps && m_WashBufferLoop != null; }
        }

        private bool CanWashNeedle
        {
            get { return m_WashNeedleVolumeSetting != null && m_WashNeedleVolumeSetting.CanCreateSteps && m_Wash != null; }
        }

        private SamplerType m_SamplerType;
        private IDictionary<string, double> m_DefaultPropertyValues;
    }
}
