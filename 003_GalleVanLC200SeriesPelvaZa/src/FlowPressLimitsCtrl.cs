/*
 * A WinForms control that edits the flow and pressure limits held in an XmlNode it is given,
 * converts them between units and keeps them inside allowed ranges. LoadSettings reads the node
 * and runs on the control's Load event. SaveSettings writes the node back, and the unit-change,
 * range-update and double-flow handlers each write part of it, so LimitsNode must be set before
 * the control loads. Numbers are stored in the XML in invariant culture and shown in the fields in
 * the current culture, to a precision taken from the XML. The in-memory ranges, the flow factor
 * and the units named in Flow/Unit and Pressure/Unit are state shared by these handlers. The
 * Validating handlers check each typed value against that state before focus may leave the field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.Globalization;
using System.Threading;

namespace GalleVan.LC200Series.PelvaZa
{
    /// <summary>
    /// Holds the allowed flow and pressure ranges in fields and the current limits in masked text
    /// boxes. The text boxes show numbers in the unit named by the combos, or by Flow/Unit and
    /// Pressure/Unit. When that unit changes, the unit-change handlers convert both the limits and
    /// the range label.
    /// </summary>
    public class FlowPressLimitsCtrl : UserControl
    {
        #region Private Members
        /// <summary>
        /// Allowed flow range, in m_flowRangeUnit. LoadSettings reads it from Flow/RangeMinimum and
        /// RangeMaximum and converts it into Flow/Unit when the converter reports the two units as
        /// convertible. cboFlowUnit_SelectedIndexChanged rebuilds it in the selected unit.
        /// </summary>
        private double       m_flowRangeMinimum;
        /// <summary>
        /// Upper end of the flow range before m_maxFlowFactor is applied. Validation and
        /// RewriteFlowSettings multiply it, while RewriteFlowSettings stores it back unmultiplied,
        /// so the factor never reaches the XML.
        /// </summary>
        private double       m_flowRangeMaximum;
        /// <summary>
        /// Decimal digits from Flow/RangePrecision, set only by LoadSettings. The flow validators
        /// round both the input and the range to this many digits before comparing.
        /// </summary>
        private int          m_flowPrecision;
        /// <summary>
        /// Name of the unit the flow range fields are in: Flow/RangeUnit as read, then Flow/Unit or
        /// the combo text after a conversion.
        /// </summary>
        private string       m_flowRangeUnit;
        /// <summary>
        /// Allowed pressure range. Unlike flow, it stays in m_pressureRangeUnit, which is taken
        /// from Pressure/RangeUnit and assigned nowhere else, and it is converted into the shown
        /// unit each time it is used.
        /// </summary>
        private double       m_pressureRangeMinimum;
        private double       m_pressureRangeMaximum;
        private string       m_pressureRangeUnit;
        /// <summary>
        /// Only 1.0 or 2.0 is ever assigned: by the constructor, by the checkbox handler, or by
        /// LoadSettings from whether the stored maximum exceeds the range maximum.
        /// </summary>
        private double       m_maxFlowFactor; // Max flow = flow range * factor ( pump Structure = 2 )
        /// <summary>
        /// LoadSettings only ever sets this to true, when the Flow element carries
        /// supportdoubleflow equal to "1". It decides whether the double-flow checkbox is shown and
        /// whether LoadSettings derives the factor.
        /// </summary>
        private bool         m_supportDoubleFlow;
        /// <summary>
        /// Node whose Flow, Pressure, PressureUnits and FlowUnits children are read and edited in
        /// place. The node is not copied, so the caller sees edits from the handlers at once, not
        /// only after SaveSettings.
        /// </summary>
        private XmlNode      m_LimitsNode;
        /// <summary>
        /// True once LoadSettings has reached its end without an exception. SaveSettings writes
        /// nothing while it is false.
        /// </summary>
        private bool         m_loadedXML;
        /// <summary>
        /// May stay null, and each use checks for null. Without it, validation still cancels but
        /// shows no message.
        /// </summary>
        private ErrorProvider m_ErrorProvider;

        /// <summary>
        /// Read only by LoadSettings, so it must be set before the load for the flow unit combo to
        /// appear.
        /// </summary>
        private bool         m_MayChangeFlowUnit; // Never changed once method started
        #endregion Private Members

        #region Controls
        private IContainer     components = null;
        private GroupBox       groupBox2;
        private Label          lblPressureUnit;
        private ComboBox       cboPressureUnit;
        private Label          lblPressureMax;
        private Label          lblPressureMin;
        private MaskedTextBox  mtbPressureMaximum;
        private MaskedTextBox  mtbPressureMinimum;
        private Label          label6;
        private Label          label5;
        private Label          lblPressureRange;
        private GroupBox       groupBox1;
        private Label          lblFlowMax;
        private Label          lblFlowMin;
        private MaskedTextBox  mtbFlowMaximum;
        private MaskedTextBox  mtbFlowMinimum;
        private Label          label4;
        private Label          label3;
        private Label          lblFlowRange;
        private Label          lblFlowUnit;
        private ComboBox       cboFlowUnit;
        private CheckBox       checkBoxDoubleFlow;
        #endregion Controls

        #region Create & Destroy
        /// <summary>
        /// Sets defaults only. The XML values arrive later, through LoadSettings, when the Load
        /// event fires.
        /// </summary>
        public FlowPressLimitsCtrl()
        {
            InitializeComponent();
            m_loadedXML             = false;
            m_MayChangeFlowUnit     = false;
            m_maxFlowFactor         = 1.0;
            m_supportDoubleFlow     = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Create & Destroy

        #region Public Methods & Properties

        /// <summary>
        /// Mirrors m_loadedXML, telling the caller whether a load has completed.
        /// </summary>
        public bool Initialized
        {
            get { return m_loadedXML; }
        }

        /// <summary>
        /// A change takes effect only at the next LoadSettings.
        /// </summary>
        public bool MayChangeFlowUnit
        {
            get { return m_MayChangeFlowUnit; }
            set { m_MayChangeFlowUnit = value; }
        }

        /// <summary>
        /// Must be assigned before the control's Load event. Replacing it afterwards does not
        /// refill the fields until LoadSettings is called again.
        /// </summary>
        public XmlNode LimitsNode
        {
            get { return m_LimitsNode; }
            set { m_LimitsNode = value; }
        }

        /// <summary>
        /// Takes the new range in Pressure/RangeUnit and ignores it unless min is strictly below
        /// max, so equal bounds change nothing. RewritePressureSettings then clamps the current
        /// limits into the new range. It has no catch, so a missing element or unreadable field
        /// text raises to the caller.
        /// </summary>
        public void UpdatePressureRange(double newMin, double newMax)
        {
            if (newMin < newMax)
            {
                m_pressureRangeMaximum = newMax;
                m_pressureRangeMinimum = newMin;
                RewritePressureSettings();
            }
        }

        /// <summary>
        /// Same as UpdatePressureRange, but the values are taken in m_flowRangeUnit, which after a
        /// load is Flow/Unit when the units were convertible. RewriteFlowSettings converts them
        /// back to Flow/RangeUnit before storing them.
        /// </summary>
        public void UpdateFlowRange(double newMin, double newMax)
        {
            if (newMin < newMax)
            {
                m_flowRangeMaximum = newMax;
                m_flowRangeMinimum = newMin;
                RewriteFlowSettings();
            }
        }

        /// <summary>
        /// Optional. Every validation message goes through this provider.
        /// </summary>
        public void SetErrorProvider(System.Windows.Forms.ErrorProvider errProv)
        {
            m_ErrorProvider = errProv;
        }

        /// <summary>
        /// Fills fields, labels and combos from LimitsNode. Every element read here must exist and
        /// parse. The first failure ends the load silently: m_loadedXML keeps its previous value,
        /// and controls filled before the failure keep their new values. It can be called again,
        /// and the flow combo handling below keeps a repeated load from re-running the unit change.
        /// </summary>
        public void LoadSettings()
        {
            try
            {
                if (m_LimitsNode != null)
                {
                    // Check whether double flow is supported
                    XmlNode flowNode = m_LimitsNode.SelectSingleNode("Flow");
                    if (flowNode != null)
                    {
                        // Only the exact text "1" turns support on. A missing attribute or any
                        // other value leaves the flag as it was.
                        XmlAttribute doubleFlowAttr = flowNode.Attributes["supportdoubleflow"];
                        if (doubleFlowAttr != null && String.Compare(doubleFlowAttr.InnerText, "1") == 0)
                        {
                            m_supportDoubleFlow = true;
                        }
                    }

                    // Read Allowed Flow & Pressure Limits
                    m_flowRangeMinimum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/RangeMinimum").InnerText, CultureInfo.InvariantCulture);
                    // XML numbers are parsed in invariant culture, so "12.5" reads as twelve and a
                    // half under any user culture. The fields below are formatted in the current
                    // culture instead.
                    m_flowRangeMaximum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/RangeMaximum").InnerText, CultureInfo.InvariantCulture);
                    m_flowPrecision    = Int32.Parse(m_LimitsNode.SelectSingleNode("Flow/RangePrecision").InnerText, CultureInfo.InvariantCulture);
                    m_flowRangeUnit    = m_LimitsNode.SelectSingleNode("Flow/RangeUnit").InnerText;
                    string curFlowUnit = m_LimitsNode.SelectSingleNode("Flow/Unit").InnerText;

                    m_pressureRangeMinimum = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/RangeMinimum").InnerText, CultureInfo.InvariantCulture);
                    m_pressureRangeMaximum = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/RangeMaximum").InnerText, CultureInfo.InvariantCulture);
                    m_pressureRangeUnit    = m_LimitsNode.SelectSingleNode("Pressure/RangeUnit").InnerText;

                    // Setup Flow-Limit Minimum- & Maximum-Masked Textboxes
                    double curFlowMin     = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText, CultureInfo.InvariantCulture);
                    double curFlowMax     = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText, CultureInfo.InvariantCulture);

                    double curPressureMin = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText, CultureInfo.InvariantCulture);
                    double curPressureMax = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText, CultureInfo.InvariantCulture);

                    // A new CultureInfo built from the LCID gives a writable NumberFormatInfo, so
                    // NumberDecimalDigits can be changed without touching the thread's culture. It
                    // keeps the current culture's separators.
                    NumberFormatInfo nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
                    nFI.NumberDecimalDigits = m_flowPrecision;

                    // "N" uses the digits set above and adds group separators: 1234.5 with
                    // precision 2 shows as "1,234.50" under en-US and as "1.234,50" under de-DE.
                    // Double.Parse with the current culture accepts these separators when the text
                    // is read back.
                    mtbFlowMinimum.Text = curFlowMin.ToString("N", nFI);
                    mtbFlowMaximum.Text = curFlowMax.ToString("N", nFI);

                    CmHelpers.UnitConversion pumpConv = new CmHelpers.UnitConversion();
                    // The flow fields hold Flow/Unit: the range is shown and checked in it, as
                    // after a unit change, where the converter knows both units.
                    if (pumpConv.PhysUnitIsConvertible(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), pumpConv.PhysUnitFindLatin(curFlowUnit)))
                    {
                        m_flowRangeMinimum = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), pumpConv.PhysUnitFindLatin(curFlowUnit), m_flowRangeMinimum);
                        m_flowRangeMaximum = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), pumpConv.PhysUnitFindLatin(curFlowUnit), m_flowRangeMaximum);
                        m_flowRangeUnit = curFlowUnit;
                    }
                    // If the units were not convertible, the range stays in RangeUnit and the
                    // labels name that unit. The label text is the converter's display name for a
                    // known unit, or the raw XML text for a unit it reports as Invalid.
                    CmHelpers.UnitConversion.PhysUnitEnum flowRangeUnit = pumpConv.PhysUnitFindLatin( m_flowRangeUnit );
                    String flowRangeUnitAsText = m_flowRangeUnit;
                    if (flowRangeUnit != CmHelpers.UnitConversion.PhysUnitEnum.Invalid)
                    {
                        flowRangeUnitAsText = pumpConv.PhysUnitName(flowRangeUnit);
                    }

                    // Setup Labels
                    checkBoxDoubleFlow.Visible = m_supportDoubleFlow;
                    // Hidden and disabled unless double flow is supported, so the factor can only
                    // change through the box when the XML allows it.
                    checkBoxDoubleFlow.Enabled = m_supportDoubleFlow;
                    if (m_supportDoubleFlow)
                    {
                        // The factor is not stored in the XML, so it is inferred: a saved maximum
                        // above the range maximum means double flow was on. For a range maximum of
                        // 10 and a stored maximum of 15, the factor becomes 2 and the label reads
                        // up to 20. With a stored maximum of 10, it stays 1.
                        m_maxFlowFactor   = curFlowMax > m_flowRangeMaximum ? 2.0 : 1.0 ;
                        // A change of CheckState raises CheckStateChanged, so checking the box
                        // here runs RewriteFlowSettings at once, with the flow fields already
                        // filled. On a first load cboFlowUnit is still empty at this point, so
                        // that rewrite works in Flow/Unit.
                        checkBoxDoubleFlow.CheckState = curFlowMax > m_flowRangeMaximum
                            ? CheckState.Checked
                            : CheckState.Unchecked;

                    }

                    // Range label: the minimum and factor times the maximum, in the fields' unit,
                    // to the flow precision.
                    lblFlowRange.Text = string.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.FlowRange, m_flowRangeMinimum.ToString("N", nFI), (m_maxFlowFactor * m_flowRangeMaximum).ToString("N", nFI), flowRangeUnitAsText);
                    lblFlowMax.Text   = flowRangeUnitAsText;
                    lblFlowMin.Text   = flowRangeUnitAsText;

                    // Setup Pressure-Limit Minimum- & Maximum-Masked Textboxes
                    int curPressurePrecision  = Int32.Parse(m_LimitsNode.SelectSingleNode("Pressure/RangePrecision").InnerText, CultureInfo.InvariantCulture);
                    // The same NumberFormatInfo is reused, now set to the pressure precision, so
                    // everything formatted after this uses the pressure digits.
                    nFI.NumberDecimalDigits   = curPressurePrecision;
                    mtbPressureMinimum.Text   = curPressureMin.ToString("N", nFI);
                    mtbPressureMaximum.Text   = curPressureMax.ToString("N", nFI);
                    // Setup Pressure-Unit Combobox
                    bool bShowPressUnits      = (m_LimitsNode.SelectSingleNode("PressureUnits") != null);
                    // The pressure unit combo and its label appear only when a PressureUnits
                    // element exists.
                    lblPressureUnit.Visible   = bShowPressUnits;
                    cboPressureUnit.Visible   = bShowPressUnits;
                    if (bShowPressUnits)
                    {
                        cboPressureUnit.Items.Clear();
                        foreach (XmlNode unit in m_LimitsNode.SelectNodes("PressureUnits/Unit"))
                        {
                            cboPressureUnit.Items.Add(unit.InnerText);
                        }

                        // On a DropDownList combo, setting Text selects the matching item. After
                        // the Clear above, the selection moves from none to that item, so
                        // SelectedIndexChanged fires and cboPressureUnit_SelectedIndexChanged
                        // fills lblPressureRange and the pressure unit labels. If no item matches,
                        // nothing is selected and the handler does not run. Without a
                        // PressureUnits element, LoadSettings leaves those labels as designed.
                        cboPressureUnit.Text = m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText;
                    }

                    // For pump(s) that can change Flow unit - See if FlowUnits selectNodes exists
                    System.Xml.XmlNodeList flowUnitsNodes    = m_LimitsNode.SelectNodes("FlowUnits/Unit");
                    // The flow unit combo needs both MayChangeFlowUnit and at least one
                    // FlowUnits/Unit element. Otherwise it is hidden and its text is not touched
                    // by this load.
                    bool bFlowUnitChange                     = m_MayChangeFlowUnit && (flowUnitsNodes != null) && flowUnitsNodes.Count > 0;
                    lblFlowUnit.Visible                      = bFlowUnitChange;
                    cboFlowUnit.Visible                      = bFlowUnitChange;
                    if (bFlowUnitChange)
                    {
                        // Refilled only where the listed units differ: a repeated load neither adds
                        // the units again nor clears the selection, whose change would run the unit
                        // change (and its conversion from RangeUnit) on every load.
                        string[] units = flowUnitsNodes.Cast<XmlNode>().Select(unit => unit.InnerText).ToArray();
                        if (!units.SequenceEqual(cboFlowUnit.Items.Cast<object>().Select(item => item.ToString())))
                        {
                            cboFlowUnit.Items.Clear();
                            cboFlowUnit.Items.AddRange(units);
                        }

                        // Selecting Flow/Unit raises SelectedIndexChanged only when the selection
                        // actually moves, as on the first fill. The handler then converts the
                        // fields from Flow/Unit to the selected unit and rebuilds the range from
                        // RangeUnit.
                        cboFlowUnit.Text     = m_LimitsNode.SelectSingleNode("Flow/Unit").InnerText; // Save current setting
                    }
                    
                    // Reached only when no step above threw.
                    m_loadedXML = true;
                }
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Writes the four limit fields back into LimitsNode, turning current-culture text into
        /// invariant text: "12,5" under de-DE becomes "12.5". Nothing is written before a
        /// successful load. A parse failure stops the save silently part way, and elements written
        /// before it keep their new values. Flow/Unit is not written here because the flow unit
        /// handler writes it when the unit changes.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (m_loadedXML)
                {
                    m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText     = Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                    m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText     = Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                    m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText = Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                    m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText = Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                    // The unit combo is filled only from a PressureUnits node; without one the
                    // stored unit stays.
                    if (m_LimitsNode.SelectSingleNode("PressureUnits") != null)
                        m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText    = cboPressureUnit.Text;
                }
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Appends the limits of the given node, which need not be LimitsNode, as raw XML text with
        /// no conversion or rounding. All six elements are read before anything is appended, so a
        /// missing one leaves sb untouched. A null sb or node returns at once.
        /// </summary>
        public void GenerateReport(StringBuilder sb, string ident, XmlNode limitsNode)
        {
            if ((sb == null) || (limitsNode == null))
            {
                return;
            }

            // Detail lines sit one tab deeper than the heading: an ident of "\t" gives "\t\t".
            string ident2 = ident + "\t";
            // Report
            try
            {
                String curFlowMin     = limitsNode.SelectSingleNode("Flow/Minimum").InnerText;
                String curFlowMax     = limitsNode.SelectSingleNode("Flow/Maximum").InnerText;
                String curFlowUnit    = limitsNode.SelectSingleNode("Flow/Unit").InnerText;
                String curPressureMin = limitsNode.SelectSingleNode("Pressure/Minimum").InnerText;
                String curPressureMax = limitsNode.SelectSingleNode("Pressure/Maximum").InnerText;
                String curPressureUnit = limitsNode.SelectSingleNode("Pressure/Unit").InnerText;

                sb.AppendLine(ident + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_Limits);
                sb.AppendLine(String.Format(ident2 + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_FlowLimitMin, curFlowMin, curFlowUnit));
                sb.AppendLine(String.Format(ident2 + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_FlowLimitMax, curFlowMax, curFlowUnit));
                sb.AppendLine(String.Format(ident2 + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_PressLimitMin, curPressureMin, curPressureUnit));
                sb.AppendLine(String.Format(ident2 + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_PressLimitMax, curPressureMax, curPressureUnit));
                sb.AppendLine(String.Format(ident2 + GalleVan.LC200Series.PelvaZa.Properties.Resources.Rep_PressUnit, curPressureUnit));
            }
            catch
            {
                // Ignore - don't report bad settings - Focus on pump!!!
            }
        }

        #endregion Public Methods & Properties 

        #region Private methods

        /// <summary>
        /// LoadSettings runs when the control first loads, which is why LimitsNode and
        /// MayChangeFlowUnit must be set before the control is shown.
        /// </summary>
        private void PumpConfigLimitsCtrl_Load(object sender, EventArgs e)
        {
            LoadSettings();
        }

        /// <summary>
        /// Converts both the range label and the current limits into the newly selected pressure
        /// unit, then records that unit in Pressure/Unit. The range is rounded to the precision,
        /// then moved one step back inside if rounding pushed it out. With precision 1, a converted
        /// minimum of 0.04 rounds to 0.0, which is below 0.04, so 0.1 is shown; a maximum of 99.96
        /// rounds to 100.0, so 99.9 is shown. Any failure, such as unparseable field text, ends the
        /// handler silently.
        /// </summary>
        private void cboPressureUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                // The pressure precision is reread from the node each time, whereas the flow
                // precision is kept in m_flowPrecision.
                NumberFormatInfo nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat; 
                int curPressurePrecision  = Int32.Parse(m_LimitsNode.SelectSingleNode("Pressure/RangePrecision").InnerText, CultureInfo.InvariantCulture);
                nFI.NumberDecimalDigits = curPressurePrecision;

                CmHelpers.UnitConversion pumpConv     = new CmHelpers.UnitConversion();
                double curPressureMin = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), m_pressureRangeMinimum);
                double curPressureMax = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), m_pressureRangeMaximum);
                // One unit of the last shown digit, for example 0.01 for precision 2.
                double smallestDifference = Math.Pow(10.0, -Convert.ToDouble(curPressurePrecision));
                double roundMin = Math.Round(curPressureMin, curPressurePrecision);
                double roundMax = Math.Round(curPressureMax, curPressurePrecision);
                if (roundMin < curPressureMin)
                {
                    roundMin += smallestDifference;
                }
                if (roundMax > curPressureMax)
                {
                    roundMax -= smallestDifference;
                }
                lblPressureRange.Text = string.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.PressureRange,
                                                       roundMin.ToString("N" , nFI),
                                                       roundMax.ToString("N", nFI),
                                                       cboPressureUnit.Text);
                lblPressureMin.Text = cboPressureUnit.Text;
                lblPressureMax.Text = cboPressureUnit.Text;

                // If new Pressure-Unit is selected - Convert Min/Max-Limits
                m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText = Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText = Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                string curPressureUnit = m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText;
                double curMinPressure = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText, CultureInfo.InvariantCulture);
                double curMaxPressure = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText, CultureInfo.InvariantCulture);

                
                curMinPressure = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curPressureUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), curMinPressure);
                curMaxPressure = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curPressureUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), curMaxPressure);
                roundMin = Math.Round(curMinPressure, curPressurePrecision);
                roundMax = Math.Round(curMaxPressure, curPressurePrecision);
                // The converted limits are rounded and compared with the unrounded range in the
                // new unit, and each is moved by one step if rounding would leave the range. With
                // precision 1 and a range maximum of 99.96, a limit of 99.96 rounds to 100.0, so
                // it becomes 99.86 and shows as "99.9".
                if(roundMax > curPressureMax)
                {
                    curMaxPressure -= smallestDifference;
                }
                if(roundMin < curPressureMin)
                {
                    curMinPressure += smallestDifference;
                }
                
                // The converted values go only to the fields. The node's Pressure/Minimum and
                // Maximum receive them at the next unit change or SaveSettings.
                mtbPressureMinimum.Text = curMinPressure.ToString("N", nFI);
                mtbPressureMaximum.Text = curMaxPressure.ToString("N", nFI);
                // The unit is recorded last, so if any step above throws, Pressure/Unit still
                // names the unit the node's numbers are in.
                m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText        = cboPressureUnit.Text;
            }
            catch
            {
                // Ignore these errors
            }
        }

        /// <summary>
        /// Keeps the pressure limits inside a newly set range. It rounds the range inward in the
        /// combo's unit, as cboPressureUnit_SelectedIndexChanged does, lowers a maximum above it
        /// and raises a minimum below it, writes the range to the node and refreshes the label. The
        /// limits go back to the node and fields only when one was moved. With precision 0 and a
        /// range of 0 to 400, a field maximum of 500 becomes 400 and a minimum of 10 stays.
        /// </summary>
        private void RewritePressureSettings()
        {
            int curPressurePrecision = Int32.Parse(m_LimitsNode.SelectSingleNode("Pressure/RangePrecision").InnerText, CultureInfo.InvariantCulture);

            //Now generate conversion of min/max strings ( if units differ from XML file )
            CmHelpers.UnitConversion pumpConv     = new CmHelpers.UnitConversion();
            double curPressureMin = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), m_pressureRangeMinimum);
            double curPressureMax = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(cboPressureUnit.Text), m_pressureRangeMaximum);
            double smallestDifference = Math.Pow(10.0, -Convert.ToDouble(curPressurePrecision));
            double roundMin = Math.Round(curPressureMin, curPressurePrecision);
            double roundMax = Math.Round(curPressureMax, curPressurePrecision);
            if (roundMin < curPressureMin)
            {
                roundMin += smallestDifference;
            }
            if (roundMax > curPressureMax)
            {
                roundMax -= smallestDifference;
            }

            NumberFormatInfo nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
            // A non-empty field takes precedence over the node; the node value is used only while
            // a field is empty. Field text is parsed with the current culture's separators,
            // matching how the fields are formatted.
            double curMaxPressure = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText, CultureInfo.InvariantCulture);
            if (!String.IsNullOrEmpty(mtbPressureMaximum.Text))
            {
                curMaxPressure = Double.Parse(mtbPressureMaximum.Text, nFI);
            }
            double curMinPressure = Double.Parse(m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText, CultureInfo.InvariantCulture);
            if (!String.IsNullOrEmpty(mtbPressureMinimum.Text))
            {
                curMinPressure = Double.Parse(mtbPressureMinimum.Text, nFI);
            }
            bool bFlowChanged = false;
            
            // Each side is corrected in one direction only: a maximum above the range is lowered
            // and a minimum below it is raised.
            if (curMaxPressure > roundMax)
            {
                curMaxPressure = roundMax ;
                bFlowChanged = true;
            }
            if (curMinPressure < roundMin)
            {
                curMinPressure = roundMin ;
                bFlowChanged = true;
            }

            nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
            nFI.NumberDecimalDigits = curPressurePrecision;
            // No conversion is needed, because the pressure range fields are kept in
            // Pressure/RangeUnit.
            m_LimitsNode.SelectSingleNode("Pressure/RangeMinimum").InnerText = m_pressureRangeMinimum.ToString(CultureInfo.InvariantCulture);
            m_LimitsNode.SelectSingleNode("Pressure/RangeMaximum").InnerText = m_pressureRangeMaximum.ToString(CultureInfo.InvariantCulture);
            lblPressureRange.Text = string.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.PressureRange,
                                                   roundMin.ToString("N", nFI),
                                                   roundMax.ToString("N", nFI),
                                                   cboPressureUnit.Text);

            if (bFlowChanged)
            {
                // Make sure displayed numbers Round to display's Allowed Range - Fixes issue of displaying beyond allowed limits
                nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
                nFI.NumberDecimalDigits = curPressurePrecision;
                m_LimitsNode.SelectSingleNode("Pressure/Minimum").InnerText = curMinPressure.ToString(CultureInfo.InvariantCulture);
                m_LimitsNode.SelectSingleNode("Pressure/Maximum").InnerText = curMaxPressure.ToString(CultureInfo.InvariantCulture);
                mtbPressureMinimum.Text = curMinPressure.ToString("N", nFI);
                mtbPressureMaximum.Text = curMaxPressure.ToString("N", nFI);
            }
        }

        /// <summary>
        /// Flow counterpart of RewritePressureSettings. The target unit is the combo selection, and
        /// the range maximum includes m_maxFlowFactor. With precision 2, a converted range of 0 to
        /// 10 and factor 2, the label shows 0.00 to 20.00 and a field maximum of 25 is clamped to
        /// 20.
        /// </summary>
        private void RewriteFlowSettings()
        {
            int curFlowPrecision = Int32.Parse(m_LimitsNode.SelectSingleNode("Flow/RangePrecision").InnerText, CultureInfo.InvariantCulture);
            CmHelpers.UnitConversion pumpConv = new CmHelpers.UnitConversion();
            // The combo text takes precedence over Flow/Unit once the combo has any. While the
            // combo is empty, as during the checkbox change in a first LoadSettings, Flow/Unit is
            // used.
            CmHelpers.UnitConversion.PhysUnitEnum newFlowUnit = pumpConv.PhysUnitFindLatin(m_LimitsNode.SelectSingleNode("Flow/Unit").InnerText);
            if (!String.IsNullOrEmpty(cboFlowUnit.Text))
            {
                newFlowUnit = pumpConv.PhysUnitFindLatin(cboFlowUnit.Text);
            }
            double curFlowMin = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), newFlowUnit, m_flowRangeMinimum);
            double curFlowMax = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), newFlowUnit, m_flowRangeMaximum * m_maxFlowFactor);
            double smallestDifference = Math.Pow(10.0, -Convert.ToDouble(curFlowPrecision));
            double roundMin = Math.Round(curFlowMin, curFlowPrecision);
            double roundMax = Math.Round(curFlowMax, curFlowPrecision);
            if (roundMin < curFlowMin)
            {
                roundMin += smallestDifference;
            }
            if (roundMax > curFlowMax)
            {
                roundMax -= smallestDifference;
            }

            NumberFormatInfo nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
            // As for pressure, a non-empty field takes precedence over the stored value.
            double curFlowMaximum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText, CultureInfo.InvariantCulture);
            if (!String.IsNullOrEmpty(mtbFlowMaximum.Text))
            {
                curFlowMaximum = Double.Parse(mtbFlowMaximum.Text, nFI);
            }
            double curFlowMinimum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText, CultureInfo.InvariantCulture);
            if (!String.IsNullOrEmpty(mtbFlowMinimum.Text))
            {
                curFlowMinimum = Double.Parse(mtbFlowMinimum.Text, nFI);
            }
            bool bFlowChanged = false;
            if (curFlowMaximum > roundMax)
            {
                curFlowMaximum = roundMax;
                bFlowChanged = true;
            }
            if (curFlowMinimum < roundMin)
            {
                curFlowMinimum = roundMin ;
                bFlowChanged = true;
            }

            nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
            nFI.NumberDecimalDigits   = curFlowPrecision;
            // The range goes back to the XML in its RangeUnit, whatever unit the fields hold now.
            CmHelpers.UnitConversion.PhysUnitEnum xmlRangeUnit = pumpConv.PhysUnitFindLatin(m_LimitsNode.SelectSingleNode("Flow/RangeUnit").InnerText);
            // The factor is left out of what is stored, which is why LoadSettings has to infer it
            // from the stored maximum.
            m_LimitsNode.SelectSingleNode("Flow/RangeMinimum").InnerText = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), xmlRangeUnit, m_flowRangeMinimum).ToString(CultureInfo.InvariantCulture);
            m_LimitsNode.SelectSingleNode("Flow/RangeMaximum").InnerText = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_flowRangeUnit), xmlRangeUnit, m_flowRangeMaximum).ToString(CultureInfo.InvariantCulture);
            lblFlowRange.Text = string.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.FlowRange, roundMin.ToString("N", nFI), roundMax.ToString("N", nFI), pumpConv.PhysUnitName(newFlowUnit));
            if (bFlowChanged)
            {
                nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
                nFI.NumberDecimalDigits   = curFlowPrecision ;
                m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText = curFlowMinimum.ToString(CultureInfo.InvariantCulture);
                m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText = curFlowMaximum.ToString(CultureInfo.InvariantCulture);
                mtbFlowMinimum.Text = curFlowMinimum.ToString("N", nFI);
                mtbFlowMaximum.Text = curFlowMaximum.ToString("N", nFI);
            }
        }

        /// <summary>
        /// Switches the flow fields and range to the selected unit. The range is reread from
        /// Flow/RangeMinimum, RangeMaximum and RangeUnit on each change, so conversions are never
        /// chained across switches. The fields are written to the node in the old Flow/Unit,
        /// reread, converted and shown, and Flow/Unit is updated last. Nothing here is caught, so
        /// unparseable field text raises out of the handler.
        /// </summary>
        private void cboFlowUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_flowRangeMinimum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/RangeMinimum").InnerText, CultureInfo.InvariantCulture);
            m_flowRangeMaximum = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/RangeMaximum").InnerText, CultureInfo.InvariantCulture);
            String curFlowRangeTextUnit = m_LimitsNode.SelectSingleNode("Flow/RangeUnit").InnerText;
            NumberFormatInfo nFI = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID).NumberFormat;
            int curFlowPrecision = Int32.Parse(m_LimitsNode.SelectSingleNode("Flow/RangePrecision").InnerText, CultureInfo.InvariantCulture);
            nFI.NumberDecimalDigits = curFlowPrecision;

            CmHelpers.UnitConversion pumpConv = new CmHelpers.UnitConversion();
            m_flowRangeMinimum = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curFlowRangeTextUnit), pumpConv.PhysUnitFindLatin(cboFlowUnit.Text), m_flowRangeMinimum);
            m_flowRangeMaximum = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curFlowRangeTextUnit), pumpConv.PhysUnitFindLatin(cboFlowUnit.Text), m_flowRangeMaximum);
            m_flowRangeUnit = cboFlowUnit.Text;

            // Unlike in RewriteFlowSettings, this label is not rounded inward. It shows factor
            // times maximum, formatted to the precision.
            lblFlowRange.Text = string.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.FlowRange, m_flowRangeMinimum.ToString("N", nFI), (m_maxFlowFactor* m_flowRangeMaximum).ToString("N", nFI), cboFlowUnit.Text);
            lblFlowMin.Text   = cboFlowUnit.Text;
            lblFlowMax.Text   = cboFlowUnit.Text;

            // Change - Convert Min/Max-Limits
            m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText = Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
            m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText = Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
            string curFlowUnit = m_LimitsNode.SelectSingleNode("Flow/Unit").InnerText;
            double curMinFlow = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Minimum").InnerText, CultureInfo.InvariantCulture);
            double curMaxFlow = Double.Parse(m_LimitsNode.SelectSingleNode("Flow/Maximum").InnerText, CultureInfo.InvariantCulture);
            curMinFlow = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curFlowUnit), pumpConv.PhysUnitFindLatin(cboFlowUnit.Text), curMinFlow);
            curMaxFlow = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(curFlowUnit), pumpConv.PhysUnitFindLatin(cboFlowUnit.Text), curMaxFlow);

            // Until the next unit change or SaveSettings copies the fields in, the node's
            // Flow/Minimum and Maximum still hold the numbers from before this conversion.
            mtbFlowMinimum.Text = curMinFlow.ToString("N", nFI);
            mtbFlowMaximum.Text = curMaxFlow.ToString("N", nFI);
            m_LimitsNode.SelectSingleNode("Flow/Unit").InnerText = cboFlowUnit.Text;
        }

        #region CheckBox
        /// <summary>
        /// Sets the flow factor from the box and clamps the limits through RewriteFlowSettings.
        /// With a range maximum of 10 in the shown unit and a field maximum of 18, unchecking sets
        /// the factor to 1, so the allowed maximum drops to 10 and the field becomes 10. The
        /// handler also runs during LoadSettings when that method changes the check state.
        /// </summary>
        private void checkBoxDoubleFlow_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox cbDoubleFlow = sender as CheckBox;
            if (cbDoubleFlow != null)
            {
                // Indeterminate falls to the else branch, so it gives factor 1, like Unchecked.
                if (cbDoubleFlow.CheckState == CheckState.Checked)
                {
                    m_maxFlowFactor = 2.0;
                }
                else
                {
                    m_maxFlowFactor = 1.0;
                }
                RewriteFlowSettings();
            }
        }
        #endregion CheckBox

        #region Validation

        /// <summary>
        /// Rejects a flow minimum that is below the range minimum, above factor times the range
        /// maximum, or above the maximum field. The range comparisons round both sides to the flow
        /// precision, so input that displays like the limit passes: with precision 2 and a range
        /// minimum of 0.004, an input of 0.001 rounds to 0.00 like the limit and is accepted.
        /// Cancelling keeps focus in the field. The last test reads both fields, so unparseable
        /// text in either one shows the improper-input error here.
        /// </summary>
        private void mtbFlowMinimum_Validating(object sender, CancelEventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            try
            {
                //Can occur if setting this member from a Pump Method file
                if (Math.Round(Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture), m_flowPrecision) < Math.Round(m_flowRangeMinimum,m_flowPrecision))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotBelowMinimum);
                    }
                    e.Cancel = true;
                }
                else if (Math.Round(Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture),m_flowPrecision) > Math.Round(m_flowRangeMaximum * m_maxFlowFactor,m_flowPrecision))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotAboveMaximum);
                    }
                    e.Cancel = true;
                }
                else if (Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture) > Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumNoLessMaximum);
                    }
                    e.Cancel = true;
                }
            }
            catch
            {
                if (m_ErrorProvider != null)
                {
                    m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_ImproperInput);
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs only when Validating did not cancel, and clears any message set on the field.
        /// </summary>
        private void mtbFlowMinimum_Validated(object sender, EventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            if (m_ErrorProvider != null)
            {
                m_ErrorProvider.SetError(curControl, "");
            }
        }

        /// <summary>
        /// Applies the same checks as mtbFlowMinimum_Validating to the maximum field, with the
        /// error shown on this field.
        /// </summary>
        private void mtbFlowMaximum_Validating(object sender, CancelEventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            try
            {
                //Can occur if setting this member from a Pump Method file
                if (Math.Round(Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture),m_flowPrecision) < Math.Round(m_flowRangeMinimum,m_flowPrecision))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotBelowMinimum);
                    }
                    e.Cancel = true;
                }
                else if (Math.Round(Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture),m_flowPrecision) > Math.Round(m_flowRangeMaximum * m_maxFlowFactor,m_flowPrecision))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotAboveMaximum);
                    }
                    e.Cancel = true;
                }
                else if (Double.Parse(mtbFlowMinimum.Text, CultureInfo.CurrentCulture) > Double.Parse(mtbFlowMaximum.Text, CultureInfo.CurrentCulture))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumNoLessMaximum);
                    }
                    e.Cancel = true;
                }
            }
            catch
            {
                if (m_ErrorProvider != null)
                {
                    m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_ImproperInput);
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clears the maximum field's message once it has passed.
        /// </summary>
        private void mtbFlowMaximum_Validated(object sender, EventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            if (m_ErrorProvider != null)
            {
                m_ErrorProvider.SetError(curControl, "");
            }
        }

        /// <summary>
        /// Checks the pressure minimum in the shown unit, in this order: within the range after
        /// rounding to whole units, not above the maximum field, and at least the minimum span
        /// below it. Rounding to 0 digits ignores the pressure precision: with a range maximum of
        /// 400, an input of 400.4 passes, while 400.6 rounds to 401 and is rejected. The span test
        /// is unrounded, so the gap must cover the full converted 5 millibar.
        /// </summary>
        private void mtbPressureMinimum_Validating(object sender, CancelEventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            try
            {
                // Without a PressureUnits node the combo is empty and the limits are checked in
                // the stored Pressure/Unit, the unit they are saved in.
                string curPressureUnit = String.IsNullOrEmpty(cboPressureUnit.Text) ? m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText : cboPressureUnit.Text;
                int minPressureRangeMilliBar = 5;

                CmHelpers.UnitConversion pumpConv     = new CmHelpers.UnitConversion();
                // 5 in millibar, converted to the limits' unit, is the smallest allowed gap
                // between maximum and minimum. With millibar selected the span must be at least 5.
                double curMinPressureRange = pumpConv.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.MilliBar, pumpConv.PhysUnitFindLatin(curPressureUnit), minPressureRangeMilliBar);
                // The pressure range, kept in Pressure/RangeUnit, is converted to the checked unit
                // before comparing.
                double curPressureMin = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(curPressureUnit), m_pressureRangeMinimum);
                double curPressureMax = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(curPressureUnit), m_pressureRangeMaximum);
                
                if (Math.Round(Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture), 0) < Math.Round(curPressureMin, 0))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotBelowMinimum);
                    }
                    e.Cancel = true;
                }
                else if (Math.Round(Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture), 0) > Math.Round(curPressureMax, 0))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotAboveMaximum);
                    }
                    e.Cancel = true;
                }
                else if (Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture) > Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumNoLessMaximum);
                    }
                    e.Cancel = true;
                }
                else if ((Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture) - Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture)) < curMinPressureRange)
                {
                    if (m_ErrorProvider != null)
                    {
                        string errStr = String.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumPressureRange, curMinPressureRange.ToString(CultureInfo.CurrentCulture), curPressureUnit);
                        m_ErrorProvider.SetError(curControl, errStr);
                    }
                    e.Cancel = true;
                }
            }
            catch
            {
                if (m_ErrorProvider != null)
                {
                    m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_ImproperInput);
                }
                e.Cancel = true;
            }
        }

        private void mtbPressureMinimum_Validated(object sender, EventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            if (m_ErrorProvider != null)
            {
                m_ErrorProvider.SetError(curControl, "");
            }
        }

        /// <summary>
        /// Mirrors mtbPressureMinimum_Validating for the maximum field, with the same whole-unit
        /// rounding, order of checks and minimum span.
        /// </summary>
        private void mtbPressureMaximum_Validating(object sender, CancelEventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            try
            {
                // Same fallback as the minimum check: the stored Pressure/Unit is used when the
                // combo has no text.
                string curPressureUnit = String.IsNullOrEmpty(cboPressureUnit.Text) ? m_LimitsNode.SelectSingleNode("Pressure/Unit").InnerText : cboPressureUnit.Text;
                int minPressureRangeMilliBar = 5;

                CmHelpers.UnitConversion pumpConv     = new CmHelpers.UnitConversion();
                double curMinPressureRange = pumpConv.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.MilliBar, pumpConv.PhysUnitFindLatin(curPressureUnit), minPressureRangeMilliBar);
                double curPressureMin = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(curPressureUnit), m_pressureRangeMinimum);
                double curPressureMax = pumpConv.PhysUnitConvert(pumpConv.PhysUnitFindLatin(m_pressureRangeUnit), pumpConv.PhysUnitFindLatin(curPressureUnit), m_pressureRangeMaximum);
                

                if (Math.Round(Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture), 0) < Math.Round(curPressureMin, 0))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotBelowMinimum);
                    }
                    e.Cancel = true;
                }
                else if (Math.Round(Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture), 0) > Math.Round(curPressureMax, 0))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_NotAboveMaximum);
                    }
                    e.Cancel = true;
                }
                else if (Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture) > Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture))
                {
                    if (m_ErrorProvider != null)
                    {
                        m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumNoLessMaximum);
                    }
                    e.Cancel = true;
                }
                else if ((Double.Parse(mtbPressureMaximum.Text, CultureInfo.CurrentCulture) - Double.Parse(mtbPressureMinimum.Text, CultureInfo.CurrentCulture)) < curMinPressureRange)
                {
                    if (m_ErrorProvider != null)
                    {
                        string errStr = String.Format(GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_MinimumPressureRange, curMinPressureRange.ToString(CultureInfo.CurrentCulture), curPressureUnit);
                        m_ErrorProvider.SetError(curControl, errStr);
                    }
                    e.Cancel = true;
                }
            }
            catch
            {
                if (m_ErrorProvider != null)
                {
                    m_ErrorProvider.SetError(curControl, GalleVan.LC200Series.PelvaZa.Properties.Resources.Err_ImproperInput);
                }
                e.Cancel = true;
            }

        }

        private void mtbPressureMaximum_Validated(object sender, EventArgs e)
        {
            MaskedTextBox curControl = sender as MaskedTextBox;
            if (m_ErrorProvider != null)
            {
                m_ErrorProvider.SetError(curControl, "");
            }
        }
        #endregion Validation

        #endregion Private methods

        #region Component Designer generated code
        /// <summary>
        /// Designer layout, which also wires the behaviour. Load runs LoadSettings. The two unit
        /// combos are DropDownList, so their Text can only select a listed item, and their
        /// selection changes run the unit-change handlers. The checkbox runs the factor handler,
        /// and each limit field has its Validating and Validated handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlowPressLimitsCtrl));
            this.groupBox2          = new GroupBox();
            this.lblPressureUnit    = new Label();
            this.cboPressureUnit    = new ComboBox();
            this.lblPressureMax     = new Label();
            this.lblPressureMin     = new Label();
            this.mtbPressureMaximum = new MaskedTextBox();
            this.mtbPressureMinimum = new MaskedTextBox();
            this.label6             = new Label();
            this.label5             = new Label();
            this.lblPressureRange   = new Label();
            this.groupBox1          = new GroupBox();
            this.checkBoxDoubleFlow = new CheckBox();
            this.lblFlowUnit        = new Label();
            this.cboFlowUnit        = new ComboBox();
            this.lblFlowMax         = new Label();
            this.lblFlowMin         = new Label();
            this.mtbFlowMaximum     = new MaskedTextBox();
            this.mtbFlowMinimum     = new MaskedTextBox();
            this.label4             = new Label();
            this.label3             = new Label();
            this.lblFlowRange       = new Label();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblPressureUnit);
            this.groupBox2.Controls.Add(this.cboPressureUnit);
            this.groupBox2.Controls.Add(this.lblPressureMax);
            this.groupBox2.Controls.Add(this.lblPressureMin);
            this.groupBox2.Controls.Add(this.mtbPressureMaximum);
            this.groupBox2.Controls.Add(this.mtbPressureMinimum);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.lblPressureRange);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // lblPressureUnit
            // 
            resources.ApplyResources(this.lblPressureUnit, "lblPressureUnit");
            this.lblPressureUnit.Name = "lblPressureUnit";
            // 
            // cboPressureUnit
            // 
            this.cboPressureUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPressureUnit.FormattingEnabled = true;
            resources.ApplyResources(this.cboPressureUnit, "cboPressureUnit");
            this.cboPressureUnit.Name = "cboPressureUnit";
            this.cboPressureUnit.SelectedIndexChanged += new EventHandler(this.cboPressureUnit_SelectedIndexChanged);
            // 
            // lblPressureMax
            // 
            resources.ApplyResources(this.lblPressureMax, "lblPressureMax");
            this.lblPressureMax.Name = "lblPressureMax";
            // 
            // lblPressureMin
            // 
            resources.ApplyResources(this.lblPressureMin, "lblPressureMin");
            this.lblPressureMin.Name = "lblPressureMin";
            // 
            // mtbPressureMaximum
            // 
            this.mtbPressureMaximum.HidePromptOnLeave = true;
            resources.ApplyResources(this.mtbPressureMaximum, "mtbPressureMaximum");
            this.mtbPressureMaximum.Name = "mtbPressureMaximum";
            this.mtbPressureMaximum.Validating += new CancelEventHandler(this.mtbPressureMaximum_Validating);
            this.mtbPressureMaximum.Validated += new EventHandler(this.mtbPressureMaximum_Validated);
            // 
            // mtbPressureMinimum
            // 
            this.mtbPressureMinimum.HidePromptOnLeave = true;
            resources.ApplyResources(this.mtbPressureMinimum, "mtbPressureMinimum");
            this.mtbPressureMinimum.Name = "mtbPressureMinimum";
            this.mtbPressureMinimum.Validating += new CancelEventHandler(this.mtbPressureMinimum_Validating);
            this.mtbPressureMinimum.Validated += new EventHandler(this.mtbPressureMinimum_Validated);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lblPressureRange
            // 
            resources.ApplyResources(this.lblPressureRange, "lblPressureRange");
            this.lblPressureRange.Name = "lblPressureRange";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxDoubleFlow);
            this.groupBox1.Controls.Add(this.lblFlowUnit);
            this.groupBox1.Controls.Add(this.cboFlowUnit);
            this.groupBox1.Controls.Add(this.lblFlowMax);
            this.groupBox1.Controls.Add(this.lblFlowMin);
            this.groupBox1.Controls.Add(this.mtbFlowMaximum);
            this.groupBox1.Controls.Add(this.mtbFlowMinimum);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblFlowRange);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxDoubleFlow
            // 
            resources.ApplyResources(this.checkBoxDoubleFlow, "checkBoxDoubleFlow");
            this.checkBoxDoubleFlow.Name = "checkBoxDoubleFlow";
            this.checkBoxDoubleFlow.UseVisualStyleBackColor = true;
            this.checkBoxDoubleFlow.CheckStateChanged += new EventHandler(this.checkBoxDoubleFlow_CheckStateChanged);
            // 
            // lblFlowUnit
            // 
            resources.ApplyResources(this.lblFlowUnit, "lblFlowUnit");
            this.lblFlowUnit.Name = "lblFlowUnit";
            // 
            // cboFlowUnit
            // 
            this.cboFlowUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboFlowUnit.FormattingEnabled = true;
            resources.ApplyResources(this.cboFlowUnit, "cboFlowUnit");
            this.cboFlowUnit.Name = "cboFlowUnit";
            this.cboFlowUnit.SelectedIndexChanged += new EventHandler(this.cboFlowUnit_SelectedIndexChanged);
            // 
            // lblFlowMax
            // 
            resources.ApplyResources(this.lblFlowMax, "lblFlowMax");
            this.lblFlowMax.Name = "lblFlowMax";
            // 
            // lblFlowMin
            // 
            resources.ApplyResources(this.lblFlowMin, "lblFlowMin");
            this.lblFlowMin.Name = "lblFlowMin";
            // 
            // mtbFlowMaximum
            // 
            this.mtbFlowMaximum.HidePromptOnLeave = true;
            resources.ApplyResources(this.mtbFlowMaximum, "mtbFlowMaximum");
            this.mtbFlowMaximum.Name = "mtbFlowMaximum";
            this.mtbFlowMaximum.Validating += new CancelEventHandler(this.mtbFlowMaximum_Validating);
            this.mtbFlowMaximum.Validated += new EventHandler(this.mtbFlowMaximum_Validated);
            // 
            // mtbFlowMinimum
            // 
            this.mtbFlowMinimum.HidePromptOnLeave = true;
            resources.ApplyResources(this.mtbFlowMinimum, "mtbFlowMinimum");
            this.mtbFlowMinimum.Name = "mtbFlowMinimum";
            this.mtbFlowMinimum.Validating += new CancelEventHandler(this.mtbFlowMinimum_Validating);
            this.mtbFlowMinimum.Validated += new EventHandler(this.mtbFlowMinimum_Validated);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblFlowRange
            // 
            resources.ApplyResources(this.lblFlowRange, "lblFlowRange");
            this.lblFlowRange.Name = "lblFlowRange";
            // 
            // FlowPressLimitsCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "FlowPressLimitsCtrl";
            this.Load += new EventHandler(this.PumpConfigLimitsCtrl_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code
    }
}
