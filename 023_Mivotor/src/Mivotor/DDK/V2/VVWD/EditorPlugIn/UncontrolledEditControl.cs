#region Using directives

using System;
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
    /// <summary>
    /// This user control encapsulates a text box which allows to edit a value of a property of the affected symbol.
    /// </summary>
	public partial class UncontrolledEditControl : UserControl, IInitPage
	{
		#region Member Fields

		/// <summary>
		/// Inclusive bounds for valid entries. CheckValue tests against them, and Initialize and
		/// AdaptRange show them in the range label.
		/// </summary>
		protected double m_LowerLimit;
		protected double m_UpperLimit;

		protected bool m_PageInitializeCalled;

        protected bool m_ModifiedProperty;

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

        protected object m_KeyToLock = new object();

        #endregion

		#region UncontrolledEditControl constructor methods

		/// <summary>
		/// UncontrolledEditControl constructor method
		/// </summary>
		public UncontrolledEditControl()
		{
			InitializeComponent();

			// Handlers are wired only here. The labelled constructor chains to this one, so they
			// exist before the help presenter is created.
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
		public UncontrolledEditControl(string labelText, double lowerLimit, double upperLimit, string helpText) : this()
		{
            // Only this constructor creates m_IconErrorPresenter, which CheckValue uses on every
            // invalid entry.
            m_LowerLimit = lowerLimit;
            m_UpperLimit = upperLimit;

            laPropertyName.Text = labelText;
            laPropertyName.Name = "laPropertyName";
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
			laRange.Text = String.Format("[{0}...{1}{2}]", m_LowerLimit, m_UpperLimit, Resources.Label_Unit_Min);
		}

		private void UncontrolledEditControlLoad(object sender, EventArgs e)
		{
			if (!m_PageInitializeCalled)
			{
				// Initialize must run before the control loads; it also fills the range label.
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
			// Re-checks the current text, so an entry that was valid under the old range may now
			// show an error.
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
                    // Parsing uses the current culture with NumberStyles.Number: sign and
                    // separators are allowed, an exponent is not.
                    m_ErrorProvider.SetError(propertyValue, string.Format(Resources.InvalidRetentionTime, m_LowerLimit, m_UpperLimit));
                    // Show the error icon
                    if (m_IconErrorPresenter != null)
                    {
                        m_IconErrorPresenter.ShowErrorProvider = true;
                        m_IconErrorPresenter.ShowHelpBubble = false;
                    }
                    return false;
                }
                // Inclusive: with limits 1 and 5, "5" passes and "5.1" fails. Text rejected by
                // IsNumber never reaches this comparison.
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
            return Double.TryParse(value, NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ret);
        }

		private double ConvertStringToDouble(string value)
		{
			double ret;
			// Gives 0 if parsing fails, so call it only on text that IsNumber has accepted.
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
                CheckValue();
                // Set even for invalid text. The lock keeps the check and the flag update together
                // with respect to ResetModified.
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
			// Cancelling keeps focus in the box until the entry is empty or within range.
			e.Cancel = !CheckValue();
		}

        /// <summary>
        /// Virtual so a derived control can act on the modified flag before it is cleared here.
        /// </summary>
        internal virtual void UncontrolledEditControlLeave(object sender, EventArgs e)
        {
            ResetModified();
        }
	}
}
