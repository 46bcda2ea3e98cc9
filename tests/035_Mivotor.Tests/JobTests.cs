/*
 * Exercises each driver job in demo mode, with a DriverHost using block around every test so the
 * driver is disconnected and exited at the end. Tests act through the kit's Ddk (SetValue,
 * RunCommand, Preflight) and check displayed strings, the audit trail or channel data. Changes
 * that the driver's own threads make later are polled with WaitFor.
 */
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Kit;
using Mivotor.ELS2100Driver.Properties;
using Xunit;

namespace Mivotor.ELS2100Driver.Tests
{
    /// <summary>One test per job of the driver, in demo mode Read, through the host stand-in's kit.</summary>
    public class JobTests
    {
        [Fact]
        public void Init_CreatesTheDeviceFromTheConfiguration()
        {
            // Without Connect, only Init has run, so these values and commands must exist right
            // after Init.
            using (DriverHost host = new DriverHost(connect: false))
            {
                Assert.Equal("ELS2100", host.Get("ELS.ModelNo"));
                Assert.Equal("Standard", host.Get("ELS.ModelVariant"));
                Assert.Equal("1 (Standby)", host.Get("ELS.Standby"));
                Assert.IsType<Command>(host.Ddk.Find("ELS.Autozero"));
                Assert.IsType<Command>(host.Ddk.Find("ELS.ClearDisplayError"));
                Assert.Equal("28 °C", host.Get("ELS.EvaporatorTemperature.Nominal"));
                Assert.IsType<Channel>(host.Ddk.Find("ELS_1"));
            }
        }

        [Fact]
        public void Connect_ReadsTheDemoDetectorAndDisconnectClearsReady()
        {
            using (DriverHost host = new DriverHost())
            {
                // The firmware version is filled in by Connect.
                Assert.Equal("Demo", host.Get("ELS.FirmwareVersion"));
                Assert.Equal("1.50 slm", host.Get("ELS.CarrierFlow.Nominal"));
                host.Driver.Disconnect();
                Assert.Equal("0 (NotReady)", host.Get("ELS.Ready"));
                Assert.False(host.Ddk.IsConnected);
            }
        }

        [Fact]
        public void Set_UpdatesTheValueOnlyThroughTheDevice()
        {
            using (DriverHost host = new DriverHost())
            {
                // Standby is set by name here and by number elsewhere ("0"); the displayed value
                // shows both, as "number (name)".
                host.Ddk.SetValue("ELS.Standby", "NoStandby");
                host.Ddk.SetValue("ELS.PMTGain", "2.5");
                host.Ddk.SetValue("ELS.NebulizerTemperature", "30");
                Assert.Equal("0 (NoStandby)", host.Get("ELS.Standby"));
                Assert.Equal("2.5", host.Get("ELS.PMTGain"));
                Assert.Equal("30 °C", host.Get("ELS.NebulizerTemperature.Nominal"));
            }
        }

        [Fact]
        public void Autozero_IsBusyForTwoSecondsInDemo()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("ELS.Standby", "0");
                host.Ddk.RunCommand("ELS.Autozero");
                // Read straight after the command, before the demo delay ends. The wait allows 5
                // seconds for the two-second job.
                Assert.Equal("0 (Busy)", host.Get("ELS.AZ_Done"));
                Assert.True(DriverHost.WaitFor(() => host.Get("ELS.AZ_Done") == "1 (Done)", 5));
                host.Ddk.RunCommand("ELS.ClearDisplayError");
                Assert.True(host.Audited(Resources.MSG_DisplayErrorCleared));
            }
        }

        [Fact]
        public void Ready_FollowsStandbyAndTheTemperatureRamps()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("ELS.Standby", "0");
                Assert.True(DriverHost.WaitFor(() => host.Get("ELS.Ready") == "1 (Ready)"));
                Assert.True(host.Audited(Resources.MSG_SystemBecameReady));
                host.Ddk.SetValue("ELS.EvaporatorTemperature", "31");
                // Raising the evaporator temperature drops Ready at once; Ready returns only after
                // the temperature ramps to 31.0.
                Assert.Equal("0 (NotReady)", host.Get("ELS.Ready"));
                Assert.True(DriverHost.WaitFor(() => host.Get("ELS.Ready") == "1 (Ready)"));
                Assert.True(DriverHost.WaitFor(() => host.Get("ELS.EvaporatorTemperature") == "31.0 °C"));
                host.Ddk.SetValue("ELS.Standby", "1");
                // Setting standby again clears Ready without waiting.
                Assert.Equal("0 (NotReady)", host.Get("ELS.Ready"));
                Assert.True(host.Audited(Resources.MSG_SystemBecameNotReady));
            }
        }

        [Fact]
        public void Acquisition_DeliversPointsEveryHundredMilliseconds()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.SetValue("ELS.Standby", "0");
                host.Ddk.RunCommand("ELS_1.AcqOn");
                Channel channel = (Channel)host.Ddk.Find("ELS_1");
                Assert.True(DriverHost.WaitFor(() => channel.Data.Length >= 10));
                host.Ddk.RunCommand("ELS_1.AcqOff");
                // Read after AcqOff, so no points are added while the data is checked.
                int[] times = channel.Data.Select(p => p.Time).ToArray();
                Assert.Equal(0, times[0]);
                // Zip pairs each time with the one before it; for example, [0, 100, 200] gives
                // steps [100, 100].
                Assert.All(times.Skip(1).Zip(times, (t, previous) => t - previous), step => Assert.Equal(100, step));
                Assert.True(channel.Data.All(p => p.Value > 0));
            }
        }

        [Fact]
        public void Preflight_WarnsOfControllerValuesSetInStandby()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                // Runs on an unconnected driver. Both script lines run at time 0 while the
                // detector is in standby, and each draws a warning. The audit text is matched
                // against the resource formatted with the property name.
                host.Ddk.Preflight("ready", "0 ELS.NebulizerTemperature=40; 0 ELS_1.AcqOn");
                Assert.True(host.Audited(string.Format(Resources.MSG_DetectorMustRunToSetControllerValue, "NebulizerTemperature.Nominal")));
                Assert.True(host.Audited(Resources.MSG_DetectorMustRunToAcquireData));
            }
        }

        [Fact]
        public void SendReceive_AnswersTheConfigurationDialog()
        {
            // Creates an empty demo file next to the driver assembly so ListDemoFileNames finds
            // it; the finally deletes it again.
            string demoFile = Path.Combine(Path.GetDirectoryName(typeof(ELS2100Driver).Assembly.Location), "run1.ELS2100");
            File.WriteAllText(demoFile, "");
            try
            {
                // A fresh driver with no Init answers the dialog's requests through OnSendReceive
                // with a null sender.
                ELS2100Driver driver = new ELS2100Driver();
                string reply;
                driver.OnSendReceive(null, "ListDemoFileNames", out reply);
                Assert.Contains("run1.ELS2100", reply.Split('#'));
                driver.OnSendReceive(null, "ListComPorts", out reply);
                Assert.Equal(string.Join("#", SerialPort.GetPortNames()), reply);
                // The text after '#' names the port; for a port that does not exist, the reply is
                // "false#false".
                driver.OnSendReceive(null, "DetectCoolingOption#/dev/no-such-port", out reply);
                Assert.Equal("false#false", reply);
            }
            finally
            {
                File.Delete(demoFile);
            }
        }
    }
}
