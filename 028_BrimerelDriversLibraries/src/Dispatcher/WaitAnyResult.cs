/*
 * Tells the dispatcher thread which queue is ready, or None after a timeout.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    internal enum WaitAnyResult : int
    {
        None = 0,
        OneShotRequest = 1,
        TimedRequest = 2,
        PeriodicRequest = 3,
    }
}
