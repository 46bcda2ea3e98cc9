namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    /// <summary>
    /// This interface is a try to define a new way to perform multithread programming.
    /// In this case, the active dispatcher will dispatch request one by one in a unique thread.
    /// </summary>
    public interface IDispatcher : IDisposable
    {
        /// <summary>
        /// Calls a delegate once in the dispatcher's thread.
        /// </summary>
        /// <param name="request">The delegate to be invoked.</param>
        /// <param name="args">Parameters of the delegate.</param>
        /// <returns>An instance for retrieving the result and synchronization.</returns>
        /// <seealso cref="Invoke"/>
        IInvokeResult Invoke(DispatcherRequest request, params object[] args);

        /// <summary>
        /// Calls a delegate once at a specified time in the dispatcher's thread.
        /// </summary>
        /// <param name="time">The time at which the delegate will be invoked.</param>
        /// <param name="request">The delegate to be invoked.</param>
        /// <param name="args">Parameters of the delegate.</param>
        /// <returns>An instance for retrieving the result, synchronization and cancelling.</returns>
        /// <seealso cref="InvokeAt"/>
        IInvokeAtResult InvokeAt(DateTime time, DispatcherRequest request, params object[] args);

        /// <summary>
        /// Call a delegate periodically in the dispatcher's thread.
        /// </summary>
        /// <param name="period">The time interval between two invocations.</param>
        /// <param name="startImmediately">Indicates whether the call must be performed immediately or after the interval.</param>
        /// <param name="request">The delegate to be invoked.</param>
        /// <param name="args">Parameters of the delegate.</param>
        /// <returns>An instance for retrieving the notification and canceling.</returns>
        /// <seealso cref="InvokePeriodically"/>
        IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, bool startImmediately, DispatcherRequest request, params object[] args);

        /// <summary>
        /// Call a delegate periodically in the dispatcher's thread.
        /// </summary>
        /// <param name="period">The time interval between two invocations.</param>
        /// <param name="safeDelay">The minimal time interval to be insured between invocations.</param>
        /// <param name="startImmediately">Indicates whether the call must be performed immediately or after the interval.</param>
        /// <param name="request">The delegate to be invoked.</param>
        /// <param name="args">Parameters of the delegate.</param>
        /// <returns>An instance for retrieving the notification and canceling.</returns>
        /// <seealso cref="InvokePeriodically"/>
        IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, TimeSpan safeDelay, bool startImmediately, DispatcherRequest request, params object[] args);

        /// <summary>
        /// Launches when an exception occurs in the dispatcher during the execution of a delegate.
        /// </summary>
        event EventHandler<OnExceptionEventArgs> OnException;
    }
}
