// Stand-in for the host kit's pump selector (V2 editor internal components): a combo box listing the instrument's pumps, the pick written to a device's pump property.
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents
{
    public class PumpSelectorController
    {
        private readonly IEditorComponent m_Component;
        private readonly PropertyStepTextController m_Controller;

        /// <summary>The combo box lists the pumps by device name; the one picked is written to the pump property. The label and the sync check box are the page's own.</summary>
        public PumpSelectorController(IEditorComponent component, ISymbol pumpDeviceSymbol, ComboBox comboBox, Control label, CheckBox syncWithPump)
        {
            m_Component = component;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.Clear();
            comboBox.Items.AddRange(component.SystemComponent.PumpSubsystem.Pumps.Select(p => (object)p.DeviceSymbol.Name).ToArray());
            m_Controller = new PropertyStepTextController(component, comboBox, pumpDeviceSymbol);
            comboBox.SelectedIndexChanged += (s, e) => SelectedPumpChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised after another pump is picked.</summary>
        public event EventHandler SelectedPumpChanged;

        /// <summary>The pump the property names, or null.</summary>
        public IPumpDescription GetSelectedPump()
        {
            string name = m_Controller.SymbolValue.BindingValue.Trim();
            return m_Component.SystemComponent.PumpSubsystem.Pumps.FirstOrDefault(p => p.DeviceSymbol.Name == name);
        }
    }
}
