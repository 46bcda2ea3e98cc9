/*
 * Binds SmartX settings nodes to instrument symbols. ChannelPropertySettings creates a property
 * node for a named child property of whichever channel a SymbolSelector has selected. It re-points
 * that node each time the selection changes, or creates the node disabled and never re-points it
 * when the selector has no symbols. CommandParameterSetting creates a numeric parameter node for
 * one parameter of a command. When the node asks for a value, it fills the node from the first
 * valid step of that command in the base method.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class ChannelPropertySettings
    {
        private SymbolSelector m_ChannelSelector;
        private ISmartXPropertyNode m_SettingsNode;
        private string m_PropertyName;

        public ChannelPropertySettings(ISmartXSettings settings, ISymbol deviceSymbol, string displayName, SymbolSelector channelSelector, String propertyName)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (channelSelector == null)
            {
                throw new ArgumentNullException("channelSelector");
            }

            if (String.IsNullOrEmpty(displayName))
            {
                throw new StringNullOrEmptyException("displayName");
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                throw new StringNullOrEmptyException("propertyName");
            }

            m_ChannelSelector = channelSelector;
            m_PropertyName = propertyName;
            SettingsID id = GetSettingsId(deviceSymbol, propertyName);

            // Both branches create the node from the currently selected channel. Only with symbols
            // available is the compatibility ID set and the selection handler attached, so without
            // symbols the node stays disabled and bound to its first property.
            if (m_ChannelSelector.AreSymbolsAvailable)
            {
                m_SettingsNode = settings.CreatePropertyNode(id, CurrentProperty, displayName, null);
                // The compatibility ID is built from the property itself, unlike the device-based
                // id above.
                SettingsID sId = new SettingsID(CurrentProperty);
                m_SettingsNode.CompatibilitySettingsID = sId.UniquePath;

                m_ChannelSelector.SelectedSymbolChanged += ChannelSelector_SelectedChannelChanged;
            }
            else
            {
                m_SettingsNode = settings.CreatePropertyNode(id, CurrentProperty, displayName, null);
                m_SettingsNode.Enabled = false;
            }
        }

        private SettingsID GetSettingsId(ISymbol deviceSymbol, String propertyName)
        {
            // For propertyName "Volume" the path under deviceSymbol becomes
            // "ChannelSettings.Volume".
            return new SettingsID(deviceSymbol, String.Format("ChannelSettings.{0}", propertyName));
        }

        private void ChannelSelector_SelectedChannelChanged(object sender, EventArgs e)
        {
            // Rebinds the node to the same-named property of the newly selected channel.
            SettingsNode.Property = CurrentProperty;
        }

        private IProperty CurrentProperty
        {
            // Evaluated on every access, and null when the selected symbol has no child of that
            // name or the child is not an IProperty.
            get { return m_ChannelSelector.SelectedSymbol.Child(m_PropertyName) as IProperty; }
        }

        public ISmartXPropertyNode SettingsNode
        {
            get { return m_SettingsNode; }
        }
    }

    public class CommandParameterSetting
    {
        private ISmartXParameterNode m_SettingsNode;
        private ICommand m_Command;
        private INumericParameter m_Parameter;

        public CommandParameterSetting(ISmartXSettings settings, SettingsID id, ICommand command, string parameterName, string displayName, double defaultValue)
        {
            m_Command = command;

            // The as cast yields null if the child is missing or not numeric, and the next line
            // reads ValueType from it, so parameterName must name an INumericParameter of the
            // command.
            m_Parameter = ((ISymbol)m_Command).Child(parameterName) as INumericParameter;
            m_SettingsNode = settings.CreateParameterNode(id, displayName, m_Parameter.ValueType, defaultValue);

            m_SettingsNode.OnUpdateValue += SettingsNode_OnUpdateValue;
        }

        public ISmartXParameterNode SettingsNode
        {
            get { return m_SettingsNode; }
        }

        /// <summary>
        /// Steps match by reference to m_Command and must have a valid parameter list expression,
        /// and the lambda casts each matching step to ICommandStep.
        /// </summary>
        void SettingsNode_OnUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            // Use the first valid step of the command in the base method for updating
            ICommandStep injectionStep =
                    m_SettingsNode.BaseMethod.GetAllSymbolSteps().
                    FirstOrDefault(step =>
                                   step.Symbol == m_Command &&
                                   ((step as ICommandStep).ParameterListExpression.IsValid)) as ICommandStep;

            // When no valid step exists, e.Handled stays false and the node is not updated.
            if (injectionStep != null && m_Parameter != null)
            {
                // A null constant value likewise leaves the node unchanged and the event
                // unhandled.
                double? value = injectionStep.Parameters[m_Parameter].ValueExpression.ValueAsConstantDouble;
                if (value.HasValue)
                {
                    m_SettingsNode.UpdateValue(value, ValueState.BaseMethod);
                    e.Handled = true;
                }
            }
        }
    }
}
