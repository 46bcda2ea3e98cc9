using System.Runtime.InteropServices;
using Brimerel.Drivers.Libraries;
using Xunit;

namespace Brimerel.TriPlus300HS.Device.Tests
{
    /// <summary>One test per job of the TriPlus 300 HS driver, in demo mode, through the driver as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void ConnectsInDemoModeAndPollsTheStatus()
        {
            using (var host = new DriverHost())
            {
                // Status is asserted at once, unlike Ready below, because it already reads Ready
                // when the host is built.
                Assert.Equal("0 (Ready)", host.Get("Status"));
                // The symbol starts NotReady; the first status poll reads the demo device ready.
                Assert.True(DriverHost.WaitFor(() => host.Get("Ready") == "1 (Ready)"));
            }
        }

        [Fact]
        public void DirectTemperatureControlRampsTheOven()
        {
            using (var host = new DriverHost())
            {
                // The nominal is written as plain text, and the demo reports the reached value
                // with one decimal and the unit, so 80 reads back as "80.0 °C".
                host.Ddk.SetValue("TriPlus300HS.OvenTemperature", "80");
                Assert.True(DriverHost.WaitFor(() => host.Get("OvenTemperature.Value") == "80.0 °C"));
            }
        }

        [Fact]
        public void PreflightWarnsOfMissingModeSettings()
        {
            using (var host = new DriverHost())
            {
                // The method sets loop fill mode 1 at time 0 and gives no loop pressure, and the
                // test expects that mode to need one.
                host.Ddk.Preflight("semantic,ready", "0 TriPlus300HS.LoopFillMode=1");
                Assert.True(host.Audited("Loop pressure must be present in Pressure loop fill mode"));
            }
        }

        [Fact]
        public void TransferredMethodReachesTheDevice()
        {
            using (var host = new DriverHost())
            {
                // The transfer check sends the method to the demo, and the value reads back with
                // two decimals, so 0.7 becomes "0.70 min".
                host.Ddk.Preflight("sample,preexec,transfer", "0 TriPlus300HS.VialEquilibrationTime=0.7");
                Assert.True(DriverHost.WaitFor(() => host.Get("VialEquilibrationTime") == "0.70 min"));
                // The demo turns ready again only when its delayed ready check runs, about 150 s later.
                Assert.True(DriverHost.WaitFor(() => host.Get("Status") == "1 (Waiting)"));
                // The delayed ready check is still far off, so this short wait must run out
                // without Ready, and a false result is the expected outcome.
                Assert.False(DriverHost.WaitFor(() => host.Get("Status") == "0 (Ready)", 2));
            }
        }

        [Fact]
        public void ASampleInjectsAndAnAbortEndsTheNext()
        {
            using (var host = new DriverHost())
            {
                // The method goes to the demo before the sequence hands over the inject handler.
                host.Ddk.Preflight("sample,preexec,transfer", "0 TriPlus300HS.VialEquilibrationTime=0.5");
                host.Ddk.StartSequence(new[] { "1", "2" });
                host.Ddk.RunSample(1);
                // The bar code entry in the audit trail marks the first injection, and the limit
                // of 150 leaves room for the slow demo.
                Assert.True(DriverHost.WaitFor(() => host.Ddk.AuditTrail.Length > 0 && host.Audited("Vial bar code: BC:"), 150));

                host.Ddk.RunSample(2);
                // Sample 2 is aborted right after it starts, and the abort text is asserted
                // without waiting.
                host.Ddk.RunCommand("TriPlus300HS.AbortAnalysis");
                Assert.True(host.Audited("Abort due to user"));
                host.Ddk.EndSequence();
                Assert.True(DriverHost.WaitFor(() => host.Audited("The analysis state changes to: Idle")));
                // The aborted first vial is taken out of the oven.
                Assert.True(DriverHost.WaitFor(() => host.Get("VialInOven01.CurrentStep") == "Finished", 30), host.Get("VialInOven01.CurrentStep"));
            }
        }

        [Fact]
        public void RequestConfigurationReadsTheDemoInstrument()
        {
            using (var host = new DriverHost())
            {
                var request = new SendReceiveRequest("RequestConfiguration");
                request.Arguments.Add("ConfigurationArgument", DriverHost.Demo);
                string reply;
                // The reply comes back serialized in the out string and is read with the same
                // helper that serialized the request.
                host.Driver.OnSendReceive(host.Ddk, SendReceiveRequestSerializationHelper.Serialize(request), out reply);

                var answer = SendReceiveRequestSerializationHelper.Deserialize(reply);
                Assert.Equal("True", answer.Arguments["SendReceiveResult"]);
                Assert.Contains("<SHSFirmwareVersion>Demo</SHSFirmwareVersion>", answer.Arguments["ConfigurationArgument"]);
                Assert.Contains("<SHSSerialNumber>123Demo456</SHSSerialNumber>", answer.Arguments["ConfigurationArgument"]);
            }
        }

        [Fact]
        public void DebugModeWritesTheDumpFileBesideTheDriver()
        {
            string folder = System.IO.Path.GetDirectoryName(typeof(TriPlus300HSDriver).Assembly.Location);
            // Old dumps are deleted first so that NotEmpty shows this host wrote one, and the loop
            // after the using block removes them again.
            foreach (string old in System.IO.Directory.GetFiles(folder, "TriPlus300HS_*.dmp"))
                System.IO.File.Delete(old);
            // EnableDebugMode is inserted just before the PressureUnit element of the demo
            // configuration. The second argument is false, as in the last test, where the test
            // then calls Connect itself.
            using (new DriverHost(DriverHost.Demo.Replace("<PressureUnit>", "<EnableDebugMode>True</EnableDebugMode><PressureUnit>"), false))
                Assert.NotEmpty(System.IO.Directory.GetFiles(folder, "TriPlus300HS_*.dmp"));
            foreach (string dump in System.IO.Directory.GetFiles(folder, "TriPlus300HS_*.dmp"))
                System.IO.File.Delete(dump);
        }

        [Fact]
        public void WithoutDemoModeTheAbsentDeviceFailsTheConnect()
        {
            using (var host = new DriverHost("<TriPlus300HSConfiguration><IsDemoModeActive>False</IsDemoModeActive><PressureUnit>Bar</PressureUnit></TriPlus300HSConfiguration>", false))
            {
                Assert.ThrowsAny<System.Exception>(() => host.Driver.Connect());
            }
        }
    }
}
