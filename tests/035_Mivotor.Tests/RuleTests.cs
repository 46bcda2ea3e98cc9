/*
 * Tests the detector driver's rules through the test host and through the driver itself. The cases
 * cover configuration text that changes the model variant and the channel set, connecting with a
 * bad port and an unknown demo mode, replaying a demo file, refusing commands in standby, autozero
 * reentrancy and the preflight check of a program. Most tests build a DriverHost, drive it with
 * SetValue, RunCommand or Preflight, and then read values or search the audit trail for a resource
 * message.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Kit;
using Mivotor.ELS2100Driver.Properties;
using Xunit;

namespace Mivotor.ELS2100Driver.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void Configuration_CooledEvaporatorAndUnusedChannel()
        {
            // The text fragments handed to the host set evaporator cooling to true and the
            // channel's Used flag to false, and the test then checks what those two settings lead
            // to.
            using (DriverHost host = new DriverHost(false, "<EvaporatorCooling>false", "<EvaporatorCooling>true", "\"Used\">true", "\"Used\">false"))
            {
                // A cooled evaporator is expected to select the Ice model variant.
                Assert.Equal("Ice", host.Get("ELS.ModelVariant"));
                // An unused channel is not created at all, so looking it up by name throws instead
                // of returning a disabled channel.
                Assert.Throws<ArgumentException>(() => host.Ddk.Find("ELS_1"));
            }
        }

        [Fact]
        public void Connect_WithAnUnknownDemoModeIsOffAndWithoutTheSerialPortThrows()
        {
            ELS2100Driver driver = new ELS2100Driver();
            // The port is pointed at a path that cannot exist, and the demo mode is set to 7, a
            // value that is not a known mode. The connect therefore has to treat the mode as off
            // and try the real port.
            driver.Configuration = driver.Configuration.Replace(">COM1<", ">/dev/no-such-port<").Replace("\"Demo Mode\">0", "\"Demo Mode\">7");
            driver.Init(new Mivotor.Chromeleon.Kit.Ddk(System.IO.TextWriter.Null));
            try
            {
                // Assert.Throws checks the exact type, so the driver must throw a plain Exception
                // and not a subclass, and the message must be the resource text for a port that
                // cannot be opened.
                Exception ex = Assert.Throws<Exception>(() => driver.Connect());
                Assert.Equal(Resources.MSG_SerialCommunicationPortCouldNotBeOpened, ex.Message);
            }
            finally
            {
                // Exit runs in finally so the driver is shut down even when the assertion above
                // fails.
                driver.Exit();
            }
        }

        [Fact]
        public void Acquisition_ReplaysADemoFileBesideTheDriver()
        {
            // The driver joins the file's path with '\\': without MONO_IOMAP=all Mono cannot open it, and the driver
            // falls back to the chromatogram generator.
            bool opens = Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all";
            // The replay file is placed in the directory of the driver's assembly, which is where
            // the configured name "replay.ELS2100" is resolved.
            string demoFile = Path.Combine(Path.GetDirectoryName(typeof(ELS2100Driver).Assembly.Location), "replay.ELS2100");
            // Writes 100 lines, "0 45", "100 45" and so on up to "9900 45": the first column rises
            // by 100 and the second is always 45.
            File.WriteAllLines(demoFile, Enumerable.Range(0, 100).Select(i => (i * 100) + " 45"));
            try
            {
                using (DriverHost host = new DriverHost(true, "This string is for internal", "replay.ELS2100"))
                {
                    // The generator fallback message must appear exactly when the file cannot be
                    // opened on this platform, and must be absent otherwise.
                    Assert.Equal(!opens, host.Audited(Resources.DF_NotAvailableUsingChromatogramGenerator));
                    // Without the file the driver runs the generator, so there is no replayed data
                    // to check.
                    if (!opens)
                        return;
                    // Standby is left before acquisition starts; in standby the driver refuses
                    // commands that affect readiness.
                    host.Ddk.SetValue("ELS.Standby", "0");
                    host.Ddk.RunCommand("ELS_1.AcqOn");
                    Channel channel = (Channel)host.Ddk.Find("ELS_1");
                    // Waits until at least five points have arrived and fails the test if WaitFor
                    // gives up first.
                    Assert.True(DriverHost.WaitFor(() => channel.Data.Length >= 5));
                    host.Ddk.RunCommand("ELS_1.AcqOff");
                    // Undoes the scaling by 1280/0xFFFFFF. Since every line's second value is 45,
                    // the largest scaled point must come back as 45 to two decimal places.
                    Assert.Equal(45.0, channel.Data.Max(p => p.Value) * 1280.0 / 0xFFFFFF, 2);
                }
            }
            finally
            {
                // Deleted in finally so a failed run does not leave a replay file next to the
                // driver for later tests.
                File.Delete(demoFile);
            }
        }

        [Fact]
        public void ReadyOffendingCommandsAreRefusedInStandby()
        {
            using (DriverHost host = new DriverHost())
            {
                // The default host is in standby, so the autozero is refused and the flow setting
                // is expected to be ignored as well.
                host.Ddk.RunCommand("ELS.Autozero");
                host.Ddk.SetValue("ELS.CarrierFlow", "2");
                Assert.True(host.Audited(string.Format(Resources.MSG_CommandNotSupportedInMode, "Autozero")));
                // Neither value moves: the autozero state stays "1 (Done)" and the nominal flow
                // stays at 1.50 slm instead of taking the requested 2.
                Assert.Equal("1 (Done)", host.Get("ELS.AZ_Done"));
                Assert.Equal("1.50 slm", host.Get("ELS.CarrierFlow.Nominal"));
            }
        }

        [Fact]
        public void Autozero_WhileRunningIsReportedAsReentrant()
        {
            using (DriverHost host = new DriverHost())
            {
                // Leaving standby allows the autozero. The second call comes while the first is
                // still in progress and is reported as reentrant.
                host.Ddk.SetValue("ELS.Standby", "0");
                host.Ddk.RunCommand("ELS.Autozero");
                host.Ddk.RunCommand("ELS.Autozero");
                Assert.True(host.Audited(Resources.MSG_AutozeroReentrancy));
            }
        }

        [Fact]
        public void Preflight_CompleteProgramInRunModePasses()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                // A complete run-mode program: standby off, the evaporator at 50 above the
                // nebulizer at 40, every setting given, and the autozero at time 0 before AcqOn at
                // 0.1. It must produce no audit entry at all.
                host.Ddk.Preflight("ready", "0 ELS.Standby=0; 0 ELS.NebulizerTemperature=40; 0 ELS.EvaporatorTemperature=50; 0 ELS.CarrierFlow=1.6;"
                    + " 0 ELS.LightSourceIntensity=90; 0 ELS.SmoothWidth=3; 0 ELS.PMTGain=2; 0 ELS.Autozero; 0.1 ELS_1.AcqOn");
                Assert.Empty(host.Ddk.AuditTrail);
            }
        }

        [Fact]
        public void Preflight_ReportsEachMissingOrConflictingSetting()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                // The evaporator at 35 lies below the nebulizer at 40, and only the four
                // controller settings are given before AcqOn.
                host.Ddk.Preflight("ready", "0 ELS.Standby=0; 0 ELS.NebulizerTemperature=40; 0 ELS.EvaporatorTemperature=35; 0 ELS.CarrierFlow=1.6;"
                    + " 0 ELS_1.AcqOn");
                Assert.True(host.Audited(Resources.MSG_EvapTempLessThanNebTemp));
                // Only the first line of the multi-line message is searched. Settings present in
                // the complete program are missing here, so this warning fires, while the
                // controller one stays away because all four controller settings are set.
                Assert.True(host.Audited(Resources.MSG_NotAllStandardParametersAreSetBeforeAcqOn.Split('\n')[0]));
                Assert.False(host.Audited(Resources.MSG_NotAllControllerParametersAreSetBeforeAcqOn.Split('\n')[0]));
            }
        }

        [Fact]
        public void Preflight_SemanticCheckKeepsRunModeWarningsBack()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                // The semantic check leaves standby unset and puts the autozero before AcqOn, yet
                // must hold back both warnings that concern the detector running.
                host.Ddk.Preflight("semantic", "0 ELS.NebulizerTemperature=40; 0 ELS.Autozero; 0 ELS_1.AcqOn");
                Assert.False(host.Audited(Resources.MSG_DetectorMustRunToExecuteAutozero));
                Assert.False(host.Audited(Resources.MSG_DetectorMustRunToAcquireData.Split('\n')[0]));
                // Only the nebulizer setting is given, so the controller-parameter warning is
                // still raised in semantic mode.
                Assert.True(host.Audited(Resources.MSG_NotAllControllerParametersAreSetBeforeAcqOn.Split('\n')[0]));
            }
        }

        [Fact]
        public void Preflight_IsSkippedWithoutAcqOnOrForManualChecks()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                // The first program has no AcqOn, and the second names "manual" among the check
                // modes; neither may add anything to the audit trail.
                host.Ddk.Preflight("ready", "0 ELS.NebulizerTemperature=40; 0 ELS.Autozero");
                host.Ddk.Preflight("ready,preexec,manual", "0 ELS.NebulizerTemperature=40; 0 ELS_1.AcqOn");
                Assert.Empty(host.Ddk.AuditTrail);
            }
        }
    }
}
