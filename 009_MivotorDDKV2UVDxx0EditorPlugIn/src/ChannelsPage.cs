/*
 * Backs a wizard page of the instrument method editor where the user edits detector channels,
 * optional 3D field limits and the data collection rate (DCR). Construct the page first and then
 * call Initialize, since Initialize supplies the page and method that the rest of the code reads.
 * Initialize wires three page events: PageEnter records which channels are active and fills in the
 * peak width; PageValidation checks wavelengths and deletes time-table steps of channels switched
 * off since entry; WizardFinish adds or removes an Autozero step. A peak width typed by the user
 * is turned into a recommended DCR, which is copied to the DCR combo box while the
 * recommended-values check box is set.
 */
namespace Mivotor.DDK.V2.UVDxx0.EditorPlugIn
{
  using System;
  using System.Globalization;
  using System.Windows.Forms;
  using System.Collections.Generic;
  using System.Linq;

  using Mivotor.Chromeleon.Help;

  using Chromeleon.DDK.V2.InstrumentMethodEditor;
  using Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
  using IChannelDescription = Chromeleon.DDK.V2.InstrumentMethodEditor.IChannelDescription;
  using IChannelEditor = Chromeleon.DDK.V2.InstrumentMethodEditor.IChannelEditor;
  using Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
  using Chromeleon.DDK.V2.Symbols;
  using Chromeleon.DDK.V2.Symbols.Client;
  using SignalParameterHelpForm = Mivotor.DDK.V2.VWD3x00.EditorPlugIn.SignalParameterHelpForm;

  public class ChannelsPage : UserControl, IInitPage
  {
    /// <summary>
    /// Cast to SeparationMethodStage and passed as the stage key when the Autozero step is inserted
    /// or looked up.
    /// </summary>
    private const int InitialStageKeyValue = -10000;

    /// <summary>
    /// Smallest gap allowed between the 3D minimum and maximum wavelength, enforced by the
    /// constraint added in Initialize3DFieldSettings.
    /// </summary>
    private readonly double MinWavelengthDiff = 20;
    /// <summary>
    /// Peak widths from MinPeakWidth to MaxPeakWidth, both ends included, are accepted; the same
    /// bounds are shown to two decimals in the range label.
    /// </summary>
    private readonly double MinPeakWidth = 0.02;
    private readonly double MaxPeakWidth = 10;

    private IPage m_Page;
    private IEditMethod m_EditMethod;
    private IDetector m_Detector;
    private IChannelDescription m_ChannelDescription3DField;
    private List<ChannelGridColumnInfo> m_PropertiesToEdit;
    private PropertyStepTextController m_DcrController;
    private IChannelEditor m_3DFieldEditor;
    private DcrCalculator m_DcrCalculator;
    /// <summary>
    /// Snapshot of each channel editor's Activated flag, taken on page enter and indexed like
    /// ChannelGridControl.ChannelsEditors; validation compares it with the current state to find
    /// channels switched off since entry.
    /// </summary>
    private bool[] m_channelActivatedInitially;

    private System.ComponentModel.IContainer components = null;

    public ChannelsPage(IDetector detector, IChannelDescription channelDescription3Dfield, List<ChannelGridColumnInfo> propertiesToEdit)
    {
      if (detector == null)
      {
        throw new ArgumentNullException("detector");
      }
      this.m_Detector = detector;
      this.m_ChannelDescription3DField = channelDescription3Dfield;
      this.m_PropertiesToEdit = propertiesToEdit;

      this.InitializeComponent();

      // UpdatePageVisible reads m_Page, which is set only in Initialize, so the page must be
      // initialized before the detector's selection can change.
      this.m_Detector.SelectedChanged += this.DetectorSelectionChanged;
    }

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      this.m_Page = page;
      this.m_EditMethod = editMethod;
      (this.m_Page as IPageHelpSupport).TopicId = HelpTopicId.UvPageChannels;

      // The order matters: the channel grid must exist before Initialize3DFieldSettings searches
      // its editors for the 3D field channel.
      this.InitDcrAndResponseTime();
      this.InitializeChannelGrid();
      this.Initialize3DFieldSettings();
      this.m_Page.Component.PageEnterEvent += this.Component_PageEnterEvent;
      this.m_Page.Component.PageValidationEvent += this.Component_PageValidationEvent;
      this.m_Page.Component.WizardFinishEvent += this.WizardFinished;
    }

