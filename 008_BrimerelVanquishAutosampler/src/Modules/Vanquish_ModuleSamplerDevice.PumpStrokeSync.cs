/*
 * Allocates the pump-stroke port named in this injection unit's configuration section, listens for
 * its sync-point and error events, and can free it again. It also tracks the nominal HPG sync
 * setting and sends an "HPG_Sync" command to the firmware. A sync point clears
 * m_bWaitingForStrokeSync only while the carousel is not rotating; otherwise it sets
 * m_bMissedStrokeSync and leaves the waiting flag for a later sync point. CreatePumpStrokeSyncPort
 * must run before any port events can arrive.
 */
using System.Linq;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    partial class Vanquish_ModuleSamplerDevice
    {
        /// <summary>
        /// create Pump stroke sync port if configured
        /// </summary>
        private void CreatePumpStrokeSyncPort()
        {
            // The section name follows the injection unit number, e.g. unit 2 gives "Sampler2".
            string sectionName = string.Format("Sampler{0:d}", m_injectionUnitNumber);
            // The empty default means that no port is allocated when the parameter is absent.
            string strokeSyncPortName = m_DriverInfo.Cfg.DeviceParameter(sectionName, "Pump Stroke Sync Port", "");

            if (!string.IsNullOrEmpty(strokeSyncPortName))
            {
                // The "as" cast yields null when the allocated port is not an
                // IPumpStrokePort_User, and then no handlers are attached.
                m_pumpStrokeSyncPort = m_DriverInfo.DDK.AllocatePort(m_DriverInfo.PortUsingDriverInterface,
                    Mivotor.Chromeleon.DDK.PortTypes.PumpStroke,
                    strokeSyncPortName) as Mivotor.Chromeleon.DDK.IPumpStrokePort_User;

                if (m_pumpStrokeSyncPort != null)
                {
                    m_pumpStrokeSyncPort.OnSyncPoint += new Mivotor.Chromeleon.DDK.PortEventHandler(m_pumpStrokeSyncPort_OnSyncPoint);
                    m_pumpStrokeSyncPort.OnStrokeError += new Mivotor.Chromeleon.DDK.PortErrorHandler(m_pumpStrokeSyncPort_OnStrokeError);
                }
            }
        }
  

        /// <summary>
        /// error from associated pump port occured
        /// </summary>
        /// <param name="port"></param>
        /// <param name="errorCode"></param>
        /// <param name="errorMessage"></param>
        void m_pumpStrokeSyncPort_OnStrokeError(Mivotor.Chromeleon.DDK.IPort port, int errorCode, string errorMessage)
        {
            // This is a reference comparison, so events raised by any other port are ignored.
            if (port as Mivotor.Chromeleon.DDK.IPumpStrokePort_User == m_pumpStrokeSyncPort)
            {
                string msg = string.Format(AuditMessages.Error_StrokePortErrorEvent_F, m_pumpStrokeSyncPort.DriverName, errorMessage);
                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, msg);
            }
        }
        
        /// <summary>
        /// sync point of associated pump port occured
        /// </summary>
        /// <param name="port"></param>
        void m_pumpStrokeSyncPort_OnSyncPoint(Mivotor.Chromeleon.DDK.IPort port)
        {
            if (port as Mivotor.Chromeleon.DDK.IPumpStrokePort_User == m_pumpStrokeSyncPort)
            {
                // A sync point is taken only while the carousel stands still; during rotation it
                // is skipped.
                if (! m_DriverInfo.Main.CarouselIsRotating)
                {
                    m_bWaitingForStrokeSync = false;
                }
                else
                {
                    m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Debug, "Skipped LPG syn point because carousel is rotating at this time. Waiting for next sync point.");
                    // m_bWaitingForStrokeSync stays unchanged here, so the next sync point that
                    // arrives with the carousel at rest can clear it.
                    m_bMissedStrokeSync = true;
                }
            }
        }

        /// <summary>
        /// free sync port
        /// </summary>
        public void FreePumpStrokeSyncPort()
        {
            // If the port was never configured, or the cast at allocation gave null, there is
            // nothing to release.
            if (m_pumpStrokeSyncPort != null)
                m_DriverInfo.DDK.FreePort(m_DriverInfo.PortUsingDriverInterface, m_pumpStrokeSyncPort);
        }


        #region HPG sync with HPG pump update notifications

        void m_prop_HPGSyncWithPump_ValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt updateArgs = args as ValueUpdatedEventArgsInt;

            if (updateArgs != null)
            {
                // Only the value 1 turns sync on; any other value, such as 0 or 2, gives false.
                m_bNominalHPGSyncVal = updateArgs.NewValue == 1;
            }
        }

        /// <summary>
        /// change linked HPG pump stroke sync status
        /// </summary>
        /// <param name="newVal">new value</param>
        /// <param name="bIgnoreAnswer">if true, do not check result</param>
        void SendHPGStrokeSyncSetting(int newVal, bool bIgnoreAnswer = false)
        {
            string cmdString = m_internalUSBId + "HPG_Sync";

            // Without a callback, a rejected setting is never reported to the audit trail.
            if (bIgnoreAnswer)
                m_CommLink.TaskSend(cmdString, newVal);
            else
            {
                VanquishCommPackage package = new VanquishCommPackage(cmdString, newVal, SendHPGStrokeSyncSettingCallback);
                
                m_CommLink.TaskSend(package);
            }
        }

        /// <summary>
        /// callback function to notify the Pump_HPGSyncID call success or failed
        /// </summary>
        /// <param name="cmd"></param>
        private void SendHPGStrokeSyncSettingCallback(Brimerel.Vanquish.Utils.VanquishCommPackage cmd)
        {
            // For RESULT_ERROR, the firmware response is parsed and written first. Every non-OK
            // result, including RESULT_FAILED, then ends in an abort message.
            if (cmd.Result != Utils.ECommunicationResults.RESULT_OK)
            {
                if (cmd.Result == Utils.ECommunicationResults.RESULT_ERROR)
                {
                    Utils.ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }

                m_DDKSamplerDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Abort, AuditMessages.Error_FailedToSetHPGSync);
            }
        }

        #endregion
    }
}
