/*
 * One request object is reused across all runs of a periodic call. DoRequest computes the next due
 * time and reports each outcome through the CompletedOnce event of InvokePeriodicallyResult;
 * Dispatcher then puts the request back into its queue. Cancel on the result object forwards to
 * the request, which stops both the next run and the requeue.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "ManualResetEvent contains a SafeHandle that is actually closed in the finalizer.")]
    internal class InvokePeriodicallyResult : IInvokePeriodicallyResult
    {
        public InvokePeriodicallyResult(PeriodicRequest owner)
        {
            this.mOwner = owner;
        }

        /// <summary>
        /// Raised on the dispatcher thread once per successful run; with no subscriber the result
        /// is discarded.
        /// </summary>
        public void OnCompleted(object result)
        {
            if (this.CompletedOnce != null)
            {
                this.CompletedOnce(this, new InvokePeriodicallyResultCompletedOnceEventArgs(result, null));
            }
        }

        public void OnException(Exception exception)
        {
            if (this.CompletedOnce != null)
            {
                this.CompletedOnce(this, new InvokePeriodicallyResultCompletedOnceEventArgs(null, exception));
            }
        }

        public void Cancel()
        {
            this.mOwner.Cancel();
        }

        public event EventHandler<InvokePeriodicallyResultCompletedOnceEventArgs> CompletedOnce;

        private PeriodicRequest mOwner;
    }

    internal class PeriodicRequest : BaseTimedRequest
    {
        public PeriodicRequest(DispatcherRequest request, object[] args, TimeSpan period, bool startImmediately)
            : this(request, args, period, TimeSpan.Zero, startImmediately)
        {
        }

        public PeriodicRequest(DispatcherRequest request, object[] args, TimeSpan period, TimeSpan safeDelay, bool startImmediately)
            : base(request, args, startImmediately ? DateTime.Now : DateTime.Now + period)
        {
            this.mResult = new InvokePeriodicallyResult(this);
            this.mPeriod = period;
            this.mSafeDelay = safeDelay;
        }

        /// <summary>
        /// Schedules the next run one period after the start of this run, but never sooner than
        /// safeDelay from now. Example: with period 1 s and safeDelay 200 ms, a run starting at t=0
        /// that ends at 900 ms gives 1000 ms, only 100 ms away, so the time becomes 1100 ms. A run
        /// ending at 300 ms keeps 1000 ms. With safeDelay zero, an overlong run yields the current
        /// time, so the request is due again at once.
        /// </summary>
        private void UpdateTime(DateTime start)
        {
            DateTime currentTime = DateTime.Now;
            DateTime periodicalTime = start + this.mPeriod;
            if (periodicalTime - currentTime < this.mSafeDelay)
            {
                periodicalTime = currentTime + this.mSafeDelay;
            }

            this.Time = periodicalTime;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public override void DoRequest()
        {
            if (!this.Canceled)
            {
                object result = null;

                // Taken before the call so the period counts from start to start.
                DateTime begin = DateTime.Now;
                try
                {
                    result = Execute();
                }
                catch (Exception ex)
                {
                    // Time is moved forward on failure too, so a throwing request is requeued at
                    // its next slot instead of repeating immediately.
                    this.UpdateTime(begin);
                    this.mResult.OnException(ex);
                    throw;
                }

                this.UpdateTime(begin);
                this.mResult.OnCompleted(result);
            }
        }

        public IInvokePeriodicallyResult Result 
        {
            get
            {
                return this.mResult;
            }
        }

        private InvokePeriodicallyResult mResult;

        private TimeSpan mPeriod;

        private TimeSpan mSafeDelay;
    }
}
