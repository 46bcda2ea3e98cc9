// Stand-in for the Vanquish communication library's USB/UDP transport. This machine has no Vanquish module: the link
// finds none, so nothing answers and the driver's own error paths run.
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Communication
{
    public class Vanquish_Comm_Real : IVanquish_Communication
    {
        private IVanquish_DriverCallbacks m_Driver;

        public Vanquish_Comm_Real(int productId)
        {
            ProductId = productId;
        }

        public int ProductId { get; private set; }

        public void Attach(IVanquish_DriverCallbacks driver)
        {
            m_Driver = driver;
        }

        public void Detach()
        {
            m_Driver = null;
        }

        public void Connect()
        {
            if (m_Driver != null)
                m_Driver.DumpWithTime("No Vanquish module answers at '{0}'.", m_Driver.USBAddress);
        }

        public void Disconnect()
        {
        }

        /// <summary>Nothing is connected: the command is not answered.</summary>
        public void Send(VanquishCommPackage cmd)
        {
        }

        public void PerformDownload(string filename)
        {
        }

        public ConnectedWith ConnectedWithInstance { get { return ConnectedWith.NoInstance; } }
        public EFirmwareDownloadStatus EFirmwareDownloadStatus { get { return EFirmwareDownloadStatus.NOT_CONNECTED; } }
    }

    /// <summary>Product filter of a device search.</summary>
    public class MUsbTcpDeviceId
    {
        public string Product { get; private set; }

        public void SetProduct(string product)
        {
            Product = product;
        }
    }

    /// <summary>Search for modules on USB and the network: this machine has none, so a read finds nothing (non-zero).</summary>
    public class MEnumUsbUdpDevices
    {
        private MUsbTcpDeviceId m_Id;
        private bool m_Started;

        public void Attach(MUsbTcpDeviceId id)
        {
            m_Id = id;
        }

        public void DevQueryStart()
        {
            m_Started = m_Id != null;
        }

        public int DevQueryRead(ref string text, ref string serial, ref string domain, ref string url, ref string guid)
        {
            return m_Started ? 1 : -1;
        }

        public void DevQueryClose()
        {
            m_Started = false;
        }
    }
}
