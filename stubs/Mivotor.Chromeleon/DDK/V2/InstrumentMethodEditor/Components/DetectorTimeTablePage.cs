// Stand-in for the host kit's time table page of a detector (V2 editor components): timed rows of the channels' properties, and the detector's signal parameters worked out from a peak width.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>
    /// Add puts a row after the last, Insert one before the selected row, Remove takes the selected
    /// rows out, Sort orders them by time; each row's values are steps of the method's time program.
    /// The page shows while the detector is selected. A peak width typed below the table is handed
    /// to the detector's DcrCalculator, and the values it gives are shown beside it.
    /// </summary>
    public class DetectorTimeTablePage : UserControl, IInitPage
    {
        private readonly IDetector m_Detector;
        private readonly IList<ChannelGridColumnInfo> m_Columns;
        private readonly ChannelTimeGridControl m_Grid = new ChannelTimeGridControl { Name = "m_ChannelTimeGrid", Location = new Point(3, 3), Size = new Size(584, 200), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Button m_ButtonAdd = new Button { Name = "m_ButtonAdd", Text = "Add", Location = new Point(3, 209) };
        private readonly Button m_ButtonInsert = new Button { Name = "m_ButtonInsert", Text = "Insert", Location = new Point(84, 209) };
        private readonly Button m_ButtonRemove = new Button { Name = "m_ButtonRemove", Text = "Remove", Location = new Point(165, 209) };
        private readonly Button m_ButtonSort = new Button { Name = "m_ButtonSort", Text = "Sort", Location = new Point(246, 209) };
        private readonly TextBox m_TextBoxPeakWidth = new TextBox { Name = "m_TextBoxPeakWidth", Location = new Point(120, 242), Width = 60 };
        private readonly Label m_LabelSignalParameters = new Label { Name = "m_LabelSignalParameters", Location = new Point(190, 245), AutoSize = true };
        private IPage m_Page;

        public DetectorTimeTablePage(IDetector detector, List<ChannelGridColumnInfo> columns)
        {
            if (detector == null)
                throw new ArgumentNullException("detector");
            m_Detector = detector;
            m_Columns = columns ?? new List<ChannelGridColumnInfo>();
            Size = new Size(590, 270);
            Controls.AddRange(new Control[] { m_Grid, m_ButtonAdd, m_ButtonInsert, m_ButtonRemove, m_ButtonSort,
                new Label { Text = "Peak width [min]:", Location = new Point(3, 245), AutoSize = true }, m_TextBoxPeakWidth, m_LabelSignalParameters });
            m_ButtonAdd.Click += (s, e) => { m_Grid.AddRow(); UpdateButtons(); };
            m_ButtonInsert.Click += (s, e) => { m_Grid.InsertRowAtSelection(); UpdateButtons(); };
            m_ButtonRemove.Click += (s, e) => { m_Grid.RemoveSelectedRows(); UpdateButtons(); };
            m_ButtonSort.Click += (s, e) => m_Grid.Sort();
            m_TextBoxPeakWidth.TextChanged += (s, e) => ShowSignalParameters();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_Grid.Init(page.Component, m_Detector.Channels.ToList(), m_Columns);
            m_Grid.SelectionChanged += (s, e) => UpdateButtons();
            page.Component.PageEnterEvent += (s, e) => { UpdateButtons(); ShowSignalParameters(); };
            page.Component.PageValidationEvent += (s, e) => { if (m_Grid.HasError) e.Fail("The time table holds a value that is not valid.", m_Grid); };
            m_Detector.SelectedChanged += (s, e) => m_Page.Visible = m_Detector.Selected;
            m_Page.Visible = m_Detector.Selected;
        }

        private void UpdateButtons()
        {
            m_ButtonInsert.Enabled = m_Grid.CanInsertRowAtSelection;
            m_ButtonRemove.Enabled = m_Grid.CanRemoveSelectedRows;
        }

        /// <summary>"Name: value unit" for each property the calculator offers; empty without a calculator or a peak width.</summary>
        private void ShowSignalParameters()
        {
            double peakWidth;
            var calculator = m_Detector.DcrCalculator;
            if (calculator == null || !double.TryParse(m_TextBoxPeakWidth.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out peakWidth) || peakWidth <= 0)
            {
                m_LabelSignalParameters.Text = string.Empty;
                return;
            }
            var format = new NumericFormatInfo { UseUnits = true };
            m_LabelSignalParameters.Text = string.Join(", ", calculator.GetProperties().Select(p =>
            {
                double? value = calculator.CalcValue(peakWidth, p);
                return calculator.GetDisplayName(p) + ": " + (value.HasValue ? p.DataType.ToString(value.Value, format) : "-");
            }));
        }
    }
}
