// Stand-in for the host kit's text controller of a property step (V2 editor components): binds a text box or combo box to a property's value in the method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextController : PropertyStepController
    {
        private readonly Control m_Control;
        private readonly SymbolValue m_Value;
        private readonly ErrorProvider m_Errors = new ErrorProvider();
        private bool m_Showing;
        private bool m_Writing;
        private bool m_Connected;
        /// <summary>The method's value when the control last showed or wrote it.</summary>
        private string m_Known;
        /// <summary>The control's text when the controller last showed it or handled its change.</summary>
        private string m_Handled;
        /// <summary>The control's text was not written: it changed with a box whose value refused its text.</summary>
        private bool m_HeldBack;
        /// <summary>The text controllers of each method.</summary>
        private static readonly ConditionalWeakTable<EditMethod, List<PropertyStepTextController>> s_Controllers = new ConditionalWeakTable<EditMethod, List<PropertyStepTextController>>();
        private readonly List<PropertyStepTextController> m_Siblings;

        /// <summary>
        /// A drop-down list gets the current value as an item when it lacks it; the page may fill the list after.
        /// The value is shown again on every page enter and whenever the method's value changes; text the user
        /// picks or types, or the page puts into the control, is written. The step is connected while the page is shown (from its enter to
        /// its leave).
        /// </summary>
        public PropertyStepTextController(IEditorComponent component, Control control, ISymbol symbol)
        {
            m_Control = control;
            m_Value = ((Page)component).Method.NewValue(symbol);
            m_Siblings = s_Controllers.GetOrCreateValue(((Page)component).Method);
            m_Siblings.Add(this);
            var combo = control as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList && m_Value.BindingValue.Length > 0 && IndexOfText(combo, DisplayText) < 0 && IndexOfText(combo, m_Value.BindingValue) < 0)
                combo.Items.Add(DisplayText);
            Show();
            if (combo != null)
                combo.SelectedIndexChanged += (s, e) => Write();
            control.TextChanged += (s, e) => Write();
            control.Validated += (s, e) => Write();
            component.PageEnterEvent += (s, e) => { Connect(); Show(); };
            component.PageLeaveEvent += (s, e) => Disconnect();
            component.PageValidationEvent += (s, e) =>
            {
                if (FailOnConstraintError && m_Value.ConstraintError.HasError)
                    e.Fail(m_Value.ConstraintError.Message, m_Control);
            };
            ((Page)component).Method.Changed += (s, e) => { if (!m_Writing && !m_Control.Focused && m_Value.BindingValue != m_Known) Show(); };
            var property = symbol as NumericProperty;
            var bubble = new ToolTip { IsBalloon = true };
            control.Enter += (s, e) => { if (ShowHelpBubble && property != null) bubble.Show(property.DataType.RangeText, control, 0, control.Height, 3000); };
            EditorComponent = new PropertyComponent(component, SetEnabled);
            m_Value.ConstraintError.Changed += (s, e) => ShowError(m_Value.ConstraintError.Message);
        }

        /// <summary>The property at a dotted path below the component's symbol.</summary>
        public PropertyStepTextController(IEditorComponent component, Control control, string symbolPath)
            : this(component, control, ((Symbol)component.Symbol).Find(symbolPath))
        {
        }

        public override ISymbolValue SymbolValue { get { return m_Value; } }
        /// <summary>True while the page shows and the control is tied to the method's step.</summary>
        public bool IsPropertyStepConnected { get { return m_Connected; } }
        /// <summary>The method's value of the property, or null when it holds none.</summary>
        public double? ValueAsDouble { get { return m_Value.Value; } }
        /// <summary>The property's own part of the page: disabled, its value leaves the method; enabled again, the control's text is written.</summary>
        public IEditorComponent EditorComponent { get; private set; }

        /// <summary>Called by EditorComponent when it is switched.</summary>
        private void SetEnabled(bool enabled)
        {
            m_Control.Enabled = enabled;
            if (enabled)
                Write();
            else
                m_Value.BindingValue = string.Empty;
        }

        /// <summary>A value the device only reports is shown as the page sets it and never written.</summary>
        private bool Writeable
        {
            get { var property = m_Value.Symbol as INumericProperty; return property == null || property.Writeable; }
        }
        /// <summary>A constraint error on the value fails the page's validation.</summary>
        public bool FailOnConstraintError { get; set; }
        /// <summary>Raised when the page shows and the control is tied to the method's step.</summary>
        public event EventHandler<EventArgs> PropertyStepConnected;
        /// <summary>Raised when the page is left, before the control lets go of the step.</summary>
        public event EventHandler<EventArgs> PropertyStepDisconnecting;

        private void Connect()
        {
            if (m_Connected)
                return;
            m_Connected = true;
            PropertyStepConnected?.Invoke(this, EventArgs.Empty);
        }

        private void Disconnect()
        {
            if (!m_Connected)
                return;
            PropertyStepDisconnecting?.Invoke(this, EventArgs.Empty);
            m_Connected = false;
        }

        private void Show()
        {
            if (!Writeable)
                return;
            m_Showing = true;
            m_Known = m_Value.BindingValue;
            var combo = m_Control as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                combo.SelectedIndex = IndexOfText(combo, DisplayText) >= 0 ? IndexOfText(combo, DisplayText) : IndexOfText(combo, m_Value.BindingValue);
            else
                m_Control.Text = DisplayText;
            m_Showing = false;
            m_Handled = m_Control.Text;
        }

        /// <summary>The index of the first item that the list shows as that text (its items may be objects that show their name), or -1.</summary>
        private static int IndexOfText(ComboBox combo, string text)
        {
            for (int i = 0; i < combo.Items.Count; i++)
                if (combo.GetItemText(combo.Items[i]) == text)
                    return i;
            return -1;
        }

        /// <summary>The value as the control shows it: a named value by its name.</summary>
        private string DisplayText
        {
            get
            {
                var property = m_Value.Symbol as NumericProperty;
                var value = m_Value.Value;
                return property != null && value.HasValue ? property.DataType.ToString(value, new FormatInfo(true)) : m_Value.BindingValue;
            }
        }

        /// <summary>True while the control, enabled, holds text that its value refuses.</summary>
        private bool Refuses
        {
            get { return EditorComponent.Enabled && !m_Value.ValidateValue(m_Control.Text).Success; }
        }

        internal void Write()
        {
            bool changed = m_Control.Text != m_Handled;
            m_Handled = m_Control.Text;
            if (m_Showing || !EditorComponent.Enabled || !Writeable || m_Control.Text == m_Value.BindingValue)
                return;
            // A value that its box refuses drives none of the values that the page changes with it (before the box's change is
            // handled); they are held back while a box refuses its text.
            m_HeldBack = changed ? m_Siblings.Any(c => c != this && c.m_Connected && c.m_Control.Text != c.m_Handled && c.Refuses)
                : m_HeldBack && m_Siblings.Any(c => c != this && c.Refuses);
            if (m_HeldBack)
                return;
            try
            {
                m_Writing = true;
                m_Value.BindingValue = m_Control.Text;
                m_Known = m_Value.BindingValue;
                ShowError(m_Value.ConstraintError.Message);
                foreach (var held in m_Siblings.Where(c => c.m_HeldBack).ToList())
                    held.Write();
            }
            catch (FormatException ex)
            {
                ShowError(ex.Message);
            }
            finally
            {
                m_Writing = false;
            }
        }

        /// <summary>Marks the control with the value's error (set unless turned off).</summary>
        public bool ShowErrorProvider { get; set; } = true;

        private void ShowError(string message)
        {
            m_Errors.SetError(m_Control, ShowErrorProvider ? message ?? string.Empty : string.Empty);
        }
    }
}
