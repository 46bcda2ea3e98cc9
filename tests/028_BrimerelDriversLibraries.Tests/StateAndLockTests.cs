/*
 * Tests StateMachine and ParametersProvider. A LoggedState writes its enter and leave calls into
 * the same list that the machine's StateChanged handler fills, so one list records the full order
 * of a transition. A Counter held by ParametersProvider shows that an Accessor taken from Lock
 * keeps a second thread out until it is disposed.
 */
using System.Collections.Generic;
using System.Threading;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.StateMachine;
using Xunit;

namespace DriversLibraries.Tests
{
    public class StateAndLockTests
    {
        private sealed class LoggedState : IState
        {
            private readonly string mName;
            private readonly List<string> mLog;
            public LoggedState(string name, List<string> log) { mName = name; mLog = log; }
            public void EnterState() { mLog.Add("enter " + mName); }
            public void LeaveState() { mLog.Add("leave " + mName); }
            public override string ToString() { return mName; }
        }

        [Fact]
        public void StatesAreLeftAndEnteredInOrderAroundTheEvent()
        {
            var log = new List<string>();
            var machine = new StateMachine<LoggedState>();
            machine.StateChanged += (s, e) => log.Add((e.PreviousState == null ? "none" : e.PreviousState.ToString()) + "->" + e.NewState);
            var idle = new LoggedState("idle", log);
            var ready = new LoggedState("ready", log);

            machine.Initialize(idle);
            machine.ChangeState(ready);
            machine.Dispose();

            // The expected order shows the event firing after the old state's LeaveState and
            // before the new state's EnterState. Dispose leaves the current state, and the machine
            // still reports ready afterwards.
            Assert.Equal(new[] { "none->idle", "enter idle", "leave idle", "idle->ready", "enter ready", "leave ready" }, log);
            Assert.Same(ready, machine.CurrentState);
        }

        private sealed class Counter { public int Count; }

        [Fact]
        public void AnAccessorKeepsOtherThreadsOutUntilDisposed()
        {
            var provider = new ParametersProvider<Counter>();
            var entered = new ManualResetEvent(false);
            var other = new Thread(() =>
            {
                using (ParametersProvider<Counter>.Accessor access = provider.Lock)
                {
                    access.Parameters.Count++;
                    entered.Set();
                }
            });

            using (ParametersProvider<Counter>.Accessor access = provider.Lock)
            {
                // The other thread starts only while this thread holds the accessor, so its own
                // Lock must wait.
                other.Start();
                // Entered staying unset for 200 ms shows that the other thread is blocked inside
                // Lock.
                Assert.False(entered.WaitOne(200));
                access.Parameters.Count = 10;
            }

            Assert.True(entered.WaitOne(5000));
            other.Join();
            // The other thread's increment runs after this thread set 10, giving 11; if it had run
            // first, or if a write had been lost, the count would differ.
            using (ParametersProvider<Counter>.Accessor access = provider.Lock)
                Assert.Equal(11, access.Parameters.Count);
        }
    }
}
