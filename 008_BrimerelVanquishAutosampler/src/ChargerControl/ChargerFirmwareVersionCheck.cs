using System;
using System.Reflection;
using System.Diagnostics;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Communication;
using Mivotor.Chromeleon.Symbols;
using System.IO;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
    /// <summary>
    /// Finds the highest charger firmware version shipped with the installation and warns when a
    /// device reports an older one.
    /// </summary>
    internal class ChargerFirmwareVersionCheck
    {
        private string m_firmwareCMInstallation;
        private string m_product = "VCharger";

        public String Version
        {
            get { return m_firmwareCMInstallation; }
        }

        public string Product
        {
            get { return m_product; }
        }

        // not the main application domain doing the firmware load, but anyway the application domain 
        // associated with the Vanquish device responsible for the autosampler charger: maintenance 
        // on the charger is only possible if the Vanquish Autosampler module ins't accessed.
        public ChargerFirmwareVersionCheck()
        {
            // Runs ChargerMaintenance.exe listVersions from this assembly's folder and blocks
            // until it exits. A missing executable throws and leaves the version empty.
            try
            {
                string strPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Process extTestProcess = new Process();

                extTestProcess.StartInfo.UseShellExecute = false;
                extTestProcess.StartInfo.RedirectStandardOutput = true;
                extTestProcess.StartInfo.WorkingDirectory = strPath;
                extTestProcess.StartInfo.FileName = strPath + @"\" + "ChargerMaintenance.exe";
                extTestProcess.StartInfo.Arguments = "listVersions";
                extTestProcess.StartInfo.CreateNoWindow = true;

                string reply = string.Empty;
                //Start the process
                if (extTestProcess.Start())
                {
                    // Reading all output before WaitForExit avoids a hang when the child fills the
                    // redirected pipe.
                    reply = extTestProcess.StandardOutput.ReadToEnd();
                    extTestProcess.WaitForExit();
                }

                string[] splitReply = reply.Split(new char[] {'\n'});
                // Baseline version. A listed version replaces it only when strictly higher.
                m_firmwareCMInstallation = "1.00.00";
                foreach (string outputLine in splitReply)
                {
                    if (!string.IsNullOrEmpty(outputLine))
                    {
                        string vers = outputLine.TrimEnd(new char[] {'\n'});

                        // collect highest version available on all supported Vanquish systems
                        Version current = new Version(vers);
                        Version installed = new Version(m_firmwareCMInstallation);
                        // The comparison is numeric per component, so "2.10.0" beats "2.9.0".
                        if (current.CompareTo(installed) > 0)
                            m_firmwareCMInstallation = vers;
                    }
                }

            }
            catch
            {
                // Any failure, including one unparsable line, discards all lines. An empty version
                // makes CheckFirmware report nothing.
                m_firmwareCMInstallation = string.Empty;
            }
        }
      
        /// <summary>
        /// Warns only when the device firmware is strictly older than the installed one. Unparsable
        /// or empty strings and a null callback produce no message.
        /// </summary>
        public void CheckFirmware(string deviceFirmware, IVanquish_DriverCallbacks auditDeviceCB)
        {
            try
            {
                // Parsing comes before the emptiness check, so empty strings throw here and are
                // swallowed by the catch.
                Version prod = new Version(deviceFirmware);
                Version insta = new Version(m_firmwareCMInstallation);

                if (!string.IsNullOrEmpty(deviceFirmware) && !string.IsNullOrEmpty(m_firmwareCMInstallation) && auditDeviceCB != null)
                {
                    if (prod.CompareTo(insta) < 0)
                    {
                        string msg = string.Format(ChargerAuditMessages.Warn_FirmwareVersionObsolete_F, deviceFirmware, m_firmwareCMInstallation);
                        auditDeviceCB.AuditMessage(AuditLevel.Warning, msg);
                    }

                    // note: product firmware_version in future runs may be newer than what CM knows about
                    // not tested here because it's also a no-op and ChargerMaintenance CANT DOWNGRADE.
                }
            }
            catch
            {
            }
        }
    }
}
