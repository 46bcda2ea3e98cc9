// Stand-in for the host kit's controller of a property check box (V2 editor components): the box shows and writes the property's value (1 or 0).
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepCheckBoxController : PropertyStepController
    {
        private readonly CheckBox m_Box;
        private readonly SymbolValue m_Value;
        private readonly PropertyComponent m_Component;
        private bool m_Showing;

        public PropertyStepCheckBoxController(IEditorComponent component, CheckBox box, string symbolPath)
        {
            m_Box = box;
            m_Value = ((Page)component).Method.NewValue(((Symbol)component.Symbol).Find(symbolPath));
            m_Component = new PropertyComponent(component, enabled => { m_Box.Enabled = enabled; if (enabled) Write(); else m_Value.BindingValue = string.Empty; });
            Show();
            box.CheckedChanged += (s, e) => Write();
            component.PageEnterEvent += (s, e) => { PropertyStepConnected?.Invoke(this, EventArgs.Empty); Show(); };
            component.PageLeaveEvent += (s, e) => PropertyStepDisconnecting?.Invoke(this, EventArgs.Empty);
        }

        public override ISymbolValue SymbolValue { get { return m_Value; } }
        public IEditorComponent EditorComponent { get { return m_Component; } }
        public event EventHandler<EventArgs> PropertyStepConnected;
        public event EventHandler<EventArgs> PropertyStepDisconnecting;

        private void Show()
        {
            m_Showing = true;
            m_Box.Checked = m_Value.Value.GetValueOrDefault() != 0;
            m_Showing = false;
        }

        private void Write()
        {
            if (!m_Showing && m_Component.Enabled)
                m_Value.BindingValue = m_Box.Checked ? "1" : "0";
        }
    }
}
