// Stand-in for the Vanquish communication library's enumerations. Names that mean the same state share its value:
// the drivers test one spelling and their virtual links report another.
namespace Brimerel.Vanquish.Communication
{
    /// <summary>What answers on the link.</summary>
    public enum ConnectedWith
    {
        /// <summary>Nothing has answered (yet); a status stream that has not ended.</summary>
        NoInstance = 0, none = NoInstance, NotConnected = NoInstance, BOOTMASTER = NoInstance,
        /// <summary>The module's firmware (or its simulation).</summary>
        PhysicalInstrument = 1, demoInstance = PhysicalInstrument, FIRMWARE = PhysicalInstrument, Controller = PhysicalInstrument, Console = PhysicalInstrument,
        /// <summary>The module's boot loader (firmware download).</summary>
        Flasher = 2, BootLoader = Flasher,
    }

    /// <summary>Whether commands may be sent, or a firmware download holds the link.</summary>
    public enum EFirmwareDownloadStatus
    {
        None = 0, NoFlashInProgress = None, Supported = None, Idle = None, BOOTLOADER_ACTIVE = None,
        Unsupported = 1, NOT_CONNECTED = Unsupported, Unknown = Unsupported,
        DownloadInProgress = 2,
        DownloadCompleted = 3,
        DisconnectCompleted = 4,
    }

    public enum DriverFWUpdateFailureReasons
    {
        None = 0,
        DownloadRunning = 1,
        AcqOrSequenceRunning = 2,
    }
}
