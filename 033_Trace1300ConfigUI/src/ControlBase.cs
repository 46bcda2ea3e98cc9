/*
 * Provides a base user control for configuration pages, whose subclasses override the empty hooks
 * SetControlLimits, EnableDisableControls and ValidateControls. Outside the designer, the first
 * two hooks run in that order each time the control becomes visible, and Selected runs all three.
 * SetError records a validation message on a control, Errors exposes the collected messages, and
 * ClearErrors removes them. Static helpers bind a ComboBox to key/text pairs and format range
 * labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using GcUtils;
using ConfigurationHelper = GcUtils.ConfigurationHelper;
using CmHelpers;

namespace Trace1300.ConfigUI
{
    public class ControlBase : UserControl
    {
        /// <summary>
        /// Turns an item into the text the combo box displays for it.
        /// </summary>
        public delegate string KeyToValue<T>(T obj);

        /// <summary>
        /// Holds one ErrorProvider per SetError call, kept in step with m_ErrorStrings so that
        /// ClearErrors can empty both together.
        /// </summary>
        private List<ErrorProvider> m_Errors = new List<ErrorProvider>();
        private List<string> m_ErrorStrings = new List<string>();

        protected ControlBase()
        {
            InitializeComponent();
            VisibleChanged += OnVisibleChanged;
        }

        internal List<string> Errors
        {
            // Returns the live list rather than a copy, so callers see later SetError and
            // ClearErrors changes.
            get { return m_ErrorStrings; }
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (Visible && !DesignMode)
            {
                SetControlLimits();
                EnableDisableControls();
            }
        }

        protected void OnNumericUpDownLeavePreventEmpty(object sender, EventArgs e)
        {
            var numUpDown = sender as NumericUpDown;
            // When the user blanks the box and leaves it, this writes the current Value back as
            // text in the current culture, so the field is never left empty.
            if (numUpDown != null && numUpDown.Text == string.Empty)
            {
                numUpDown.Text = numUpDown.Value.ToString(CultureInfo.CurrentCulture);
            }
        }

        protected virtual void SetControlLimits()
        {
        }

        protected virtual void EnableDisableControls()
        {
        }

        [Localizable(false)]
        public static void BindComboBox<T>(ComboBox combo, BindingSource bindingSource, string dataMember, IEnumerable<T> dataSource, KeyToValue<T> keyToValue)
        {
            // Binds the combo's SelectedValue by default.
            BindComboBox(combo, "SelectedValue", bindingSource, dataMember, dataSource, keyToValue);
        }

        [Localizable(false)]
        public static void BindComboBox<T>(ComboBox combo, string propertyName, BindingSource bindingSource, string dataMember, IEnumerable<T> dataSource, KeyToValue<T> keyToValue)
        {
            // Drops earlier bindings so that calling this again on the same combo does not stack a
            // second binding.
            combo.DataBindings.Clear();

            var dataSourceList = new List<KeyValuePair<T, string>>();
            if (dataSource != null)
            {
                foreach (var item in dataSource)
                {
                    // A null dataSource gives an empty list. For example, an enum value Mode.Fast
                    // with text "Fast" is shown as "Fast", and Mode.Fast is written to dataMember.
                    dataSourceList.Add(new KeyValuePair<T, string>(item, keyToValue(item)));    // using a T key allows the client to use enums or any other type as key
                }
            }

            // Mono keeps a cleared binding listening: the new list selects its first item, which it would write into the
            // source's current item, unless that source is suspended meanwhile.
            bindingSource.SuspendBinding();
            combo.DataSource = new BindingSource { DataSource = dataSourceList };
            combo.DisplayMember = "Value";
            combo.ValueMember = "Key";
            bindingSource.ResumeBinding();
            // With OnPropertyChanged, every selection change is written to the source at once
            // rather than on validation.
            combo.DataBindings.Add(propertyName, bindingSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged);
        }

        protected void SetError(Control control, [Localizable(true)] string value)
        {
            // Each error gets its own provider, so several controls can show icons and messages at
            // the same time.
            var error = new ErrorProvider();
            error.SetError(control, value);
            m_Errors.Add(error);
            m_ErrorStrings.Add(value);
        }

        protected void ClearErrors()
        {
            m_Errors.ForEach(err => { err.Clear(); });
            m_Errors.Clear();
            m_ErrorStrings.Clear();
        }

        public virtual void Selected()
        {
            if (!DesignMode)
            {
                SetControlLimits();
                EnableDisableControls();
                // Unlike a visibility change, selecting the page also revalidates it.
                ValidateControls();
            }
        }

        internal virtual void ValidateControls()
        {
        }

        public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property)
        {
            // The overloads chain. Missing limits come from the property's user range limits, and
            // a null property gives an empty label.
            return property == null ? string.Empty : GetRangeLabel(property, property.RangeLabelLowerLimitUser);
        }
        public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property, double minVal)
        {
            return property == null ? string.Empty : GetRangeLabel(property, property.RangeLabelUpperLimitUser, minVal);
        }

        public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property, double maxVal, double minVal)
        {
            return property == null ? string.Empty : GetRangeLabel(maxVal, minVal, property.Digits, property.UserDefinedUnit);
        }

        public static string GetRangeLabel(double maxVal, double minVal, int digits, UnitConversion.PhysUnitEnum unit)
        {
            // Digits sets the decimal places. For example, digits 2, min 0 and max 10.5 give
            // "[0.00...10.50 unit]", formatted in the current culture.
            return string.Format("[{0:f" + digits + "}...{1:f" + digits + "} {2}]", minVal, maxVal,
                UnitConversionEx.PhysUnitName(unit));
        }

        #region Designer based Code-Behind

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlBase));
            SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ControlBase";
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;

        #endregion
    }
}
