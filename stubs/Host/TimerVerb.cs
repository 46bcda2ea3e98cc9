// Start of 029 (BrimerelFisher.CommonCore.PerformanceTimer): runs a timing script on a HighResTimer.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrimerelFisher.CommonCore.PerformanceTimer;

namespace Host
{
    /// <summary>
    /// <c>timer SLOTS [SCRIPT]</c>: creates a HighResTimer with SLOTS clocks and runs the script's lines
    /// (else standard input) on it: <c>init ID TEXT</c>, <c>start ID</c>, <c>stop ID</c>, <c>sleep MS</c>,
    /// <c>time ID</c>, <c>reset ID|all</c>, <c>rename ID TEXT</c>, <c>count</c>, <c>header TEXT</c>,
    /// <c>comment TEXT</c>, <c>dump ID|all</c>, <c>xls FILE</c>, <c>append FILE</c>. Trace output is printed.
    /// </summary>
    public static class TimerVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: timer SLOTS [SCRIPT]");
                return 2;
            }
            Trace.Listeners.Add(new ConsoleTraceListener());
            var timer = new HighResTimer(int.Parse(args[0]));
            TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#"))
                    continue;
                string arg = w.Length > 1 ? w[1] : "";
                string text = w.Length > 2 ? w[2] : "";
                switch (w[0])
                {
                    case "init": timer.InitializeClock(int.Parse(arg), text); break;
                    case "start": timer.StartClock(int.Parse(arg)); break;
                    case "stop": timer.StopClock(int.Parse(arg)); break;
                    case "sleep": Thread.Sleep(int.Parse(arg)); break;
                    case "time": Console.WriteLine("clock " + arg + ": " + timer.GetClockTimeMsec(int.Parse(arg)).ToString("F1") + " ms"); break;
                    case "reset": if (arg == "all") timer.ResetAllClocks(); else timer.ResetClock(int.Parse(arg)); break;
                    case "rename": timer.SetClockText(int.Parse(arg), text); break;
                    case "count": Console.WriteLine("active clocks: " + timer.ActiveClocks()); break;
                    case "header": timer.SetHeaderText(line.Trim().Substring(6).Trim()); break;
                    case "comment": timer.SetTimerComment(line.Trim().Substring(7).Trim()); break;
                    case "dump": if (arg == "all") timer.DumpAllClocks(); else timer.DumpClock(int.Parse(arg)); break;
                    case "xls": timer.DumpXlsFile(arg); break;
                    case "append":
                        timer.AppendXlsFile(arg);
                        Console.WriteLine("--- " + arg);
                        Console.Write(File.ReadAllText(arg));
                        break;
                    default: Console.Error.WriteLine("unknown command: " + line); return 2;
                }
            }
            return 0;
        }
    }
}
