// The start's short example of the library Brimerel.Drivers.Libraries (part 028): one job a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.Dispatcher;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.Drivers.Libraries.Units;

namespace Host
{
    /// <summary>
    /// <c>drvlib JOB ARGS</c>, or <c>drvlib FILE</c> with one <c>JOB ARGS</c> a line (# starts a comment):
    /// <c>convert VALUE FROM TO [PRECISION [MIN MAX]]</c> (pressure; bounds in FROM),
    /// <c>units</c> (each unit's text read back), <c>request ID [key=value ...]</c> (XML round trip),
    /// <c>config name=value ...</c> (driver configuration XML), <c>states NAME ...</c>,
    /// <c>lock N</c> (two threads add 1 N times each), <c>dispatch PERIOD_MS RUN_MS</c>.
    /// </summary>
    public static class DrvlibVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length == 1 && File.Exists(args[0]))
            {
                int rc = 0;
                foreach (string line in File.ReadAllLines(args[0]))
                {
                    string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0 || words[0].StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + string.Join(" ", words));
                    rc = Math.Max(rc, RunJob(words));
                }
                return rc;
            }
            return RunJob(args);
        }

        private static int RunJob(string[] w)
        {
            try
            {
                switch (w.Length == 0 ? "" : w[0])
                {
                    case "convert": Convert(w); return 0;
                    case "units": Units(); return 0;
                    case "request": Request(w); return 0;
                    case "config": Config(w); return 0;
                    case "states": States(w); return 0;
                    case "lock": Lock(int.Parse(w[1], CultureInfo.InvariantCulture)); return 0;
                    case "dispatch": Dispatch(int.Parse(w[1], CultureInfo.InvariantCulture), int.Parse(w[2], CultureInfo.InvariantCulture)); return 0;
                }
                Console.Error.WriteLine("drvlib jobs: convert, units, request, config, states, lock, dispatch (or a file of them)");
                return 2;
            }
            catch (DriverException ex)
            {
                // The library's own errors (bad number or unit text, unsupported unit) are the answer.
                Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
                return 0;
            }
        }

        private static void Convert(string[] w)
        {
            double value = Formatting.StringToValue<double>(w[1]);
            Unit from = Tools.StringToUnit(w[2]);
            Unit to = Tools.StringToUnit(w[3]);
            int precision = w.Length > 4 ? int.Parse(w[4], CultureInfo.InvariantCulture) : 2;
            if (w.Length > 6)
            {
                var bounds = new Bounds<double>(Formatting.StringToValue<double>(w[5]), Formatting.StringToValue<double>(w[6]));
                double clipped = Tools.ConvertPressure(value, precision, bounds, from, to);
                StringBounds b = Tools.ConvertPressureBounds(bounds, from, to, precision).ToStringBounds(precision);
                Console.WriteLine("{0} {1} = {2} {3} (bounds {4} .. {5} {3})", w[1], w[2], Formatting.ValueToString(clipped, precision), w[3], b.Min, b.Max);
            }
            else
            {
                double result = PressureConversion.ConvertTo(value, from, to);
                Console.WriteLine("{0} {1} = {2} {3}", w[1], w[2], Formatting.ValueToString(result, precision), w[3]);
            }
        }

        private static void Units()
        {
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
            {
                string text = Tools.UnitToString(unit);
                Console.WriteLine("{0,-30} '{1}' -> {2}", unit, text, Tools.StringToUnit(text));
            }
        }

        private static void Request(string[] w)
        {
            var request = new SendReceiveRequest(w[1]);
            for (int i = 2; i < w.Length; i++)
            {
                string[] kv = w[i].Split(new[] { '=' }, 2);
                request.Arguments.Add(kv[0], kv.Length > 1 ? kv[1] : "");
            }
            string xml = SendReceiveRequestSerializationHelper.Serialize(request);
            Console.WriteLine(xml);
            SendReceiveRequest back = SendReceiveRequestSerializationHelper.Deserialize(xml);
            Console.WriteLine("read back: identifier '{0}'", back.Identifier);
            foreach (KeyValuePair<string, string> kv in back.Arguments)
                Console.WriteLine("  {0} = '{1}'", kv.Key, kv.Value);
        }

        private static void Config(string[] w)
        {
            var config = new XmlConfigurationHelper();
            var values = new List<KeyValuePair<string, string>>();
            for (int i = 1; i < w.Length; i++)
            {
                string[] kv = w[i].Split(new[] { '=' }, 2);
                values.Add(new KeyValuePair<string, string>(kv[0], kv.Length > 1 ? kv[1] : ""));
                int n; double d; bool b;
                if (int.TryParse(kv[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) config.SetParameterValue(kv[0], n);
                else if (double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d)) config.SetParameterValue(kv[0], d);
                else if (bool.TryParse(kv[1], out b)) config.SetParameterValue(kv[0], b);
                else config.SetParameterValue(kv[0], kv[1]);
            }
            Console.WriteLine(config.Xml);
            // Read back typed, with a default that shows when the value could not be read as that type.
            foreach (KeyValuePair<string, string> kv in values)
            {
                int n; double d; bool b;
                object got = int.TryParse(kv.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? config.GetParameterValue(kv.Key, -1)
                    : double.TryParse(kv.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? config.GetParameterValue(kv.Key, double.NaN)
                    : bool.TryParse(kv.Value, out b) ? (object)config.GetParameterValue(kv.Key, !b)
                    : config.GetParameterValue(kv.Key, "(none)");
                Console.WriteLine("  {0} = {1} ({2})", kv.Key, got, got.GetType().Name);
            }
        }

        private sealed class NamedState : IState
        {
            public string Name;
            public void EnterState() { Console.WriteLine("  enter " + Name); }
            public void LeaveState() { Console.WriteLine("  leave " + Name); }
            public override string ToString() { return Name; }
        }

        private static void States(string[] w)
        {
            using (var machine = new StateMachine<NamedState>())
            {
                machine.StateChanged += (s, e) => Console.WriteLine("  changed {0} -> {1}", e.PreviousState == null ? "(none)" : e.PreviousState.Name, e.NewState.Name);
                machine.Initialize(new NamedState { Name = w[1] });
                for (int i = 2; i < w.Length; i++)
                    machine.ChangeState(new NamedState { Name = w[i] });
                Console.WriteLine("  current " + machine.CurrentState.Name + "; disposing");
            }
        }

        private sealed class Counter { public int Count; }

        private static void Lock(int n)
        {
            var provider = new ParametersProvider<Counter>();
            ThreadStart add = () =>
            {
                for (int i = 0; i < n; i++)
                {
                    using (ParametersProvider<Counter>.Accessor access = provider.Lock)
                    {
                        int seen = access.Parameters.Count;
                        Thread.Yield();
                        access.Parameters.Count = seen + 1;
                    }
                }
            };
            var one = new Thread(add);
            var two = new Thread(add);
            one.Start(); two.Start(); one.Join(); two.Join();
            using (ParametersProvider<Counter>.Accessor access = provider.Lock)
                Console.WriteLine("  two threads x {0} locked increments: count = {1}", n, access.Parameters.Count);
        }

        private static void Dispatch(int periodMs, int runMs)
        {
            using (var dispatcher = new ActiveDispatcher("drvlib dispatcher", ThreadPriority.Normal))
            {
                dispatcher.OnException += (s, e) => Console.WriteLine("  OnException on '{0}': {1}", Thread.CurrentThread.Name, e.CaughtException.Message);
                dispatcher.Start();

                IInvokeResult invoke = dispatcher.Invoke(a => "ran on '" + Thread.CurrentThread.Name + "' with " + a[0], 42);
                invoke.WaitForCompletion(5000);
                Console.WriteLine("  Invoke: " + invoke.Result);

                DateTime at = DateTime.Now.AddMilliseconds(periodMs);
                IInvokeAtResult timed = dispatcher.InvokeAt(at, a => DateTime.Now >= at ? "on time or later" : "too early");
                timed.WaitForCompletion(5000 + periodMs);
                Console.WriteLine("  InvokeAt +{0} ms: {1}", periodMs, timed.Result);

                int count = 0;
                IInvokePeriodicallyResult periodic = dispatcher.InvokePeriodically(TimeSpan.FromMilliseconds(periodMs), true, a => Interlocked.Increment(ref count));
                Thread.Sleep(runMs);
                periodic.Cancel();
                int atCancel = Volatile.Read(ref count);
                Thread.Sleep(3 * periodMs);
                Console.WriteLine("  InvokePeriodically every {0} ms for {1} ms: {2} runs; {3} after Cancel", periodMs, runMs, atCancel, Volatile.Read(ref count) - atCancel);

                IInvokeResult failing = dispatcher.Invoke(a => { throw new InvalidOperationException("request failed"); });
                failing.WaitForCompletion(5000);
                dispatcher.WaitForCompletion(5000);
                try
                {
                    failing.ThrowExceptionIfAny();
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine("  ThrowExceptionIfAny: " + ex.Message);
                }
            }
        }
    }
}
