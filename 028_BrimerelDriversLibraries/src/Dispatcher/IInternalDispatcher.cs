/*
 * Adds what the dispatcher thread needs: wait for any ready queue, then drain that queue one
 * request at a time.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    internal interface IInternalDispatcher : IDispatcher
    {
        WaitAnyResult WaitAny(int millisecondsTimeout);

        bool ProcessNextRequest();

        bool ProcessNextTimedRequest();

        bool ProcessNextPeriodicRequest();
    }
}
