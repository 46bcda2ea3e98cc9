// Stand-in for the host kit's text controller of a property step (V2 editor components): binds a text box or combo box to a property's value in the method.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextController
    {
        private readonly Control m_Control;
        private readonly SymbolValue m_Value;
        private readonly ErrorProvider m_Errors = new ErrorProvider();
        private bool m_Showing;

        /// <summary>
        /// A drop-down list gets the current value as its one item; the page may fill the list after.
        /// The value is shown again on every page enter; text the user picks or types is written.
        /// </summary>
        public PropertyStepTextController(IPageComponent component, Control control, ISymbol symbol)
        {
            m_Control = control;
            m_Value = ((Page)component).Method.NewValue(symbol);
            var combo = control as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList && m_Value.BindingValue.Length > 0)
                combo.Items.Add(m_Value.BindingValue);
            Show();
            if (combo != null)
                combo.SelectedIndexChanged += (s, e) => Write();
            control.Validated += (s, e) => Write();
            component.PageEnterEvent += (s, e) => Show();
            m_Value.ConstraintError.Changed += (s, e) => ShowError(m_Value.ConstraintError.Message);
        }

        public ISymbolValue SymbolValue { get { return m_Value; } }

        private void Show()
        {
            m_Showing = true;
            var combo = m_Control as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                combo.SelectedIndex = combo.Items.IndexOf(m_Value.BindingValue);
            else
                m_Control.Text = m_Value.BindingValue;
            m_Showing = false;
        }

        private void Write()
        {
            if (m_Showing || m_Control.Text == m_Value.BindingValue)
                return;
            try
            {
                m_Value.BindingValue = m_Control.Text;
                ShowError(m_Value.ConstraintError.Message);
            }
            catch (FormatException ex)
            {
                ShowError(ex.Message);
            }
        }

        private void ShowError(string message)
        {
            m_Errors.SetError(m_Control, message ?? string.Empty);
        }
    }
}
