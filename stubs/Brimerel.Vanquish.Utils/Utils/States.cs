// Stand-in for the Vanquish framework's state enumerations: ready state, temperature control, why a firmware download cannot start.
namespace Brimerel.Vanquish.Utils
{
    public enum Vanquish_ReadyState
    {
        NOTREADY = 0,
        READY = 1,
    }

    public enum Vanquish_Temperature_Enable
    {
        OFF = 0,
        ON = 1,
    }

    public enum EFailReason_IsFirmwareDownloadPossible
    {
        None = 0,
        AlreadyRunning = 1,
        InstrumentBusy = 2,
    }
}
