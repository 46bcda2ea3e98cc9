/*
 * Builds the pump flow setting node and works out the maximum flow ramp limits that apply to it.
 * The constructor creates the flow node, looks up up to three optional ramp symbols on the device,
 * and subscribes to base method changes. Each base method change caches the ramp properties' last
 * initial values and the first positive constant flow step. The node's read-from-method event then
 * prefers that cached flow, and the ramp getters read those caches, falling back to the online
 * value and then to positive infinity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class PumpFlowSettings
    {
        /// <summary>
        /// Only defaultFlow is not checked for null; the ramp symbols may be missing on the device
        /// and then stay null.
        /// </summary>
        public PumpFlowSettings(ISymbol deviceSymbol, INumericProperty flowProperty, ISmartX smartX, double defaultFlow)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (flowProperty == null)
                throw new ArgumentNullException("flowProperty");
            if (smartX == null)
                throw new ArgumentNullException("smartX");

            SettingsID flowNodeId = new SettingsID(flowProperty);
            m_SettingsNode = smartX.Settings.CreatePropertyNode(flowNodeId, flowProperty, Resources.PumpFlowDisplayName, null);
            m_SettingsNode.HelpText = Resources.PumpFlowHelpText;
            // Hooked up before any base method change so the cached initial flow can replace what
            // the node would read from the method.
            m_SettingsNode.ReadFromMethod += SettingsNode_ReadFromMethod;
            m_SettingsNode.SetDefaultValueLimitToRange(defaultFlow);

            // The as casts leave a property null when the child is absent or not numeric; the
            // getters below check for null before using it.
            MaxFlowRampUpProperty = deviceSymbol.Child(SymbolNameMaxFlowRampUp) as INumericProperty;
            MaxFlowRampDownProperty = deviceSymbol.Child(SymbolNameMaxFlowRampDown) as INumericProperty;
            MaxFlowRampProperty = deviceSymbol.Child(SymbolNameMaxFlowRamp) as INumericProperty;

            smartX.PlugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
        }

        private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
        {
            // All caches are refreshed together here and stay null until the first base method
            // change, so until then the ramp getters fall back to online values.
            m_ReadMaxFlowRampUp = ReadInitialPropertyValue(MaxFlowRampUpProperty);
            m_ReadMaxFlowRampDown = ReadInitialPropertyValue(MaxFlowRampDownProperty);
            m_ReadMaxFlowRamp = ReadInitialPropertyValue(MaxFlowRampProperty);

            // Takes the first step for the flow property with a constant value above zero; for
            // steps setting flow 0 and then 1.5, the initial flow becomes 1.5.
            var initialstep = m_SettingsNode.BaseMethod.GetAllSymbolSteps().FirstOrDefault(step => IsValidFlowStep(step, m_SettingsNode.Property));
            if (initialstep != null)
                m_BaseMethodInitialFlow = (initialstep as IPropertyStep).ValueExpression.ValueAsConstantDouble;
            else
                m_BaseMethodInitialFlow = null;
        }

        private void SettingsNode_ReadFromMethod(object sender, SmartXUpdateValueArgs e)
        {
            // When no positive initial flow was cached, the event is left unhandled and the node
            // reads the method in its own way.
            if (m_BaseMethodInitialFlow.HasValue)
            {
                m_SettingsNode.UpdateValue(m_BaseMethodInitialFlow.Value, ValueState.BaseMethod);
                e.Handled = true;
            }
        }

        private double? ReadInitialPropertyValue(INumericProperty property)
        {
            return property != null ? m_SettingsNode.BaseMethod.GetLastInitialPropertyStepValue(property) : null;
        }

        private static bool IsValidFlowStep(ISymbolStep step, ISymbol symbol)
        {
            const double minimumFlowVolume = 0.0;

            if (step.Symbol != symbol)
                return false;

            IPropertyStep propertyStep = step as IPropertyStep;

            double? value = propertyStep.ValueExpression.ValueAsConstantDouble;
            return value.HasValue && (value.Value > minimumFlowVolume);
        }

        public INumericProperty MaxFlowRampUpProperty { get; private set; }

        public INumericProperty MaxFlowRampDownProperty { get; private set; }

        public INumericProperty MaxFlowRampProperty { get; private set; }

        public IEnumerable<INumericProperty> GetAllFlowRampProperties()
        {
            if (MaxFlowRampProperty != null)
                yield return MaxFlowRampProperty;
            if (MaxFlowRampUpProperty != null)
                yield return MaxFlowRampUpProperty;
            if (MaxFlowRampDownProperty != null)
                yield return MaxFlowRampDownProperty;
        }

        /// <summary>
        /// Matches by reference against the three looked-up properties and returns null for any
        /// other property.
        /// </summary>
        public double? GetFlowRampBaseMethodValue(INumericProperty property)
        {
            if (property == MaxFlowRampProperty)
                return m_ReadMaxFlowRamp;
            if (property == MaxFlowRampUpProperty)
                return m_ReadMaxFlowRampUp;
            if (property == MaxFlowRampDownProperty)
                return m_ReadMaxFlowRampDown;
            return null;
        }

        /// <summary>
        /// Prefers the direction-specific ramp and falls back to the shared MaximumFlowRamp; a
        /// device with only MaximumFlowRamp gets the same value for up and down, and one with
        /// neither gets positive infinity.
        /// </summary>
        public double GetMaxFlowRampUp()
        {
            if (MaxFlowRampUpProperty != null)
                return GetFlowRampValue(MaxFlowRampUpProperty);
            if (MaxFlowRampProperty != null)
                return GetFlowRampValue(MaxFlowRampProperty);
            return double.PositiveInfinity;
        }

        public double GetMaxFlowRampDown()
        {
            if (MaxFlowRampDownProperty != null)
                return GetFlowRampValue(MaxFlowRampDownProperty);
            if (MaxFlowRampProperty != null)
                return GetFlowRampValue(MaxFlowRampProperty);
            return double.PositiveInfinity;
        }

        public ISmartXValueNode FinalFlowNode
        {
            get
            {
                return m_SettingsNode;
            }
        }

        /// <summary>
        /// A base method value wins over the device's online value; for example, a cached 5 returns
        /// 5 even if the online value is 10.
        /// </summary>
        private double GetFlowRampValue(INumericProperty property)
        {
            double? baseMethodValue = GetFlowRampBaseMethodValue(property);
            if (baseMethodValue.HasValue)
                return NormalizeFlowRampValue(property, baseMethodValue);

            return NormalizeFlowRampValue(property, property.OnlineValue);
        }

        /// <summary>
        /// A missing value and a value that the data type formats as Infinite both map to positive
        /// infinity.
        /// </summary>
        private static double NormalizeFlowRampValue(INumericProperty property, double? value)
        {
            if (!value.HasValue)
                return double.PositiveInfinity;

            FormatInfo formatInfo = new NumericFormatInfo(true);
            string str = property.DataType.ToString(value, formatInfo);
            if (str.Equals("Infinite", StringComparison.InvariantCultureIgnoreCase))
                return double.PositiveInfinity;

            return value.Value;
        }

        private const string SymbolNameMaxFlowRampUp = "MaximumFlowRampUp";
        private const string SymbolNameMaxFlowRampDown = "MaximumFlowRampDown";
        private const string SymbolNameMaxFlowRamp = "MaximumFlowRamp";

        private ISmartXPropertyNode m_SettingsNode;

        private double? m_ReadMaxFlowRampUp;
        private double? m_ReadMaxFlowRampDown;
        private double? m_ReadMaxFlowRamp;
        private double? m_BaseMethodInitialFlow;
    }
}
