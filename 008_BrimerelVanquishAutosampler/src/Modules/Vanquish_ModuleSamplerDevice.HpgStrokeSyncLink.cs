using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    partial class Vanquish_ModuleSamplerDevice
    {
        #region linked HPG stroke sync support

        /// <summary>
        /// check if instrument can sync strokes for the linked HPG pump
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="pumpDevName">pump device  name</param>
        /// <param name="hgpSyncId">sync id for pump type if ok</param>
        /// <returns></returns>
        private bool CheckLinkedPumpSupportHPGStrokeSync(string instrumentName, string pumpDevName, out int hgpSyncId)
        {
            // Serializes checks, because every call reuses the shared result fields and the event.
            lock (m_hpgStrokeCallSyncObj)
            {
                bool bOk = false;
                hgpSyncId = 0;

                // Reset before the request, so a Set left over from an earlier callback cannot
                // satisfy this wait.
                m_syncIDReceivedEvent.Reset();

                string checkedPumpName = string.Empty;


                // With no pump name configured, no request is sent. The wait then usually runs the
                // full 15 s and reports a timeout with an empty pump name.
                if (!string.IsNullOrEmpty(m_prop_PumpName.Value))
                {
                    m_bLastHPGSyncPropertyFound = false;
                    m_lastSyncID = 0;
                    // An explicit pump device name takes precedence over the configured one.
                    checkedPumpName = (string.IsNullOrEmpty(pumpDevName)) ? m_prop_PumpName.Value : pumpDevName;

                    // The service driver name is derived, e.g. "Pump1" gives "Pump1_Service".
                    string pumpDriverName = checkedPumpName + "_Service";

                    m_DriverInfo.DDK.RequestPropertyValue(instrumentName, pumpDriverName, "HPGSyncID", GetHPGSyncIDCallback);
                }

                if (m_syncIDReceivedEvent.WaitOne(15000))
                {
                    if (! m_bLastHPGSyncPropertyFound)
                    {
                        m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, string.Format(AuditMessages.Error_HPG_Sync_PumpWrongType, checkedPumpName));
                    }
                    else
                    {
                        // Accepted IDs are 1 to 65535. 0 is what the callback stores when the
                        // property is missing, unparsable or unsupported.
                        if (m_lastSyncID <= 0 || m_lastSyncID > 65535)
                        {
                            m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, string.Format(AuditMessages.Error_HPG_Sync_PumpNotSupportSync, checkedPumpName));
                        }
                        else
                        {
                            hgpSyncId = m_lastSyncID;
                            bOk = true;
                        }
                    }
                }
                else
                {
                    m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, string.Format(AuditMessages.Error_HPG_Sync_PumpLinkCallTimeout, checkedPumpName));
                }
                return bOk;
            } // lock
        }

        /// <summary>
        /// callback from property access "HPGSyncID"
        /// \note 
        /// In the case of an error (field/device not found etc.), 
        /// Args.Found becomes false; also for args == null.
        /// In the case of success, the first part of the value is taken as sync ID.
        /// </summary>
        /// <param name="args"></param>
        private void GetHPGSyncIDCallback(Mivotor.Chromeleon.DDK.RequestPropertyValueArgs args)
        {
            try
            {
                if (args != null)
                {
                    m_bLastHPGSyncPropertyFound = args.Found;
                    if (m_bLastHPGSyncPropertyFound)
                    {
                        // process return value: numeric value of the HPG curve ID in the first dot separated part or 0 - if not supported 
                        string[] syncStrings = args.Value.Split('.');
                        // Only the first dot-separated part counts, e.g. "12.3" gives 12; a
                        // non-numeric first part gives 0.
                        if (syncStrings == null || syncStrings.Length == 0)
                            m_lastSyncID = 0;
                        else
                        {
                            if (! int.TryParse(syncStrings[0], out m_lastSyncID))
                                m_lastSyncID = 0;
                        }
                    }
                    else
                        m_lastSyncID = 0;
                }
                else
                {
                    m_bLastHPGSyncPropertyFound = false;
                    m_lastSyncID = 0;
                }
                return; 
            }
            catch
            {
                // Any exception, such as one from a null Value, is treated like a missing
                // property.
                m_bLastHPGSyncPropertyFound = false;
                m_lastSyncID = 0;
                return;
            }
            finally
            {
                // Set in finally so the waiting caller is released on every path instead of
                // running into its timeout.
                m_syncIDReceivedEvent.Set();
            }
        }

        private void OnSetStrokeLinkIDCallback(Brimerel.Vanquish.Utils.VanquishCommPackage cmd)
        {
            // Only RESULT_ERROR is parsed; every non-OK result is written as an Abort.
            if (cmd.Result != Utils.ECommunicationResults.RESULT_OK)
            {
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    Utils.ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }

                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, AuditMessages.Error_FailedToLinkHPGSync);
            }
        }
        #endregion
    }
}
