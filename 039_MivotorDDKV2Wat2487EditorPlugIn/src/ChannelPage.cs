/*
 * Edits a detector's channels and its data collection rate on one method editor page: a channel
 * grid shows Wavelength, FilterType and FilterTimeConstant for each channel, and a combo box holds
 * the rate. Initialize wires the detector and page events and builds the grid, one constraint
 * checker per channel and the rate controller. Each page entry snapshots which channels are
 * active, loads the filter values into the checkers with two filter-time constraints, and hooks
 * rate validation; page leave undoes the hooks and clears the checkers. Both the filter
 * constraints and the rate check depend on how many channels are active, so any activation change
 * rechecks them. Page validation compares current activation with the entry snapshot to add or
 * remove Autozero commands and to delete time table steps of channels switched off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
  #region Channel Page

  public class ChannelPage : UserControl, IInitPage
  {
    /// <summary>
    /// Fixed rates offered in the rate combo box after its leading empty entry.
    /// </summary>
    private static readonly double[] DCRValues = new[] { 1.0, 2.0, 5.0, 10.0 };

    private IEditMethod m_EditorMethod;
    private IPage m_Page;

    private readonly IDetector m_Detector;
    /// <summary>
    /// The grid columns. InitChannelGrid fills it, and validation and time table cleanup read
    /// property names from it.
    /// </summary>
    private IList<ChannelGridColumnInfo> m_PropertiesToEdit;
    /// <summary>
    /// Activation state of each channel captured at page entry, indexed like ChannelsEditors.
    /// </summary>
    private bool[] m_channelActivatedInitially;
    /// <summary>
    /// One checker per channel editor, with the same index as the grid row it tracks.
    /// </summary>
    private ChannelGridConstraintChecker[] m_FilterChecker;
    /// <summary>
    /// Stays null when the symbol has no numeric Data_Collection_Rate child; the rate hooks and
    /// CheckDCRValue test for that.
    /// </summary>
    private PropertyStepTextController m_DcrController;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label m_labelDCR;
    private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rangeDCR;
    private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorDataCollection;
    private System.Windows.Forms.Label m_LabelStartSettings;
    private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelGridControl;
    private Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineSettings;
    private ComboBox m_cboxDCR;

    public ChannelPage(IDetector detector)
    {
      InitializeComponent();
      m_Detector = detector;
    }

    /// <summary>
    /// m_Page must be set before the two Init calls, because both read m_Page.Component.
    /// </summary>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      m_Page = page;
      m_EditorMethod = editMethod;

      // Detector selection controls whether the page is visible and enabled.
      m_Detector.SelectedChanged += DetectorSelectionChanged;
      m_Page.Component.PageEnterEvent += PageEnterEvent;
      m_Page.Component.PageValidationEvent += PageValidationEvent;
      m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;

      InitChannelGrid();
      InitDataCollection();
    }

    public void InitChannelGrid()
    {
      // 'Wavelength' must be editable
      m_PropertiesToEdit = new List<ChannelGridColumnInfo>();
      m_PropertiesToEdit.Add(new ChannelGridColumnInfo(
        "Wavelength", Resources.PropertyNameWavelength, true));
      // other properties to be displayed as optional fields 
      m_PropertiesToEdit.Add(new ChannelGridColumnInfo(
        "FilterType", Resources.PropertyNameFilterType, true));
      m_PropertiesToEdit.Add(new ChannelGridColumnInfo(
        "FilterTimeConstant", Resources.PropertyNameFilterTimeConstant, true));

      // Channel grid must allow edit/add/activate of acq-on command:
      m_ChannelGridControl.AcquisitionTimesVisible = true;
      m_ChannelGridControl.AcquisitionOnEnabled = true;

      // The detector's channels are copied into a new list before being handed to the grid.
      IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);

      m_ChannelGridControl.Init(m_Page.Component, channels, m_PropertiesToEdit);

      // register for constraint checks for added symbol values when new values are set 
      m_FilterChecker = new ChannelGridConstraintChecker[m_ChannelGridControl.ChannelsEditors.Count];

      for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
      {
        m_FilterChecker[i] = new ChannelGridConstraintChecker(
          m_ChannelGridControl, i);

        m_ChannelGridControl.ChannelsEditors[i].ActivatedChanged += Channel_ActivationChanged;
      }

      // Only sized here; values are written on every page entry.
      m_channelActivatedInitially = new bool[m_ChannelGridControl.ChannelsEditors.Count];
    }

    public void InitDataCollection()
    {
      // When the property is missing, the rate label, combo box and range label are disabled
      // instead.
      INumericProperty itdcr = m_Page.Component.Symbol.Child(
        "Data_Collection_Rate") as INumericProperty;
      if (itdcr == null)
      {
        m_labelDCR.Enabled = false;
        m_cboxDCR.Enabled = false;
        m_rangeDCR.Enabled = false;
      }
      else
      {
        m_DcrController = new PropertyStepTextController(m_Page.Component, m_cboxDCR, itdcr);
        // If the list has at most one entry, it is replaced by an empty entry followed by 1, 2, 5
        // and 10, each formatted with the property's numeric type.
        if (m_cboxDCR.Items.Count <= 1)
        {
          m_cboxDCR.Items.Clear();
          m_cboxDCR.Items.Add(string.Empty);

          ITypeNumeric type = itdcr.DataType;
          foreach (double val in DCRValues)
            m_cboxDCR.Items.Add(type.ToString(val, NumericFormatInfo.DefaultFormat));
        }
      }
    }

    public int NumberOfActivatedChannels
    {
      get
      {
        int count = 0;
        for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
        {
          if (m_ChannelGridControl.ChannelsEditors[i].Activated)
            count++;
        }
        return count;
      }
    }

    /// <summary>
    /// Copies the detector's Selected flag to both page visibility and page enabling.
    /// </summary>
    private void DetectorSelectionChanged(object sender, EventArgs e)
    {
      m_Page.Visible = m_Detector.Selected;
      m_Page.Component.Enabled = m_Detector.Selected;
    }

    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
      // register for constraint checks for added symbol values when new values are set 
      for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
      {
        m_channelActivatedInitially[i] = m_ChannelGridControl.ChannelsEditors[i].Activated;
        ChannelGridConstraintChecker filterChecker = m_FilterChecker[i];
        // The checker is given FilterType first and FilterTimeConstant second; the constraint
        // functions read indexes 0 and 1. Leaving the page clears the checker, so each entry loads
        // the values again.
        filterChecker.AddSymbolValues(new[] { "FilterType", "FilterTimeConstant" });
        // constraint for single wl mode:
        string msg = string.Format(
          Resources.ErrorHammingFilterTime, Resources.OperationModeSingle);
        filterChecker.AddConstraint(
          new SymbolValueNumericConstraint(HammingFilterSingleWlConstraint, msg), null, this);
        // constraint for dual wl mode:
        msg = string.Format(Resources.ErrorHammingFilterTime, Resources.OperationModeDual);
        filterChecker.AddConstraint(
          new SymbolValueNumericConstraint(HammingFilterDualWlConstraint, msg), null, this);
      }

      if (m_DcrController != null && m_DcrController.SymbolValue != null)
        m_DcrController.SymbolValue.OnValidation += DCRValue_OnValidation;

      // Validates the rate once on entry, since activation may have changed while the page was
      // away.
      CheckDCRValue();
    }

    private void PageValidationEvent(object sender, PageValidationArgs e)
    {
      // When rows are tagged, all edited columns of the activated channels
      // must have a value:
      if (e.Context == PageEventContext.TagRows)
      {
        for (int j = 0; j < m_ChannelGridControl.ChannelsEditors.Count; j++)
        {
          if (m_ChannelGridControl.ChannelsEditors[j].Activated)
          {
            foreach (var propertyName in m_PropertiesToEdit)
            {
              ISymbolValue symbolValue = m_ChannelGridControl.GetSymbolValue(propertyName.PropertyName, j);

              if (symbolValue == null || string.IsNullOrEmpty(symbolValue.BindingValue))
              {
                string msg = string.Format(Resources.RecommendedValue, propertyName.DisplayName);
                e.Fail(msg);
                return;
              }
            }
          }
        }
      }

      for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
      {
        IChannelEditor channel = m_ChannelGridControl.ChannelsEditors[i];
        ISymbol parentSymbol = m_Page.Component.Symbol.Child(channel.Name);
        if (channel.Activated)
        {
          // Add the autozero command when rows are tagged or the channel
          // has been activated on this page.
          if (e.Context == PageEventContext.TagRows || !m_channelActivatedInitially[i])
            CreateAutozeroCommand(parentSymbol);
        }
        else
        {
          // Cleanup happens only for channels that were active at entry and are now off, so a
          // channel that was never active is left alone.
          if (m_channelActivatedInitially[i])
          {
            RemoveAutozeroCommand(parentSymbol);
            int count = RemoveTimeTableStepsForDeactivatedChannel(channel);
            if (count > 0)
              string.Format("Channel {1} deactivated, {0} associated time table steps removed from method!", count, channel.Name);
          }
        }
      }
    }

    private void Component_PageLeaveEvent(object sender, Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.PageLeaveArgs e)
    {
      if (m_DcrController != null && m_DcrController.SymbolValue != null)
        m_DcrController.SymbolValue.OnValidation -= DCRValue_OnValidation;

      // unregister from constraint-checks for added symbol values when new values are set 
      foreach (ChannelGridConstraintChecker filterChecker in m_FilterChecker)
      {
        // Unhooks the grid events and calls the base Clear, so the next PageEnterEvent can
        // subscribe again.
        filterChecker.Clear();
      }
    }

    // Recheck for any change of activation.
    private void Channel_ActivationChanged(object sender, EventArgs e)
    {
      // Both checks depend on how many channels are active, so every checker is rechecked, not
      // just the one whose channel changed.
      CheckDCRValue();

      foreach (ChannelGridConstraintChecker filterChecker in m_FilterChecker)
      {
        filterChecker.Check();
      }
    }

    // Recheck for any change of DCR value.
    private void DCRValue_OnValidation(object sender, ValidationEventArgs e)
    {
      CheckDCRValue();
    }

    public static bool HammingFilterSingleWlConstraint(IList<double> values, object hint)
    {
      var channelPage = hint as ChannelPage;
      // Applies only while at most one channel is active. A FilterType of 0.0 with time constant
      // 6.0 returns false (violation); 4.0 returns true.
      return !(channelPage.NumberOfActivatedChannels <= 1 &&
          values[0] == 0.0 && values[1] > 0 && values[1] > 5.0);
    }

    public static bool HammingFilterDualWlConstraint(
      IList<double> values, object hint)
    {
      var channelPage = hint as ChannelPage;
      // Applies only while more than one channel is active. With FilterType 0.0, time constants
      // 0.5 or 60 return false; 2.0 returns true, and 0 passes because of the greater-than-0 test.
      return !(channelPage.NumberOfActivatedChannels > 1 &&
          values[0] == 0.0 && values[1] > 0 && (values[1] < 1.0 || values[1] > 50.0));
    }

    private void CreateAutozeroCommand(ISymbol parentSymbol)
    {
      // Does nothing when no device view session is open.
      if (m_EditorMethod.IsDeviceViewSessionOpen)
      {
        ISymbol autoZero = parentSymbol.Child("Autozero");

        if (autoZero != null)
        {
          ISymbolStep autoZeroStep = m_EditorMethod.CreateStep(autoZero, m_Page.Component);

          ITimeStep autoZeroStage =
            m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, true);

          // set only, if not present
          if (FindStepInStage(autoZero.Path, autoZeroStage) == null)
            autoZeroStage.SymbolSteps.Insert(0, autoZeroStep);
        }
      }
    }

    private void RemoveAutozeroCommand(ISymbol parentSymbol)
    {
      if (m_EditorMethod.IsDeviceViewSessionOpen)
      {
        ISymbol autoZero = parentSymbol.Child("Autozero");
        var autoZeroStage =
          m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
        if (autoZeroStage != null && autoZero != null)
        {
          var step = FindStepInStage(autoZero.Path, autoZeroStage);
          if (step != null)
            step.Remove();
        }
      }
    }

    private static ISymbolStep FindStepInStage(string path, ITimeStep stage)
    {
      if (string.IsNullOrEmpty(path) || stage == null)
        return null;

      foreach (ISymbolStep step in stage.SymbolSteps)
      {
        // Steps are matched by symbol path text, not by object identity.
        if (step.Symbol.Path == path)
        {
          return step;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns how many time table steps were removed. It returns 0 when the channel has no
    /// description, there is no open session, or the time program or its steps are missing.
    /// </summary>
    private int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor)
    {
      if (editor.ChannelDescription == null || m_EditorMethod == null || !m_EditorMethod.IsDeviceViewSessionOpen)
        return 0;

      List<ISymbolStep> remove = new List<ISymbolStep>();

      var timeProgram = m_EditorMethod.Stages.GetStage(SeparationMethodStage.TimeProgram, false);
      if (timeProgram == null)
        return 0;

      var timeTable = timeProgram.TimeSteps;
      if (timeTable == null || timeTable.Count == 0)
        return 0;

      foreach (var stage in timeTable)
      {
        if (stage == null)
          continue;

        foreach (var command in stage.SymbolSteps)
        {
          for (int i = 0; i < m_PropertiesToEdit.Count; i++)
          {
            // A step is removed when its symbol is the same object as the channel's child for one
            // of the edited columns, for example that channel's Wavelength.
            if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[i].PropertyName) == command.Symbol)
              remove.Add(command);
          }
        }
      }
      int count = remove.Count;
      // Removal happens after the scan so the SymbolSteps being enumerated are not changed inside
      // the loop.
      foreach (var command in remove)
        command.Remove();

      return count;
    }

    /// <summary>
    /// Returns false and sets an error only when two or more channels are active and the rate is
    /// above 1. For example, two active channels with a rate of 2 fail, and a rate of 1 passes.
    /// </summary>
    private bool CheckDCRValue()
    {
      if (m_DcrController == null)
        return true;

      var scv = m_DcrController.SymbolValue as INumericSymbolValue;
      if (scv == null)
        return true; // don't complain about a symbol value that's not there or bound

      // clear error state before the check
      scv.ConstraintError.ResetError();

      if (scv.Value == null || !scv.Value.HasValue)
        return true; // don't complain about a symbol value that's not there

      if (NumberOfActivatedChannels < 2)
        return true;

      if (scv.Value.Value <= 1)
        return true;

      string msg = Resources.ErrorDCRDualMode;
      scv.ConstraintError.SetError(msg);
      return false;
    }

    /// <summary>
    /// Disposes the designer components container; the base class disposes the child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
      this.m_labelDCR = new System.Windows.Forms.Label();
      this.m_rangeDCR = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_SeparatorDataCollection = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_LabelStartSettings = new System.Windows.Forms.Label();
      this.m_ChannelGridControl = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
      this.m_SeparatorLineSettings = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_cboxDCR = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // m_labelDCR
      // 
      resources.ApplyResources(this.m_labelDCR, "m_labelDCR");
      this.m_labelDCR.Name = "m_labelDCR";
      // 
      // m_rangeDCR
      // 
      resources.ApplyResources(this.m_rangeDCR, "m_rangeDCR");
      this.m_rangeDCR.Name = "m_rangeDCR";
      this.m_rangeDCR.SymbolPath = "Data_Collection_Rate";
      // 
      // m_SeparatorDataCollection
      // 
      resources.ApplyResources(this.m_SeparatorDataCollection, "m_SeparatorDataCollection");
      this.m_SeparatorDataCollection.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorDataCollection.ForeColor = System.Drawing.SystemColors.Desktop;
      this.m_SeparatorDataCollection.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorDataCollection.Name = "m_SeparatorDataCollection";
      this.m_SeparatorDataCollection.TabStop = false;
      // 
      // m_LabelStartSettings
      // 
      resources.ApplyResources(this.m_LabelStartSettings, "m_LabelStartSettings");
      this.m_LabelStartSettings.Name = "m_LabelStartSettings";
      // 
      // m_ChannelGridControl
      // 
      resources.ApplyResources(this.m_ChannelGridControl, "m_ChannelGridControl");
      this.m_ChannelGridControl.MinimumSize = new System.Drawing.Size(450, 100);
      this.m_ChannelGridControl.Name = "m_ChannelGridControl";
      // 
      // m_SeparatorLineSettings
      // 
      resources.ApplyResources(this.m_SeparatorLineSettings, "m_SeparatorLineSettings");
      this.m_SeparatorLineSettings.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLineSettings.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_SeparatorLineSettings.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorLineSettings.Name = "m_SeparatorLineSettings";
      this.m_SeparatorLineSettings.TabStop = false;
      // 
      // m_cboxDCR
      // 
      this.m_cboxDCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cboxDCR.FormattingEnabled = true;
      resources.ApplyResources(this.m_cboxDCR, "m_cboxDCR");
      this.m_cboxDCR.Name = "m_cboxDCR";
      // 
      // ChannelPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_cboxDCR);
      this.Controls.Add(this.m_LabelStartSettings);
      this.Controls.Add(this.m_ChannelGridControl);
      this.Controls.Add(this.m_SeparatorLineSettings);
      this.Controls.Add(this.m_SeparatorDataCollection);
      this.Controls.Add(this.m_rangeDCR);
      this.Controls.Add(this.m_labelDCR);
      this.Name = "ChannelPage";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
  #endregion
}
