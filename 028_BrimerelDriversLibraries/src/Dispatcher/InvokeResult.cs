/*
 * Completion record for one call. The dispatcher thread stores a result or an exception, sets a
 * manual-reset event and raises Completed, while other threads poll, wait or rethrow. Values go
 * through volatile reads and writes because writer and readers run on different threads.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Threading;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "ManualResetEvent contains a SafeHandle that is actually closed in the finalizer.")]
    internal class InvokeResult : IInvokeResult
    {
        public InvokeResult()
        {
            this.mCompletionEvent = new ManualResetEvent(false);
        }

        private void TriggerCompleted()
        {
            // The event is set before Completed is raised, so a handler that checks HasCompleted
            // or waits already sees the call as done.
            this.mCompletionEvent.Set();
            if (this.Completed != null)
            {
                this.Completed(this, new InvokeResultCompletedEventArgs(this.Result, this.Exception));
            }
        }

        public void OnCompleted(object result)
        {
            Thread.VolatileWrite(ref this.mResult, result);
            this.TriggerCompleted();
        }

        public void OnException(Exception exception)
        {
            // Result stays null when an exception is stored, so callers must check Exception to
            // tell a failure from a null return value.
            Thread.VolatileWrite(ref this.mException, exception);
            this.TriggerCompleted();
        }

        public object Result
        {
            get
            {
                return Thread.VolatileRead(ref this.mResult);
            }
        }

        public Exception Exception
        {
            get
            {
                return Thread.VolatileRead(ref this.mException) as Exception;
            }
        }

        public bool HasCompleted()
        {
            // A zero timeout tests the event without blocking.
            return this.mCompletionEvent.WaitOne(0);
        }

        public bool WaitForCompletion(int millisecondsTimeout)
        {
            return this.mCompletionEvent.WaitOne(millisecondsTimeout);
        }

        public void ThrowExceptionIfAny()
        {
            if (this.Exception != null)
            {
                // Throwing the stored exception object restarts its stack trace from this call.
                throw this.Exception;
            }
        }

        public event EventHandler<InvokeResultCompletedEventArgs> Completed;

        private ManualResetEvent mCompletionEvent;

        private object mResult;

        private object mException;
    }
}