    private void InitDcrAndResponseTime()
    {
      // Without a DCR property the peak-width controls are disabled and m_DcrCalculator stays
      // null, which makes UpdateProposedAcquisitionParameters and the DCR part of the page-enter
      // handler do nothing.
      var dcrProperty = this.m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
      if (dcrProperty == null)
      {
        this.m_CheckBoxUseRecommendedValues.Enabled = false;
        this.m_TextBoxPeakwidth.Enabled = false;
        this.m_RangePeakWidth.Enabled = false;
        this.m_DcrCalculator = null;
        return;
      }

      this.m_DcrController = new PropertyStepTextController(this.m_Page.Component, this.m_ComboBoxDcr, dcrProperty);

      this.m_DcrCalculator = new DcrCalculator(this.m_Page.Component.Symbol);
      if (this.m_ComboBoxDcr.Items.Count <= 1) // if there are items provided by symbol definition, the items count is 1 and we want to keep them as recommended dcr values
      {
        this.m_ComboBoxDcr.Items.Clear(); // remove the empty item
        this.m_ComboBoxDcr.Items.Add(string.Empty); // add empty item at top

        var dataType = dcrProperty.DataType;
        // The combo then holds an empty first entry followed by the calculator's preferred values,
        // each formatted with the default numeric format.
        double[] preferredValues = this.m_DcrCalculator.GetPreferredValues(dcrProperty);
        foreach (double value in preferredValues)
        {
          this.m_ComboBoxDcr.Items.Add(dataType.ToString(value, NumericFormatInfo.DefaultFormat));
        }
      }
      this.m_RangePeakWidth.Text = string.Format(Properties.Resources.PeakWidthRange,
                                                            this.MinPeakWidth.ToString("N2", NumberFormatInfo.CurrentInfo),
                                                            this.MaxPeakWidth.ToString("N2", NumberFormatInfo.CurrentInfo));
      // Setting Checked raises CheckedChanged, which returns at once when no device view session
      // is open.
      if (this.m_Page.Component.EditMethod.Mode == EditMode.EditMethod)
      {
        this.m_CheckBoxUseRecommendedValues.Checked = true;
      }
    }

    private void InitializeChannelGrid()
    {
      // if the Acquisition On property is not editable the conditional columns are not added to the channel grid with "AddConditionalColumn" = 0 
      // method => we have to explicitly enable the gris columns we want to show by setting the flags true
      this.m_ChannelGridControl.AcquisitionOnEnabled = true;
      this.m_ChannelGridControl.AcquisitionTimesVisible = true;
      // The grid receives its own list copy of the detector's channels.
      this.m_ChannelGridControl.Init(this.m_Page.Component, new List<IChannelDescription>(m_Detector.Channels), this.m_PropertiesToEdit);
      // Sized after Init so that it has exactly one slot per channel editor.
      this.m_channelActivatedInitially = new bool[this.m_ChannelGridControl.ChannelsEditors.Count];
    }

    private void Initialize3DFieldSettings()
    {
      this.m_3DFieldEditor = null;
      if (this.m_ChannelDescription3DField != null)
      {
        foreach (var channelEditor in this.m_ChannelGridControl.ChannelsEditors)
        {
          // Symbols are compared by reference; the first editor whose channel symbol matches
          // becomes the 3D field editor.
          if (channelEditor.ChannelDescription.Symbol == this.m_ChannelDescription3DField.Symbol)
          {
            this.m_3DFieldEditor = channelEditor;
            break;
          }
        }

        var minProperty = this.m_ChannelDescription3DField.Symbol.Children["MinWavelength"] as IProperty;
        var maxProperty = this.m_ChannelDescription3DField.Symbol.Children["MaxWavelength"] as IProperty;
        var bunchWidthProperty = this.m_ChannelDescription3DField.Symbol.Children["BunchWidth"] as IProperty;

        // The three range controllers are built from the page component, a range label and a 3D
        // field property, and are not kept in fields.
        new PropertyRangeTextController(this.m_Page.Component, this.m_Range3DMinWavelength, minProperty);
        new PropertyRangeTextController(this.m_Page.Component, this.m_Range3DMaxWavelength, maxProperty);
        new PropertyRangeTextController(this.m_Page.Component, this.m_Range3DBunchwidth, bunchWidthProperty);
        var minMaxValueConstraintController = new BinaryConstraintController(this.m_Page.Component, this.m_Page.Component.Symbol, m_PropertyStepTextBox3DMinWavelength.Controller, this.m_PropertyStepTextBox3DMaxWavelength.Controller);
        minMaxValueConstraintController.Constraints.Add(new BinaryConstraint(BinaryConstraintController.LowerThanConstraint, Properties.Resources.InvalidWavelengthLimits));
        // Example: minimum 200 and maximum 215 fail because 200 + 20 = 220 > 215; a maximum of 220
        // passes.
        minMaxValueConstraintController.Constraints.Add(new BinaryConstraint((lowerValue, higherValue) => lowerValue + this.MinWavelengthDiff <= higherValue, 
                                                                             string.Format(Properties.Resources.InvalidWavelengthRange, this.MinWavelengthDiff)));
        if (this.m_3DFieldEditor != null)
        {
          this.m_3DFieldEditor.ActivatedChanged += this.the3dChannelEditor_ActivatedChanged;
        }
      }
      else
      {
        this.m_Panel3DField.Visible = false;
      }
    }

