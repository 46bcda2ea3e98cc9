/*
 * Tabbed dialog that edits a HermesConfig. Each tab page's first control, when it implements
 * IConfigEditor, is filled by SetConfig and writes its edits back in GetConfig. When
 * ConfigSendReceive is set, the dialog talks to the driver with text commands and reads their
 * string replies. Closing with OK runs CheckConfig, which checks names, warns about missing inlets
 * or detectors, and validates and sends the config to the GC; the dialog stays open when a check
 * fails or a warning is refused. Callers set ConfigSendReceive and call SetConfig before
 * ShowDialog, then call GetConfig after OK.
 */
#region Using Directives

using Brimerel.GCMS.Hermes.Controls.Config;
using Mivotor.Chromeleon.DDK;
using HelpTopics = Mivotor.Chromeleon.DDK.HelpTopics;
using System;
using System.Linq;
using System.Globalization;
using GCType = Brimerel.GCMS.GC;

using Brimerel.GCMS.Chromeleon.Hermes.Config.Properties;

#endregion

namespace Brimerel.GCMS.Chromeleon.Hermes.Config {
    /// <remarks>
    /// Design rules <see cref="Brimerel.GCMS.Hermes.HermesConfig"/> have to be followed!.
    /// </remarks>
    public partial class HermesDriverConfigDlg : System.Windows.Forms.Form {
        #region Construction

	    public HermesDriverConfigDlg() {
            InitializeComponent();

            // Without an exchange object the Get button is hidden, IsConnected reports false, GC
            // validation fails and sending counts as successful.
            ConfigSendReceive = null;
        }
	    
        #endregion

        #region Public Properties

        /// <summary>
        /// Get or sets the driver exchange object.
        /// </summary>
        public IConfigSendReceive ConfigSendReceive {
            get; set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called after a tab page is deselected.
        /// </summary>
        private void tab_Deselected(object sender,System.Windows.Forms.TabControlEventArgs e) {
            // Leaving the inlet or valve oven page commits the whole dialog into a fresh config
            // and reloads the detector page from it, so the detector page reflects the edits just
            // made.
            if ((e.TabPage == pageInlets) || (e.TabPage == pageValveOven)) {
                // Keep detector page synchronized with other pages
                
                var hermesConfig = new Brimerel.GCMS.Hermes.HermesConfig();
                GetConfig( hermesConfig );

                ctrlDetectorConfig.SetConfig( hermesConfig );
            }
        }

        /// <summary>
        /// Called if the Get button is clicked.
        /// </summary>
        private void btnGet_Click(object sender,EventArgs e) {
            var hermesConfig = new Brimerel.GCMS.Hermes.HermesConfig();
            GetConfig( hermesConfig );

            // The current dialog state is sent as the request. On success the dialog is refilled
            // from the GC's reply; on any failure, Error_GetConfig is shown and the dialog is left
            // as it was.
            if (!GetConfigFromGC( hermesConfig ))
                System.Windows.Forms.MessageBox.Show( this, Resources.Error_GetConfig, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
        }

        protected override void OnLoad(EventArgs e) {
            // This is done at load rather than in the constructor because callers assign
            // ConfigSendReceive after construction. IsConnected sends a command to the driver at
            // this point.
            btnGet.Visible = ConfigSendReceive != null;
            ctrlGeneralConfig.IsConnected = IsConnected;

            base.OnLoad( e );
        }

        /// <summary>
        /// Called if the dialog closes.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // Check configuration
            if (DialogResult == System.Windows.Forms.DialogResult.OK) {
                // Checks run only when closing with OK. Setting Cancel keeps the dialog open with
                // the user's edits, and closing with Cancel skips all checks.
                if (!CheckConfig()) {
                    e.Cancel = true;
                    return;
                }
            }

            base.OnClosing( e );
        }

        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e) {
            ShowHelp();
            // Setting Cancel stops the default context-help handling of the title-bar help button,
            // since help is shown directly instead.
            e.Cancel = true;
            
            base.OnHelpButtonClicked( e );
        }

        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent) {
            ShowHelp();
            // Marking the event handled keeps the help request from passing on to parent controls.
            hevent.Handled = true;
            
            base.OnHelpRequested( hevent );
        }

        private bool IsConnected {
            get {
                if (ConfigSendReceive == null)
                    return false;

                string driverResult;
                ConfigSendReceive.SendReceive( "IsConnected",out driverResult );
                // Only the reply "T" counts as connected; null or any other text means not
                // connected.
                return driverResult == "T";
            }
        }

