using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
// ReSharper disable UnusedMember.Global

namespace BrimerelFisher.CommonCore.PerformanceTimer
{
    /// <summary>
    /// Per-slot state: the accumulated ticks, the last start reading, the label and the number of
    /// stops.
    /// </summary>
    internal class TimerData
    {
        public TimerData(string text)
        {
            _text = text;
        }

        public long _elapsedTicks;
        public long _startClock;
        public string _text = string.Empty;
        public int _visitCount;
    }

    public class HighResTimer
    {
        [DllImport("Kernel32.dll")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        // constructor -
        //     availableClocks - number of clocks to use
        public HighResTimer(int availableClocks)
        {
            // Only zero is rejected here.
            if (availableClocks == 0)
                throw new ArgumentException("Clocks must be greater than zero", "availableClocks");

            _numTimerSlots = availableClocks;

            // Counter ticks per second. It is read once and every tick-to-ms conversion divides by
            // it.
            QueryPerformanceFrequency(out _frequency);

            Trace.WriteLine("Timer Frequency is " + _frequency);

            _timerSlot = new TimerData[_numTimerSlots];
            for (var i = 0; i < _numTimerSlots; ++i)
                _timerSlot[i] = null;
        }

        // InitializeClock - setup a timer ID provide text description field
        public void InitializeClock(int id, string description)
        {
            if (id >= _numTimerSlots)
                throw new ArgumentException("id > max timers", "id");

            _timerSlot[id] = new TimerData(description);
        }

        // StartClock - start high res timer countdown
        public void StartClock(int id)
        {
            // An id past the last slot is ignored here and in StopClock, while InitializeClock
            // throws for it.
            if (id >= _numTimerSlots)
                return;

            // Overwrites the previous start but not the elapsed total. The slot must be
            // initialized first.
            QueryPerformanceCounter(out _timerSlot[id]._startClock);
        }

        // ResetAllClocks - stop all timers and set clocks to zero
        public void ResetAllClocks()
        {
            for (var i = 0; i < _numTimerSlots; ++i)
            {
                if (_timerSlot[i] != null)
                    ResetClock(i);
            }
        }

        // ResetClock - stop this timer and set clock to zero
        public void ResetClock(int id)
        {
            if (_timerSlot[id] == null)
                throw new ArgumentException("Timer with this id not initialized", "id");

            // Clears the times and count but keeps the description.
            _timerSlot[id]._elapsedTicks = 0;
            _timerSlot[id]._startClock = 0;
            _timerSlot[id]._visitCount = 0;
        }

        // StopClock - stop a timer and accumulate the delta into the timer object
        //     call DumpClock to print results in ms
        public void StopClock(int id)
        {
            if (id >= _numTimerSlots)
                return;

            QueryPerformanceCounter(out var stopClock);
            // Adds only the time since the latest StartClock, so start/stop pairs sum into one
            // total. A StopClock with no StartClock since the reset measures from zero.
            _timerSlot[id]._elapsedTicks += stopClock - _timerSlot[id]._startClock;
            _timerSlot[id]._visitCount++;
        }

        // DumpClock - view the tick count accumulated for the timer in ms
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Double.ToString")]
        public void DumpClock(int id)
        {
            // tick counter is ms resolution
            var totalTime = _timerSlot[id]._elapsedTicks * 1000.0 / _frequency;
            // With no StopClock since the last reset, the visit count is zero and this double
            // division gives NaN.
            var averageTime = totalTime / _timerSlot[id]._visitCount;

            Trace.WriteLine("==================================================");
            Trace.WriteLine("Timer ID: " + id + "  " + _timerSlot[id]._text);
            Trace.WriteLine("Time total: " + totalTime + " msec");
            Trace.WriteLine("Count: " + _timerSlot[id]._visitCount + "  Average time: " + averageTime);
        }

        // DumpAllClocks - view the tick count accumulated for all timers in ms
        public void DumpAllClocks()
        {
            Trace.WriteLine(string.Format("Header: {0}", _header));
            Trace.WriteLine(string.Format("Comment: {0}", _commentString));
            for (var i = 0; i < _numTimerSlots; ++i)
            {
                // Slots with empty text are left out of the trace dump.
                if ((_timerSlot[i] != null) && !String.IsNullOrEmpty(_timerSlot[i]._text))
                {
                    DumpClock(i);
                }
            }
        }

        // SetHeaderText - override header text printed
        public void SetHeaderText(string text)
        {
            _header = text;
        }

        // SetTimerComment - override timer text comment
        public void SetTimerComment(string comment)
        {
            _commentString = comment;
        }

        // SetClockText - change the clock text used in table view
        public void SetClockText(int id, string clockName)
        {
            if (_timerSlot[id] == null)
                return;

            _timerSlot[id]._text = clockName;
        }

        public double GetClockTimeMsec(int id)
        {
            if (_timerSlot[id] == null)
                throw new ArgumentException("Timer with this id is not initialized", "id");

            // Ticks to ms. At 10,000,000 ticks per second, 25,000,000 ticks gives 2500 ms. This is
            // the total, not divided by the visit count.
            return _timerSlot[id]._elapsedTicks * 1000.0 / _frequency;
        }

        // DumpXlsFile - view the tick count accumulated for the timer in Excel worksheet format
        // $note: this method opens a text file meant to be opened in excel assuming comma or tab delimited
        public void DumpXlsFile(string logFileName)
        {
            // overwrite the file on every call
            DumpXlsFile(logFileName, false);
        }

        public void AppendXlsFile(string logFileName)
        {
            DumpXlsFile(logFileName, true);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object[])")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.DateTime.ToString(System.String)")]
        private void DumpXlsFile(string logFileName, bool append)
        {
            var logToDisk = !String.IsNullOrEmpty(logFileName);
            StreamWriter sw = null;
            double sumTime = 0;

            var sb = new System.Text.StringBuilder();

            // we write a header only if we are creating a new file
            //   need this so we can decide to write a header or not
            var fileIsNew = !append;

            // sw is still null here, so this empty line always goes to the trace output and never
            // to the log file.
            Dump(sw, sb);   // empty line

            if (logToDisk)
            {
                sw = new StreamWriter(logFileName, append);
            }

            // A new file gets only the title and the column names; each append gets only one data
            // row. So a log is one DumpXlsFile call followed by one AppendXlsFile per run.
            if (fileIsNew)
            {
                sb.Length = 0;
                sb.AppendFormat("Log file for the HighPerformanceTimer");   //$note sb.Clear isn't on this CLI version
                Dump(sw, sb);

                sb.Length = 0;
                sb.AppendFormat("Time" + "\t");

                // Skips null slots in the same order as the data-row loop, so each column name
                // stays above its values.
                for (var i = 0; i < _numTimerSlots; ++i)
                {
                    if (_timerSlot[i] != null)
                        sb.AppendFormat(("{0}" + "\t"), _timerSlot[i]._text);
                }

                sb.AppendFormat(("Sum" + "\t"));
                // The header text sits in the column after Sum, where data rows put the comment
                // string.
                sb.AppendFormat("{0}", _header);
                Dump(sw, sb);
            }
            else  // append
            {
                sb.Length = 0;
                // Formatting uses the current culture, so '/' becomes the culture's date separator
                // and F2 values use its decimal mark.
                const string format = "MM/dd/yyyy HH:mm:ss";
                var d = DateTime.Now;
                sb.AppendFormat(("{0}" + "\t"), d.ToString(format));

                for (var i = 0; i < _numTimerSlots; ++i)
                {
                    // print a row of data for this file
                    if (_timerSlot[i] != null)
                    {
                        // tick counter is ms resolution
                        var wallTime = _timerSlot[i]._elapsedTicks * 1000.0 / _frequency;
                        sb.AppendFormat(("{0:F2}" + "\t"), wallTime);

                        sumTime += wallTime;
                    }
                }

                sb.AppendFormat(("{0:F2}" + "\t"), sumTime);
                sb.AppendFormat("{0}", _commentString);
                Dump(sw, sb);
            }

            // Closing flushes the row to disk.
            if (sw != null)
                sw.Close();
        }

        /// <summary>
        /// Writes to the file when one is open, otherwise to the trace output.
        /// </summary>
        private static void Dump(StreamWriter sw, System.Text.StringBuilder sb)
        {
            if (sw != null)
                sw.WriteLine(sb.ToString());
            else
                Trace.WriteLine(sb.ToString());
        }

        // clock creators need to know this so they can allocate space
        public int ActiveClocks()
        {
            // Counts initialized slots, whether or not they were ever started.
            var nActiveClocks = 0;

            for (var i = 0; i < _numTimerSlots; ++i)
            {
                if (_timerSlot[i] != null)
                    ++nActiveClocks;
            }

            return nActiveClocks;
        }

        // INITIALIZED PRIVATE VARIABLES
        private readonly long _frequency = 0;
        private readonly TimerData[] _timerSlot;
        private readonly int _numTimerSlots;
        private string _header = string.Empty;
        private string _commentString = string.Empty;
    }
}
