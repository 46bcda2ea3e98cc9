/*
 * Adds a valve-purge loop to the PurgeInjectValve stage at time zero. It first sets the
 * switch-count property to the setting's value. A while block then runs while that count is above
 * 0, switching the valve to load and to inject with a delay of 5 after each switch and subtracting
 * 1 from the count each time. The count is then reset to the setting's value. Example: a setting
 * of 3 runs the loop three times, giving six switches, and leaves the property at 3.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Switch the inject valve a number of times generating command steps
    /// inside a while loop
    /// </summary>

    public class SwitchInjectValveTask : ISmartXTask
    {
        private const string SymbolNameInjectValveToInject = "InjectValveToInject";
        private const string SymbolNameInjectValveToLoad = "InjectValveToLoad";
        private const string SymbolNameDelay = "Delay";
        private const double SwitchDelayTimeSeconds = 5;

        /// <summary>
        /// Both arguments are required. The setting must map to a numeric property, and the device
        /// must define both valve commands, otherwise an ArgumentException is thrown.
        /// </summary>
        public SwitchInjectValveTask(ISymbol device, ISmartXPropertyNode switchNumberSetting)
        {
            if (device == null) throw new ArgumentNullException("device");
            if (switchNumberSetting == null) throw new ArgumentNullException("switchNumberSetting");

            m_SwitchNumberSetting = switchNumberSetting;
            m_InjectValveToInject = device.Child(SymbolNameInjectValveToInject) as ICommand;
            m_InjectValveToLoad = device.Child(SymbolNameInjectValveToLoad) as ICommand;

            m_SwitchNumberProperty = m_SwitchNumberSetting.Property as INumericProperty;

            if (m_SwitchNumberProperty == null)
                throw new ArgumentException("Settings must be of numeric type", "switchNumberSetting");

            if (m_InjectValveToInject == null)
                throw new ArgumentException(string.Format("Device must have an {0} command", SymbolNameInjectValveToInject), "device");

            if (m_InjectValveToLoad == null)
                throw new ArgumentException(string.Format("Device must have an {0} command", SymbolNameInjectValveToLoad), "device");
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.PurgeInjectValve, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            ITimeStep timeStep = args.Stage.TimeSteps[0];
            // The setting must hold a number, because Value on a null double? throws.
            args.Method.AddPropertyStep(timeStep, m_SwitchNumberProperty, m_SwitchNumberSetting.ValueAsDouble.Value);
            // The loop condition is an expression text built on the property path, so it is
            // evaluated when the method runs.
            string condition = string.Format("{0} > 0", m_SwitchNumberProperty.Path);
            args.Method.AddWhileBlock(timeStep, condition, GetWhileBlock(args.Method));
            // The loop leaves the count at 0, so the configured value is written again afterwards.
            args.Method.AddPropertyStep(timeStep, m_SwitchNumberProperty, m_SwitchNumberSetting.ValueAsDouble.Value);
        }

        public bool CanCreateSteps
        {
            get { return m_SwitchNumberSetting.CanCreateSteps; }
        }

        /// <summary>
        /// Yields the loop body in order: load, delay, inject, delay, decrement. Each step is
        /// created only when AddWhileBlock enumerates the sequence.
        /// </summary>
        private IEnumerable<ISymbolStep> GetWhileBlock(IEditSmartXMethod method)
        {
            yield return method.CreateStep(m_InjectValveToLoad);
            yield return CreateDelayStep(method, SwitchDelayTimeSeconds);

            yield return method.CreateStep(m_InjectValveToInject);
            yield return CreateDelayStep(method, SwitchDelayTimeSeconds);

            var propertyStep = method.CreateStep(m_SwitchNumberProperty) as IPropertyStep;
            string substraction = string.Format("{0} - 1", m_SwitchNumberProperty.Path);
            // The new value is the expression "<path> - 1", which counts the loop down.
            propertyStep.ValueExpression.Parse(substraction);
            yield return propertyStep;
        }

        /// <summary>
        /// Builds the Delay command step without adding it to a time step; the caller places it.
        /// </summary>
        private ICommandStep CreateDelayStep(IEditSmartXMethod method, double delayTime)
        {
            var delayCommand = method.SymbolTable.Child(SymbolNameDelay) as ICommand;
            var delayStep = method.CreateStep(delayCommand) as ICommandStep;
            (delayStep.Parameters[0].SymbolValue as INumericSymbolValue).Value = delayTime;
            return delayStep;
        }

        private ISmartXPropertyNode m_SwitchNumberSetting;
        private INumericProperty m_SwitchNumberProperty;
        private ICommand m_InjectValveToInject;
        private ICommand m_InjectValveToLoad;
    }
}
