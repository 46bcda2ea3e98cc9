/*
 * Runs each job of the sampler driver end to end. Every test builds a Host, which turns on the
 * driver's log and lets the test edit the driver's configuration text and adjust the Ddk. The Host
 * then calls InitPorts, Init and Connect in that order, and Dispose later calls Disconnect and
 * Exit. Tests run commands, set values or drive a sequence through the Ddk. They judge the result
 * from the audit trail, from values read back, and from the captured log, where each command sent
 * to the device appears in angle brackets after COMM: S:. Because the driver answers on its own
 * threads, most checks poll with WaitFor instead of asserting at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Kit;
using Mivotor.Chromeleon.Symbols;
using Xunit;

namespace Brimerel.Vanquish.Autosampler.Tests
{
    /// <summary>One test per job of the sampler driver, in demo mode, through the entry class as the host starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Owns one driver and the Ddk it runs on for the length of a test. The constructor returns
        /// with the driver already connected, so a test can check connect results straight away.
        /// </summary>
        private sealed class Host : IDisposable
        {
            public readonly VanquishSampler Driver = new VanquishSampler();
            private readonly StringWriter m_Output = new StringWriter();
            private readonly TextWriter m_Writer;
            public readonly Ddk Ddk;

            public Host(Func<string, string> configure = null, Action<Ddk> beforeInit = null)
            {
                // The driver's log holds what it sends to the device.
                Environment.SetEnvironmentVariable("DRIVER_LOG", "1");
                // Writes from the driver's threads go through this synchronized wrapper, which
                // Output also locks when it reads. The Ddk is given the wrapper, never the raw
                // StringWriter.
                m_Writer = TextWriter.Synchronized(m_Output);
                Ddk = new Ddk(m_Writer);
                // The callback gets the configuration text and returns a changed copy, in these
                // tests by string Replace on a parameter element. If the search text is absent,
                // Replace leaves the configuration as it was and the test runs on the defaults.
                if (configure != null)
                    Driver.Configuration = configure(Driver.Configuration);
                // Runs on the Ddk before InitPorts and Init, so settings made there, such as the
                // instrument map or an extra port, are in place when the driver starts.
                if (beforeInit != null)
                    beforeInit(Ddk);
                Driver.InitPorts(Ddk);
                Driver.Init(Ddk);
                Driver.Connect();
            }

            /// <summary>
            /// Substring match against any audit line, so a short text can match a longer message.
            /// </summary>
            public bool Audited(string text) { return Ddk.AuditTrail.Any(line => line.Contains(text)); }
            /// <summary>What the host printed so far (read under the writer's lock: the driver's threads write meanwhile).</summary>
            public string Output { get { lock (m_Writer) return m_Output.ToString(); } }
            /// <summary>
            /// The command is wrapped in angle brackets, so it must match the whole sent command:
            /// Sent("Sampler.UdpEnd") would not match a line sending Sampler.UdpEnd=1.
            /// </summary>
            public bool Sent(string command) { return Output.Contains("COMM: S: <" + command + ">"); }

            public void Dispose()
            {
                Driver.Disconnect();
                Driver.Exit();
            }
        }

        /// <summary>
        /// Checks the condition every 50 ms until it returns true, and returns false once more than
        /// the given seconds have passed; with 10 seconds that is at most about 200 checks. A
        /// condition that is already true returns at once.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void ConnectReadsTheModulesStatus()
        {
            using (Host host = new Host())
            {
                // No wait is used: the audit line and the serial number are read as soon as the
                // constructor's Connect has returned.
                Assert.True(host.Audited("Connected to VH-A10-A at USB address '', serial number 1234567, firmware version 1.04."));
                Assert.Equal("1234567", host.Ddk.GetValue("Sampler.SerialNo"));
            }
        }

        [Fact]
        public void ADebugChannelIsCreatedOnEachInstrumentTheSamplerIsMappedTo()
        {
            // Adds a Channels element with one DEBUG channel just before the closing Driver tag,
            // and sets InstrumentMap to 3 before the driver initialises.
            using (Host host = new Host(config => config.Replace("</Driver>", "<Channels><Channel name=\"debug_1\" supportedtype=\"DEBUG\">"
                + "<Parameter name=\"Enabled\">true</Parameter><Parameter name=\"Name\">Dbg1</Parameter><Parameter name=\"Monitor\">Sampler.Status</Parameter></Channel></Channels></Driver>"),
                ddk => ddk.InstrumentMap = 3))
            {
                // With that map the host is expected to hold two devices named Dbg1.
                Assert.Equal(2, host.Ddk.Devices.Count(device => device.Name == "Dbg1"));
            }
        }

        [Fact]
        public void InjectIsReportedToTheHostWhenTheDeviceAnswers()
        {
            using (Host host = new Host())
            {
                // Position and volume are passed as name=value strings. The volume 0.5 goes to the
                // device as 500, the same factor of 1000 the later tests show (7.5 as 7500, 3 as
                // 3000).
                host.Ddk.RunCommand("Sampler_1.Inject", "Position=R:A2", "Volume=0.5");
                Assert.True(WaitFor(() => host.Output.Contains("inject response from Sampler_1"), 40));
                Assert.True(host.Sent("Sampler.Volume=500") && host.Sent("Sampler.Position=65794"));
                // Ready is polled for up to 5 more seconds after the response, and only its
                // leading character is compared.
                Assert.True(WaitFor(() => host.Ddk.GetValue("Sampler_1.Ready").StartsWith("1"), 5));
            }
        }

        [Fact]
        public void WashEnds()
        {
            using (Host host = new Host())
            {
                host.Ddk.RunCommand("Sampler_1.Wash");
                Assert.True(WaitFor(() => host.Audited("Wash ended"), 10));
            }
        }

        [Fact]
        public void ResetScansTheCarousel()
        {
            using (Host host = new Host())
            {
                host.Ddk.RunCommand("Sampler.Reset");
                Assert.True(WaitFor(() => host.Audited("Scanning the carousel: OK"), 10));
            }
        }

        [Fact]
        public void UserDefinedProgramIsSentAndExecutedAndServiceCodeRuns()
        {
            using (Host host = new Host())
            {
                // The UDP_ commands build a user-defined program. Duration 0.1 is sent as
                // UdpWait=100, the same factor of 1000 as the volume.
                host.Ddk.RunCommand("Sampler_1.UDP_Begin");
                host.Ddk.RunCommand("Sampler_1.UDP_Wait", "Duration=0.1");
                host.Ddk.RunCommand("Sampler_1.UDP_NeedleWash");
                host.Ddk.RunCommand("Sampler_1.UDP_End");
                host.Ddk.RunCommand("Sampler_1.UDP_Execute");
                // Only UdpExecute is waited for; once it has been seen, the program's steps are
                // checked without further waiting.
                Assert.True(WaitFor(() => host.Sent("Sampler.UdpExecute"), 10));
                Assert.True(host.Sent("Sampler.UdpBegin=0") && host.Sent("Sampler.UdpWait=100") && host.Sent("Sampler.UdpNeedleWash=,20000") && host.Sent("Sampler.UdpEnd"));
                // Runs on the separate Sampler_Service device, and its result is waited for in the
                // audit trail.
                host.Ddk.RunCommand("Sampler_Service.GetServiceCode");
                Assert.True(WaitFor(() => host.Audited("Service code result"), 10));
            }
        }

        [Fact]
        public void StrokeSyncedInjectionSwitchesTheValveAtThePumpsSyncPoint()
        {
            // Set by the beforeInit callback, so the test can fire the pump's sync point later.
            Port port = null;
            // Inserts a Pump Stroke Sync Port parameter naming PumpStroke ahead of the HPG Sync
            // one. It also creates a port of that name on a stub pump before the driver
            // initialises.
            using (Host host = new Host(config => config.Replace("<Parameter name=\"HPG Sync\">",
                "<Parameter name=\"Pump Stroke Sync Port\">PumpStroke</Parameter><Parameter name=\"HPG Sync\">"),
                ddk => port = (Port)ddk.CreatePumpStrokePort(new Pump(), "PumpStroke")))
            {
                Assert.StartsWith("1", host.Ddk.GetValue("Sampler_1.SyncWithPump"));
                host.Ddk.RunCommand("Sampler_1.Inject", "Position=R:A1", "Volume=5");
                Assert.True(WaitFor(() => host.Output.Contains("initiate waiting for synchronized valve switch"), 40));
                // FinalInjValveSwitch=0 is sent while the injection waits for the pump.
                Assert.True(host.Sent("Sampler.FinalInjValveSwitch=0"));
                // Half a second with no sync point must produce no injection response; the
                // injection is held until FireSyncPoint.
                Thread.Sleep(500);
                Assert.DoesNotContain("inject response from Sampler_1", host.Output);
                port.FireSyncPoint();
                Assert.True(WaitFor(() => host.Output.Contains("inject response from Sampler_1"), 10));
                Assert.True(host.Sent("Sampler.Valve=2"));
                // Switched off, the injection does not wait for the pump.
                host.Ddk.SetValue("Sampler_1.SyncWithPump", "0");
                host.Ddk.RunCommand("Sampler_1.Inject", "Position=R:A2", "Volume=5");
                // With the sync off, the driver sends FinalInjValveSwitch=1 instead.
                Assert.True(WaitFor(() => host.Sent("Sampler.FinalInjValveSwitch=1"), 10));
                // Counts response lines over the whole log, so two means the second injection has
                // answered as well as the first.
                Assert.True(WaitFor(() => host.Output.Split('\n').Count(line => line.Contains("inject response from Sampler_1")) == 2, 40));
            }
        }

        /// <summary>
        /// A pump driver with no ports of its own; it is only the owner passed to
        /// CreatePumpStrokePort.
        /// </summary>
        private sealed class Pump : IPortProvidingDriver
        {
            public void InitPorts(IDDK ddk) { }
        }

        [Fact]
        public void ChargerConnectsScansAndReadsItsEventLog()
        {
            // Flips the Charger parameter's value from false to true in the configuration text.
            using (Host host = new Host(config => config.Replace("\"Charger\">false<", "\"Charger\">true<")))
            {
                // The inventory scan has ended by the time the constructor returns, so no wait is
                // used.
                Assert.True(host.Audited("Charger inventory scan ended"));
                host.Ddk.RunCommand("Charger.ReadChargerEventLog");
                // Waits until exactly two audit lines report that reading the service logs has
                // ended.
                Assert.True(WaitFor(() => host.Ddk.AuditTrail.Count(line => line.Contains("Reading the charger's service logs ended")) == 2, 10));
                host.Ddk.RunCommand("Charger.Stop");
                Assert.True(host.Audited("Emergency stop"));
            }
        }
    
        [Fact]
        public void ASequencesRackOnTheChargerIsTransferredToTheSamplerWhenItsSampleRuns()
        {
            using (Host host = new Host(config => config.Replace("\"Charger\">false<", "\"Charger\">true<")))
            {
                // Entries are written as position@volume. The first sits on charger shelf 3
                // (CH03), as the expected audit line shows, and the second in the sampler's R
                // rack.
                host.Ddk.StartSequence(new[] { "CH03:A1@5", "R:A2@2" });
                host.Ddk.Broadcast(Broadcast.EntryChanged);
                // EntryChanged is broadcast first, then RunSample(1) runs the charger entry.
                host.Ddk.RunSample(1);
                Assert.True(WaitFor(() => host.Audited("Rack transfer from charger shelf 3 to the sampler started (Yellow segment)."), 10));
                host.Ddk.EndSequence();
            }
        }

        [Fact]
        public void WithTheChargerARunBroadcastBeforeAnyReadyIsTaken()
        {
            using (Host host = new Host(config => config.Replace("\"Charger\">false<", "\"Charger\">true<")))
            {
                // There is no assertion: the test passes if this Run broadcast, sent before any
                // Ready has been taken, and the following Dispose throw nothing.
                host.Ddk.Broadcast(Broadcast.Run);
            }
        }

        [Fact]
        public void ExternalRackTransferIsPreparedAndCompleted()
        {
            // Inserts an ExternalRackTransfer parameter set to true ahead of the Charger one.
            using (Host host = new Host(config => config.Replace("<Parameter name=\"Charger\">",
                "<Parameter name=\"ExternalRackTransfer\">true</Parameter><Parameter name=\"Charger\">")))
            {
                host.Ddk.RunCommand("Sampler.PrepareExternalTransfer", "Position=Green");
                // The transfer status is compared only by its leading character.
                Assert.True(WaitFor(() => host.Ddk.GetValue("Sampler.ExternalRackTransferStatus").StartsWith("2"), 10));
                host.Ddk.RunCommand("Sampler.ExternalTransferCompleted");
                Assert.True(WaitFor(() => host.Audited("Rack transfer: transfer completed"), 10));
            }
        }
    
        [Fact]
        public void SettingARackTypeRebuildsTheTrayDescription()
        {
            using (Host host = new Host())
            {
                // The green rack's tray follows its type: 102 holds 24 x 16 positions, 101 12 x 8.
                Func<string> green = () =>
                {
                    string description = host.Ddk.GetValue("Sampler_1.TrayDescription");
                    // Cuts the Green tray's part out of the whole description, from its start up
                    // to the first }}}} after it. While the green tray is absent it returns an
                    // empty string, so the poll keeps going.
                    int start = description.IndexOf("tray{\"Green\";");
                    return start < 0 ? "" : description.Substring(start, description.IndexOf("}}}}", start) - start);
                };
                // Set on the Sampler device and read back through Sampler_1's TrayDescription. The
                // result is polled, not read once.
                host.Ddk.SetValue("Sampler.RackType_Green", "102");
                Assert.True(WaitFor(() => green().Contains("rect{24;16;"), 10));
                host.Ddk.SetValue("Sampler.RackType_Green", "101");
                Assert.True(WaitFor(() => green().Contains("rect{12;8;"), 10));
            }
        }
    
        [Fact]
        public void MyInjectThenPrepareNextInjectionSendsTheNextVialsPositionAndVolume()
        {
            using (Host host = new Host())
            {
                // Two entries; the second, R:A3 with volume 7.5, is the one PrepareNextInjection
                // prepares.
                host.Ddk.StartSequence(new[] { "R:A2@5", "R:A3@7.5" });
                host.Ddk.RunCommand("Sampler_1.MyInject");
                // Gives MyInject a second before PrepareNextInjection is run.
                Thread.Sleep(1000);
                host.Ddk.RunCommand("Sampler_1.PrepareNextInjection");
                // The next vial's position and its volume, 7.5 sent as 7500, go out together in
                // one Inject command.
                Assert.True(WaitFor(() => host.Sent("Sampler.Inject=65795,7500"), 10));
                Assert.True(host.Audited("Sample preparation started: position R:A3, volume 7.5"));
                // The prepared injection's own user-defined program is not sent again.
                host.Ddk.RunCommand("Sampler_1.UDP_Begin");
                Assert.True(host.Audited("UDP_Begin was processed already"));
                host.Ddk.EndSequence();
            }
        }

        [Fact]
        public void PreparedSampleIsInjectedBySwitchingTheValveAndTheLastOneIsNotPrepared()
        {
            using (Host host = new Host())
            {
                // The second entry, G:B4 with volume 3, is both the prepared sample and the last
                // one.
                host.Ddk.StartSequence(new[] { "R:A2@5", "G:B4@3" });
                host.Ddk.RunCommand("Sampler_1.MyInject");
                Thread.Sleep(1000);
                host.Ddk.RunCommand("Sampler_1.PrepareNextInjection");
                // Waits for the device's reply to the prepared Inject (an R: line), not only for
                // the command being sent.
                Assert.True(WaitFor(() => host.Output.Contains("R: <Sampler.Inject=OK>"), 40));
                Thread.Sleep(500);
                // Running sample 2 injects what was prepared: the Inject with volume 3000 and then
                // a valve switch to 2.
                host.Ddk.RunSample(2);
                Assert.True(WaitFor(() => host.Output.Contains("inject response from Sampler_1"), 10));
                Assert.True(host.Sent("Sampler.Inject=131588,3000") && host.Sent("Sampler.Valve=2"));
                // On the last entry, PrepareNextInjection has no next sample and only writes an
                // audit line.
                host.Ddk.RunCommand("Sampler_1.MyInject");
                host.Ddk.RunCommand("Sampler_1.PrepareNextInjection");
                Assert.True(host.Audited("Preparation skipped: this is the last sample"));
                host.Ddk.EndSequence();
            }
        }
    }
}
