using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// This class manages settings where the user can choose from a bunch of available symbols.
    /// </summary>
    public class SymbolSelector
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">SmartX settings object</param>
        /// <param name="id">settings id</param>
        /// <param name="displayName">text displayed in the UI</param>
        /// <param name="availableSymbols">all symbols from which the user can choose one</param>
        public SymbolSelector(ISmartXSettings settings, SettingsID id, string displayName, IEnumerable<ISymbol> availableSymbols)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            if (!id.Valid)
                throw new ArgumentException("id is not valid", "id");
            if (availableSymbols == null)
                throw new ArgumentNullException("availableSymbols");

            // A copy is taken, so SelectedSymbol works on the list as given at construction.
            m_AvailableSymbols = new List<ISymbol>(availableSymbols);
            // Key and shown value are both the symbol name. With duplicate names, SelectedSymbol
            // returns the first match.
            var names = availableSymbols.Select(symbol => { return new KeyValuePair<string, string>(symbol.Name, symbol.Name); });
            var type = settings.CreateStringType(names);
            // names is a deferred query over availableSymbols, re-enumerated by Count and First
            // here.
            if (names.Count() > 0)
            {
                m_SettingsNode = settings.CreateParameterNode(id, displayName, type, names.First().Value);
            }
            else
            {
                // With no symbols the default is an empty string and the node is disabled.
                // SelectedSymbol then returns null because no name matches.
                m_SettingsNode = settings.CreateParameterNode(id, displayName, type, string.Empty);
                m_SettingsNode.Enabled = false;
            }
            m_SettingsNode.Value.PropertyChanged += Value_PropertyChanged;
        }

        /// <summary>
        /// Notify interested parties if the symbol has been changed.
        /// </summary>
        private void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Raised for any change of Value, and only when a handler is attached.
            if (e.PropertyName == "Value" && SelectedSymbolChanged != null)
                SelectedSymbolChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disables setting node editing, if only one available symbol exists.
        /// </summary>
        public void DisableOnSingleItem()
        {
            // With zero symbols this keeps the node disabled as well.
            m_SettingsNode.Enabled = m_AvailableSymbols.Count > 1;
        }

        /// <summary>
        /// Gets the settings node
        /// </summary>
        public ISmartXValueNode SettingsNode
        {
            get { return m_SettingsNode; }
        }

        /// <summary>
        /// Returns true if at least one symbol has been passed through constructor, false otherwise.
        /// </summary>
        public bool AreSymbolsAvailable
        {
            get { return m_AvailableSymbols.Count > 0; }
        }

        /// <summary>
        /// Gets the selected symbol
        /// </summary>
        public ISymbol SelectedSymbol
        {
            get
            {
                string channelName = m_SettingsNode.ValueAsString;
                if (channelName == null)
                    return null;

                // The name comparison is case-sensitive. The result is null when no available
                // symbol has the stored name.
                return m_AvailableSymbols.FirstOrDefault(symbol => symbol.Name.Equals(channelName, StringComparison.InvariantCulture));
            }
        }

        /// <summary>
        /// Fires whenever the user selects another symbol.
        /// </summary>
        public event EventHandler SelectedSymbolChanged;

        private ISmartXValueNode m_SettingsNode;
        private IList<ISymbol> m_AvailableSymbols;
    }
}
