namespace Brimerel.Drivers.Libraries.Dispatcher
{
    /// <summary>
    /// This interface is a try to define a new way to perform multithread programming.
    /// In this case, the active dispatcher will dispatch request one by one in a unique thread.
    /// </summary>
    public interface IActiveDispatcher : IDispatcher
    {
        /// <summary>
        /// Start the dispatching.
        /// </summary>
        void Start();

        /// <summary>
        /// Waits for no more requests to be dispatched.
        /// <remarks>WaitForCompletion never timeout, it blocks until no more requests are dispatched.</remarks>
        /// </summary>
        void WaitForCompletion();

        /// <summary>
        /// Waits for no more requests to be dispatched.
        /// </summary>
        /// <param name="millisecondsTimeout">The time-out interval, in milliseconds</param>
        /// <returns>No more requests</returns>
        /// <seealso cref="WaitHandle.WaitOne(int,bool)"/>
        bool WaitForCompletion(int millisecondsTimeout);
    }
}
