using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Kit;
using Mivotor.ELS2100Driver;

namespace Mivotor.ELS2100Driver.Tests
{
    /// <summary>Starts the driver as stubs/Host does (configuration, Init, Connect) and ends it (Disconnect, Exit).</summary>
    internal sealed class DriverHost : IDisposable
    {
        public readonly ELS2100Driver Driver = new ELS2100Driver();
        public readonly Ddk Ddk = new Ddk(TextWriter.Synchronized(new StringWriter()));

        /// <param name="edit">changes to the driver's default configuration, e.g. ("\"Demo Mode\">0", "\"Demo Mode\">1").</param>
        public DriverHost(bool connect = true, params string[] edit)
        {
            string configuration = Driver.Configuration.Replace("\"Demo Mode\">0", "\"Demo Mode\">1");
            for (int i = 0; i + 1 < edit.Length; i += 2)
                configuration = configuration.Replace(edit[i], edit[i + 1]);
            Driver.Configuration = configuration;
            Driver.Init(Ddk);
            if (connect)
                Driver.Connect();
        }

        public string Get(string path) { return Ddk.GetValue(path); }

        public bool Audited(string text) { return Ddk.AuditTrail.Any(line => line.Contains(text)); }

        /// <summary>Waits until the condition holds (the driver works on its own thread); false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(20);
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
