using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Kit;

namespace Brimerel.Vanquish.Pump.Tests
{
    /// <summary>Starts a pump driver as stubs/Host does (configuration, InitPorts, Init, Connect) and ends it (Disconnect, Exit).</summary>
    internal sealed class DriverHost : IDisposable
    {
        public readonly VanquishPump Driver;
        public readonly Ddk Ddk = new Ddk(TextWriter.Synchronized(new StringWriter()));

        /// <param name="edit">changes to the driver's default configuration, as (old, new) pairs.</param>
        public DriverHost(VanquishPump driver, bool connect = true, params string[] edit) : this(driver, null, connect, edit)
        {
        }

        /// <param name="beforeInit">what the host holds before the driver starts (other devices, their values).</param>
        public DriverHost(VanquishPump driver, Action<Ddk> beforeInit, bool connect = true, params string[] edit)
        {
            Driver = driver;
            string configuration = Driver.Configuration;
            for (int i = 0; i + 1 < edit.Length; i += 2)
                configuration = configuration.Replace(edit[i], edit[i + 1]);
            Driver.Configuration = configuration;
            if (beforeInit != null)
                beforeInit(Ddk);
            Driver.InitPorts(Ddk);
            Driver.Init(Ddk);
            if (connect)
                Driver.Connect();
        }

        public DriverHost() : this(new VanquishQuaternaryPump())
        {
        }

        public string Get(string path) { return Ddk.GetValue(path); }

        public bool Audited(string text) { return Ddk.AuditTrail.Any(line => line.Contains(text)); }

        /// <summary>Waits until the condition holds (the driver and its virtual device work on their own threads).</summary>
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
