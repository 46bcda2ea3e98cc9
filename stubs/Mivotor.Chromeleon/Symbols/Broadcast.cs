// Stand-in for the host kit's Broadcast: the run-wide events the host sends every device.
namespace Mivotor.Chromeleon.Symbols
{
    public enum Broadcast
    {
        Inject,
        Abort,
        AbortRun,
        PowerFail,
        Stop,
        Hold,
        StopFlow,
        Continue,
        ReadBarCode,
        InstrumentSetup,
        InstrumentSetupNoDflt
    }
}
