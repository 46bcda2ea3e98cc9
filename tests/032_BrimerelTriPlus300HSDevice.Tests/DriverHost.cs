/*
 * Runs a TriPlus300HS driver for one test: the constructor assigns the configuration, calls Init
 * with a Ddk that writes to a synchronized in-memory writer, and connects unless asked not to.
 * Dispose disconnects and exits, so a using block brackets each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Kit;

namespace Brimerel.TriPlus300HS.Device.Tests
{
    /// <summary>Starts the driver as stubs/Host does (configuration, Init, Connect) and ends it (Disconnect, Exit).</summary>
    internal sealed class DriverHost : IDisposable
    {
        /// <summary>
        /// Default configuration for the constructor: demo mode on, pressure unit Bar.
        /// </summary>
        public const string Demo = "<TriPlus300HSConfiguration><IsDemoModeActive>True</IsDemoModeActive><PressureUnit>Bar</PressureUnit></TriPlus300HSConfiguration>";
        public readonly TriPlus300HSDriver Driver = new TriPlus300HSDriver();
        public readonly Ddk Ddk = new Ddk(TextWriter.Synchronized(new StringWriter()));

        public DriverHost(string configuration = Demo, bool connect = true)
        {
            Driver.Configuration = configuration;
            Driver.Init(Ddk);
            if (connect)
                Driver.Connect();
        }

        /// <summary>
        /// Callers pass paths without the device prefix, which is added here before the kit lookup.
        /// </summary>
        public string Get(string path) { return Ddk.GetValue("TriPlus300HS." + path); }

        public bool Audited(string text) { return Ddk.AuditTrail.Any(line => line.Contains(text)); }

        /// <summary>Waits until the condition holds (the driver works on its own threads); false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before the clock, so one that already holds returns true at
            // once, even with a zero timeout; otherwise it is polled every 50 ms.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Driver.Disconnect();
            Driver.Exit();
        }
    }
}
