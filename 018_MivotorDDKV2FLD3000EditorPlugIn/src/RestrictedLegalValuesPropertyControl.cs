/*
 * Shows a numeric property as a drop-down list bound through a step link in the DeviceCommands
 * stage. Update can narrow the offered values to a subset of the property's discrete values. Once
 * narrowed, any non-empty text outside that subset is highlighted, flagged by the error provider
 * and fails page validation. Accepted selections are written to the step link's BindingValue, and
 * the handler from AttachToSelectedValueChanged is called. Page enter and validation events toggle
 * m_PageIsActive, which decides whether a selection is checked before it is accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    // User control to edit properties of type NumericProperty
    public partial class RestrictedLegalValuesPropertyControl : UserControl
    {
        INumericProperty m_Property;
        /// <summary>
        /// The property's full discrete value set; Update filters against it and does nothing while
        /// it is null.
        /// </summary>
        IDiscreteValueCollection<double> m_AllowedValues;

        /// <summary>
        /// Names kept by the last Update; while empty, CheckEnteredScanPmtValue accepts any text.
        /// </summary>
        readonly IList<string> m_RestrictedValues;
        IStepLink m_PropertyStep;

        IEditMethod m_EditMethod;
        EventHandler m_EventHandler;

        bool m_PageIsActive;
        readonly Color m_OrgBackColor;

        /// <summary>
        /// True while Update rebinds the list, so the SelectedIndexChanged that rebinding raises
        /// does not write BindingValue.
        /// </summary>
        bool m_InternalTrigger;
        

        #region Constructors

        /// <summary>
        /// With this constructor m_RestrictedValues stays null and no property is bound, so Update
        /// returns at once.
        /// </summary>
        public RestrictedLegalValuesPropertyControl()
        {
            InitializeComponent();
        }

        public RestrictedLegalValuesPropertyControl( INumericProperty value, String labelText, IEditorComponent comp )
        {
            InitializeComponent();

            Initialize( value, labelText, comp );

            m_InternalTrigger = false;

            if (comp != null)
            {
                comp.PageEnterEvent += PageEnterEvent;
                comp.PageValidationEvent += PageValidationEvent;
                propertyValue.DropDown += DropDownOpenEvent;
                propertyValue.DropDownClosed += DropDownClosedEvent;
            }

            m_RestrictedValues = new List<String>( 3 );
            m_PageIsActive = false;
            // Captured after InitializeComponent so it holds the resource-applied color that the
            // pink highlight is reset to.
            m_OrgBackColor = propertyValue.BackColor;
        }

        #endregion

        #region Members

        /// <summary>
        /// Returns null unless the step link is connected and has a property value.
        /// </summary>
        public INumericSymbolValue GetSymbolValue()
        {
            if ( m_PropertyStep != null && m_PropertyStep.ConnectedStep != null && m_PropertyStep.PropertySymbolValue != null )
            {
                return m_PropertyStep.PropertySymbolValue as INumericSymbolValue;
            }
            return null;
        }

        void DropDownClosedEvent(object sender, EventArgs e)
        {
            // Re-checks after the list closes and highlights the control if the text is outside
            // the restricted set.
            if (!CheckEnteredScanPmtValue( propertyValue.SelectedText))
            {
                ShowWrongPmtValue();
            }
        }

        void DropDownOpenEvent(object sender, EventArgs e)
        {
            // Clears the pink error highlight when the user reopens the list.
            if ( propertyValue.BackColor != m_OrgBackColor )
            {
                propertyValue.BackColor = m_OrgBackColor;
            }
        }

        public void AttachToSelectedValueChanged( EventHandler handler )
        {
            m_EventHandler = handler;
        }

        void EnabledChangedEvent(object sender, EventArgs e)
        {
            // Mirrors Enabled to the step's component only while the method is modified.
            if ( m_EditMethod != null && m_EditMethod.Modified )
            {
                m_PropertyStep.Component.Enabled = Enabled;
            }
        }

        /// <summary>
        /// Ignores the change unless an item is selected, the link is connected and a device view
        /// session is open. An accepted value is validated before it is written; a failed parse is
        /// recorded on ConstraintError instead.
        /// </summary>
        void propertyValue_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( propertyValue.SelectedItem == null )
            {
                return;
            }

            if ( m_PropertyStep == null || m_PropertyStep.ConnectedStep == null || m_PropertyStep.PropertySymbolValue == null )
            {
                return;
            }

            if ( !m_EditMethod.IsDeviceViewSessionOpen )
            {
                return;
            }

            // In method-edit mode, before the page has been entered, a selection outside the
            // restricted set is shown as an error and not written.
            if (m_EditMethod.Mode == EditMode.EditMethod && !m_PageIsActive && !CheckEnteredScanPmtValue(propertyValue.SelectedText))
            {
                ShowWrongPmtValue();
                return;
            }

            // Undoes any ShowWrongPmtValue look before the value is processed.
            propertyValue.DropDownStyle = ComboBoxStyle.DropDownList;
            propertyValue.BackColor = m_OrgBackColor;
            m_ErrorProvider.Clear();

            ParseResult parse = m_PropertyStep.PropertySymbolValue.ValidateValue( propertyValue.SelectedItem.ToString() );
            if ( parse.Success )
            {
                if ( !m_InternalTrigger )
                {
                    m_PropertyStep.PropertySymbolValue.BindingValue = propertyValue.SelectedItem.ToString();
                }
                m_PropertyStep.PropertySymbolValue.ConstraintError.ResetError();
                if ( m_EventHandler != null )
                {
                    m_EventHandler.Invoke( sender, e );
                }
            }
            else
            {
                m_PropertyStep.PropertySymbolValue.ConstraintError.SetError( parse.ErrorMessage );
            }
        }

        void ShowWrongPmtValue()
        {
            // DropDown style lets Text show the bound value even when it is not among the list
            // items.
            propertyValue.DropDownStyle = ComboBoxStyle.DropDown;
            propertyValue.Text = m_PropertyStep.PropertySymbolValue.BindingValue;
            propertyValue.BackColor = Color.LightPink;
            m_ErrorProvider.SetError( propertyValue, Resources.Err_InvalidScanPmt );
        }

        /// <summary>
        /// Blocks leaving the page while the text is outside the restricted set; otherwise commits
        /// the selected item and marks the page inactive.
        /// </summary>
        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            if (!CheckEnteredScanPmtValue(propertyValue.Text))
            {
                e.Fail(Resources.Err_InvalidScanPmt);
                return;
            }

            if (propertyValue.SelectedItem != null)
            {
                m_PropertyStep.PropertySymbolValue.BindingValue = propertyValue.SelectedItem.ToString();
            }
            m_PageIsActive = false;
        }

        /// <summary>
        /// On entering the page, method-edit mode flags an invalid bound value and device-view mode
        /// writes the shown text to the binding. Otherwise the bound value is shown only if the
        /// symbol has initial or timed steps, and the box is left blank if not. Any exception also
        /// blanks the box.
        /// </summary>
        void PageEnterEvent(object sender, PageEnterArgs e)
        {
            if ( m_PropertyStep != null && m_PropertyStep.ConnectedStep != null && m_PropertyStep.PropertySymbolValue != null )
            {
                try
                {
                    if (m_EditMethod.Mode == EditMode.EditMethod && !CheckEnteredScanPmtValue(m_PropertyStep.PropertySymbolValue.BindingValue))
                    {
                        ShowWrongPmtValue();
                    }
                    else if (m_EditMethod.Mode == EditMode.DeviceView)
                    {
                        m_PropertyStep.PropertySymbolValue.BindingValue = propertyValue.Text;
                    }
                    else if (m_EditMethod.Queries.HasInitialSteps(m_PropertyStep.Symbol) || m_EditMethod.Queries.HasTimedSteps(m_PropertyStep.Symbol))
                    {
                        propertyValue.Text = m_PropertyStep.PropertySymbolValue.BindingValue;
                    }
                    else
                    {
                        propertyValue.Text = String.Empty;
                    }
                }
                catch (Exception)
                {
                    propertyValue.Text = String.Empty;
                }
            }

            m_PageIsActive = true;
        }

        /// <summary>
        /// An empty or null string always passes. A non-empty string passes only on an exact,
        /// case-sensitive match with a restricted name. Example: if Update kept two names, a third
        /// name fails and "" passes.
        /// </summary>
        bool CheckEnteredScanPmtValue(String pmtString)
        {
            if (m_RestrictedValues != null && m_RestrictedValues.Count() > 0)
            {
                if (String.IsNullOrEmpty(pmtString))
                {
                    return true;
                }

                foreach (string media in m_RestrictedValues)
                {
                    if (media.Equals(pmtString))
                    {
                        return true;
                    }
                }

                return false;
            }
            return true;
        }

        #endregion

        #region Operations

        /// <summary>
        /// For named-only values the list shows the names plus an empty entry. For other values it
        /// binds the discrete values themselves. The step link is created only when a property is
        /// given.
        /// </summary>
        void Initialize( INumericProperty value, String labelText, IEditorComponent comp )
        {
            m_EditMethod = comp.EditMethod;
            if ( value != null )
            {
                m_Property = value;
                if ( value.DataType != null && value.DataType.DiscreteValues != null )
                {
                    m_AllowedValues = value.DataType.DiscreteValues;
                    if ( value.DataType.DiscreteValues.HasNamedValuesOnly )
                    {
                        IList<String> dataSource = new List<String>();
                        foreach(var x in value.DataType.DiscreteValues)
                        {
                            dataSource.Add(x.Name);
                        }
                        dataSource.Add(String.Empty);
                        propertyValue.DataSource = dataSource;
                    }
                    else
                    {
                        propertyValue.DataSource = value.DataType.DiscreteValues.ToArray();
                    }
                }
                laPropertyName.Text = labelText;
                m_PropertyStep = comp.EditMethod.CreateStepLink( value, comp, SeparationMethodStage.DeviceCommands );
            }
        }

        /// <summary>
        /// Saves the text when in DropDown style, or else the selected index. It then rebinds the
        /// list to the restricted names that are also allowed, adds an empty entry in method-edit
        /// mode, and restores the saved state. Example: with index 3 saved and two kept names plus
        /// the empty entry, 3 is not below 3 items, so the index is not restored.
        /// </summary>
        public void Update(IEnumerable<IDiscreteValue<double>> restrictedValueSet)
        {
            if ( m_Property == null || m_AllowedValues == null )
            {
                return;
            }

            if (restrictedValueSet != null)
            {
                int selectedIndex = 0;
                string selectedText = String.Empty;
                if (propertyValue.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    selectedText = propertyValue.Text;
                }
                else
                {
                    selectedIndex = propertyValue.SelectedIndex;
                }
                m_InternalTrigger = true;
                m_RestrictedValues.Clear();
                propertyValue.DataSource = null;

                IList<String> dataSource = new List<String>();
                foreach (IDiscreteValue<double> value in restrictedValueSet)
                {
                    if (m_AllowedValues.Contains(value))
                    {
                        dataSource.Add(value.Name);
                        m_RestrictedValues.Add(value.Name);
                    }
                }
                if (this.m_EditMethod.Mode == EditMode.EditMethod)
                {
                    dataSource.Add(String.Empty);
                }
                propertyValue.DataSource = dataSource;

                if (String.IsNullOrEmpty(selectedText))
                {
                    if (propertyValue.Items != null && selectedIndex < propertyValue.Items.Count)
                    {
                        propertyValue.SelectedIndex = selectedIndex;
                    }
                }
                else
                {
                    propertyValue.Text = selectedText;
                }
                m_InternalTrigger = false;
            }
        }

        #endregion
    }
}
