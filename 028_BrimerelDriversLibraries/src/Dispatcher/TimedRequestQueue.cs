/*
 * Keeps timed requests in a list sorted by due time and signals a manual-reset event when the head
 * is due or canceled. A one-shot timer is armed for the head's due time when a new earliest item
 * is enqueued, after each Dequeue, and when the timer fires before the head is due. The dispatcher
 * thread waits on Handle and then calls Dequeue, which returns only a due or canceled head. List
 * and timer changes happen under one lock shared with the timer callback.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Dispose of all object included in the class in the Dispose (mList, mRequestReadyEvent, mLock, mTimer).")]
    internal class TimedRequestQueue : IDisposable
    {
        public TimedRequestQueue()
        {
            this.mList = new LinkedList<BaseTimedRequest>();
            this.mRequestReadyEvent = new ManualResetEvent(false);
            this.mLock = new object();
            // Created disabled.
            this.mTimer = new Timer(OnTimer, this, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void SetupTimer()
        {
            // With an empty list the timer is left as it is; a pending tick then finds nothing to
            // do.
            if (this.mList.Count != 0)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan waitTime;
                if (mList.First.Value.Time > currentTime)
                {
                    waitTime = mList.First.Value.Time - currentTime;
                }
                else
                {
                    // A head already past due gets a zero wait, because Timer.Change rejects a
                    // negative due time.
                    waitTime = TimeSpan.Zero;
                }

                this.mTimer.Change(waitTime, Timeout.InfiniteTimeSpan);
            }
        }

        private LinkedListNode<BaseTimedRequest> FindNextRequestAfter(DateTime time)
        {
            LinkedListNode<BaseTimedRequest> node = this.mList.First;
            while (node != null)
            {
                // The comparison is strictly greater, so a request with the same time as existing
                // ones goes after them and equal times keep insertion order.
                if (node.Value.Time > time)
                {
                    return node;
                }

                node = node.Next;
            }

            return null;
        }

        private static void OnTimer(object arg)
        {
            TimedRequestQueue queue = (TimedRequestQueue)arg;
            lock (queue.mLock)
            {
                if (queue.mList.Count > 0)
                {
                    // If the head is not yet due when the timer fires, the timer is re-armed for
                    // the remaining wait instead of signaling.
                    if (!queue.mList.First.Value.IsTimeOrCanceled())
                    {
                        queue.SetupTimer();
                    }
                    else
                    {
                        queue.mRequestReadyEvent.Set();
                    }
                }
            }
        }

        public void Enqueue(BaseTimedRequest request)
        {
            lock (this.mLock)
            {
                LinkedListNode<BaseTimedRequest> currentNode = this.FindNextRequestAfter(request.Time);
                if (currentNode != null)
                {
                    this.mList.AddBefore(currentNode, request);
                }
                else
                {
                    this.mList.AddLast(request);
                }

                // Only a new head needs the timer moved; an item placed behind it is handled once
                // it reaches the front.
                if (this.mList.First.Value == request)
                {
                    this.SetupTimer();
                }
            }
        }

        public BaseTimedRequest Dequeue()
        {
            BaseTimedRequest request = null;
            lock (this.mLock)
            {
                if (this.mList.Count > 0 && this.mList.First.Value.IsTimeOrCanceled())
                {
                    request = this.mList.First.Value;
                    this.mList.RemoveFirst();
                    // The event is reset after each removal and raised again only by the timer, so
                    // a next head that is already due is signaled through a zero-delay tick from
                    // SetupTimer.
                    this.mRequestReadyEvent.Reset();
                    this.SetupTimer();
                }
            }

            return request;
        }

        public WaitHandle Handle
        {
            get
            {
                return this.mRequestReadyEvent;
            }
        }

        public void Dispose()
        {
            lock (this.mLock)
            {
                // The timer is stopped under the lock, so a callback already waiting on the lock
                // finds an empty list.
                this.mTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                this.mTimer.Dispose();
                this.mList.Clear();
            }

            this.mRequestReadyEvent.Close();
            GC.SuppressFinalize(this);
        }

        private LinkedList<BaseTimedRequest> mList;

        private ManualResetEvent mRequestReadyEvent;

        private object mLock;

        private Timer mTimer;
    }
}
