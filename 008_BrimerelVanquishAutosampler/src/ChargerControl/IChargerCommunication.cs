/*
 * Declares the charger link: attach driver callbacks, connect or disconnect, download firmware,
 * and expose the controller, its download status and a sync object.
 */
using Brimerel.Vanquish.Communication;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
  interface IChargerCommunication
  {
    void Attach(IVanquish_DriverCallbacks drv);

    void Detach();

    void Connect();

    void Disconnect();

    bool TryConnect(out string result);

    void PerformDownload(string filename);

    EFirmwareDownloadStatus EFirmwareDownloadStatus { get; }

    ConnectedWith ConnectedWithInstance { get; }
    ILightWeightController Controller { get; }

    bool Connected { get; }

    object ControllerSyncObject { get; }
  }
}
