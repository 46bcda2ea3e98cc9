// Stand-in for the host kit's legal values control (V2 shared components): a label and a list of a device property's discrete values, the one picked written into the method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public class LegalValuesPropertyControl : PropertyRowControl
    {
        private readonly ComboBox m_Combo;
        private readonly List<KeyValuePair<Func<double, bool>, List<Control>>> m_Conditions = new List<KeyValuePair<Func<double, bool>, List<Control>>>();
        private readonly IDiscreteValue<double>[] m_Values;
        private SymbolValue m_Value;
        private bool m_Showing;

        /// <summary>The list holds the property's discrete values by name (by value where unnamed).</summary>
        public LegalValuesPropertyControl(IDevice device, string propertyName, string labelText)
            : base((INumericProperty)device.Child(propertyName), labelText, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            m_Combo = (ComboBox)Editor;
            var type = Property.DataType;
            m_Values = type.DiscreteValues == null ? new IDiscreteValue<double>[0] : type.DiscreteValues.ToArray();
            m_Combo.Items.AddRange(m_Values.Select(v => (object)(v.Name.Length > 0 ? v.Name : type.ToString(v.Value))).ToArray());
            m_Combo.SelectedIndexChanged += (s, e) => { Write(); ApplyConditions(); };
        }

        public ComboBox PropertyValueComboBox { get { return m_Combo; } }

        /// <summary>The property's own part of the page (made on first use, once a page holds the list).</summary>
        public IEditorComponent EditorComponent
        {
            get { return (m_Controller ?? (m_Controller = new PropertyStepTextController(Page, m_Combo, Property))).EditorComponent; }
        }

        private PropertyStepTextController m_Controller;

        /// <summary>The discrete value picked, or null.</summary>
        public double? SelectedValue { get { return m_Combo.SelectedIndex < 0 ? (double?)null : m_Values[m_Combo.SelectedIndex].Value; } }

        /// <summary>The handler hears every change of the pick; the sender is the list.</summary>
        public void AttachToSelectedValueChanged(EventHandler handler)
        {
            m_Combo.SelectedIndexChanged += handler;
        }

        /// <summary>The controls are enabled while the value picked meets the condition (checked now and on every change).</summary>
        public void AddEnableCondition(Func<double, bool> condition, List<Control> controls)
        {
            m_Conditions.Add(new KeyValuePair<Func<double, bool>, List<Control>>(condition, controls));
            ApplyConditions();
        }

        /// <summary>Once a page holds the list, it shows the method's value and writes what is picked.</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_Value != null || Page == null)
                return;
            m_Value = Page.Method.NewValue(Property);
            Page.PageEnterEvent += (s, a) => ShowValue();
            ShowValue();
        }

        private void ShowValue()
        {
            var value = m_Value.Value;
            m_Showing = true;
            m_Combo.SelectedIndex = value.HasValue ? Array.FindIndex(m_Values, v => v.Value == value.Value) : -1;
            m_Showing = false;
        }

        private void Write()
        {
            var value = SelectedValue;
            if (!m_Showing && m_Value != null && value.HasValue && m_Value.Value != value)
                m_Value.Value = value;
        }

        private void ApplyConditions()
        {
            var value = SelectedValue;
            foreach (var condition in m_Conditions)
                foreach (var control in condition.Value.Where(c => c != null))
                    control.Enabled = value.HasValue && condition.Key(value.Value);
        }
    }
}
