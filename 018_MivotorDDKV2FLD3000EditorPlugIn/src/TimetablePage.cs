/*
 * Hosts a method-editor page for per-channel timetable rows in a ChannelTimeGridControl, with
 * buttons to append, insert, delete and sort. Initialize binds the grid to the detector's channels
 * and subscribes to page enter. On page enter, after cell edits and after deletions, DoGridChecks
 * loads each active channel's values from the ChannelPage into shared cursor fields. It then
 * overlays each row's values and runs the ConditionChecker checks. UpdateButtons sets button
 * states from channel activation, grid errors and selection. Appending rows, passing the checks
 * and enabling buttons all need ChannelEditors to be set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Interfaces;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.Help;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
  public class TimetablePage : System.Windows.Forms.UserControl, IInitPage
  {
    private IPage m_Page;

    private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
    private readonly ChannelPage m_ChannelPage;
    private readonly IDetector m_Detector;
    /// <summary>
    /// Rebuilt on every DoGridChecks call, sorted by channel name.
    /// </summary>
    private ChannelTimeGridRowValues[] m_RowValuesList;
    /// <summary>
    /// Refreshed on each page enter; DoGridChecks loads it only while it is still null.
    /// </summary>
    private IList<ChannelPage.ChannelGridLineRowValues> m_ChannelRowValues;

    private readonly bool m_IsRs;
    private readonly bool m_Is2ndPmtAvailable;

    /// <summary>
    /// The cursors keep the last value seen across rows and channels. A row without a symbol is
    /// therefore checked against a value left by an earlier row or channel.
    /// </summary>
    private INumericSymbolValue m_EmCursor;
    private INumericSymbolValue m_ExCursor;
    private INumericSymbolValue m_FilterWheelCursor;
    private INumericSymbolValue m_PmtCursor;

    private IEditMethod m_EditMethod;
    private IList<IChannelEditor> m_ChannelEditors;

    private IContainer components;
    private Label laParamTimeTable;
    private Button buAppendLine;
    private Button buInsertLine;
    private Button buDeleteLines;
    private Button buSort;
    private ChannelTimeGridControl m_ChannelTimeGridControl;
    private ErrorProvider m_ErrorProvider;

    /// <summary>
    /// InitializeComponent runs before anything touches the controls; isPmt is stored as the
    /// second-PMT flag.
    /// </summary>
    public TimetablePage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, ChannelPage channelPage, bool isRs, bool isPmt)
    {
      m_PropertiesToEdit = propertiesToEdit;
      m_ChannelPage = channelPage;
      m_Detector = detector;
      InitializeComponent();
      m_RowValuesList = null;
      m_ChannelRowValues = null;

      m_ExCursor = null;
      m_EmCursor = null;
      m_FilterWheelCursor = null;
      m_PmtCursor = null;

      m_IsRs = isRs;
      m_Is2ndPmtAvailable = isPmt;
    }

    #region IInitPage Members implementation

    /// <summary>
    /// The page must implement IPageHelpSupport, because the result of the as-cast is used without
    /// a null check. m_Page must be set before InitChannelsGrid, which reads its Component.
    /// </summary>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      //********************
      // Help Topic
      //*******************
      (page as IPageHelpSupport).TopicId = HelpTopicId.TimetablePage_HTMLHelp;

      m_Page = page;
      m_EditMethod = editMethod;
      InitChannelsGrid();

      m_Page.Component.PageEnterEvent += PageEnterEvent;
    }

    /// <summary>
    /// Does nothing without an edit method or in Defaults mode; otherwise removes the script steps
    /// of every editor that is not activated.
    /// </summary>
    public void CheckTableConsistency(IList<IChannelEditor> editors)
    {
      if (m_EditMethod == null || m_EditMethod.Mode == EditMode.Defaults)
        return;
      foreach (var editor in editors)
      {
        if (editor.Activated) continue;
        m_ChannelTimeGridControl.RemoveScriptStepsForDeactivatedChannel(editor.Name);
      }
    }

    #endregion

    // called before Component.PageEnter event
    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
      // Channel values are re-read here so the checks use the ChannelPage's current state. With no
      // active channel, all four buttons are disabled, and UpdateButtons may then re-enable only
      // Delete.
      m_ErrorProvider.Clear();
      m_ChannelRowValues = m_ChannelPage.GetChannelGridRawValues();
      if (!IsOneChannelActive())
      {
        buAppendLine.Enabled = false;
        buInsertLine.Enabled = false;
        buSort.Enabled = false;
        buDeleteLines.Enabled = false;
      }
      DoGridChecks();
      UpdateButtons();
    }

    private void InitChannelsGrid()
    {
      var channels = new List<IChannelDescription>(m_Detector.Channels);
      m_ChannelTimeGridControl.Init(m_Page.Component, channels, m_PropertiesToEdit);
      m_ChannelTimeGridControl.CellValueChanged += ChannelTimeGridControl_CellValueChanged;
    }

    private void ChannelTimeGridControl_CellValueChanged(object sender, EventArgs e)
    {
      DoGridChecks();
    }

    private void buAppendLine_Click(object sender, EventArgs e)
    {
      // Appending needs at least one channel editor, whether activated or not.
      if (m_ChannelEditors != null && m_ChannelEditors.Count > 0)
      {
        m_ChannelTimeGridControl.AddRow();
      }
      UpdateButtons();
    }

    private void buInsertLine_Click(object sender, EventArgs e)
    {
      if (m_ChannelTimeGridControl.CanInsertRowAtSelection)
      {
        m_ChannelTimeGridControl.InsertRowAtSelection();
      }
      UpdateButtons();
    }

    private void buDeleteLines_Click(object sender, EventArgs e)
    {
      if (m_ChannelTimeGridControl.CanRemoveSelectedRows)
      {
        m_ChannelTimeGridControl.RemoveSelectedRows();
      }
      DoGridChecks();
      UpdateButtons();
    }

    private void buSort_Click(object sender, EventArgs e)
    {
      // Sorting does not rerun the checks or update the buttons.
      m_ChannelTimeGridControl.Sort();
    }

    private void DoGridChecks()
    {
      m_ErrorProvider.Clear();

      // Sorting by channel name keeps each channel's rows together, so the loop loads a channel's
      // values only when the name changes.
      m_RowValuesList =
        (from elem in m_ChannelTimeGridControl.GetRowValues() orderby elem.Channel.Name select elem).ToArray();
        // Achtung ordered channels!!!
      if (m_RowValuesList == null || m_RowValuesList.Length == 0)
      {
        return;
      }

      if (m_ChannelRowValues == null)
      {
        m_ChannelRowValues = m_ChannelPage.GetChannelGridRawValues();
      }

      // Starting empty makes the first row always load its channel.
      var currentChannel = string.Empty;
      for (var i = 0; i < m_RowValuesList.Length; i++)
      {
        if (m_RowValuesList[i].Channel.Name != currentChannel)
        {
            currentChannel = m_RowValuesList[i].Channel.Name;
          // Rows of a missing or deactivated channel set a grid error but are still checked.
          if (m_ChannelEditors != null && m_ChannelEditors.FirstOrDefault(editor => (editor.Name.Equals(currentChannel) && editor.Activated)) != null)
          {
            FillCursorElements(m_ChannelRowValues, currentChannel);
          }
          else
          {
            m_ErrorProvider.SetError(m_ChannelTimeGridControl, Resources.ErrInvalidSteps);
          }
        }
        CheckGridLine(m_RowValuesList[i].Values);
      }
      Refresh();
    }

    private void CheckGridLine(IEnumerable<ISymbolValue> elem)
    {
      foreach (var item in elem)
      {

        // A value whose symbol is not numeric sets its cursor to null through the as-cast.
        if (item != null && item.Symbol != null)
        {
          if (item.Symbol.Name == "ExWavelength")
          {
            m_ExCursor = item as INumericSymbolValue;
          }
          if (item.Symbol.Name == "EmWavelength")
          {
            m_EmCursor = item as INumericSymbolValue;
          }
          if (item.Symbol.Name == "PMT")
          {
            m_PmtCursor = item as INumericSymbolValue;
          }
          if (item.Symbol.Name == "FilterWheel")
          {
            m_FilterWheelCursor = item as INumericSymbolValue;
          }
        }
      }

      // Each check runs only if the earlier ones passed; the filter-wheel check also needs the
      // second PMT and m_IsRs.
      if (ConditionChecker.CheckEmWavelengthMinimum(m_EmCursor, m_IsRs) && ConditionChecker.CheckDifferenceExEmWavelength(m_ExCursor, m_EmCursor, true) )
      {
        if (m_Is2ndPmtAvailable)
        {
          if (ConditionChecker.CheckPmtLimitations(m_EmCursor, m_PmtCursor) && m_IsRs)
          {
            ConditionChecker.CheckFilterWheelLimitations(m_FilterWheelCursor, m_EmCursor, true);
          }
        }
      }
      m_ChannelTimeGridControl.Update();
    }

    /// <summary>
    /// Uses only the first line whose channel name matches. The foreach casts every value to
    /// INumericSymbolValue, and a null value stops the loop, leaving the later cursors unchanged.
    /// </summary>
    private void FillCursorElements(ICollection<ChannelPage.ChannelGridLineRowValues> elem, string channelName)
    {
      if (elem == null || elem.Count == 0)
      {
        return;
      }
      if (string.IsNullOrEmpty(channelName))
      {
        return;
      }

      foreach (var lineRowValues in elem)
      {
        if (lineRowValues.ChannelName == channelName)
        {
          foreach (INumericSymbolValue item in lineRowValues.SymbolValues)
          {
            if (item == null)
              return;
            if (item.Symbol.Name == "EmWavelength")
            {
              m_EmCursor = item;
              continue;
            }
            if (item.Symbol.Name == "ExWavelength")
            {
              m_ExCursor = item;
              continue;
            }
            if (item.Symbol.Name == "PMT")
            {
              m_PmtCursor = item;
              continue;
            }
            if (item.Symbol.Name == "FilterWheel")
            {
              m_FilterWheelCursor = item;
            }
          }
          return;
        }
      }
    }

    internal void DeactivatePage()
    {
      // Both toggles do nothing until Initialize has set m_Page.
      if (m_Page != null) m_Page.Enabled = false;
    }

    internal void ActivatePage()
    {
      if (m_Page != null) m_Page.Enabled = true;
    }
    // executed when m_GridControl.HasErrorChanged event is raised, disables add line button if there is an error
    private void HasCellValidationErrorChanged(object sender, EventArgs e)
    {
      UpdateButtons();
    }

    private void SelectionChanged(object sender, EventArgs e)
    {
      UpdateButtons();
    }

    #region properties

    /// <summary>
    /// This property can only be written; append, DoGridChecks and UpdateButtons read the stored
    /// list.
    /// </summary>
    internal IList<IChannelEditor> ChannelEditors { set { m_ChannelEditors = value; } }
 
    #endregion

    private void UpdateButtons()
    {
      var isChannelActive = IsOneChannelActive();
      // With no active channel and no rows, the buttons keep their current state, such as the
      // disabled state set on page enter.
      if (!isChannelActive && m_ChannelTimeGridControl.RowCount == 0)
      {
        return;
      }

      // With rows but no active channel, only Delete follows the selection, so leftover rows can
      // still be removed.
      if (!isChannelActive && m_ChannelTimeGridControl.RowCount > 0)
      {
        buDeleteLines.Enabled = m_ChannelTimeGridControl.CanRemoveSelectedRows;
        return;
      }

      buAppendLine.Enabled = !m_ChannelTimeGridControl.HasError;
      buInsertLine.Enabled = m_ChannelTimeGridControl.CanInsertRowAtSelection;
      buDeleteLines.Enabled = m_ChannelTimeGridControl.CanRemoveSelectedRows;
      if (m_ChannelTimeGridControl.HasError)
      {
        buSort.Enabled = false;
        return;
      }
      // Sort needs at least two rows and no cell errors, so a single valid row leaves it disabled.
      buSort.Enabled = m_ChannelTimeGridControl.RowCount > 1;
    }

    private bool IsOneChannelActive()
    {
      if (m_ChannelEditors == null || m_ChannelEditors.Count == 0) return false;
      return m_ChannelEditors.FirstOrDefault(elem => elem.Activated) != null;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The ErrorProvider belongs to components, so Dispose releases it. The grid's HasErrorChanged
    /// and SelectionChanged events both lead to UpdateButtons.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(TimetablePage));
      laParamTimeTable = new Label();
      buAppendLine = new Button();
      buInsertLine = new Button();
      buDeleteLines = new Button();
      buSort = new Button();
      m_ChannelTimeGridControl = new ChannelTimeGridControl();
      m_ErrorProvider = new ErrorProvider(components);
      ((ISupportInitialize)m_ErrorProvider).BeginInit();
      SuspendLayout();

      resources.ApplyResources(laParamTimeTable, "laParamTimeTable");
      laParamTimeTable.Name = "laParamTimeTable";

      resources.ApplyResources(buAppendLine, "buAppendLine");
      buAppendLine.Name = "buAppendLine";
      buAppendLine.UseVisualStyleBackColor = true;
      buAppendLine.Click += buAppendLine_Click;

      resources.ApplyResources(buInsertLine, "buInsertLine");
      buInsertLine.Name = "buInsertLine";
      buInsertLine.UseVisualStyleBackColor = true;
      buInsertLine.Click += buInsertLine_Click;

      resources.ApplyResources(buDeleteLines, "buDeleteLines");
      buDeleteLines.Name = "buDeleteLines";
      buDeleteLines.UseVisualStyleBackColor = true;
      buDeleteLines.Click += buDeleteLines_Click;

      resources.ApplyResources(buSort, "buSort");
      buSort.Name = "buSort";
      buSort.UseVisualStyleBackColor = true;
      buSort.Click += buSort_Click;

      resources.ApplyResources(m_ChannelTimeGridControl, "m_ChannelTimeGridControl");
      m_ChannelTimeGridControl.MinimumSize = new System.Drawing.Size(200, 100);
      m_ChannelTimeGridControl.Name = "m_ChannelTimeGridControl";
      m_ChannelTimeGridControl.ShowChannelColumn = true;
      m_ChannelTimeGridControl.HasErrorChanged += HasCellValidationErrorChanged;
      m_ChannelTimeGridControl.SelectionChanged += SelectionChanged;

      m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
      m_ErrorProvider.ContainerControl = this;

      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(m_ChannelTimeGridControl);
      Controls.Add(buSort);
      Controls.Add(buDeleteLines);
      Controls.Add(buInsertLine);
      Controls.Add(buAppendLine);
      Controls.Add(laParamTimeTable);
      Name = "TimetablePage";
      ((ISupportInitialize)m_ErrorProvider).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
