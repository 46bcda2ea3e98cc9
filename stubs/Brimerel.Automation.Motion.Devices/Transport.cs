// Stand-in for the rack charger vendor's transport layers: the message transport a controller talks over, and the
// serial one (opens the port; this machine has no charger on it).
using System.IO.Ports;

namespace Brimerel.Automation.Motion.Devices.Common
{
    public interface ITransportLayer
    {
        void Open();
        void Close();
    }
}

namespace Brimerel.Automation.Motion.Devices.ThermotorTransportLayer
{
    public class Transport : Common.ITransportLayer
    {
        private readonly SerialPort m_Port;

        public Transport(SerialPort port)
        {
            m_Port = port;
        }

        public SerialPort Port { get { return m_Port; } }

        public void Open()
        {
            if (!m_Port.IsOpen)
                m_Port.Open();
        }

        public void Close()
        {
            if (m_Port.IsOpen)
                m_Port.Close();
        }
    }
}
