/*
 * Exposes a pump stroke port through the DDK for one flow unit and answers the port's callbacks.
 * InitPortHandler must run before anything else: it stores the driver, creates the port under a
 * name chosen by the number of flow units, and subscribes the private handlers. A StartSyncCycle
 * request sets a waiting flag, which OnIsSyncing reports. The next status package for this flow
 * unit's CamRevolutions property then fires the sync point and clears the flag.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Helper_Classes
{
    class VanquishPump_PumpStrokePortHandler
    {
        private IPortProvidingDriver m_portsProvDriver = null;
        /// <summary>
        /// Null until InitPortHandler runs. The device-name, virtual-mode and sync handlers
        /// dereference it.
        /// </summary>
        private VanquishPump_Driver m_Driver = null;
        private int m_FlowIdx;
        /// <summary>
        /// Set by a StartSyncCycle request and cleared once the sync point fires.
        /// </summary>
        private bool m_waitingForSync;
        private string m_syncProperty;
        private IPumpStrokePort_Provider m_pumpStrokePortProvider;

        internal VanquishPump_PumpStrokePortHandler(IPortProvidingDriver portsProvDriver, int flowIdx)
        {
            m_portsProvDriver = portsProvDriver;
            m_FlowIdx = flowIdx;
            m_waitingForSync = false;
            // This is the status property watched in OnStatusChange; flowIdx 2, for example, gives
            // Blk2.CamRevolutions.
            m_syncProperty = string.Format("Blk{0:d}.CamRevolutions", flowIdx);
        }

        internal IPumpStrokePort_Provider PumpStrokePort { get { return m_pumpStrokePortProvider; } }

        internal bool IsAllocated
        {
            // True only when the port exists and has at least one allocator recorded.
            get { return m_pumpStrokePortProvider != null && m_pumpStrokePortProvider.AllocatedBy != null && m_pumpStrokePortProvider.AllocatedBy.Count > 0; }
        }

        private bool m_pumpStrokePortProvider_OnIsSyncing()
        {
            return m_waitingForSync;
        }

        /// <summary>
        /// Always reports ready, with error code 0 and an empty message.
        /// </summary>
        private bool m_pumpStrokePortProvider_OnIsReady(out int errorCode, out string errorMessage)
        {
            errorMessage = string.Empty;
            errorCode = 0;
            return true;
        }

        private string m_pumpStrokePortProvider_OnGetPumpDeviceName()
        {
            // With two flow units, index 1 maps to Pump1 and any other index to Pump2. With one
            // flow unit, the Pump name is used.
            if (m_Driver.HasTwoFlowUnits)
            {
                if (m_FlowIdx == 1)
                    return m_Driver.Cfg.GetDeviceName("Pump1");
                return m_Driver.Cfg.GetDeviceName("Pump2");
            }
            return m_Driver.Cfg.GetDeviceName("Pump");
        }

        private void m_pumpStrokePortProvider_OnStartSyncCycle()
        {
            m_Driver.DumpWithSource("StrokePort", "{0}: Got StartSyncCycle Request", m_pumpStrokePortProvider.DriverName);
            if (m_Driver.MainDDKDevice != null)
            {
                string tmpmsg = string.Format(Properties.Resources.ReceivedPumpStrokeSyncRequest, m_pumpStrokePortProvider.PortName);
                m_Driver.MainDDKDevice.AuditMessage(AuditLevel.TRACE,tmpmsg);
            }
            m_waitingForSync = true;
        }

        private bool m_pumpStrokePortProvider_OnIsVirtualMode()
        {
            return m_Driver.Cfg.IsDemoMode;
        }

        /// <summary>
        /// Initialize Pump Stroke Port Handler
        /// </summary>
        /// <param name="driver">parent driver</param>
        /// <param name="ddk"> the Chromeleon 7.2 Device Development Kit</param>
        public void InitPortHandler(VanquishPump_Driver driver, IDDK ddk)
        {
            m_Driver = driver;
            //create the sender port (based on the sender port handler class)
            String portName = "VPUMP_STROKE";
            if (driver.HasTwoFlowUnits)
            {
                // Flow index 1 gets VPUMP_L_STRK and any other index gets VPUMP_R_STRK.
                portName = (m_FlowIdx == 1) ? "VPUMP_L_STRK" : "VPUMP_R_STRK";
            }
            m_pumpStrokePortProvider = ddk.CreatePumpStrokePort(m_portsProvDriver, portName);
            m_pumpStrokePortProvider.OnGetPumpDeviceName += new IPumpStrokePort_Provider_Handler_SV(m_pumpStrokePortProvider_OnGetPumpDeviceName);
            m_pumpStrokePortProvider.OnIsReady += new IPumpStrokePort_Provider_Handler_BIS(m_pumpStrokePortProvider_OnIsReady);
            m_pumpStrokePortProvider.OnIsSyncing += new IPumpStrokePort_Provider_Handler_BV(m_pumpStrokePortProvider_OnIsSyncing);
            m_pumpStrokePortProvider.OnIsVirtualMode += new IPumpStrokePort_Provider_Handler_BV(m_pumpStrokePortProvider_OnIsVirtualMode);
            m_pumpStrokePortProvider.OnStartSyncCycle += new IPumpStrokePort_Provider_Handler_VV(m_pumpStrokePortProvider_OnStartSyncCycle);
        }
       
        /// <summary>
        /// Connect, Disconnect and ReadyForInject succeed without acting, ModuleName is empty, and
        /// DDKDevice is null.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        public Mivotor.Chromeleon.Symbols.IDevice DDKDevice
        {
            get
            {
                return null;
            }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            // Fires only while a request is pending and the package carries this flow unit's
            // watched property, so each request yields at most one sync point.
            if (m_pumpStrokePortProvider != null && m_waitingForSync && package.IsStatusFromProperty(m_syncProperty))
            {
                // fire the actual sync point
                m_Driver.DumpWithSource("StrokePort", "{0}: Fire Sync Point", m_pumpStrokePortProvider.DriverName);
                if (m_Driver.MainDDKDevice != null)
                {
                    string tmpmsg = string.Format(Properties.Resources.PumpStrokeSyncPositionReached, m_pumpStrokePortProvider.PortName);
                    m_Driver.MainDDKDevice.AuditMessage(AuditLevel.TRACE, tmpmsg);
                }
                m_pumpStrokePortProvider.FireSyncPoint();
                // After this, OnIsSyncing reports false until the next StartSyncCycle request.
                m_waitingForSync = false;
            }
        }
    }
}
