/*
 * Wraps a single call together with the InvokeResult its caller holds; DoRequest runs the call on
 * the dispatcher thread and completes that result.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    internal class OneShotRequest : BaseRequest
    {
        public OneShotRequest(DispatcherRequest request, object[] args)
            : base(request, args)
        {
            this.mResult = new InvokeResult();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The executed request is outside of the scope of this framework, then any kind of exception can be raised")]
        public void DoRequest()
        {
            object result = null;

            try
            {
                result = Execute();
            }
            catch (Exception ex)
            {
                // The exception is stored on the result and then rethrown, so
                // Dispatcher.ProcessNextRequest also reports it through OnException.
                this.mResult.OnException(ex);
                throw;
            }

            this.mResult.OnCompleted(result);
        }

        public IInvokeResult Result
        {
            get
            {
                return this.mResult;
            }
        }

        private InvokeResult mResult;
    }
}
