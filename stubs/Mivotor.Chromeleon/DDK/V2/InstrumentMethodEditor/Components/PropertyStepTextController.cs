// Stand-in for the host kit's text controller of a property step (V2 editor components): binds a text box or combo box to a property's value in the method.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextController : PropertyStepController, IEditorComponent
    {
        private readonly Control m_Control;
        private readonly SymbolValue m_Value;
        private readonly ErrorProvider m_Errors = new ErrorProvider();
        private bool m_Showing;
        private bool m_Enabled = true;

        /// <summary>
        /// A drop-down list gets the current value as its one item; the page may fill the list after.
        /// The value is shown again on every page enter; text the user picks or types is written.
        /// </summary>
        public PropertyStepTextController(IPageComponent component, Control control, ISymbol symbol)
            : base(control, symbol)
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

        /// <summary>The control's own part of the method: disabled, its value leaves the method; enabled again, the text is written.</summary>
        public IEditorComponent EditorComponent { get { return this; } }

        bool IEditorComponent.Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                m_Control.Enabled = value;
                if (value)
                    Write();
                else
                    m_Value.BindingValue = string.Empty;
            }
        }

        /// <summary>A value the device only reports is shown as the page sets it and never written.</summary>
        private bool Writeable
        {
            get { var property = m_Value.Symbol as INumericProperty; return property == null || property.Writeable; }
        }

        private void Show()
        {
            if (!Writeable)
                return;
            m_Showing = true;
            var combo = m_Control as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                combo.SelectedIndex = combo.Items.IndexOf(m_Value.BindingValue);
            else
                m_Control.Text = m_Value.BindingValue;
            m_Showing = false;
        }

        internal void Write()
        {
            if (m_Showing || !m_Enabled || !Writeable || m_Control.Text == m_Value.BindingValue)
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
