// Stand-in for the host program's ports (behind IInputPort_Provider, IPumpStrokePort_Provider): keeps the state the
// driver reports and prints it; a user driver may allocate a port and ask a stroke port for a sync cycle.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.Chromeleon.Kit
{
    public class Port : IInputPort_Provider, IPumpStrokePort_Provider, IPumpStrokePort_User
    {
        private readonly Ddk m_Ddk;
        private readonly List<IPort_User> m_Users = new List<IPort_User>();

        public Port(Ddk ddk, string driverName, string portName)
        {
            m_Ddk = ddk;
            DriverName = driverName;
            PortName = portName;
        }

        public string PortName { get; private set; }
        public string DriverName { get; private set; }
        public IList<IPort_User> AllocatedBy { get { return m_Users; } }
        public bool? State { get; private set; }

        public event IPumpStrokePort_Provider_Handler_SV OnGetPumpDeviceName;
        public event IPumpStrokePort_Provider_Handler_BIS OnIsReady;
        public event IPumpStrokePort_Provider_Handler_BV OnIsSyncing;
        public event IPumpStrokePort_Provider_Handler_BV OnIsVirtualMode;
        public event IPumpStrokePort_Provider_Handler_VV OnStartSyncCycle;

        public void UpdateState(bool high)
        {
            State = high;
            m_Ddk.Write("port " + PortName + ": " + (high ? "high" : "low"));
        }

        public event PortEventHandler OnSyncPoint;
        public event PortErrorHandler OnStrokeError;

        public void FireSyncPoint()
        {
            m_Ddk.Write("port " + PortName + ": sync point");
            OnSyncPoint?.Invoke(this);
        }

        /// <summary>The user asks the pump for a sync cycle (the pump fires the sync point when its stroke is there).</summary>
        public void StartSyncCycle()
        {
            StartSyncCycle(this);
        }

        public bool IsReady(out int errorCode, out string errorMessage)
        {
            errorCode = 0;
            errorMessage = string.Empty;
            if (OnIsReady == null || OnIsReady(out errorCode, out errorMessage))
                return true;
            OnStrokeError?.Invoke(this, errorCode, errorMessage);
            return false;
        }

        /// <summary>A user (e.g. a sampler) allocates the stroke port and asks for a sync cycle.</summary>
        public void StartSyncCycle(IPort_User user)
        {
            if (!m_Users.Contains(user))
                m_Users.Add(user);
            int code;
            string message;
            if (OnIsReady != null && !OnIsReady(out code, out message))
                m_Ddk.Write("port " + PortName + ": not ready: " + message);
            else if (OnStartSyncCycle != null)
                OnStartSyncCycle();
        }

        public string PumpDeviceName { get { return OnGetPumpDeviceName == null ? null : OnGetPumpDeviceName(); } }
        public bool IsSyncing { get { return OnIsSyncing != null && OnIsSyncing(); } }
        public bool IsVirtualMode() { return OnIsVirtualMode != null && OnIsVirtualMode(); }
    }
}
