using System;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using System.Text;
using GalleVan.LC200Series.PelvaZa.Properties;

namespace GalleVan.LC200Series.PelvaZa
{
    public partial class PumpConfigSolventsCtrl : UserControl
    {
        private XmlNode m_SolventsNode = null;  //xml node for solvents containing all solvents
        bool m_loadedXML;    // flag indicating that xml node is loaded into controls
        bool m_maxNoOfSolventsSetExplicitly = false;   // flag indicating that the maximum number of solvents was set explicitly by code

        public bool Initialized
        {
            get{ return m_loadedXML; }
        }

        bool m_canChangeNumberOfSolvents = true;
        public bool CanChangeNumberOfSolvents
        {
            // This only locks the spinner. LoadSettings and MaxNumberOfSolvents can still change
            // the count.
            set { m_canChangeNumberOfSolvents = value; this.nudNofSolvents.Enabled = m_canChangeNumberOfSolvents;}
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PumpConfigSolventsCtrl()
        {
            InitializeComponent();
            m_loadedXML = false;
        }

        /// <summary>
        /// Property for the xml node containing the solvent configuration settings
        /// </summary>
        public XmlNode SolventsNode
        {
            get { return m_SolventsNode; }
            set { m_SolventsNode = value; }
        }

        /// <summary>
        /// Loading configuration into the controls
        /// 
        /// </summary>
        public void LoadSettings()
        {
            try
            {
                if (m_SolventsNode != null)
                {
                    int maxAllowedSolvents = int.Parse(m_SolventsNode.SelectSingleNode("RangeNumber").InnerText, CultureInfo.InvariantCulture);
                    int numberOfSolvents = int.Parse(m_SolventsNode.SelectSingleNode("Number").InnerText, CultureInfo.InvariantCulture);

                    nudNofSolvents.Minimum = 1;
                    // Once MaxNumberOfSolvents has been set by code, that limit and its label are
                    // kept, and RangeNumber from the XML no longer changes them.
                    if (!m_maxNoOfSolventsSetExplicitly)
                    {
                        nudNofSolvents.Maximum = maxAllowedSolvents;
                        string strNofSolventsText = String.Format(Resources.NofSolvents, maxAllowedSolvents);
                        this.lblNofSolvents.Text = strNofSolventsText;
                    }
                    // NumericUpDown throws when Value is set above Maximum, so the stored count is
                    // clamped first. For example, Number 4 with a maximum of 2 shows 2.
                    nudNofSolvents.Value = (numberOfSolvents <= nudNofSolvents.Maximum) ? numberOfSolvents : nudNofSolvents.Maximum;

                    /*
                     * if n is reduced, the gui elements will be disabled
                     * therefore the reduced values are not displayed now!
                     * this has to be done explicit in the implementation for the specific pump
                     * if required
                     */

                    txtSolvent1.Text = maxAllowedSolvents >= 1 ? m_SolventsNode.SelectSingleNode("A").InnerText : "";
                    // Names are read up to the XML RangeNumber, not up to the current count, so
                    // disabled boxes still show their stored names. Boxes past RangeNumber are
                    // cleared.
                    txtSolvent2.Text = maxAllowedSolvents >= 2 ? m_SolventsNode.SelectSingleNode("B").InnerText : "";
                    txtSolvent3.Text = maxAllowedSolvents >= 3 ? m_SolventsNode.SelectSingleNode("C").InnerText : "";
                    txtSolvent4.Text = maxAllowedSolvents >= 4 ? m_SolventsNode.SelectSingleNode("D").InnerText : "";

                    // This is reached only if every element was found and parsed. Any failure
                    // above is swallowed by the catch, leaving Initialized false, so SaveSettings
                    // writes nothing back.
                    m_loadedXML = true;
                }
                else
                {
                    // Without a node the spinner allows 1 to 4 and starts at 1.
                    nudNofSolvents.Minimum = 1;
                    nudNofSolvents.Maximum = 4;
                    nudNofSolvents.Value = 1;
                }
                UpdateSolventControls();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saving configuration, update the xml node from the controls
        /// 
        /// in general the simulation settings must not be stored
        /// but if we change these values in the simulator and store
        /// the configuration, the new settings will be written to
        /// the xml tree!
        /// so the implementation has to store only the hardware changes into
        /// the new xml document
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                // The node is written only after a complete load. A null or unparsed node is never
                // touched.
                if (m_loadedXML)
                {
                    m_SolventsNode.SelectSingleNode("Number").InnerText = nudNofSolvents.Value.ToString(CultureInfo.InvariantCulture);

                    // Names are written up to Maximum rather than Value, so names for lines that
                    // are currently disabled are still saved.
                    if (nudNofSolvents.Maximum >= 1)
                    {
                        m_SolventsNode.SelectSingleNode("A").InnerText = txtSolvent1.Text;
                    }

                    if (nudNofSolvents.Maximum >= 2)
                    {
                        m_SolventsNode.SelectSingleNode("B").InnerText = txtSolvent2.Text;
                    }

                    if (nudNofSolvents.Maximum >= 3)
                    {
                        m_SolventsNode.SelectSingleNode("C").InnerText = txtSolvent3.Text;
                    }

                    if (nudNofSolvents.Maximum >= 4)
                    {
                        m_SolventsNode.SelectSingleNode("D").InnerText = txtSolvent4.Text;
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// creation of a quality report
        /// 
        /// not everything is stored in the xml node therefore the implementer has to
        /// enforce inclusion ot the relevant settings
        /// </summary>
        /// <param name="sb">string builder where we append our report</param>
        /// <param name="ident">a string for indenting certain areas</param>
        /// <param name="solventsNode">the xml node for the solvents</param>
        public void GenerateReport(StringBuilder sb, string ident, XmlNode solventsNode)
        {
            // A null builder or node adds nothing to the report.
            if (sb == null || solventsNode == null)
                return;

            string nextLevel = ident + "\t";
            try
            {
                sb.AppendLine(ident + Resources.Rep_Solvents);

                int i, n = Convert.ToInt32(solventsNode.SelectSingleNode("Number").InnerText);

                for (i = 0; i < n; i++)
                {
                    // Index i maps to the element tag, so 0 gives 'A' and 3 gives 'D'. A Number
                    // above the existing elements throws, and the catch ends the report there.
                    char solventChar = (char)(((int)'A') + i);
                    string solventTag = new string(solventChar, 1);
                    string name = solventsNode.SelectSingleNode(solventTag).InnerText;
                    // Lines with an empty name are left out of the report.
                    if (!String.IsNullOrEmpty(name))
                        sb.AppendLine(String.Format(nextLevel + Resources.Rep_SolventName, solventChar.ToString(), name));
                }

            }
            catch
            {
            }


        }

        // >>>>> PROPERTIES <<<<<

        /// <summary>
        /// Restricts the maximum of numbers of solvents to be configured.
        /// CAUTION: If you apply this setting, the text to identify the maximium number of
        ///          solvents that can be configured for this pump model has to be given
        ///          by code, since the xml configuration does not contain these information
        /// 
        /// Usage: after read and configuration of the pump
        ///        the number of installed solvents will be parsed from drive settings;
        ///        read & store current setting
        ///        adjust maximum;
        ///        show ctrl
        /// </summary>
        public int MaxNumberOfSolvents
        {
            get 
            { 
                return (int)nudNofSolvents.Maximum; 
            }
            set
            {
                // The count is lowered before Maximum is reduced, and the boxes are refreshed. For
                // example, a count of 4 with a new limit of 2 disables boxes 3 and 4 but keeps
                // their text.
                if (nudNofSolvents.Value > value)
                {
                    nudNofSolvents.Value = value;
                    UpdateSolventControls();
                }
                nudNofSolvents.Maximum = value;
                String strNofSolventsText = String.Format(Resources.NofSolvents, nudNofSolvents.Maximum);
                this.lblNofSolvents.Text = strNofSolventsText;
                // This flag stays set for the control's lifetime, so later LoadSettings calls keep
                // this limit.
                m_maxNoOfSolventsSetExplicitly = true;
            }
        }

        public int CurrentNumberOfSolvents
        {
            get { return (int)nudNofSolvents.Value; }
        }

        // >>>>> EVENT HANDLING <<<<<
        private void PumpConfigSolventsCtrl_Load(object sender, EventArgs e)
        {
            // SolventsNode must be assigned before the control loads. Otherwise the defaults below
            // are used and Initialized stays false.
            LoadSettings();
        }
        private void nudNofSolvents_ValueChanged(object sender, EventArgs e)
        {
            UpdateSolventControls();
        }
        #region UI Control methods
        //---Updates Solvent applicability controls
        private void UpdateSolventControls()
        {
            // Enabled state follows the current count. Boxes above it are disabled but keep their
            // text.
            txtSolvent1.Enabled = (nudNofSolvents.Value >= 1);
            txtSolvent2.Enabled = (nudNofSolvents.Value >= 2);
            txtSolvent3.Enabled = (nudNofSolvents.Value >= 3);
            txtSolvent4.Enabled = (nudNofSolvents.Value >= 4);
            labelSolvent1.Enabled = (nudNofSolvents.Value >= 1);
            labelSolvent2.Enabled = (nudNofSolvents.Value >= 2);
            labelSolvent3.Enabled = (nudNofSolvents.Value >= 3);
            labelSolvent4.Enabled = (nudNofSolvents.Value >= 4);
        }
        #endregion
    }
}
