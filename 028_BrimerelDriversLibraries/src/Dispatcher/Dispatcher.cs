/*
 * Keeps three queues: one for immediate requests, one for requests due at a given time, and one
 * for periodic requests. One consumer thread waits on all three and runs what they hold. The
 * Invoke methods build a request, enqueue it and return its result object. WaitAny reports which
 * queue has work, and the matching ProcessNext method takes one request, runs it and routes any
 * exception to OnException. A periodic request goes back into its queue after each run until it is
 * canceled, so its position follows its updated due time.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    internal class Dispatcher : IInternalDispatcher
    {
        public Dispatcher()
        {
            this.mRequestQueue = new RequestQueue();
            this.mTimedRequestQueue = new TimedRequestQueue();
            this.mPeriodicRequestQueue = new TimedRequestQueue();
        }

        /// <summary>
        /// With no subscriber the caught exception is dropped and the dispatcher thread goes on to
        /// the next request.
        /// </summary>
        protected void DoOnException(Exception ex)
        {
            if (this.OnException != null)
            {
                this.OnException(this, new OnExceptionEventArgs(ex));
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public bool ProcessNextRequest()
        {
            // Dequeue returns null on an empty queue; the false return then ends the caller's
            // drain loop.
            OneShotRequest request = this.mRequestQueue.Dequeue();
            if (request != null)
            {
                try
                {
                    // DoRequest records the exception on the request's result before rethrowing
                    // it, so both the caller's result object and OnException receive it.
                    request.DoRequest();
                }
                catch (Exception ex)
                {
                    this.DoOnException(ex);
                }
            }

            return request != null;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public bool ProcessNextTimedRequest()
        {
            // Returns null unless the earliest request is due or canceled, so a request whose time
            // has not come is not run early.
            BaseTimedRequest request = this.mTimedRequestQueue.Dequeue();
            if (request != null)
            {
                try
                {
                    request.DoRequest();
                }
                catch (Exception ex)
                {
                    this.DoOnException(ex);
                }
            }

            return request != null;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public bool ProcessNextPeriodicRequest()
        {
            BaseTimedRequest request = this.mPeriodicRequestQueue.Dequeue();
            if (request != null)
            {
                try
                {
                    request.DoRequest();
                }
                catch (Exception ex)
                {
                    this.DoOnException(ex);
                }

                // The request is put back after both success and failure. DoRequest has already
                // moved Time forward, so Enqueue places it at its next due time. A canceled
                // request is dropped here.
                if (!request.Canceled)
                {
                    this.mPeriodicRequestQueue.Enqueue(request);
                }
            }

            return request != null;
        }

        public WaitAnyResult WaitAny(int millisecondsTimeout)
        {
            // The order of this array fixes the index mapping below. WaitHandle.WaitAny returns
            // the lowest signaled index, so immediate requests win over timed ones, and timed over
            // periodic, when several are ready. A timeout returns WaitHandle.WaitTimeout, which
            // falls to the default case.
            switch (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { this.mRequestQueue.Handle, this.mTimedRequestQueue.Handle, this.mPeriodicRequestQueue.Handle }, millisecondsTimeout))
            {
                case 0:
                    return WaitAnyResult.OneShotRequest;

                case 1:
                    return WaitAnyResult.TimedRequest;

                case 2:
                    return WaitAnyResult.PeriodicRequest;

                default:
                    return WaitAnyResult.None;
            }
        }

        public IInvokeResult Invoke(DispatcherRequest request, params object[] args)
        {
            // The returned result completes only when the dispatcher thread runs the request, so
            // callers wait on it rather than on this call.
            OneShotRequest oneShotRequest = new OneShotRequest(request, args);
            this.mRequestQueue.Enqueue(oneShotRequest);
            return oneShotRequest.Result;
        }

        public IInvokeAtResult InvokeAt(DateTime time, DispatcherRequest request, params object[] args)
        {
            TimedRequest timedRequest = new TimedRequest(request, args, time);
            this.mTimedRequestQueue.Enqueue(timedRequest);
            return timedRequest.Result;
        }

        public IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, bool startImmediately, DispatcherRequest request, params object[] args)
        {
            PeriodicRequest periodicRequest = new PeriodicRequest(request, args, period, startImmediately);
            this.mPeriodicRequestQueue.Enqueue(periodicRequest);
            return periodicRequest.Result;
        }

        public IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, TimeSpan safeDelay, bool startImmediately, DispatcherRequest request, params object[] args)
        {
            PeriodicRequest periodicRequest = new PeriodicRequest(request, args, period, safeDelay, startImmediately);
            this.mPeriodicRequestQueue.Enqueue(periodicRequest);
            return periodicRequest.Result;
        }

        public event EventHandler<OnExceptionEventArgs> OnException;

        /// <summary>
        /// Releases the handles and timers of all three queues. ActiveDispatcher joins its thread
        /// before calling this, so nothing is still waiting on them.
        /// </summary>
        public void Dispose()
        {
            this.mRequestQueue.Dispose();
            this.mTimedRequestQueue.Dispose();
            this.mPeriodicRequestQueue.Dispose();
            GC.SuppressFinalize(this);
        }

        private RequestQueue mRequestQueue;

        /// <summary>
        /// Both timed fields use the same queue type; only ProcessNextPeriodicRequest puts a
        /// request back after running it.
        /// </summary>
        private TimedRequestQueue mTimedRequestQueue;

        private TimedRequestQueue mPeriodicRequestQueue;
    }
}
