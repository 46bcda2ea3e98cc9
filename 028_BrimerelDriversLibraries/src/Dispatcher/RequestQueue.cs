/*
 * Lock-guarded FIFO of one-shot requests. Its manual-reset event is set exactly while the queue
 * holds items, so the dispatcher thread can block on Handle until something is enqueued.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Memory leaks in mQueue or mLock are not possible")]
    internal class RequestQueue : IDisposable
    {
        public RequestQueue()
        {
            this.mQueue = new Queue<OneShotRequest>();
            this.mNotEmptyEvent = new ManualResetEvent(false);
            this.mLock = new object();
        }

        public void Enqueue(OneShotRequest request)
        {
            lock (this.mLock)
            {
                this.mQueue.Enqueue(request);
                // Setting the event inside the lock keeps it in step with the count. A Dequeue on
                // another thread cannot empty the queue and reset the event between the add and
                // the set.
                this.mNotEmptyEvent.Set();
            }
        }

        public OneShotRequest Dequeue()
        {
            OneShotRequest request = null;

            lock (this.mLock)
            {
                if (this.mQueue.Count > 0)
                {
                    request = this.mQueue.Dequeue();
                    // The event is reset only when the last item leaves, so the handle stays
                    // signaled while more requests wait and the drain loop keeps going.
                    if (this.mQueue.Count == 0)
                    {
                        this.mNotEmptyEvent.Reset();
                    }
                }
            }

            return request;
        }

        public WaitHandle Handle
        {
            get
            {
                return this.mNotEmptyEvent;
            }
        }

        public void Dispose()
        {
            this.mNotEmptyEvent.Close();
            GC.SuppressFinalize(this);
        }

        private Queue<OneShotRequest> mQueue;

        private ManualResetEvent mNotEmptyEvent;

        private object mLock;
    }
}