    private void UpdatePageVisible()
    {
      // The page and its component are both enabled or disabled to follow the detector's Selected
      // flag.
      this.m_Page.Enabled = this.m_Detector.Selected;
      this.m_Page.Component.Enabled = this.m_Detector.Selected;
    }

    private void InsertAutozeroStep()
    {
      if (this.m_EditMethod.IsDeviceViewSessionOpen)
      {
        // Any existing Autozero step is removed first, so at most one is left in the first time
        // step.
        RemoveAutozeroStep();
        var autozeroSymbol = this.m_Page.Component.Symbol.Child("Autozero");
        if (autozeroSymbol != null)
        {
          var autozeroStep = this.m_EditMethod.CreateStep(autozeroSymbol, this.m_Page.Component);
          // The true argument is used here and the result is used without a null check, while
          // RemoveAutozeroStep passes false and checks for null.
          var firstTimeStep = this.m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)InitialStageKeyValue, true);
          if (FindStepInStage(autozeroSymbol.Path, firstTimeStep) == null)
          {
            // Index 0 places Autozero ahead of the other symbol steps in that time step.
            firstTimeStep.SymbolSteps.Insert(0, autozeroStep);
          }
        }
      }
    }

    private void RemoveAutozeroStep()
    {
      if (this.m_EditMethod.IsDeviceViewSessionOpen)
      {
        var autozeroSymbol = this.m_Page.Component.Symbol.Child("Autozero");
        var firstTimeStep = this.m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)InitialStageKeyValue, false);
        if (firstTimeStep != null && autozeroSymbol != null)
        {
          var step = FindStepInStage(autozeroSymbol.Path, firstTimeStep);
          if (step != null)
          {
            step.Remove();
          }
        }
      }
    }

    private static ISymbolStep FindStepInStage(string path, ITimeStep stage)
    {
      if (string.IsNullOrEmpty(path) || stage == null)
      {
        return null;
      }

      // Returns the first step whose symbol path matches exactly under the invariant culture, or
      // null when none matches.
      return stage.SymbolSteps.FirstOrDefault(step => string.Equals(step.Symbol.Path, path, StringComparison.InvariantCulture));
    }

    private void EnableDisable3DFieldParameters(bool userChanged)
    {
      if (this.m_3DFieldEditor == null)
      {
        return;
      }
      bool doEnable = this.m_3DFieldEditor.Activated;

      // The labels, range labels and text boxes always follow the 3D editor's Activated state.
      this.m_PropertyStepTextBox3DBunchWidth.Enabled =
      this.m_PropertyStepTextBox3DMinWavelength.Enabled =
      this.m_PropertyStepTextBox3DMaxWavelength.Enabled =
      this.m_Label3DBunchwidth.Enabled =
      this.m_Label3DMinWavelength.Enabled =
      this.m_Label3DMaxWavelength.Enabled =
      this.m_Range3DBunchwidth.Enabled =
      this.m_Range3DMinWavelength.Enabled =
      this.m_Range3DMaxWavelength.Enabled = doEnable;

      // The underlying editor components are switched only in EditMethod mode or after a user
      // toggle; the page-enter call passes false, so in other modes it leaves them unchanged.
      if (this.m_Page.Component.EditMethod.Mode == EditMode.EditMethod || userChanged)
      {
        this.m_PropertyStepTextBox3DBunchWidth.Controller.EditorComponent.Enabled = doEnable;
        this.m_PropertyStepTextBox3DMinWavelength.Controller.EditorComponent.Enabled = doEnable;
        this.m_PropertyStepTextBox3DMaxWavelength.Controller.EditorComponent.Enabled = doEnable;
      }
    }

    private void UpdateProposedAcquisitionParameters(bool setErrorProvider)
    {
      if (this.m_DcrCalculator == null)
      {
        return;
      }
      double peakWidth = 0;
      bool parsed = false;
      var textFromUser = this.m_TextBoxPeakwidth.Text;
      // Text that is empty or only whitespace counts as not parsed.
      if (textFromUser.Trim().Length > 0)
      {
        // explicitly tell the TryParse method which formatting to use. 
        parsed = double.TryParse(textFromUser, NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out peakWidth);
      }
      if (!parsed)
      {
        this.m_LabelRecommendedDCR.Text = string.Empty;
        if (setErrorProvider)
        {
          this.m_ErrorProvider.SetError(this.m_TextBoxPeakwidth, Properties.Resources.InvalidValue);
        }
        return;
      }
      // Example: 0.01 or 12 clears the recommendation and, when allowed, marks the box
      // ValueOutOfRange; 0.02 and 10 are accepted.
      if (peakWidth < this.MinPeakWidth || peakWidth > this.MaxPeakWidth)
      {
        this.m_LabelRecommendedDCR.Text = string.Empty;
        if (setErrorProvider)
        {
          this.m_ErrorProvider.SetError(this.m_TextBoxPeakwidth, Properties.Resources.ValueOutOfRange);
        }
        return;
      }
      var dcrValue = this.m_DcrCalculator.CalcValue(peakWidth, this.m_DcrCalculator.DcrProperty);
      if (dcrValue.HasValue == false)
      {
        this.m_LabelRecommendedDCR.Text = string.Empty;
        if (setErrorProvider)
        {
          this.m_ErrorProvider.SetError(this.m_TextBoxPeakwidth, Properties.Resources.InvalidValue);
        }
        return;
      }
      // Clear removes every error on this provider, not only the one on the peak-width box.
      if (setErrorProvider)
      {
        this.m_ErrorProvider.Clear();
      }

      ITypeNumeric dataType = this.m_DcrCalculator.DcrProperty.DataType;
      NumericFormatInfo format = new NumericFormatInfo(false);
      format.UseUnits = true;
      // The label shows the value with units, while the combo text below uses the default format
      // of the list items so it can match one of them.
      this.m_LabelRecommendedDCR.Text = string.Format(Properties.Resources.RecommendedValue, dataType.ToString(dcrValue, format));

      if (this.m_CheckBoxUseRecommendedValues.Checked)
      {
        this.m_ComboBoxDcr.Text = dataType.ToString(dcrValue.Value, NumericFormatInfo.DefaultFormat);
      }
    }

    private int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor)
    {
      // Returns 0 and removes nothing when the channel has no description, there is no edit
      // method, or no device view session is open.
      if (editor.ChannelDescription == null || this.m_EditMethod == null || this.m_EditMethod.IsDeviceViewSessionOpen == false)
      {
        return 0;
      }
      List<ISymbolStep> stepsToRemove = new List<ISymbolStep>();

      // Get the TimeTable stage.
      var timeTableSteps = this.m_EditMethod.Stages.GetStage(SeparationMethodStage.TimeProgram, false).TimeSteps;
      if (timeTableSteps == null || timeTableSteps.Count == 0)
      {
        return 0;
      }

      int channelStepsCount = 0;
      foreach (var step in timeTableSteps)
      {
        if (step != null)
        {
          foreach (var symbolStep in step.SymbolSteps)
          {
            // A step belongs to the channel when its symbol is the channel's child named by one of
            // the edited grid properties.
            for (int i = 0; i < this.m_PropertiesToEdit.Count; i++)
            {
              // remove all symbol steps from time table stage for the deactivated symbol/editor
              if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[i].PropertyName) == symbolStep.Symbol)
              {
                stepsToRemove.Add(symbolStep);
              }
            }
          }
        }
      }

      // Steps are collected first and removed afterwards, so no SymbolSteps collection is changed
      // while it is being enumerated.
      channelStepsCount = stepsToRemove.Count;
      // remove the collected symbol steps
      foreach (var symbolStep in stepsToRemove)
      {
        symbolStep.Remove();
      }

      return channelStepsCount;
    }

    #region event handler

    private void WizardFinished(object sender, System.EventArgs e)
    {
      // A selected detector gets the Autozero step; otherwise any existing one is removed.
      if (this.m_Detector.Selected == true)
      {
        this.InsertAutozeroStep();
      }
      else
      {
        this.RemoveAutozeroStep();
      }
    }

    private void DetectorSelectionChanged(object sender, EventArgs e)
    {
      this.UpdatePageVisible();
    }

    private void Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      this.m_ErrorProvider.Clear();
      if (this.m_DcrCalculator != null)
      {
        // When the current DCR maps back to a peak width, the recommended mode is restored and the
        // combo box is locked.
        var peakWidth = this.m_DcrCalculator.GetPeakWidth(this.m_DcrController.ValueAsDouble);
        if (peakWidth.HasValue)
        {
          this.m_CheckBoxUseRecommendedValues.Checked = true;
          this.m_ComboBoxDcr.Enabled = false;
          this.m_TextBoxPeakwidth.Text = peakWidth.Value.ToString("N2", NumberFormatInfo.CurrentInfo);
        }
        else if (this.m_Page.Component.EditMethod.Mode == EditMode.InstrumentMethod)
        {
          // In instrument method mode, a DCR with no matching peak width leaves the combo box for
          // manual entry.
          this.m_CheckBoxUseRecommendedValues.Checked = false;
          this.m_ComboBoxDcr.Enabled = true;
        }
        else
        {
          // Otherwise the peak width starts at MinPeakWidth, shown as "0.02"; setting the text
          // also raises TextChanged, which recomputes with error marking.
          peakWidth = this.MinPeakWidth;
          this.m_TextBoxPeakwidth.Text = peakWidth.Value.ToString("N2", NumberFormatInfo.CurrentInfo);
          this.UpdateProposedAcquisitionParameters(false);
        }
      }
      // Recorded on each entry so the validation pass only sees changes made during this visit to
      // the page.
      for (int i = 0; i < this.m_ChannelGridControl.ChannelsEditors.Count; i++)
      {
        this.m_channelActivatedInitially[i] = this.m_ChannelGridControl.ChannelsEditors[i].Activated;
      }

      if (this.m_3DFieldEditor != null)
      {
        EnableDisable3DFieldParameters(false);
      }
    }

    private void Component_PageValidationEvent(object sender, PageValidationArgs e)
    {
      // do the normal wavelength editing page checks
      if (e.Context == PageEventContext.TagRows)
      {
        // In the TagRows context each activated channel other than the 3D field needs a non-empty
        // Wavelength value; the first gap fails the page and returns before the deactivation pass
        // below.
        for (int i = 0; i < this.m_ChannelGridControl.ChannelsEditors.Count; i++)
        {
          IChannelEditor editor = this.m_ChannelGridControl.ChannelsEditors[i];
          if (editor != this.m_3DFieldEditor && editor.Activated)
          {
            ISymbolValue symbolValue = this.m_ChannelGridControl.GetSymbolValue("Wavelength", i);
            if (symbolValue == null || string.IsNullOrEmpty(symbolValue.BindingValue))
            {
              var message = string.Format(Properties.Resources.RecommendedValue, Properties.Resources.PropertyDisplayNameWavelength);
              e.Fail(message);
              return;
            }
          }
        }
      }

      for (int i = 0; i < this.m_ChannelGridControl.ChannelsEditors.Count; i++)
      {
        IChannelEditor editor = this.m_ChannelGridControl.ChannelsEditors[i];
        // Only channels that were active on entry and are inactive now lose their time-table
        // steps.
        if (this.m_channelActivatedInitially[i] && !editor.Activated)
        {
          int removedChannelSteps = this.RemoveTimeTableStepsForDeactivatedChannel(editor);
          // The next result message is not used in Chromeleon, but maybe the 3 mode Systems needs it
          if (removedChannelSteps > 0)
          {
            string.Format(@"Channel {1} deactivated, {0} associated time table steps removed from method!", removedChannelSteps, editor.Name);
          }
        }
      }
    }

    private void HelpPicture_Click(object sender, EventArgs e)
    {
      // Shows the signal parameter help modally, owned by this page.
      SignalParameterHelpForm form = new SignalParameterHelpForm();
      form.ShowDialog(this);
    }

    private void TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
    {
      this.UpdateProposedAcquisitionParameters(true);
    }

    private void CheckBoxUseRecommendedValues_CheckedChanged(object sender, EventArgs e)
    {
      // Without an open device view session, toggling the check box neither changes the combo box
      // nor recomputes the DCR.
      if (!this.m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
      {
        return;
      }
      if (this.m_CheckBoxUseRecommendedValues.Checked)
      {
        this.m_ComboBoxDcr.Enabled = false;
        // Switching to recommended values locks the combo box and recomputes at once, marking an
        // invalid peak width.
        this.UpdateProposedAcquisitionParameters(true);
      }
      else
      {
        this.m_ComboBoxDcr.Enabled = true;
        this.m_ErrorProvider.Clear();
      }
    }

    private void the3dChannelEditor_ActivatedChanged(object sender, EventArgs e)
    {
      // A toggle of the 3D channel counts as a user change, so the editor components are switched
      // as well.
      this.EnableDisable3DFieldParameters(true);
    }

    #endregion event handler

    #region Designer code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // The container is disposed only on an explicit Dispose, not from a finalizer.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelsPage));
      System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
      this.m_Panel3DField = new System.Windows.Forms.Panel();
      this.m_PropertyStepTextBox3DBunchWidth = new PropertyStepTextBox();
      this.m_PropertyStepTextBox3DMaxWavelength = new PropertyStepTextBox();
      this.m_PropertyStepTextBox3DMinWavelength = new PropertyStepTextBox();
      this.m_Range3DBunchwidth = new System.Windows.Forms.Label();
      this.m_Separator3DField = new SeparatorLine();
      this.m_Range3DMaxWavelength = new System.Windows.Forms.Label();
      this.m_Label3DMinWavelength = new System.Windows.Forms.Label();
      this.m_Range3DMinWavelength = new System.Windows.Forms.Label();
      this.m_Label3DMaxWavelength = new System.Windows.Forms.Label();
      this.m_Label3DBunchwidth = new System.Windows.Forms.Label();
      this.m_SeparatorLineSettings = new SeparatorLine();
      this.m_ChannelGridControl = new ChannelGridControl();
      this.m_PanelDataCollection = new System.Windows.Forms.Panel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.m_LabelRecommendedDCR = new System.Windows.Forms.Label();
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.m_RangePeakWidth = new System.Windows.Forms.Label();
      this.m_TextBoxPeakwidth = new System.Windows.Forms.TextBox();
      this.m_CheckBoxUseRecommendedValues = new System.Windows.Forms.CheckBox();
      this.m_ComboBoxDcr = new System.Windows.Forms.ComboBox();
      this.m_RangeLabelDCR = new PropertyRangeLabel();
      this.m_SeparatorDataCollection = new SeparatorLine();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_LabelStartSettings = new System.Windows.Forms.Label();
      this.m_Panel3DField.SuspendLayout();
      this.m_PanelDataCollection.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // label2
      // 
      resources.ApplyResources(label2, "m_LabelDCR");
      label2.Name = "m_LabelDCR";
      // 
      // m_Panel3DField
      // 
      resources.ApplyResources(this.m_Panel3DField, "m_Panel3DField");
      this.m_Panel3DField.Controls.Add(this.m_PropertyStepTextBox3DBunchWidth);
      this.m_Panel3DField.Controls.Add(this.m_PropertyStepTextBox3DMaxWavelength);
      this.m_Panel3DField.Controls.Add(this.m_PropertyStepTextBox3DMinWavelength);
      this.m_Panel3DField.Controls.Add(this.m_Range3DBunchwidth);
      this.m_Panel3DField.Controls.Add(this.m_Separator3DField);
      this.m_Panel3DField.Controls.Add(this.m_Range3DMaxWavelength);
      this.m_Panel3DField.Controls.Add(this.m_Label3DMinWavelength);
      this.m_Panel3DField.Controls.Add(this.m_Range3DMinWavelength);
      this.m_Panel3DField.Controls.Add(this.m_Label3DMaxWavelength);
      this.m_Panel3DField.Controls.Add(this.m_Label3DBunchwidth);
      this.m_Panel3DField.Name = "m_Panel3DField";
      // 
      // m_PropertyStepTextBox3DBunchWidth
      // 
      this.m_PropertyStepTextBox3DBunchWidth.HasInfoProvider = true;
      resources.ApplyResources(this.m_PropertyStepTextBox3DBunchWidth, "m_PropertyStepTextBox3DBunchWidth");
      this.m_PropertyStepTextBox3DBunchWidth.Name = "m_PropertyStepTextBox3DBunchWidth";
      this.m_PropertyStepTextBox3DBunchWidth.SymbolInfoToolTip = null;
      this.m_PropertyStepTextBox3DBunchWidth.SymbolPath = "3DFIELD.BunchWidth";
      // 
      // m_PropertyStepTextBox3DMaxWavelength
      // 
      this.m_PropertyStepTextBox3DMaxWavelength.HasInfoProvider = true;
      resources.ApplyResources(this.m_PropertyStepTextBox3DMaxWavelength, "m_PropertyStepTextBox3DMaxWavelength");
      this.m_PropertyStepTextBox3DMaxWavelength.Name = "m_PropertyStepTextBox3DMaxWavelength";
      this.m_PropertyStepTextBox3DMaxWavelength.SymbolInfoToolTip = null;
      this.m_PropertyStepTextBox3DMaxWavelength.SymbolPath = "3DFIELD.MaxWavelength";
      // 
      // m_PropertyStepTextBox3DMinWavelength
      // 
      this.m_PropertyStepTextBox3DMinWavelength.HasInfoProvider = true;
      resources.ApplyResources(this.m_PropertyStepTextBox3DMinWavelength, "m_PropertyStepTextBox3DMinWavelength");
      this.m_PropertyStepTextBox3DMinWavelength.Name = "m_PropertyStepTextBox3DMinWavelength";
      this.m_PropertyStepTextBox3DMinWavelength.SymbolInfoToolTip = null;
      this.m_PropertyStepTextBox3DMinWavelength.SymbolPath = "3DFIELD.MinWavelength";
      // 
      // m_Range3DBunchwidth
      // 
      resources.ApplyResources(this.m_Range3DBunchwidth, "m_Range3DBunchwidth");
      this.m_Range3DBunchwidth.Name = "m_Range3DBunchwidth";
      // 
      // m_Separator3DField
      // 
      this.m_Separator3DField.BackColor = System.Drawing.Color.Transparent;
      this.m_Separator3DField.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_Separator3DField.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_Separator3DField, "m_Separator3DField");
      this.m_Separator3DField.Name = "m_Separator3DField";
      this.m_Separator3DField.TabStop = false;
      // 
      // m_Range3DMaxWavelength
      // 
      resources.ApplyResources(this.m_Range3DMaxWavelength, "m_Range3DMaxWavelength");
      this.m_Range3DMaxWavelength.Name = "m_Range3DMaxWavelength";
      // 
      // m_Label3DMinWavelength
      // 
      resources.ApplyResources(this.m_Label3DMinWavelength, "m_Label3DMinWavelength");
      this.m_Label3DMinWavelength.Name = "m_Label3DMinWavelength";
      // 
      // m_Range3DMinWavelength
      // 
      resources.ApplyResources(this.m_Range3DMinWavelength, "m_Range3DMinWavelength");
      this.m_Range3DMinWavelength.Name = "m_Range3DMinWavelength";
      // 
      // m_Label3DMaxWavelength
      // 
      resources.ApplyResources(this.m_Label3DMaxWavelength, "m_Label3DMaxWavelength");
      this.m_Label3DMaxWavelength.Name = "m_Label3DMaxWavelength";
      // 
      // m_Label3DBunchwidth
      // 
      resources.ApplyResources(this.m_Label3DBunchwidth, "m_Label3DBunchwidth");
      this.m_Label3DBunchwidth.Name = "m_Label3DBunchwidth";
      // 
      // m_SeparatorLineSettings
      // 
      this.m_SeparatorLineSettings.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLineSettings.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_SeparatorLineSettings.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_SeparatorLineSettings, "m_SeparatorLineSettings");
      this.m_SeparatorLineSettings.Name = "m_SeparatorLineSettings";
      this.m_SeparatorLineSettings.TabStop = false;
      // 
      // m_ChannelGridControl
      // 
      resources.ApplyResources(this.m_ChannelGridControl, "m_ChannelGridControl");
      this.m_ChannelGridControl.MinimumSize = new System.Drawing.Size(450, 90);
      this.m_ChannelGridControl.Name = "m_ChannelGridControl";
      // 
      // m_PanelDataCollection
      // 
      resources.ApplyResources(this.m_PanelDataCollection, "m_PanelDataCollection");
      this.m_PanelDataCollection.Controls.Add(this.pictureBox1);
      this.m_PanelDataCollection.Controls.Add(this.m_LabelRecommendedDCR);
      this.m_PanelDataCollection.Controls.Add(this.textBox1);
      this.m_PanelDataCollection.Controls.Add(this.label1);
      this.m_PanelDataCollection.Controls.Add(this.m_RangePeakWidth);
      this.m_PanelDataCollection.Controls.Add(this.m_TextBoxPeakwidth);
      this.m_PanelDataCollection.Controls.Add(this.m_CheckBoxUseRecommendedValues);
      this.m_PanelDataCollection.Controls.Add(this.m_ComboBoxDcr);
      this.m_PanelDataCollection.Controls.Add(label2);
      this.m_PanelDataCollection.Controls.Add(this.m_RangeLabelDCR);
      this.m_PanelDataCollection.Controls.Add(this.m_SeparatorDataCollection);
      this.m_PanelDataCollection.Name = "m_PanelDataCollection";
      // 
      // pictureBox1
      // 
      this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
      this.pictureBox1.Image = global::Mivotor.DDK.V2.UVDxx0.EditorPlugIn.Properties.Resources.Help_16x16;
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      this.pictureBox1.Click += new System.EventHandler(this.HelpPicture_Click);
      // 
      // m_LabelRecommendedDCR
      // 
      resources.ApplyResources(this.m_LabelRecommendedDCR, "m_LabelRecommendedDCR");
      this.m_LabelRecommendedDCR.Name = "m_LabelRecommendedDCR";
      // 
      // textBox1
      // 
      this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBox1, "textBox1");
      this.textBox1.Name = "textBox1";
      this.textBox1.ReadOnly = true;
      this.textBox1.TabStop = false;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_RangePeakWidth
      // 
      resources.ApplyResources(this.m_RangePeakWidth, "m_RangePeakWidth");
      this.m_RangePeakWidth.Name = "m_RangePeakWidth";
      // 
      // m_TextBoxPeakwidth
      // 
      resources.ApplyResources(this.m_TextBoxPeakwidth, "m_TextBoxPeakwidth");
      this.m_TextBoxPeakwidth.Name = "m_TextBoxPeakwidth";
      this.m_TextBoxPeakwidth.TextChanged += new System.EventHandler(this.TextBoxPeakwidth_TextChanged);
      // 
      // m_CheckBoxUseRecommendedValues
      // 
      resources.ApplyResources(this.m_CheckBoxUseRecommendedValues, "m_CheckBoxUseRecommendedValues");
      this.m_CheckBoxUseRecommendedValues.Name = "m_CheckBoxUseRecommendedValues";
      this.m_CheckBoxUseRecommendedValues.UseVisualStyleBackColor = true;
      this.m_CheckBoxUseRecommendedValues.CheckedChanged += new System.EventHandler(this.CheckBoxUseRecommendedValues_CheckedChanged);
      // 
      // m_ComboBoxDcr
      // 
      this.m_ComboBoxDcr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxDcr.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxDcr, "m_ComboBoxDcr");
      this.m_ComboBoxDcr.Name = "m_ComboBoxDcr";
      // 
      // m_RangeLabelDCR
      // 
      resources.ApplyResources(this.m_RangeLabelDCR, "m_RangeLabelDCR");
      this.m_RangeLabelDCR.Name = "m_RangeLabelDCR";
      this.m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate";
      // 
      // m_SeparatorDataCollection
      // 
      this.m_SeparatorDataCollection.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorDataCollection.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_SeparatorDataCollection.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_SeparatorDataCollection, "m_SeparatorDataCollection");
      this.m_SeparatorDataCollection.Name = "m_SeparatorDataCollection";
      this.m_SeparatorDataCollection.TabStop = false;
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // m_LabelStartSettings
      // 
      resources.ApplyResources(this.m_LabelStartSettings, "m_LabelStartSettings");
      this.m_LabelStartSettings.Name = "m_LabelStartSettings";
      // 
      // ChannelsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_LabelStartSettings);
      this.Controls.Add(this.m_ChannelGridControl);
      this.Controls.Add(this.m_SeparatorLineSettings);
      this.Controls.Add(this.m_Panel3DField);
      this.Controls.Add(this.m_PanelDataCollection);
      this.MinimumSize = new System.Drawing.Size(500, 300);
      this.Name = "ChannelsPage";
      this.m_Panel3DField.ResumeLayout(false);
      this.m_Panel3DField.PerformLayout();
      this.m_PanelDataCollection.ResumeLayout(false);
      this.m_PanelDataCollection.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion Vom Windows Form-Designer generierter Code

    /// <summary>
    /// The 3D field panel is hidden in Initialize3DFieldSettings when no 3D channel description was
    /// passed in.
    /// </summary>
    private System.Windows.Forms.Panel m_Panel3DField;
    private System.Windows.Forms.Label m_Range3DBunchwidth;
    private System.Windows.Forms.Label m_Range3DMaxWavelength;
    private System.Windows.Forms.Label m_Range3DMinWavelength;
    private SeparatorLine m_Separator3DField;
    private System.Windows.Forms.Label m_Label3DBunchwidth;
    private System.Windows.Forms.Label m_Label3DMaxWavelength;
    private System.Windows.Forms.Label m_Label3DMinWavelength;
    private SeparatorLine m_SeparatorLineSettings;
    private ChannelGridControl m_ChannelGridControl;
    private PropertyStepTextBox m_PropertyStepTextBox3DMinWavelength;
    private PropertyStepTextBox m_PropertyStepTextBox3DBunchWidth;
    private PropertyStepTextBox m_PropertyStepTextBox3DMaxWavelength;
    private System.Windows.Forms.Panel m_PanelDataCollection;
    private SeparatorLine m_SeparatorDataCollection;
    /// <summary>
    /// Clicking this picture opens the help dialog through HelpPicture_Click.
    /// </summary>
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label m_LabelRecommendedDCR;
    /// <summary>
    /// Borderless, read-only and skipped by tab navigation, so it serves only to display text.
    /// </summary>
    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label m_RangePeakWidth;
    private System.Windows.Forms.TextBox m_TextBoxPeakwidth;
    private System.Windows.Forms.CheckBox m_CheckBoxUseRecommendedValues;
    /// <summary>
    /// This is a drop-down list, so its text is limited to the entries added in
    /// InitDcrAndResponseTime or by the symbol definition.
    /// </summary>
    private System.Windows.Forms.ComboBox m_ComboBoxDcr;
    private PropertyRangeLabel m_RangeLabelDCR;
    /// <summary>
    /// Marks the peak-width text box when its value cannot be parsed, is out of range or yields no
    /// DCR.
    /// </summary>
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private System.Windows.Forms.Label m_LabelStartSettings;

    #endregion Designer code
  }
}
