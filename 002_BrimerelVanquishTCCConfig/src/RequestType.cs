namespace Brimerel.Vanquish.TCC.Config
{
    /// <summary>
    /// What a <see cref="Request"/> asks of the TCC driver; one kind per reply class of this library.
    /// </summary>
    public enum RequestType
    {
        /// <summary>Answered by <see cref="BrowseForHardwareResponse"/>.</summary>
        BrowseForHardware,

        /// <summary>Answered by <see cref="ReadHardwareConfigurationResult"/>.</summary>
        ReadHardwareConfiguration,

        /// <summary>Answered by <see cref="FirmwareList"/>.</summary>
        GetFirmwareList,

        /// <summary>Answered by <see cref="FimwareDownloadResult"/>.</summary>
        DownloadFirmware,

        /// <summary>Answered by <see cref="VirtualModeFiles"/>.</summary>
        GetVirtualModeFiles,
    }
}
