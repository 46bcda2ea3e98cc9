/*
 * Exposes a HermesConfig to the host through its configuration plugin interfaces. The host hands
 * over a whole configuration XML document through the Configuration setter, and the element for
 * DriverID is parsed into m_config. The getter writes m_config back into that element and returns
 * the whole document. The dialog, the report and the connect info all read or edit the same
 * m_config. The getter expects m_configDoc to already hold a document with that device element,
 * which the setter loads.
 */
#region Using Directives

using Mivotor.Chromeleon.DDK;

#endregion

namespace Brimerel.GCMS.Chromeleon.Hermes.Config {
    [DriverID( DriverID )]
    [CustomIcon( "GC.bmp" )]
    public class HermesDriverConfig : IConfigurationPlugin,
                                      IConfigurationDescriptors {
        #region Construction

        public HermesDriverConfig() {
        }

        #endregion

        #region IConfigurationPlugin Members

        string IConfigurationPlugin.Configuration {
            get {
                string driverConfigXml;
                // WriteXML's output is parsed again so that only the root element's outer XML
                // replaces the device node's contents, dropping any XML declaration. If WriteXML
                // fails, the stored document is returned as it was last set.
                if (m_config.WriteXML( out driverConfigXml )) {
                    var driverConfigDoc = new System.Xml.XmlDocument();
                    driverConfigDoc.LoadXml( driverConfigXml );
                    driverConfigXml = driverConfigDoc.DocumentElement.OuterXml;

                    m_configDoc.SelectSingleNode( "Configuration/Driver/Device[@name=\"" + DriverID + "\"]" ).InnerXml = driverConfigXml;
                }
                return m_configDoc.InnerXml;
            }

            set {
                m_configDoc.LoadXml( value );

                // m_configDoc is replaced before parsing, so if ReadAdjustXML returns null the
                // previous m_config stays but now sits beside the new document.
                var hermesConfig = Brimerel.GCMS.Hermes.HermesConfig.ReadAdjustXML( m_configDoc.SelectSingleNode( "Configuration/Driver/Device[@name=\"" + DriverID + "\"]" ).InnerXml );
                if (hermesConfig != null) {
                    m_config = hermesConfig;
                }
            }
        }

        string IConfigurationPlugin.ConfigurationReport {
            get {
                var infos = new System.Collections.Generic.List<string>();
                m_config.AppendConfigText( infos );

                // Each entry is indented with a tab and ends with CRLF; for example, entries "A"
                // and "B" give "\tA\r\n\tB\r\n".
                var sb = new System.Text.StringBuilder();
                foreach (var info in infos) {
                    sb.Append( "\t" + info + "\r\n" );
                }
                return sb.ToString();
            }
        }

        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange) {
            using (var dlg = new HermesDriverConfigDlg()) {
                // The exchange may not implement IConfigSendReceive, giving null, in which case
                // the dialog works offline.
                dlg.ConfigSendReceive = configDriverExchange as IConfigSendReceive;
                dlg.SetConfig( m_config );

                // On cancel, m_config is left untouched; only OK commits the dialog's edits into
                // it.
                if (dlg.ShowDialog( configDriverExchange.ParentWindow ) != System.Windows.Forms.DialogResult.OK)
                    return false;

                dlg.GetConfig( m_config );
            }
            return true;
        }
        #endregion

        #region IConfigurationDescriptors Members

        string IConfigurationDescriptors.ConnectInfo {
            get {
                return m_config.IPAddress.ToString();
            }
        }

        string IConfigurationDescriptors.InstrumentInfo(InstrumentID Instrument) {
            // The same empty string is returned for every instrument.
            return string.Empty;
        }

        #endregion

        #region Fields
        /// <summary>
        /// Used both in the DriverID attribute and in the XPath that locates this driver's Device
        /// element.
        /// </summary>
        private const string DriverID = "Brimerel.TraceII";

        private System.Xml.XmlDocument m_configDoc = new System.Xml.XmlDocument();
        private Brimerel.GCMS.Hermes.HermesConfig m_config = new Brimerel.GCMS.Hermes.HermesConfig();
        #endregion
    }
}
