/*
 * Event argument types that carry data out of the dispatcher: the exception caught while running a
 * request, and the result or exception of a completed call. One type serves single calls and the
 * other serves each run of a periodic call.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    public class OnExceptionEventArgs : EventArgs
    {
        public OnExceptionEventArgs(Exception ex)
        {
            this.CaughtException = ex;
        }

        public Exception CaughtException { get; private set; }
    }

    public class InvokePeriodicallyResultCompletedOnceEventArgs : EventArgs
    {
        /// <summary>
        /// InvokePeriodicallyResult passes a null exception on success and a null result on
        /// failure.
        /// </summary>
        public InvokePeriodicallyResultCompletedOnceEventArgs(object result, Exception exception)
        {
            this.Result = result;
            this.Exception = exception;
        }

        public object Result { get; private set; }

        public Exception Exception { get; private set; }
    }

    public class InvokeResultCompletedEventArgs : EventArgs
    {
        public InvokeResultCompletedEventArgs(object result, Exception exception)
        {
            this.Result = result;
            this.Exception = exception;
        }

        public object Result { get; private set; }

        public Exception Exception { get; private set; }
    }
}