        private void ShowHelp() {
            // The general topic is the fallback for any page not matched below.
            var helpTopicId = HelpTopics.TopicId.GENERAL_TABGENERAL;
            if (tab.SelectedTab == pageGeneral)
                helpTopicId = HelpTopics.TopicId.GENERAL_TABGENERAL;
            else if (tab.SelectedTab == pageHandshake)
                helpTopicId = HelpTopics.TopicId.GENERAL_TABHANDSHAKE;
            else if (tab.SelectedTab == pageInlets)
                helpTopicId = HelpTopics.TopicId.GENERAL_TABINLETS;
            else if (tab.SelectedTab == pageDetectors)
                helpTopicId = HelpTopics.TopicId.GENERAL_TABDETECTORS;
            else if (tab.SelectedTab == pageValveOven)
                helpTopicId = HelpTopics.TopicId.GENERAL_TABVALVEOVEN;
	        else if (tab.SelectedTab == pageAuxCarrier)
		        helpTopicId = HelpTopics.TopicId.GENERAL_TABAUXCARRIER;
	        else if (tab.SelectedTab == pageAuxTemperature)
		        helpTopicId = HelpTopics.TopicId.GENERAL_TABAUXTEMP;

            m_helpManager.CallHelpSystem(Handle, helpTopicId);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the configuration to the dialog.
        /// </summary>
        /// <param name="config"></param>
        public void SetConfig(Brimerel.GCMS.Hermes.HermesConfig config) {
            foreach (System.Windows.Forms.TabPage page in tab.TabPages) {
                // Each page is expected to hold its editor as its first control; a page whose
                // first control is not an IConfigEditor is skipped.
                var cfgEditor = page.Controls[0] as IConfigEditor;
                if (cfgEditor != null)
                    cfgEditor.SetConfig( config );
            }
        }

        /// <summary>
        /// Gets the configuration from the dialog.
        /// </summary>
        public void GetConfig(Brimerel.GCMS.Hermes.HermesConfig config) {
            foreach (System.Windows.Forms.TabPage page in tab.TabPages) {
                var cfgEditor = page.Controls[0] as IConfigEditor;
                // All editors commit into the same object in tab order, so if two pages set the
                // same field, the later page's value stays.
                if (cfgEditor != null)
                    cfgEditor.CommitConfig( config );
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adjust a device name (replace spaces with _).
        /// </summary>
        static string AdjustDeviceName(string name) {
            // For example, "Front Inlet" becomes "Front_Inlet", which the duplicate check then
            // treats as equal to "front_inlet".
            return name.Replace( ' ','_' );
        }

        /// <summary>
        /// Checks the current configuration.
        /// </summary>
        private bool CheckConfig() {
            // The dialog's current state is checked in a fresh object, not in the caller's config.
            var config = new Brimerel.GCMS.Hermes.HermesConfig();
            GetConfig( config );

            string error = null;

            // Check for missing names
            if (string.IsNullOrEmpty( config.DeviceName ))
                error = Resources.Error_DeviceName;
            else if ((config.Inlet[Front].InletType != GCType.InletType.None) && string.IsNullOrEmpty( config.Inlet[Front].Name ) ||
                     (config.Inlet[Back].InletType != GCType.InletType.None) && string.IsNullOrEmpty( config.Inlet[Back].Name ))
                error = Resources.Error_InletName;
            else if ((config.Detector[0].DetectorType != GCType.DetectorType.None) && string.IsNullOrEmpty( config.Detector[0].ChannelName ) ||
                     (config.Detector[1].DetectorType != GCType.DetectorType.None) && string.IsNullOrEmpty( config.Detector[1].ChannelName ))
                error = Resources.Error_DetectorName;

            // The else-if chain reports only the first missing name, in the order device, inlets,
            // detectors.
            if (error != null) {
                System.Windows.Forms.MessageBox.Show( this,error,Text,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error );
                return false;
            }

            // Check for duplicates in names
            var names = new System.Collections.Generic.List<string>();
            // Names are compared after replacing spaces and lowercasing with the invariant
            // culture. For example, device "GC 1" and detector "gc_1" both become "gc_1" and count
            // as duplicates. Names of unused inlets and detectors are left out.
            names.Add( AdjustDeviceName( config.DeviceName ).ToLower( CultureInfo.InvariantCulture ) );
            if (config.Inlet[Front].InletType != GCType.InletType.None)
                names.Add( AdjustDeviceName( config.Inlet[Front].Name ).ToLower( CultureInfo.InvariantCulture ) );
            if (config.Inlet[Back].InletType != GCType.InletType.None)
                names.Add( AdjustDeviceName( config.Inlet[Back].Name ).ToLower( CultureInfo.InvariantCulture ) );
            if (config.Detector[0].DetectorType != GCType.DetectorType.None)
                names.Add( AdjustDeviceName( config.Detector[0].ChannelName ).ToLower( CultureInfo.InvariantCulture ) );
            if (config.Detector[1].DetectorType != GCType.DetectorType.None)
                names.Add( AdjustDeviceName( config.Detector[1].ChannelName ).ToLower( CultureInfo.InvariantCulture ) );

            // If Distinct yields fewer items than the list holds, at least one name repeats.
            if (names.Count > names.Distinct().Count()) {
                System.Windows.Forms.MessageBox.Show( this,Resources.Error_DuplicateName,Text,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error );
                return false;
            }

            // Check if inlets and detectors are present
            var inletPresent = config.Inlet.Any((item) => item.InletType != GCType.InletType.None);
            // Presence is tested over every entry in the Inlet and Detector collections, not just
            // the two indexes checked above.
            var detectorPresent = config.Detector.Any((item) => item.DetectorType != GCType.DetectorType.None);

            error = null;
            if (!inletPresent && !detectorPresent)
                error = Resources.Error_NoInletsDetectors;
            else if (!inletPresent)
                error = Resources.Error_NoInlets;
            else if (!detectorPresent)
                error = Resources.Error_NoDetectors;

            // A missing inlet or detector is only a warning: Yes goes on to the next check, and No
            // keeps the dialog open. GC validation and sending below follow the same pattern.
            if (error != null && System.Windows.Forms.MessageBox.Show( this,error,Text,System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Warning ) != System.Windows.Forms.DialogResult.Yes)
                return false;
            
            // Validate the configuration
            if (!ValidateConfigGC( config ) && System.Windows.Forms.MessageBox.Show( this, Resources.Error_ValidateConfig, Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning ) != System.Windows.Forms.DialogResult.Yes)
                return false;
            
            // Send configuration to GC
            if (!SendConfigToGC(config) && System.Windows.Forms.MessageBox.Show(this, Resources.Error_SendConfig, Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                return false;

            // Reached when every check passed or the user accepted each warning.
            return true;
        }
        #endregion

        #region Private Methods

        private bool GetConfigFromGC(Brimerel.GCMS.Hermes.HermesConfig config) {
            if (ConfigSendReceive == null)
                return false;

            // The wait cursor is set here and is not restored by this method.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Get config
            string configXml;
            if (!config.WriteXML( out configXml ))
                return false;

            string driverResult;
            ConfigSendReceive.SendReceive( "GetConfig:" + configXml,out driverResult );
            // A null or empty reply, or one starting with "!", is treated as failure.
            if (string.IsNullOrEmpty( driverResult ) || driverResult.StartsWith( "!" ))
                return false;

            // Set new config
            config = Brimerel.GCMS.Hermes.HermesConfig.ReadAdjustXML( driverResult );
            if (config == null)
                return false;

            SetConfig( config );
            return true;
        }
        
        private bool ValidateConfigGC(Brimerel.GCMS.Hermes.HermesConfig config) {
            if (ConfigSendReceive == null)
                return false;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Get config
            string configXml;
            if (!config.WriteXML( out configXml ))
                return false;

            string driverResult;
            ConfigSendReceive.SendReceive( "ValidateConfig:" + configXml,out driverResult );
            // Only "T" means the GC accepted the configuration.
            return driverResult == "T";
        }

        private bool SendConfigToGC(Brimerel.GCMS.Hermes.HermesConfig config) {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Without an exchange object this returns true, so an offline configuration closes
            // without a send warning.
            if (ConfigSendReceive == null)
                return true;

            string configXml;
            if (!config.WriteXML( out configXml ))
                return false;

            string driverResult;
            ConfigSendReceive.SendReceive( "SendConfig:" + configXml,out driverResult );
            // Success is an empty, non-null reply; any returned text is taken as a failure.
            return (driverResult != null && driverResult.Length == 0);
        }
        #endregion

        #region Fields
        private HelpManager m_helpManager = new HelpManager();
        /// <summary>
        /// Front and Back index the two inlets checked in CheckConfig.
        /// </summary>
        private const int Front = 0;
        private const int Back = 1;
        #endregion
    }
}
