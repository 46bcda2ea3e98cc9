// Stand-in for the Vanquish communication library's link interfaces: the transport a driver attaches to, and the
// callbacks through which the transport hands replies and send turns back to the driver.
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Communication
{
    public interface IVanquish_Communication
    {
        void Attach(IVanquish_DriverCallbacks driver);
        void Detach();
        void Connect();
        void Disconnect();
        void Send(VanquishCommPackage cmd);
        void PerformDownload(string filename);
        ConnectedWith ConnectedWithInstance { get; }
        EFirmwareDownloadStatus EFirmwareDownloadStatus { get; }
    }

    public interface IVanquish_DriverCallbacks
    {
        string USBAddress { get; }
        bool ActivatePumpView { get; }
        string DeviceID { get; }
        void OnSendResponse(VanquishCommPackage cmd);
        void TriggerForceDisconnect();
        void TriggerNoMoreData();
        void TriggerProcessSendQueue();
        void DumpWithTime(string line, params object[] args);
        /// <summary>Writes to the audit trail of the driver's main device.</summary>
        void AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel level, string text);
    }
}
