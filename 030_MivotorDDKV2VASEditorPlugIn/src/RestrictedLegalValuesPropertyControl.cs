/*
 * A drop-down editor for one discrete numeric property of an instrument method, reached through a
 * step link. The main constructor fills the list from the property's discrete values, creates the
 * step link and subscribes to page entry; PageEnterEvent then shows the symbol's current binding
 * value and marks the page active. When the selection changes, the handler validates the chosen
 * text, writes it to the binding value, sets or resets the constraint error and calls the one
 * attached external handler. Update narrows the list to a subset of the allowed values, raising
 * m_InternalTrigger so that repopulating does not write the binding value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    public partial class RestrictedLegalValuesPropertyControl : UserControl
    {
        /// <summary>
        /// Lock taken only around the selection check in CheckIfUserReallyWantsToDelete.
        /// </summary>
        readonly object m_LockComboBoxSelection = new object();
        INumericProperty m_Property;
        /// <summary>
        /// The property's full discrete value set; Update keeps only restricted entries that this
        /// collection contains.
        /// </summary>
        IDiscreteValueCollection<double> m_AllowedValues;
        /// <summary>
        /// Names of the entries Update last placed in the combo; it is cleared and refilled on each
        /// Update call.
        /// </summary>
        readonly IList<string> m_RestrictedValues;
        IStepLink m_PropertyStep;
        IEditMethod m_EditMethod;
        EventHandler m_EventHandler;
        /// <summary>
        /// False until the first PageEnterEvent. In Edit mode, selection changes are ignored while
        /// it is false, and the confirmation dialog is only shown once it is true.
        /// </summary>
        bool m_PageIsActive;
        /// <summary>
        /// True only while Update repopulates the combo, so that programmatic selection changes
        /// skip the confirmation check and the binding-value write.
        /// </summary>
        bool m_InternalTrigger;
        /// <summary>
        /// Combo index that needs no confirmation, and the index the selection reverts to when the
        /// user answers No.
        /// </summary>
        const int UserProgIndex = 1;

        /// <summary>
        /// With this constructor there is no property or step link, so Update returns at once and
        /// the selection handler stops at its step-link check.
        /// </summary>
        public RestrictedLegalValuesPropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The main constructor of this custom control.
        /// </summary>
        /// <param name="value">
        /// The numerical symbol value to get the unit from.
        /// </param>
        /// <param name="labelText">
        /// The text that shows up on the custom control for indication.
        /// </param>
        /// <param name="comp">
        /// The IEditorComponent component this page belongs to 
        /// for registration.
        /// </param>
        public RestrictedLegalValuesPropertyControl(INumericProperty value, string labelText, IEditorComponent comp)
        {
            InitializeComponent();
            // Initialize sets DataSource before creating the step link, so any
            // SelectedIndexChanged raised during binding returns at the m_PropertyStep null check.
            Initialize(value, labelText, comp);
            this.m_InternalTrigger = false;
            if (comp != null)
            {
                comp.PageEnterEvent += this.PageEnterEvent;
            }
            m_RestrictedValues = new List<string>(3);
            m_PageIsActive = false;
        }

        /// <summary>
        /// Provides access to the underlying symbol-value.
        /// </summary>
        internal INumericSymbolValue GetSymbolValue()
        {
            // Returns null unless the step link is connected to a step and has a symbol value; the
            // "as" cast also gives null for a non-numeric value.
            if (m_PropertyStep != null && (m_PropertyStep.ConnectedStep != null) 
                && (m_PropertyStep.PropertySymbolValue != null))
            {
                return m_PropertyStep.PropertySymbolValue as INumericSymbolValue;
            }
            return null;
        }

        /// <summary>
        /// Needs a step link, which exists only if the constructor received a non-null property.
        /// </summary>
        internal void SetEnabled(bool enabled, bool updateScript)
        {
            m_PropertyStep.Component.SetEnabled(enabled, updateScript);
        }

        /// <summary>Attaches an event handler to a custom control.</summary>
        internal void AttachToSelectedValueChanged(EventHandler handler)
        {
            // Holds a single handler, so a later call replaces an earlier one. It is invoked only
            // after a selection passes validation.
            m_EventHandler = handler;
        }

        void EnabledChangedEvent(object sender, EventArgs e)
        {
            // Copies Enabled onto the step-link component only once the edited method reports
            // itself modified.
            if ((m_EditMethod != null) && m_EditMethod.Modified)
            {
                m_PropertyStep.Component.Enabled = Enabled;
            }
        }

        void propertyValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxPropertyValue.SelectedItem == null)
            {
                return;
            }
            if ((m_PropertyStep == null) || (m_PropertyStep.ConnectedStep == null) 
                || (m_PropertyStep.PropertySymbolValue == null))
            {
                return;
            }
            // Selections made while no device view session is open are dropped.
            if (!m_EditMethod.IsDeviceViewSessionOpen)
            {
                return;
            }

            if (m_EditMethod.Mode == EditMode.Edit && !m_PageIsActive)
            {
                return;
            }

            m_ErrorProvider.Clear();

            // Validates the displayed text, which is a value name or a discrete value's ToString
            // form, depending on how the list was bound.
            ParseResult result = m_PropertyStep.PropertySymbolValue.ValidateValue(
                comboBoxPropertyValue.SelectedItem.ToString());
            
            if (result.Success)
            {
                // Because of the short-circuit, the dialog check runs only for user changes. If
                // the user declines, the binding value is not written, but the constraint error is
                // still reset and the external handler still runs.
                if (!m_InternalTrigger && this.CheckIfUserReallyWantsToDelete())
                {
                    m_PropertyStep.PropertySymbolValue.BindingValue =
                        comboBoxPropertyValue.SelectedItem.ToString();
                }
                ((ISupportConstraintError)m_PropertyStep.PropertySymbolValue).ConstraintError.ResetError();
                if (m_EventHandler != null)
                {
                    m_EventHandler(sender, e);
                }
            }
            else
            {
                ((ISupportConstraintError)m_PropertyStep.PropertySymbolValue).ConstraintError.SetError(result.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns false only when the user answers No. Example: index 0 is chosen, the page is
        /// active and a UDP command has an initial step. The dialog appears; No sets index 1, which
        /// raises SelectedIndexChanged again, and because that nested call passes this check, it
        /// writes the index-1 entry.
        /// </summary>
        bool CheckIfUserReallyWantsToDelete()
        {
            const int thisIndex = RestrictedLegalValuesPropertyControl.UserProgIndex;

            lock (m_LockComboBoxSelection)
            {
                if (comboBoxPropertyValue.SelectedIndex != thisIndex)
                {
                    // The UDP commands come from the symbol's parent. The dialog is only
                    // considered when at least one of them has an initial step in the method.
                    var udpList = Utils.GetUdpCommands(
                        m_PropertyStep.Symbol.Parent);
                    if (Utils.HasAnyInitialStep(m_EditMethod, udpList))
                    {
                        if (m_PageIsActive && DialogResult.No == MessageBox.Show(
                            Properties.Resources.Warning_InjectMode_Custom,
                            Properties.Resources.Caption_Warning,
                            MessageBoxButtons.YesNo))
                        {
                            this.comboBoxPropertyValue.SelectedIndex = thisIndex;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Setting Text on a DropDownList selects the matching item. Because m_PageIsActive is
        /// still false here, Edit mode ignores the resulting selection event. If no steps exist, or
        /// if the query throws, the selection is cleared instead.
        /// </summary>
        void PageEnterEvent(object sender, Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.PageEnterArgs e)
        {
            if (m_PropertyStep != null && (m_PropertyStep.ConnectedStep != null)
                && (m_PropertyStep.PropertySymbolValue != null))
            {
                try
                {
                    if (m_EditMethod.Queries.HasInitialSteps(m_PropertyStep.Symbol)
                        || m_EditMethod.Queries.HasTimedSteps(m_PropertyStep.Symbol))
                    {
                        comboBoxPropertyValue.Text = m_PropertyStep.PropertySymbolValue.BindingValue;
                    }
                    else
                    {
                        comboBoxPropertyValue.SelectedIndex = -1;
                    }
                }
                catch (Exception)
                {
                    comboBoxPropertyValue.SelectedIndex = -1;
                }
            }
            // From now on, user selections in Edit mode are written and may trigger the
            // confirmation dialog.
            m_PageIsActive = true;
        }

        /// <summary>
        /// When every discrete value is named, the combo binds to the names; otherwise it binds to
        /// the value objects. A null value leaves the control without a step link.
        /// </summary>
        void Initialize(INumericProperty value, string labelText, IEditorComponent comp)
        {
            m_EditMethod = comp.EditMethod;

            if (value != null)
            {
                m_Property = value;

                if (value.DataType != null && value.DataType.DiscreteValues != null)
                {
                    m_AllowedValues = value.DataType.DiscreteValues;

                    if (value.DataType.DiscreteValues.HasNamedValuesOnly)
                    {
                        IList<string> valueStringList = new List<string>();
                        foreach (IDiscreteValue<double> discreteValue in value.DataType.DiscreteValues)
                        {
                            valueStringList.Add(discreteValue.Name);
                        }
                        comboBoxPropertyValue.DataSource = valueStringList;
                    }
                    else
                    {
                        comboBoxPropertyValue.DataSource = value.DataType.DiscreteValues.ToArray();
                    }
                }
                laPropertyName.Text = labelText;

                m_PropertyStep = comp.EditMethod.CreateStepLink(value, comp,
                    Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SeparationMethodStage.Last + 10000);
            }
        }

        /// <summary>
        /// Restricts the values that can be selected on the control.
        /// </summary>
        public void Update(IEnumerable<IDiscreteValue<Double>> restrictedValueSet)
        {
            // Returns when there is no property or its data type had no discrete values; a null
            // set also leaves the list unchanged.
            if (m_Property == null || m_AllowedValues == null)
                return;

            if (restrictedValueSet != null)
            {
                // save actual ComboBox value
                int currentActualValue = comboBoxPropertyValue.SelectedIndex;
                // Disable event handling to prevent side-effects
                m_InternalTrigger = true;
                m_RestrictedValues.Clear();

                // clear previous value
                comboBoxPropertyValue.DataSource = null;

                IList<string> valueStringList = new List<string>();
                // Keeps the order of restrictedValueSet and drops any entry missing from
                // m_AllowedValues.
                foreach (IDiscreteValue<Double> uiDiscreteValue in restrictedValueSet)
                {
                    if (m_AllowedValues.Contains(uiDiscreteValue))
                    {
                        valueStringList.Add(uiDiscreteValue.Name);
                        m_RestrictedValues.Add(uiDiscreteValue.Name);
                    }
                }
                comboBoxPropertyValue.DataSource = valueStringList;

                // The old selection is restored by position, not by name. Example: if index 2 was
                // selected and the new list has two entries, the selection becomes -1; with three
                // or more, index 2 of the new list is selected, whatever its name.
                if (comboBoxPropertyValue.Items != null 
                    && currentActualValue < comboBoxPropertyValue.Items.Count)
                {
                    comboBoxPropertyValue.SelectedIndex = currentActualValue;
                }
                else
                {
                    comboBoxPropertyValue.SelectedIndex = -1;
                }

                // Don't forget to enable handling of this event
                m_InternalTrigger = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            // Detaches the selection handler and unbinds the list before base disposal, so that
            // tearing down the items does not run the handler.
            this.comboBoxPropertyValue.SelectedIndexChanged -=
                new EventHandler(this.propertyValue_SelectedIndexChanged);

            this.comboBoxPropertyValue.DataSource = null;

            base.Dispose(disposing);
        }
    }
}
