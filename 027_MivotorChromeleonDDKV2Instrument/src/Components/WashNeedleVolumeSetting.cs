/*
 * Provides the needle wash volume setting, backed by the device's WashVolume property. The node
 * falls back to a default of 150 whenever the base method has no Wash command step with a valid
 * parameter list. Otherwise the update is left to the node's normal handling.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

using System;
using System.Linq;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// This class represents the wash needleSetting
    /// </summary>
    public class WashNeedleVolumeSetting
    {
        public WashNeedleVolumeSetting(ISmartXSettings settings, ISymbol deviceSymbol)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            m_DeviceSymbol = deviceSymbol;

            m_WashCommand = deviceSymbol.Child(SymbolNameWash) as ICommand;
            m_WashVolume = deviceSymbol.Child(SymbolNameWashVolume) as INumericProperty;

            SettingsID id = new SettingsID(deviceSymbol, "WashNeedle");
            // The field initializer has already run, so the node's default is 150; the ID pairs
            // the device symbol with a fixed key.
            m_SettingsNode = settings.CreatePropertyNode(id, m_WashVolume, Resources.StartupSettingWashNeedleVolume, m_WashVolumeDefaultVolume);
            m_SettingsNode.OnUpdateValue += SettingsNode_OnUpdateValue;
        }

        /// <summary>
        /// Gets the settings node to be added to the SmartX settings task.
        /// </summary>
        public ISmartXPropertyNode SettingsNode
        {
            get { return m_SettingsNode; }
        }
        private void SettingsNode_OnUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            // if the method doesn't have a wash command with a volume use our default
            bool hasWashVolume = m_SettingsNode.BaseMethod.GetAllSymbolSteps().Any(step => step.Symbol == m_WashCommand && (step as ICommandStep).ParameterListExpression.IsValid);
            if (!hasWashVolume)
            {
                // The value is tagged ValueState.Default, unlike the flow setting, which tags its
                // override ValueState.BaseMethod.
                m_SettingsNode.UpdateValue(m_WashVolumeDefaultVolume, ValueState.Default);
                e.Handled = true;
            }
        }

        // settings for the wash volume
        private const string SymbolNameWash = "Wash";
        private const string SymbolNameWashVolume = "WashVolume";
        private ISmartXPropertyNode m_SettingsNode;
        private ICommand m_WashCommand;
        private INumericProperty m_WashVolume;
        private ISymbol m_DeviceSymbol;
        /// <summary>
        /// Used both as the node's initial default and whenever the base method lacks a valid wash
        /// step.
        /// </summary>
        private double m_WashVolumeDefaultVolume = 150;
    }
}
