/*
 * A call due at a given time, paired with InvokeAtResult, which extends the usual completion
 * record with Cancel. Canceling sets the request's flag, so the timed queue releases it at once
 * and DoRequest skips the call.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    internal class InvokeAtResult : InvokeResult, IInvokeAtResult
    {
        public InvokeAtResult(TimedRequest owner)
            : base()
        {
            this.mOwner = owner;
        }

        public void Cancel()
        {
            this.mOwner.Cancel();
        }

        private TimedRequest mOwner;
    }

    internal class TimedRequest : BaseTimedRequest
    {
        public TimedRequest(DispatcherRequest request, object[] args, DateTime time)
            : base(request, args, time)
        {
            this.mResult = new InvokeAtResult(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public override void DoRequest()
        {
            // A canceled request does not call the delegate and does not touch its result.
            if (!this.Canceled)
            {
                object result = null;
                try
                {
                    result = Execute();
                }
                catch (Exception ex)
                {
                    // The exception is stored on the result and rethrown, so
                    // Dispatcher.ProcessNextTimedRequest also reports it through OnException.
                    this.mResult.OnException(ex);
                    throw;
                }

                this.mResult.OnCompleted(result);
            }
        }

        public IInvokeAtResult Result
        {
            get
            {
                return this.mResult;
            }
        }

        private InvokeAtResult mResult;
    }
}
