/*
 * Tests of the pump driver in demo mode. DriverHost starts the driver the way the host does: it
 * edits the configuration, then calls InitPorts, Init and, unless told otherwise, Connect;
 * disposing it calls Disconnect and Exit. Each test then sets host values, runs commands or
 * preflights, or sends a request through OnSendReceive, and checks the Ddk's values as text or its
 * audit trail. The driver and its virtual device work on their own threads, so state checks poll
 * with DriverHost.WaitFor. WaitFor returns false on timeout, which makes Assert.True fail instead
 * of hanging.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK.DiagnosticsV2;
using Mivotor.Chromeleon.Kit;
using Xunit;

namespace Brimerel.Vanquish.Pump.Tests
{
    /// <summary>One test per job of the pump driver, in demo mode, through the entry class as the host starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// There is no WaitFor here: the audit line and serial number are checked right after the
        /// constructor returns. The test therefore expects Connect to have finished reading the
        /// module before it returns.
        /// </summary>
        [Fact]
        public void ConnectReadsTheModulesStatus()
        {
            using (DriverHost host = new DriverHost())
            {
                Assert.True(host.Audited("Connected to VF-P20-A at Simulation, serial number 1234567"));
                Assert.Equal("1234567", host.Get("PumpModule.SerialNo"));
                Assert.StartsWith("1", host.Get("Pump.Ready"));
            }
        }

        [Fact]
        public void ConnectSendsTheDeviceListOfTheInstrumentsFluidics()
        {
            // One pump, its inject valve and nothing else: the list holds the valve as injector.
            string fluidics = "<Fluidics><FlowUnit id=\"p\" devicePath=\"Pump\"/><Valve id=\"v\" serialNumber=\"8001\" states=\"Load,Inject\"/>"
                + "<Connection from=\"p\" to=\"v\"/></Fluidics>";
            // Passing false for connect keeps the constructor from calling Connect, so the
            // fluidics observer can read System.TotalFluidics during the sleep before Connect
            // runs. Dispose still calls Disconnect and Exit.
            using (DriverHost host = new DriverHost(new VanquishQuaternaryPump(),
                ddk => ddk.CreateDevice("System", "").CreateProperty("TotalFluidics", "", ddk.CreateString(1000)).Update(fluidics), false))
            {
                // The driver's observer reads the fluidics at once after Init, on a timer thread, and again only when they change.
                Thread.Sleep(1000);
                host.Driver.Connect();
                Assert.True(host.Audited("Send Fluidic Information: \"8001\",,\"i\",1"));
            }
        }

        [Fact]
        public void FlowAndGradientFollowTheHostsValues()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("Pump.Flow", "1.5");
                host.Ddk.SetValue("Pump.Motor", "1");
                host.Ddk.SetValue("Pump.%B", "40");
                // %A is checked as 100 − 40 = 60, so %A follows from %B. The flow is compared in
                // its formatted text, "1.500 ml/min".
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.FlowValue") == "1.500 ml/min"));
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.%A") == "60.0 %"));
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.FlowMode").StartsWith("3")));
            }
        }

        [Fact]
        public void AProgramsGradientRampReachesItsEnd()
        {
            using (DriverHost host = new DriverHost())
            {
                // In the batch test below, "0..40/5" is a ramp over 5 minutes, so this ramp from
                // 10 to 40 lasts 0.1 minutes (6 s). That fits inside WaitFor's default 10 s.
                host.Ddk.Preflight("run", "0 Pump.%B=10..40/0.1");
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.%B") == "40.0 %"));
            }
        }

        [Fact]
        public void PressureOverTheUpperLimitStopsTheFlow()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("Pump.Flow", "1.5");
                host.Ddk.SetValue("Pump.Motor", "1");
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.FlowMode").StartsWith("3")));
                // The limit is lowered only after the flow mode reports "3". The warning and the
                // drop back to mode "1" must therefore come from the pump while it runs.
                host.Ddk.SetValue("Pump.Pressure.UpperLimit", "50");
                Assert.True(DriverHost.WaitFor(() => host.Audited("Upper pressure limit exceeded.")));
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.FlowMode").StartsWith("1")));
            }
        }

        [Fact]
        public void PurgeEndsAfterThePurgeTime()
        {
            using (DriverHost host = new DriverHost())
            {
                // The purge time is set before the purge starts. The end of the purge gets 15 s
                // instead of the default 10, leaving room beyond the 1 purge time unit.
                host.Ddk.SetValue("Pump.PurgeTime", "1");
                host.Ddk.SetValue("Pump.Purge", "1");
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.FlowMode").StartsWith("5")));
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump.Purge").StartsWith("0"), 15));
            }
        }

        [Fact]
        public void PressureChannelRecordsTheDevicesDataPackages()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("Pump.Flow", "1.0");
                host.Ddk.SetValue("Pump.Motor", "1");
                // The channel is looked up before acquisition starts so its Data can be polled.
                // The flow is started first so the recorded pressure can rise above zero.
                Channel channel = (Channel)host.Ddk.Find("Pump_Pressure");
                host.Ddk.RunCommand("Pump_Pressure.AcqOn");
                Assert.True(DriverHost.WaitFor(() => channel.Data.Length >= 100));
                host.Ddk.RunCommand("Pump_Pressure.AcqOff");
                Assert.True(channel.Data.Max(p => p.Value) > 0);
            }
        }

        [Fact]
        public void SelfTestReportsItsResult()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.RunCommand("Pump_Service.SelfTest");
                Assert.True(DriverHost.WaitFor(() => host.Audited("Self test passed")));
            }
        }

        [Fact]
        public void TightnessTestRunsAndPasses()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.RunCommand("Pump_Diagnostics.Basic_Tightness_Test_Run");
                // LastResult stays null until the test finishes. HasValue is the completion
                // signal, with a 30 s limit, and only then is the result compared.
                Assert.True(DriverHost.WaitFor(() => ((Diagnostics)host.Ddk.Diagnostics).LastResult.HasValue, 30));
                Assert.Equal(Result.Passed, ((Diagnostics)host.Ddk.Diagnostics).LastResult);
                Assert.StartsWith("1", host.Get("Pump_Diagnostics.Basic_Tightness_Test_Status"));
            }
        }

        [Fact]
        public void GetConfigReportsThatNoPumpAnswers()
        {
            using (DriverHost host = new DriverHost())
            {
                string reply;
                // The probe address is one where no pump answers. The whole reply must match
                // exactly, with Error true.
                host.Driver.OnSendReceive(host.Ddk, "<GetConfig><USBAdress>127.0.0.1</USBAdress></GetConfig>", out reply);
                Assert.Equal("<SendReceiveResponse><GetConfig><Error>true</Error></GetConfig></SendReceiveResponse>", reply);
                // The connection the probe dropped is made again.
                Assert.True(DriverHost.WaitFor(() => host.Ddk.AuditTrail.Count(line => line.Contains("Connected to VF-P20-A at Simulation")) == 2, 15));
            }
        }

        [Fact]
        public void LeakTestEndAndAbortTakeThePumpOutOfDiagnosticMode()
        {
            using (DriverHost host = new DriverHost(new VanquishBinaryPump()))
            {
                // ended counts the end commands sent so far. After the EndTest pass the audit
                // trail must hold 1 "ending diagnostic run" line, and after the AbortTest pass 2.
                // So each end command must add exactly one line.
                int ended = 0;
                foreach (string end in new[] { "Leak_EndTest", "Leak_AbortTest" })
                {
                    host.Ddk.RunCommand("Pump_Diagnostics.Leak_StartTest");
                    Assert.True(DriverHost.WaitFor(() => host.Get("Pump_Diagnostics.Leak_TestResult").StartsWith("1")));
                    host.Ddk.RunCommand("Pump_Diagnostics." + end);
                    ended++;
                    Assert.True(DriverHost.WaitFor(() => host.Ddk.AuditTrail.Count(line => line.Contains("ending diagnostic run")) == ended));
                }
            }
        }

        [Fact]
        public void WellnessIntervalsShowTheDatesTheDeviceReports()
        {
            using (DriverHost host = new DriverHost())
            {
                // The virtual pump's last qualification was 10 days before it started.
                DateTime before = DateTime.Parse(host.Get("PumpModule_Wellness.Qualification"));
                // The window runs from 10 days plus 2 minutes ago to 10 days minus 1 second ago.
                // This leaves room for the time the host took to start.
                Assert.InRange(before, DateTime.Now.AddDays(-10).AddMinutes(-2), DateTime.Now.AddDays(-10).AddSeconds(1));
                Assert.Equal("10 d", host.Get("PumpModule_Wellness.Qualification.Value"));
                Assert.NotEqual("(undefined)", host.Get("Pump_Wellness.LastLubrication"));
                host.Ddk.RunCommand("PumpModule_Wellness.QualificationDone");
                // After QualificationDone the interval resets to "0 d", and the stored date must
                // fall within the last 2 minutes.
                Assert.True(DriverHost.WaitFor(() => host.Get("PumpModule_Wellness.Qualification.Value") == "0 d"));
                Assert.InRange(DateTime.Parse(host.Get("PumpModule_Wellness.Qualification")), DateTime.Now.AddMinutes(-2), DateTime.Now);
            }
        }

        [Fact]
        public void BatchPreflightEstimatesTheSolventEachChannelUsesInTheSequence()
        {
            using (DriverHost host = new DriverHost())
            {
                // 2 ml/min for 5 min while %B goes from 0 to 40 %: 2 ml of B, 8 ml of A.
                host.Ddk.Preflight("batch,ready", "0 Pump.Flow=2.0;0 Pump.%B=0..40/5;5 Pump.Flow=2.0");
                // The estimates are read right after StartSequence, with no WaitFor.
                host.Ddk.StartSequence(new[] { "1" });
                Assert.Equal("8 ml", host.Get("Pump.%A_EstimatedUseInSequence"));
                Assert.Equal("2 ml", host.Get("Pump.%B_EstimatedUseInSequence"));
                Assert.Equal("0 ml", host.Get("Pump.%C_EstimatedUseInSequence"));
            }
        }

        [Fact]
        public void RelayFollowsTheHostsState()
        {
            // The edit pair is applied with string Replace on the default configuration. If the
            // old text does not match exactly, nothing changes and the relay stays disabled.
            using (DriverHost host = new DriverHost(new VanquishQuaternaryPump(), true,
                "<Parameter name=\"Enabled\">false</Parameter><Parameter name=\"Name\">Pump_Relay_1", "<Parameter name=\"Enabled\">true</Parameter><Parameter name=\"Name\">Pump_Relay_1"))
            {
                Assert.Equal("0", host.Get("Pump_Relay_1.State"));
                host.Ddk.SetValue("Pump_Relay_1.State", "1");
                Assert.True(DriverHost.WaitFor(() => host.Get("Pump_Relay_1.State") == "1"));
            }
        }

        [Fact]
        public void AFirmwareFileBesideTheDriverGivesTheVirtualPumpItsVersionAndIsListed()
        {
            // The hex files must exist beside the driver assembly before DriverHost starts the
            // virtual pump. The finally block deletes them even when an assertion fails, so no
            // later test finds them.
            string folder = Path.GetDirectoryName(typeof(VanquishPump).Assembly.Location);
            string pump = Path.Combine(folder, "VqPump.hex"), detector = Path.Combine(folder, "VqDetector.hex");
            File.WriteAllText(pump, "Product=VPUMP\nVersion=2.10\nS0030000FC\n");
            File.WriteAllText(detector, "Product=VDET\nVersion=3.00\n");
            try
            {
                using (DriverHost host = new DriverHost())
                {
                    Assert.Equal("2.10", host.Get("PumpModule.FirmwareVersion"));
                    string reply;
                    host.Driver.OnSendReceive(host.Ddk, "<GetFirmwareList/>", out reply);
                    // Only the pump's file is expected in the firmware list. The detector file,
                    // with its other product line, must not appear.
                    Assert.Contains("<Firmware><Name>VqPump.hex</Name><Version>2.10</Version></Firmware>", reply);
                    Assert.DoesNotContain("VqDetector.hex", reply);
                }
            }
            finally
            {
                File.Delete(pump);
                File.Delete(detector);
            }
        }

        [Fact]
        public void DualPumpHasTwoFlowUnits()
        {
            using (DriverHost host = new DriverHost(new VanquishDualPump()))
            {
                // The dual pump connects as VF-P32-A and creates two flow units, Pump1 and Pump2,
                // instead of a single Pump.
                Assert.True(host.Audited("Connected to VF-P32-A at Simulation"));
                Assert.NotNull(host.Ddk.Find("Pump1.Flow"));
                Assert.NotNull(host.Ddk.Find("Pump2.Flow"));
            }
        }
    }
}
