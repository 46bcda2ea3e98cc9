namespace Brimerel.Drivers.Libraries.Dispatcher
{
    using System;
    using System.Threading;

    /// <summary>
    /// This class is a try to define a new way to perform multithread programming.
    /// It is the concept of ActiveObject.
    /// </summary>
    public class ActiveDispatcher : IActiveDispatcher
    {
        /// <summary>
        /// Creates a dispatcher that dispatch request with the current thread.
        /// </summary>
        /// <param name="dispatcherThreadName">The name of the dispatcher thread</param>
        /// <param name="threadPriority">The priority of the dispatcher thread</param>
        public ActiveDispatcher(string dispatcherThreadName, ThreadPriority threadPriority)
            : this(new Dispatcher(), dispatcherThreadName, threadPriority)
        {
        }

        /// <summary>
        /// Creates a dispatcher that dispatch request with the current thread name and priority.
        /// </summary>
        /// <param name="dispatcherThreadName">The name of the dispatcher thread</param>
        public ActiveDispatcher(string dispatcherThreadName)
            : this(new Dispatcher(), dispatcherThreadName, Thread.CurrentThread.Priority)
        {
        }

        /// <summary>
        /// Creates a dispatcher that dispatch request with the current thread name and priority.
        /// </summary>
        public ActiveDispatcher()
            : this(new Dispatcher(), "Dispatcher thread", Thread.CurrentThread.Priority)
        {
        }

        /// <summary>
        /// Creates a dispatcher that dispatch request with the current thread name and priority.
        /// </summary>
        /// <param name="dispatcher">The dispatcher object to be dispateched in a thread that is created</param>
        /// <param name="threadName">The name of the dipatcher thread</param>
        /// <param name="threadPriority">The priority of the dispatcher thread</param>
        internal ActiveDispatcher(IInternalDispatcher dispatcher, string threadName, ThreadPriority threadPriority)
        {
            // The completion event starts signaled, so WaitForCompletion returns at once before
            // Start, or before the thread has seen any request.
            this.mDispatcher = dispatcher;
            this.mTerminated = false;
            this.mEmptyEvent = new ManualResetEvent(true);
            this.mThreadName = threadName;
            this.mThreadPriority = threadPriority;
        }

        /// <summary>
        /// Dispose(false) releases nothing. The thread, the event and the queues are freed only by
        /// an explicit Dispose.
        /// </summary>
        ~ActiveDispatcher()
        {
            Dispose(false);
        }

        /// <summary>
        /// This is the thread body; the instance arrives as the start argument. Each pass waits at
        /// most 100 ms, so termination is noticed within that time plus the running batch. The last
        /// pass drains only the kind WaitAny reports first.
        /// </summary>
        private static void ParameterizedThreadStart(object obj)
        {
            ActiveDispatcher activeDispatcher = (ActiveDispatcher)obj;
            while (!activeDispatcher.mTerminated)
            {
                activeDispatcher.DoOnce();
            }

            // Empties the dispatcher once again
            activeDispatcher.DoOnce();
        }

        private void ProcessAllPeriodicRequests()
        {
            while (this.mDispatcher.ProcessNextPeriodicRequest())
            {
            }
        }

        private void ProcessAllTimedRequests()
        {
            while (this.mDispatcher.ProcessNextTimedRequest())
            {
            }
        }

        private void ProcessAllOneShotRequests()
        {
            while (this.mDispatcher.ProcessNextRequest())
            {
            }
        }

        /// <summary>
        /// This is one wait-and-drain pass. The empty event is reset before a batch and set only
        /// when a 100 ms wait finds nothing ready. So "empty" means nothing was ready during that
        /// wait, not that no timed or periodic request is pending.
        /// </summary>
        private void DoOnce()
        {
            switch (this.mDispatcher.WaitAny(100))
            {
                case WaitAnyResult.OneShotRequest:
                    this.mEmptyEvent.Reset();
                    this.ProcessAllOneShotRequests();
                    break;
                case WaitAnyResult.PeriodicRequest:
                    this.mEmptyEvent.Reset();
                    this.ProcessAllPeriodicRequests();
                    break;
                case WaitAnyResult.TimedRequest:
                    this.mEmptyEvent.Reset();
                    this.ProcessAllTimedRequests();
                    break;
                case WaitAnyResult.None:
                    this.mEmptyEvent.Set();
                    break;
            }
        }

        /// <summary>
        /// Start the dispatching.
        /// </summary>
        public void Start()
        {
            // Creates and the dispatcher thread
            this.mThread = new Thread(ParameterizedThreadStart);
            // Priority and name are applied before the thread starts.
            this.mThread.Priority = this.mThreadPriority;
            this.mThread.Name = this.mThreadName;

            // Start the dispatcher thread
            this.mThread.Start(this);
        }

        /// <summary>
        /// Waits for no more requests to be dispatched.
        /// <remarks>WaitForCompletion never timeout, it blocks until no more requests are dispatched.</remarks>
        /// </summary>
        public void WaitForCompletion()
        {
            // Only the dispatcher thread resets the event, so a call made right after Invoke can
            // return before that request was picked up.
            this.mEmptyEvent.WaitOne();
        }

        /// <summary>
        /// Waits for no more requests to be dispatched.
        /// </summary>
        /// <param name="millisecondsTimeout">The time-out interval, in milliseconds</param>
        /// <returns>No more requests</returns>
        /// <seealso cref="WaitHandle.WaitOne(int,bool)"/>
        public bool WaitForCompletion(int millisecondsTimeout)
        {
            return this.mEmptyEvent.WaitOne(millisecondsTimeout);
        }

        /// <summary>
        /// This may be called from any thread and before Start; the request waits in its queue
        /// until the dispatcher thread takes it.
        /// </summary>
        public IInvokeResult Invoke(DispatcherRequest request, params object[] args)
        {
            return this.mDispatcher.Invoke(request, args);
        }

        public IInvokeAtResult InvokeAt(DateTime time, DispatcherRequest request, params object[] args)
        {
            return this.mDispatcher.InvokeAt(time, request, args);
        }

        public IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, bool startImmediately, DispatcherRequest request, params object[] args)
        {
            return this.mDispatcher.InvokePeriodically(period, startImmediately, request, args);
        }

        public IInvokePeriodicallyResult InvokePeriodically(TimeSpan period, TimeSpan safeDelay, bool startImmediately, DispatcherRequest request, params object[] args)
        {
            return this.mDispatcher.InvokePeriodically(period, safeDelay, startImmediately, request, args);
        }

        /// <summary>
        /// Launches when an exception occurs in the dispatcher during the execution of a delegate.
        /// </summary>
        public event EventHandler<OnExceptionEventArgs> OnException
        {
            // Handlers run on the dispatcher thread, after the failing request's own result has
            // received the exception.
            add
            {
                this.mDispatcher.OnException += value;
            }

            remove
            {
                this.mDispatcher.OnException -= value;
            }
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        /// <param name="cleanManaged">True to release finalizable and resources</param>
        protected virtual void Dispose(bool cleanManaged)
        {
            if (cleanManaged)
            {
                this.mTerminated = true;
                if (this.mThread != null)
                {
                    // The thread still uses the event and the queues, so it is joined before they
                    // are closed. Called from a request on the dispatcher thread, this blocks
                    // forever.
                    this.mThread.Join();
                }

                this.mEmptyEvent.Close();
                this.mDispatcher.Dispose();
            }
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IInternalDispatcher mDispatcher;

        private Thread mThread;

        private string mThreadName;

        private ThreadPriority mThreadPriority;

        private ManualResetEvent mEmptyEvent;

        private volatile bool mTerminated;
    }
}
