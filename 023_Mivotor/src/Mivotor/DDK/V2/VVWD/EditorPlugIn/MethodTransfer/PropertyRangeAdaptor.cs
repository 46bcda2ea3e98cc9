using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// The UI control to be used inside the table of the TranslateMethodWizard's
    /// SelectEnsureRangesPage.
    /// Displays a property symbol for the user which needs to be fitted into
    /// its known allowed range in the target instrument.
    /// The user can edit this grid control's value and may ensure it's fitted into
    /// the target's possible symbol's range when pressing the OK button.
    /// </summary>
    public partial class PropertyRangeAdaptor : UserControl
    {
        #region Private Members

        /// <summary>
        /// Only its ToString() is used, as the stage name shown for system-setup settings.
        /// </summary>
        private const SeparationMethodStage SystemSetupStage = (SeparationMethodStage)(-40000);

        private MethodTime m_time;
        private ISymbol m_targetSymbol;
        private double? m_newValue;

        #endregion

        #region Constructors

        public PropertyRangeAdaptor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for use with the SystemSetupTimeStep.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="targetSymbol"></param>
        internal PropertyRangeAdaptor(string oldValue, ISymbol targetSymbol)
        {
            InitializeComponent();
            // System-setup settings have no stage or time of their own, so they are shown under
            // the constant's name at the initial time.
            this.StageName = SystemSetupStage.ToString();
            this.Time = MethodTime.Initial;
            this.OldValue = oldValue;
            // SourceSymbolStep is left null by this constructor.
            this.TargetSymbol = targetSymbol;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="stageName"></param>
        /// <param name="time"></param>
        /// <param name="oldValue"></param>
        /// <param name="targetSymbol"></param>
        /// <param name="symbolStep"></param>
        internal PropertyRangeAdaptor(string stageName, MethodTime time, string oldValue, ISymbol targetSymbol,
            ISymbolStep symbolStep)
        {
            InitializeComponent();

            this.StageName = stageName;
            this.Time = time;
            this.OldValue = oldValue;
            this.TargetSymbol = targetSymbol;
            this.SourceSymbolStep = symbolStep;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// returns the property's stage name.
        /// </summary>
        internal string StageName { get; private set; }

        /// <summary>
        /// returns the MethodTime of the property.
        /// </summary>
        internal MethodTime Time
        {
            get { return m_time; }
            set
            {
                m_time = value;
                // The initial time is shown as its own text; any other time is shown in minutes
                // with three decimals, so 2.5 becomes "2.500 min".
                if (this.Time.IsInitial)
                {
                    m_lblTime.Text = this.Time.ToString();
                }
                else
                {
                    m_lblTime.Text = string.Format("{0:f3} min", this.Time.Minutes);
                }
            }
        }

        /// <summary>
        /// Returns the old value of the property's step.
        /// </summary>
        internal string OldValue
        {
            // The old value is kept only in the label's text; there is no separate field.
            get { return m_lblOldValue.Text; }
            set { m_lblOldValue.Text = value; }
        }

        /// <summary>
        /// Returns the corresponding ISymbolStep in the source method being translated.
        /// </summary>
        internal ISymbolStep SourceSymbolStep { get; set; }

        /// <summary>
        /// returns the property's symbol path.
        /// </summary>
        internal ISymbol TargetSymbol
        {
            get { return m_targetSymbol; }
            set
            {
                m_targetSymbol = value;
                // The value must not be null, because its Path is read here.
                m_teboNewValue.SymbolPath = m_targetSymbol.Path;
                // Only numeric properties get a range text; for any other symbol the label keeps
                // its designer text.
                if (this.TargetSymbol is INumericProperty)
                {
                    var symbol = (INumericProperty)this.TargetSymbol;
                    var formatInfo = new NumericFormatInfo();
                    formatInfo.UseUnits = true;
                    m_lblNewRange.Text = symbol.DataType.FormatRange(formatInfo);
                }
                m_lblTargetPath.Text = m_targetSymbol.Path;
            }
        }

        /// <summary>
        /// Returns the new value in target instrument units
        /// which needs to be transfered to the target's property symbol step.
        /// May return null in case the user entered an invalid value.
        /// </summary>
        internal double? NewValue
        {
            get { return m_newValue; }
        }

        #endregion

        #region Private Methods and EventHandlers

        /// <summary>
        /// Initialized dunring an internal validation cycle in "m_teboNewValue_Validating".
        /// </summary>
        internal bool ValueIsOutOfRange;

        /// <summary>
        /// e.Cancel is never set, so focus can leave a box holding an invalid value; callers read
        /// ValueIsOutOfRange and NewValue instead.
        /// </summary>
        private void m_teboNewValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reset first so a result from an earlier validation does not carry over; non-numeric
            // symbols always end up false and leave NewValue unchanged.
            ValueIsOutOfRange = false;
            if (this.TargetSymbol is INumericProperty)
            {
                var numericProperty = (INumericProperty)this.TargetSymbol;
                var result = numericProperty.DataType.TryParse(m_teboNewValue.Text, out m_newValue, NumericFormatInfo.DefaultFormat);
                // An empty message clears the error icon; a non-empty one marks the box.
                errorProvider1.SetError(m_teboNewValue, result.ErrorMessage);
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    ValueIsOutOfRange = true;
                }
            }
        }

        #endregion
    }
}
