/*
 * Time-table page with a channel time grid and Add, Insert, Remove and Sort buttons. It is built
 * with a detector and the columns to edit, then Initialize binds the grid to the detector's
 * channels. Initialize also subscribes to detector selection, page entry and grid events, and each
 * of these recomputes the button states. Caps set by SetMaxNumberOfEntries limit the row count
 * depending on how many channels the edited method activates. Reaching the cap disables Add and
 * Insert and shows a warning label with an icon.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    public class TimeTablePage : UserControl, IInitPage
    {
        protected IDetector m_Detector;
        private IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        private IPage m_Page;
        protected IEditMethod m_EditMethod;
        /// <summary>
        /// Pairs of channel threshold and row cap; the pair with the highest threshold not above
        /// the active channel count decides the cap.
        /// </summary>
        private List<ChannelDependentEntries> m_ChannelDependentEntries;

        private IContainer components;
        private Label m_labMaxReached;
        private ErrorProvider m_WarningMaxEntries;
        private Label m_LabelTableTitle;
        private Button m_ButtonSort;
        private Button m_ButtonInsert;
        private Button m_ButtonRemove;
        private Button m_ButtonAdd;
        private ChannelTimeGridControl m_ChannelTimeGrid;

        public TimeTablePage()
        {
            InitializeComponent();
            m_ChannelDependentEntries = new List<ChannelDependentEntries>();
        }

        public TimeTablePage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
            : this()
        {
            if (detector == null)
                throw new ArgumentNullException("detector");
            if (propertiesToEdit == null)
                throw new ArgumentNullException("propertiesToEdit");

            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            m_ChannelDependentEntries = new List<ChannelDependentEntries>();

            m_WarningMaxEntries.Icon = Resources.Exclamation;
        }

        /// <summary>
        /// Replaces all caps with one that applies from zero active channels, so call this before
        /// the two-argument overload. Example: (6) then (4, 2) allows 6 rows with one active
        /// channel and 4 rows with two or more.
        /// </summary>
        public void SetMaxNumberOfEntries(int numberOfEntries)
        {
            m_ChannelDependentEntries.Clear();
            m_ChannelDependentEntries.Add(new ChannelDependentEntries(numberOfEntries, 0));
            CheckMaximumReached();
        }

        /// <summary>
        /// Adds a rule without removing earlier ones; when thresholds are equal, the pair added
        /// first wins.
        /// </summary>
        public void SetMaxNumberOfEntries(int numberOfEntries, int channelCount)
        {
            m_ChannelDependentEntries.Add(new ChannelDependentEntries(numberOfEntries, channelCount));
            CheckMaximumReached();
        }

        /// <summary>
        /// Throws when the page was built with the parameterless constructor, because there is then
        /// no detector to read channels from.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            if (m_Detector == null)
                throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");

            m_Page = page;
            m_EditMethod = editMethod;

            m_Detector.SelectedChanged += Detector_SelectedChanged;

            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;

            var channels = new List<IChannelDescription>(m_Detector.Channels);
            // The grid receives a copy of the detector's channel list together with the column
            // descriptions passed to the constructor.
            m_ChannelTimeGrid.Init(m_Page.Component, channels, m_PropertiesToEdit);
            m_ChannelTimeGrid.SelectionChanged += TimeGrid_SelectionChanged;
            m_ChannelTimeGrid.HasErrorChanged += TimeGrid_HasCellValidationErrorChanged;

            // The page is visible and enabled only while the detector is selected;
            // Detector_SelectedChanged keeps the same rule later.
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            UpdateButtons();
        }

        private void Detector_SelectedChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.AddRow();
            UpdateButtons();
        }

        private void ButtonInsert_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.InsertRowAtSelection();
            UpdateButtons();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.RemoveSelectedRows();
            UpdateButtons();
        }

        private void ButtonSort_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.Sort();
        }

        private void TimeGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void TimeGrid_HasCellValidationErrorChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Remove follows the grid's selection; Insert and Add need at least one active channel;
        /// Add and Sort are off while a cell has an error; Sort needs two or more rows.
        /// CheckMaximumReached runs last so it can override Add and Insert.
        /// </summary>
        private void UpdateButtons()
        {
            int numberOfActivatedChannels = GetNumberOfActivatedChannels();
            m_ButtonRemove.Enabled = m_ChannelTimeGrid.CanRemoveSelectedRows;
            m_ButtonInsert.Enabled = numberOfActivatedChannels > 0 && m_ChannelTimeGrid.CanInsertRowAtSelection;
            m_ButtonAdd.Enabled = !m_ChannelTimeGrid.HasError && numberOfActivatedChannels > 0;
            m_ButtonSort.Enabled = !m_ChannelTimeGrid.HasError && m_ChannelTimeGrid.RowCount > 1;

            CheckMaximumReached();
        }

        private void CheckMaximumReached()
        {
            // find max entries
            int maxEntries = 0;
            if (m_ChannelDependentEntries != null)
            {
                int numberOfActivatedChannels = GetNumberOfActivatedChannels();
                int maxChannels = -1;
                foreach (var channelDependentEntry in m_ChannelDependentEntries)
                {
                    // Trace with pairs (0, 6) and (2, 4): one active channel picks threshold 0 and
                    // cap 6; three active channels pick threshold 2 and cap 4.
                    if (channelDependentEntry.ChannelNo > maxChannels && channelDependentEntry.ChannelNo <= numberOfActivatedChannels)
                    {
                        maxChannels = channelDependentEntry.ChannelNo;
                        maxEntries = channelDependentEntry.MaxEntries;
                    }
                }
            }

            var labelMaxReached = false;
            if (m_ChannelTimeGrid.IsGridInitialized)
            {
                // A cap of 0 means no matching rule and no limit; the warning appears once the row
                // count reaches the cap, not only when it exceeds it.
                labelMaxReached = maxEntries > 0 && m_ChannelTimeGrid.RowCount >= maxEntries;
            }

            m_labMaxReached.Visible = labelMaxReached;
            if (labelMaxReached)
            {
                m_ButtonInsert.Enabled = false;
                m_ButtonAdd.Enabled = false;

                m_WarningMaxEntries.SetIconAlignment(m_labMaxReached, ErrorIconAlignment.MiddleLeft);
                m_WarningMaxEntries.SetError(m_labMaxReached, m_labMaxReached.Text);
            }
            else
            {
                // Removes the warning icon when the page is back under the cap.
                m_WarningMaxEntries.Clear();
            }
        }

        private int GetNumberOfActivatedChannels()
        {
            int numberOfActivatedChannels = 0;
            // Before Initialize sets m_EditMethod this returns 0, so only a rule with threshold 0
            // can apply.
            if (m_EditMethod != null && m_Detector.Channels != null)
            {
                var methodQuerie = m_EditMethod.Queries;
                for (int i = 0; i < m_Detector.Channels.Count; i++)
                {
                    if (methodQuerie.IsChannelActivated(m_Detector.Channels[i]))
                    {
                        numberOfActivatedChannels ++;
                    }
                }
            }

            return numberOfActivatedChannels;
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
        /// Designer layout: every control takes its text and position from the page's resources,
        /// and each button is wired to its click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeTablePage));
            this.m_labMaxReached = new Label();
            this.m_WarningMaxEntries = new ErrorProvider(this.components);
            this.m_LabelTableTitle = new Label();
            this.m_ButtonSort = new Button();
            this.m_ButtonInsert = new Button();
            this.m_ButtonRemove = new Button();
            this.m_ButtonAdd = new Button();
            this.m_ChannelTimeGrid = new ChannelTimeGridControl();
            ((ISupportInitialize)(this.m_WarningMaxEntries)).BeginInit();
            this.SuspendLayout();
            // 
            // m_labMaxReached
            // 
            resources.ApplyResources(this.m_labMaxReached, "m_labMaxReached");
            this.m_labMaxReached.Name = "m_labMaxReached";
            // 
            // m_WarningMaxEntries
            // 
            this.m_WarningMaxEntries.ContainerControl = this;
            // 
            // m_LabelTableTitle
            // 
            resources.ApplyResources(this.m_LabelTableTitle, "m_LabelTableTitle");
            this.m_LabelTableTitle.Name = "m_LabelTableTitle";
            // 
            // m_ButtonSort
            // 
            resources.ApplyResources(this.m_ButtonSort, "m_ButtonSort");
            this.m_ButtonSort.Name = "m_ButtonSort";
            this.m_ButtonSort.UseVisualStyleBackColor = true;
            this.m_ButtonSort.Click += new EventHandler(this.ButtonSort_Click);
            // 
            // m_ButtonInsert
            // 
            resources.ApplyResources(this.m_ButtonInsert, "m_ButtonInsert");
            this.m_ButtonInsert.Name = "m_ButtonInsert";
            this.m_ButtonInsert.UseVisualStyleBackColor = true;
            this.m_ButtonInsert.Click += new EventHandler(this.ButtonInsert_Click);
            // 
            // m_ButtonRemove
            // 
            resources.ApplyResources(this.m_ButtonRemove, "m_ButtonRemove");
            this.m_ButtonRemove.Name = "m_ButtonRemove";
            this.m_ButtonRemove.UseVisualStyleBackColor = true;
            this.m_ButtonRemove.Click += new EventHandler(this.ButtonRemove_Click);
            // 
            // m_ButtonAdd
            // 
            resources.ApplyResources(this.m_ButtonAdd, "m_ButtonAdd");
            this.m_ButtonAdd.Name = "m_ButtonAdd";
            this.m_ButtonAdd.UseVisualStyleBackColor = true;
            this.m_ButtonAdd.Click += new EventHandler(this.ButtonAdd_Click);
            // 
            // m_ChannelTimeGrid
            // 
            resources.ApplyResources(this.m_ChannelTimeGrid, "m_ChannelTimeGrid");
            this.m_ChannelTimeGrid.Name = "m_ChannelTimeGrid";
            // 
            // TimeTablePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelTimeGrid);
            this.Controls.Add(this.m_LabelTableTitle);
            this.Controls.Add(this.m_ButtonSort);
            this.Controls.Add(this.m_ButtonInsert);
            this.Controls.Add(this.m_ButtonRemove);
            this.Controls.Add(this.m_ButtonAdd);
            this.Controls.Add(this.m_labMaxReached);
            this.Name = "TimeTablePage";
            ((ISupportInitialize)(this.m_WarningMaxEntries)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// One cap rule: at most MaxEntries rows once at least ChannelNo channels are active; the
        /// constructor takes the cap first.
        /// </summary>
        private class ChannelDependentEntries
        {
            public int ChannelNo;
            public int MaxEntries;
            public ChannelDependentEntries(int maxEntries, int channelNo)
            {
                MaxEntries = maxEntries;
                ChannelNo = channelNo;
            }
        }
    }
}
