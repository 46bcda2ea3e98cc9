namespace Brimerel.Drivers.Libraries.Dispatcher
{
    /// <summary>
    /// It allows to cancel the request of a timed or periodical method call.
    /// </summary>
    public interface IInvokeAtResult : IInvokeResult
    {
        /// <summary>
        /// Cancel the call.
        /// </summary>
        void Cancel();
    }
}
