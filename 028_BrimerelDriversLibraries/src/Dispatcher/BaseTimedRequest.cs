/*
 * Adds a due time and a cancel flag to a stored request. The timed queues order requests by Time
 * and release one once IsTimeOrCanceled is true.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;

    internal abstract class BaseTimedRequest : BaseRequest
    {
        public abstract void DoRequest();

        public BaseTimedRequest(DispatcherRequest request, object[] args, DateTime time)
            : base(request, args)
        {
            this.Time = time;
        }

        public bool IsTimeOrCanceled()
        {
            // A canceled request counts as due, so the queue releases it at once and the
            // subclass's DoRequest skips the call.
            return this.Canceled || DateTime.Now >= this.Time;
        }

        public void Cancel()
        {
            this.Canceled = true;
        }

        public DateTime Time { get; protected set; }

        public bool Canceled { get; private set; }
    }
}
