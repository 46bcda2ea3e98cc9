using System;


namespace Brimerel.Drivers.Libraries.Dispatcher
{
    /// <summary>
    /// It allows to cancel the request of a periodical method call.
    /// </summary>
    public interface IInvokePeriodicallyResult
    {
        /// <summary>
        /// Cancel the call.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Occurs each time a call has completed, with its result or exception.
        /// </summary>
        event EventHandler<InvokePeriodicallyResultCompletedOnceEventArgs> CompletedOnce;
    }
}
