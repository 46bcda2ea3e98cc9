/*
 * Tests HighResTimer, a fixed set of numbered clock slots, each summing the time between
 * StartClock and StopClock and carrying a text. TimedTwice builds a three-slot timer with slots 0
 * and 1 named, times slot 0 twice and hands back the first reading. TraceOf captures what a call
 * writes to System.Diagnostics.Trace through a temporary listener. The tests check how time
 * accumulates, resets, the trace dump, the tab-separated log file and the handling of bad slot
 * numbers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrimerelFisher.CommonCore.PerformanceTimer;
using Xunit;

namespace PerformanceTimer.Tests
{
    public class HighResTimerTests
    {
        private static HighResTimer TimedTwice(out double firstMs)
        {
            // Three slots are made, but only 0 and 1 get texts here; slot 2 is left without one.
            var timer = new HighResTimer(3);
            timer.InitializeClock(0, "parse");
            timer.InitializeClock(1, "write");
            timer.StartClock(0);
            Thread.Sleep(50);
            timer.StopClock(0);
            // The first reading is taken between the two runs, so callers can check that the
            // second run adds to it instead of replacing it.
            firstMs = timer.GetClockTimeMsec(0);
            timer.StartClock(0);
            Thread.Sleep(20);
            timer.StopClock(0);
            return timer;
        }

        private static string TraceOf(Action action)
        {
            var text = new StringWriter();
            var listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            // The listener is flushed before it is removed so that buffered text reaches the
            // StringWriter. The finally block removes it even if the action throws, so it does not
            // keep collecting trace output from other tests.
            try { action(); listener.Flush(); }
            finally { Trace.Listeners.Remove(listener); }
            return text.ToString();
        }

        [Fact]
        public void StartStopPairsAddUpInTheirSlot()
        {
            var timer = TimedTwice(out double first);
            // The range is wide because Sleep(50) can overrun on a busy machine; the lower bound
            // of 45 leaves room for timer granularity.
            Assert.InRange(first, 45, 500);
            // Slot 0 now holds the 50 ms run plus the 20 ms run, so it must exceed the first
            // reading by at least about 15 ms.
            Assert.InRange(timer.GetClockTimeMsec(0), first + 15, first + 500);
            Assert.Equal(0, timer.GetClockTimeMsec(1));
        }

        [Fact]
        public void ResetClearsTimesButKeepsTheText()
        {
            var timer = TimedTwice(out _);
            timer.StartClock(1);
            timer.StopClock(1);
            // Slot 1 was started and stopped with nothing in between, yet its time is nonzero; it
            // is checked after slot 0's reset to show that ResetClock touches only its own slot.
            timer.ResetClock(0);
            Assert.Equal(0, timer.GetClockTimeMsec(0));
            Assert.NotEqual(0, timer.GetClockTimeMsec(1));
            timer.ResetAllClocks();
            Assert.Equal(0, timer.GetClockTimeMsec(1));
            // Resetting clears times only, so the dump still lists slot 0 with its text.
            Assert.Contains("Timer ID: 0  parse", TraceOf(timer.DumpAllClocks));
        }

        [Fact]
        public void DumpAllClocksFillsHeaderAndCommentAndSkipsSlotsWithoutText()
        {
            var timer = TimedTwice(out _);
            // A slot whose text is empty is left out of the dump, as the last assertion checks.
            timer.InitializeClock(2, "");
            timer.SetHeaderText("Run 7");
            timer.SetTimerComment("cold start");
            string trace = TraceOf(timer.DumpAllClocks);
            Assert.Contains("Header: Run 7", trace);
            Assert.Contains("Comment: cold start", trace);
            Assert.Contains("Timer ID: 0  parse", trace);
            // The count of 2 reflects the two start-stop pairs on slot 0.
            Assert.Contains("Count: 2", trace);
            Assert.Contains("Timer ID: 1  write", trace);
            Assert.DoesNotContain("Timer ID: 2", trace);
        }

        [Fact]
        public void LogFileHasTitleAndColumnsThenOneRowPerAppend()
        {
            var timer = TimedTwice(out _);
            timer.SetHeaderText("Run 7");
            timer.SetTimerComment("cold start");
            string path = Path.GetTempFileName();
            try
            {
                // DumpXlsFile starts the file with the title and column lines, and the single
                // AppendXlsFile call adds one data row, giving three lines.
                timer.DumpXlsFile(path);
                timer.AppendXlsFile(path);
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(3, lines.Length);
                Assert.Equal("Log file for the HighPerformanceTimer", lines[0]);
                Assert.Equal("Time\tparse\twrite\tSum\tRun 7", lines[1]);
                // The row follows the column line: a time, one column per named slot, their sum
                // and the comment. Slot 1 is zero, so Sum equals slot 0's F2 value.
                string[] row = lines[2].Split('\t');
                Assert.Equal(5, row.Length);
                Assert.Equal(timer.GetClockTimeMsec(0).ToString("F2"), row[1]);
                Assert.Equal(0.0.ToString("F2"), row[2]);
                Assert.Equal(row[1], row[3]);
                Assert.Equal("cold start", row[4]);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void RenamedSlotIsDumpedUnderItsNewTextAndOnlyInitialisedSlotsCount()
        {
            var timer = new HighResTimer(4);
            Assert.Equal(0, timer.ActiveClocks());
            timer.InitializeClock(0, "a");
            timer.InitializeClock(3, "b");
            // SetClockText renames slot 3, which was initialised, but has no effect on slot 1,
            // which was not, so only slots 0 and 3 are counted.
            timer.SetClockText(3, "renamed");
            timer.SetClockText(1, "ignored");
            Assert.Equal(2, timer.ActiveClocks());
            string trace = TraceOf(timer.DumpAllClocks);
            Assert.Contains("Timer ID: 3  renamed", trace);
            Assert.DoesNotContain("ignored", trace);
        }

        [Fact]
        public void BadSlotsAreRejectedOrIgnoredAsEachCallDefines()
        {
            // A timer without slots is refused. On a two-slot timer, slot 2 is out of range for
            // InitializeClock, and the uninitialised slot 1 is rejected by GetClockTimeMsec and
            // ResetClock.
            Assert.Throws<ArgumentException>(() => new HighResTimer(0));
            var timer = new HighResTimer(2);
            Assert.Throws<ArgumentException>(() => timer.InitializeClock(2, "x"));
            Assert.Throws<ArgumentException>(() => timer.GetClockTimeMsec(1));
            Assert.Throws<ArgumentException>(() => timer.ResetClock(1));
            // StartClock and StopClock on the out-of-range slot 2 return without throwing.
            timer.StartClock(2);
            timer.StopClock(2);
        }
    }
}
