/*
 * A WinForms user control edits a scan start time in minutes. It checks the text against a numeric
 * range in the current culture, and reports bad entries through an ErrorProvider and an
 * IconErrorPresenter. Text changes set a modified flag. When the box loses focus with a valid
 * modified value, the handler asks Utils to drop the detector's existing "Scan" steps and, if the
 * box is not empty, adds a new Scan step at that time in the edit method. Initialize must run
 * before Load, and Init must run before Leave, LoadValueFromScript or RemoveTimeStep, because
 * those dereference the stored detector, method and page.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.DataBinding;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;


#endregion

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    public partial class UncontrolledEditControlScanStartTime : UserControl, IInitPage
    {
        #region Control Variables

        /// <summary>
        /// Set only by Init and null until then.
        /// </summary>
        private IDetector m_Detector;
        private IEditMethod m_EditMethod;
        private IPage m_Page;

        #endregion

        #region Member Fields

        /// <summary>
        /// Inclusive bounds for CheckValue, e.g. with 0 and 10, "10" passes and "10.5" fails. The
        /// parameterless constructor leaves both at 0, so only "0" or an empty box is accepted
        /// until AdaptRange runs.
        /// </summary>
        protected double m_LowerLimit;
        protected double m_UpperLimit;

        /// <summary>
        /// Set by Initialize and checked in the Load handler.
        /// </summary>
        protected bool m_PageInitializeCalled;

        protected bool m_ModifiedProperty;

        /// <summary>
        /// Created only by the four-argument constructor, so every use is null-checked.
        /// </summary>
        protected IconErrorPresenter m_IconErrorPresenter;

        #endregion

        #region Properties

        /// <summary>
        /// Access to UncontrolledEditControl label showing the property name
        /// </summary>
        public Label PropertyNameLabel
        {
            get { return laPropertyName; }
            set { laPropertyName = value; }
        }

        /// <summary>
        /// Access to UncontrolledEditControl label showing the property range
        /// </summary>
        public Label RangeLabel
        {
            get { return laRange; }
            set { laRange = value; }
        }

        /// <summary>
        /// Access to UncontrolledEditControl text box showing the property value
        /// </summary>
        public TextBox PropertyValueTextBox
        {
            get { return propertyValue; }
            set { propertyValue = value; }
        }

        #endregion

        #region Member Fields

        /// <summary>
        /// Guards writes to m_ModifiedProperty; IsModified reads it without taking the lock.
        /// </summary>
        protected object m_KeyToLock = new object();

        #endregion

        #region UncontrolledEditControl constructor methods

        /// <summary>
        /// UncontrolledEditControl constructor method
        /// </summary>
        public UncontrolledEditControlScanStartTime()
        {
            // Must come first, because the handlers below attach to propertyValue, which is
            // created here.
            InitializeComponent();

            Load += UncontrolledEditControlLoad;
            propertyValue.Validating += UncontrolledEditControlValidating;
            propertyValue.Validated += UncontrolledEditControlValidated;
            propertyValue.TextChanged += UncontrolledEditControlTextChanged;
            propertyValue.Leave += UncontrolledEditControlLeave;
        }


        /// <summary>
        /// UncontrolledEditControl constructor method including label/value
        /// </summary>
        /// <param name="labelText">Label of the property</param>
        /// <param name="lowerLimit">Lower limit of valid values</param>
        /// <param name="upperLimit">Upper limit of valid values</param>
        /// <param name="helpText">Help text bubble text of this field</param>
        public UncontrolledEditControlScanStartTime(string labelText, double lowerLimit, double upperLimit, string helpText) : this()
        {
            m_LowerLimit = lowerLimit;
            m_UpperLimit = upperLimit;

            laPropertyName.Text = labelText;
            laPropertyName.Name = "laPropertyName";
            // Starts the presenter in help-bubble mode; CheckValue switches it to the error icon
            // on bad input.
            AddHelpHandler(PropertyValueTextBox, helpText);
        }

        private void AddHelpHandler(Control userControl, string helpText)
        {
            if (userControl != null)
            {
                m_IconErrorPresenter = new IconErrorPresenter(userControl, null) { HelpText = helpText, ShowHelpBubble = true };
            }
        }

        #endregion

        /// <summary>
        /// Initialize method which gets called befor page starts to show.
        /// </summary>
        /// <param name="page">not used anymore</param>
        /// <param name="editMethod">not used anymore</param>
        [Localizable(false)]
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_PageInitializeCalled = true;
            // For limits 0 and 10 the label reads "[0...10", then the unit resource text, then
            // "]", with the numbers formatted in the current culture.
            laRange.Text = String.Format("[{0}...{1}{2}]", m_LowerLimit, m_UpperLimit, Resources.Label_Unit_Min);
        }

        private void UncontrolledEditControlLoad(object sender, EventArgs e)
        {
            if (!m_PageInitializeCalled)
            {
                // Raised when the control loads without Initialize having been called first.
                throw new InvalidOperationException(Resources.ErrMissingInitCall);
            }
        }

        /// <summary>
        /// Method to adapt the range of valid values.
        /// </summary>
        /// <param name="lowerLimit">Lower limit of valid values</param>
        /// <param name="upperLimit">Upper limit of valid values</param>
        public void AdaptRange(double lowerLimit, double upperLimit)
        {
            m_LowerLimit = lowerLimit;
            m_UpperLimit = upperLimit;

            laRange.Text = String.Format("[{0}...{1}{2}]", m_LowerLimit, m_UpperLimit, Resources.Label_Unit_Min);
            // Rechecks the current text so the error display follows the new limits.
            CheckValue();
        }

        /// <summary>
        /// Method to check for valid property value
        /// </summary>
        /// <returns>True if value is valid</returns>
        protected bool CheckValue()
        {
            // Allow empty box - not a value is accepted in case of retention time!!
            if (!String.IsNullOrEmpty(propertyValue.Text))
            {
                // showing error message on invalid entry
                if (!IsNumber(propertyValue.Text))
                {
                    // An empty box skips both checks and counts as valid; non-numeric text fails
                    // here before any range test.
                    m_ErrorProvider.SetError(propertyValue, string.Format(Resources.InvalidRetentionTime, m_LowerLimit, m_UpperLimit));
                    // Show the error icon
                    if (m_IconErrorPresenter != null)
                    {
                        m_IconErrorPresenter.ShowErrorProvider = true;
                        m_IconErrorPresenter.ShowHelpBubble = false;
                    }
                    return false;
                }
                // The text is parsed twice, once per bound, e.g. "12" against 0..10 fails the
                // upper test.
                if (ConvertStringToDouble(propertyValue.Text) < m_LowerLimit || ConvertStringToDouble(propertyValue.Text) > m_UpperLimit)
                {
                    m_ErrorProvider.SetError(propertyValue, string.Format(Resources.InvalidRetentionTime, m_LowerLimit, m_UpperLimit));
                    // Show the error icon
                    if (m_IconErrorPresenter != null)
                    {
                        m_IconErrorPresenter.ShowErrorProvider = true;
                        m_IconErrorPresenter.ShowHelpBubble = false;
                    }
                    return false;
                }
            }
            // Reached for valid or empty text; it hides the error and brings back the help bubble.
            m_ErrorProvider.Clear();
            if (m_IconErrorPresenter != null)
            {
                m_IconErrorPresenter.ShowErrorProvider = false;
                m_IconErrorPresenter.ShowHelpBubble = true;
            }
            return true;
        }

        private bool IsNumber(String value)
        {
            double ret;
            // NumberStyles.Number allows a sign, whitespace and group separators but no exponent,
            // and the current culture decides the decimal separator, so "1,5" means 1.5 under a
            // comma-decimal culture.
            return Double.TryParse(value, NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ret);
        }

        private double ConvertStringToDouble(string value)
        {
            double ret;
            // The result of TryParse is ignored, so unparsable text yields 0; callers check
            // IsNumber or CheckValue first.
            Double.TryParse(value, NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ret);
            return ret;
        }

        /// <summary>
        /// Event handler for text changing
        /// </summary>
        private void UncontrolledEditControlTextChanged(object sender, EventArgs e)
        {
            lock (m_KeyToLock)
            {
                // Runs on every change, including programmatic Text assignments, and marks the
                // value modified even when it is invalid.
                CheckValue();
                m_ModifiedProperty = true;
            }
        }

        /// <summary>
        /// Reset modified flag 
        /// </summary>
        internal void ResetModified()
        {
            lock (m_KeyToLock)
            {
                m_ModifiedProperty = false;
            }
        }

        /// <summary>
        /// Get modified flag 
        /// </summary>
        internal bool IsModified()
        {
            return m_ModifiedProperty;
        }

        /// <summary>
        /// Event handler on validation done
        /// </summary>
        private void UncontrolledEditControlValidated(object sender, EventArgs e)
        {
            m_ErrorProvider.Clear();
        }

        /// <summary>
        /// Event handler on validation processing
        /// </summary>
        private void UncontrolledEditControlValidating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the box while the value is invalid.
            e.Cancel = !CheckValue();
        }

        internal void Init(IDetector detector, IEditMethod editMethod, IPage page)
        {
            // Stores the references later used by the Leave handler, LoadValueFromScript and
            // RemoveTimeStep.
            m_Detector = detector;
            m_EditMethod = editMethod;
            m_Page = page;

        }


        internal void UncontrolledEditControlLeave(object sender, EventArgs eventArgs)
        {
            // Does nothing unless a TextBox raised the event and the text changed since the last
            // reset.
            if ((sender is TextBox) && IsModified())
            {
                if (CheckValue())
                {
                    // Removal happens before the empty-text check, so clearing the box and leaving
                    // drops the Scan step without adding a new one.
                    string symbolPath = m_Detector.Symbol.Child("Scan").Path;
                    Utils.ScriptRemoveSymbols(m_EditMethod, symbolPath);

                    if (String.IsNullOrEmpty(PropertyValueTextBox.Text))
                    {
                        return;
                    }

                    // For example, "2.5" becomes a time step at 2.5 minutes, created or reused by
                    // GetOrCreateTimeStep.
                    MethodTime mt = MethodTime.FromMinutes(ConvertStringToDouble(PropertyValueTextBox.Text));
                    ITimeStep timeStep = m_EditMethod.GetOrCreateTimeStep(mt);
                    // The command is taken from the page component's symbol, while the removal
                    // path came from m_Detector's symbol.
                    ICommand command = m_Page.Component.Symbol.Child("Scan") as ICommand;
                    ISymbolStep symbolStep = m_EditMethod.CreateStep(command, m_Page.Component);
                    timeStep.SymbolSteps.Add(symbolStep);
                }
                // The flag is cleared even when the value was invalid, so nothing is written until
                // the text is edited again.
                ResetModified();
            }
        }

        /// <summary>
        /// Fills values for UI controls from script. Called from Controller
        /// </summary>
        internal void LoadValueFromScript()
        {
 
            string symbolPath = m_Detector.Symbol.Child("Scan").Path;
            // Reads the Scan steps of the time program stage for the detector's symbol path.
            List<ISymbolStep> allSymbolSteps = Utils.ScriptGetAllSymbolSteps(m_EditMethod, symbolPath, SeparationMethodStage.TimeProgram);
            if (allSymbolSteps.Count > 0)
            {
                foreach (ISymbolStep symbolStep in allSymbolSteps)
                {
                    // Only the first step is used, because the loop returns after one pass.
                    // Setting Text raises TextChanged, which leaves the control marked as
                    // modified.
                    PropertyValueTextBox.ResetText();
                    PropertyValueTextBox.Text = symbolStep.TimeStep.Time.Minutes.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    return;
                }
            }
        }


        internal void RemoveTimeStep()
        {
            // Clearing the box first raises TextChanged, so the control is marked modified after
            // the steps are removed.
            PropertyValueTextBox.ResetText();
            string symbolPath = m_Detector.Symbol.Child("Scan").Path;
            Utils.ScriptRemoveSymbols(m_EditMethod, symbolPath);
        }
    }
}
