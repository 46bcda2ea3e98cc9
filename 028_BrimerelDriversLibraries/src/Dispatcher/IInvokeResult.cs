namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    /// <summary>
    /// It allows to perform synchronous one-time calls.
    /// </summary>
    public interface IInvokeResult
    {
        /// <summary>
        /// Gets the object returned by the method call.
        /// </summary>
        object Result { get; }

        /// <summary>
        /// Gets the exception if any.
        /// </summary>
        Exception Exception { get; }

        /// <summary>
        /// Determines whether the call is complete.
        /// </summary>
        /// <returns>True if the call has completed</returns>
        bool HasCompleted();

        /// <summary>
        /// Blocks the current thread until the call has completed or a timeout has elapsed.
        /// </summary>
        /// <param name="millisecondsTimeout">The timeout in milliseconds</param>
        /// <returns>True if the call has completed</returns>
        /// <seealso cref="WaitHandle.WaitOne(int,bool)"/>
        bool WaitForCompletion(int millisecondsTimeout);

        /// <summary>
        /// Throws the exception raised by the method call if any.
        /// This method has no effect if no exception has occurred.
        /// </summary>
        void ThrowExceptionIfAny();

        /// <summary>
        /// Occurs when the call has completed.
        /// </summary>
        event EventHandler<InvokeResultCompletedEventArgs> Completed;
    }
}
