/*
 * Tests an ActiveDispatcher that runs requests on its own named thread. Each test class instance
 * starts one dispatcher in the constructor and disposes it afterwards, so every test gets a fresh
 * running dispatcher. The tests cover a plain call with an argument, a throwing call seen both
 * through its result and through OnException, a periodic call stopped by Cancel, and two timed
 * calls, one of them canceled before its time.
 */
using System;
using System.Threading;
using Brimerel.Drivers.Libraries.Dispatcher;
using Xunit;

namespace DriversLibraries.Tests
{
    public class DispatcherTests : IDisposable
    {
        private readonly ActiveDispatcher mDispatcher = new ActiveDispatcher("test dispatcher", ThreadPriority.Normal);

        public DispatcherTests()
        {
            mDispatcher.Start();
        }

        public void Dispose()
        {
            mDispatcher.Dispose();
        }

        [Fact]
        public void InvokeRunsTheRequestOnTheDispatcherThread()
        {
            // The lambda reads the current thread's name, so the expected "test dispatcher:42"
            // shows that the call ran on the thread named in the field initializer and that 42
            // arrived as a[0].
            IInvokeResult result = mDispatcher.Invoke(a => Thread.CurrentThread.Name + ":" + a[0], 42);

            Assert.True(result.WaitForCompletion(5000));
            Assert.Equal("test dispatcher:42", result.Result);
        }

        [Fact]
        public void AThrowingRequestReachesItsResultAndOnException()
        {
            Exception seen = null;
            mDispatcher.OnException += (s, e) => seen = e.CaughtException;

            IInvokeResult result = mDispatcher.Invoke(a => { throw new InvalidOperationException("boom"); });

            Assert.True(result.WaitForCompletion(5000));
            // The dispatcher's own wait comes before seen is read, because the OnException handler
            // writes seen on the dispatcher thread.
            mDispatcher.WaitForCompletion(5000);
            Assert.Equal("boom", Assert.Throws<InvalidOperationException>(() => result.ThrowExceptionIfAny()).Message);
            Assert.Same(result.Exception, seen);
        }

        [Fact]
        public void APeriodicRequestRepeatsUntilCanceled()
        {
            int count = 0;
            IInvokePeriodicallyResult periodic = mDispatcher.InvokePeriodically(TimeSpan.FromMilliseconds(50), true, a => Interlocked.Increment(ref count));
            // At a 50 ms period, 400 ms allows several runs. The 100 ms pause after Cancel lets a
            // run already under way finish before the count is sampled, and the following 300 ms
            // would show any later run.
            Thread.Sleep(400);
            periodic.Cancel();
            Thread.Sleep(100);
            int atCancel = Volatile.Read(ref count);
            Thread.Sleep(300);

            Assert.True(atCancel >= 2);
            Assert.Equal(atCancel, Volatile.Read(ref count));
        }

        [Fact]
        public void ATimedRequestWaitsForItsTimeAndACanceledOneNeverRuns()
        {
            // Both requests are due at the same moment, 200 ms ahead. The first returns
            // DateTime.Now when it runs, so its Result cannot be earlier than at.
            DateTime at = DateTime.Now.AddMilliseconds(200);
            IInvokeAtResult timed = mDispatcher.InvokeAt(at, a => DateTime.Now);
            bool ran = false;
            IInvokeAtResult canceled = mDispatcher.InvokeAt(at, a => ran = true);
            canceled.Cancel();

            Assert.True(timed.WaitForCompletion(5000));
            Assert.True((DateTime)timed.Result >= at);
            // Another 200 ms past the timed run gives the canceled request, due at the same
            // moment, time to have run if Cancel had not held it back.
            Thread.Sleep(200);
            Assert.False(ran);
            Assert.False(canceled.HasCompleted());
        }
    }
}
