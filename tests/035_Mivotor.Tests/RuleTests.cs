using System;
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
            using (DriverHost host = new DriverHost(false, "<EvaporatorCooling>false", "<EvaporatorCooling>true", "\"Used\">true", "\"Used\">false"))
            {
                Assert.Equal("Ice", host.Get("ELS.ModelVariant"));
                host.Ddk.SetValue("ELS.EvaporatorTemperature", "Off");
                Assert.Throws<ArgumentException>(() => host.Ddk.Find("ELS_1"));
            }
        }

        [Fact]
        public void Configuration_UnknownDemoModeIsOff()
        {
            ELS2100Driver driver = new ELS2100Driver();
            driver.Configuration = driver.Configuration.Replace("\"Demo Mode\">0", "\"Demo Mode\">7");
            Assert.Equal(DemoModeType.DemoModeOff, driver.DemoMode());
        }

        [Fact]
        public void Connect_WithoutTheSerialPortThrows()
        {
            ELS2100Driver driver = new ELS2100Driver();
            driver.Configuration = driver.Configuration.Replace(">COM1<", ">/dev/no-such-port<");
            driver.Init(new Mivotor.Chromeleon.Kit.Ddk(System.IO.TextWriter.Null));
            try
            {
                Exception ex = Assert.Throws<Exception>(() => driver.Connect());
                Assert.Equal(Resources.MSG_SerialCommunicationPortCouldNotBeOpened, ex.Message);
            }
            finally
            {
                driver.Exit();
            }
        }

        [Fact]
        public void ReadyOffendingCommandsAreRefusedInStandby()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.RunCommand("ELS.Autozero");
                host.Ddk.SetValue("ELS.CarrierFlow", "2");
                Assert.True(host.Audited(string.Format(Resources.MSG_CommandNotSupportedInMode, "Autozero")));
                Assert.Equal("1 (Done)", host.Get("ELS.AZ_Done"));
                Assert.Equal("1.50 slm", host.Get("ELS.CarrierFlow.Nominal"));
            }
        }

        [Fact]
        public void Autozero_WhileRunningIsReportedAsReentrant()
        {
            using (DriverHost host = new DriverHost())
            {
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
                host.Ddk.Preflight("ready", "0 ELS.Standby=0; 0 ELS.NebulizerTemperature=40; 0 ELS.EvaporatorTemperature=35; 0 ELS.CarrierFlow=1.6;"
                    + " 0 ELS_1.AcqOn");
                Assert.True(host.Audited(Resources.MSG_EvapTempLessThanNebTemp));
                Assert.True(host.Audited(Resources.MSG_NotAllStandardParametersAreSetBeforeAcqOn.Split('\n')[0]));
                Assert.False(host.Audited(Resources.MSG_NotAllControllerParametersAreSetBeforeAcqOn.Split('\n')[0]));
            }
        }

        [Fact]
        public void Preflight_SemanticCheckKeepsRunModeWarningsBack()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                host.Ddk.Preflight("semantic", "0 ELS.NebulizerTemperature=40; 0 ELS.Autozero; 0 ELS_1.AcqOn");
                Assert.False(host.Audited(Resources.MSG_DetectorMustRunToExecuteAutozero));
                Assert.False(host.Audited(Resources.MSG_DetectorMustRunToAcquireData.Split('\n')[0]));
                Assert.True(host.Audited(Resources.MSG_NotAllControllerParametersAreSetBeforeAcqOn.Split('\n')[0]));
            }
        }

        [Fact]
        public void Preflight_IsSkippedWithoutAcqOnOrForManualChecks()
        {
            using (DriverHost host = new DriverHost(connect: false))
            {
                host.Ddk.Preflight("ready", "0 ELS.NebulizerTemperature=40; 0 ELS.Autozero");
                host.Ddk.Preflight("ready,preexec,manual", "0 ELS.NebulizerTemperature=40; 0 ELS_1.AcqOn");
                Assert.Empty(host.Ddk.AuditTrail);
            }
        }
    }
}
