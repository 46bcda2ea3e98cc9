/*
 * Drives the TRACE 1300 configuration plugin (ConfigUi) through ConfigVerb.Show with scripted
 * steps. Each test then reads the outcome from the plugin's Configuration XML, its report or info
 * properties, the requests the exchange recorded, or captured console output. Plugin gives the
 * ConfigUi one Exchange as its instrument configuration. Open builds a second Exchange holding the
 * driver-side XML and hands that one to Show. Parallel runs are turned off for the assembly
 * because tests swap the process-wide Console.Out and change a process-wide environment variable.
 */
using System;
using System.IO;
using System.Xml;
using Host;
using Mivotor.Chromeleon.DDK;
using Trace1300.ConfigUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trace1300.ConfigUI.Tests
{
    /// <summary>
    /// The TRACE 1300 dialog as the host opens it: Configuration and the host's instruments set, ShowConfigurationDialog
    /// with the host's exchange (answered by its stand-in TRACE 1300 driver), the steps run once it shows.
    /// </summary>
    public class ConfigUiTests
    {
        /// <summary>
        /// Read once, from the test output directory, so Trace1300Config.xml must be copied next to
        /// the test assembly.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Trace1300Config.xml"));

        private static ConfigUi Plugin(string xml)
        {
            // The host's exchange is also its list of instruments (one, HPLC, here).
            var host = new ConfigVerb.Exchange("TRACE1300Series", xml, AppDomain.CurrentDomain.BaseDirectory);
            return new ConfigUi { Configuration = xml, InstrumentConfiguration = host };
        }

        /// <summary>Opens the dialog; the driver holds <paramref name="driverXml"/> (the sample where null).</summary>
        private static bool Open(ConfigUi plugin, out ConfigVerb.Exchange exchange, string driverXml, params string[] steps)
        {
            // A null driverXml gives the driver the unchanged sample. Tests pass an edited copy to
            // see which values Get takes over from the instrument.
            exchange = new ConfigVerb.Exchange("TRACE1300Series", driverXml ?? Sample, AppDomain.CurrentDomain.BaseDirectory);
            return ConfigVerb.Show(plugin, exchange, steps);
        }

        /// <summary>
        /// Paths are relative to the Trace1300Config node. A path that matches nothing makes
        /// SelectSingleNode return null, so the test fails with a NullReferenceException.
        /// </summary>
        private static string Node(string xml, string path)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("/Configuration/Driver/Trace1300Config/" + path).InnerText;
        }

        /// <summary>
        /// Returns only what was written while the action ran. The finally restores the previous
        /// writer even when an assertion inside the action throws, so later tests do not print into
        /// a dead StringWriter.
        /// </summary>
        private static string Output(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void OpeningAsksTheDemoFilesAndShowsEveryTab()
        {
            var plugin = Plugin(Sample);
            ConfigVerb.Exchange exchange = null;
            // The exchange is assigned through the out parameter inside the lambda and read after
            // Output returns. Tabs are named here by caption, elsewhere by control name.
            string output = Output(() => Assert.False(Open(plugin, out exchange, null, "tab=General", "tab=Timebase", "tab=Oven", "tab=Front inlet",
                "tab=Back inlet", "tab=Front detector", "tab=Back detector", "tab=Aux carriers", "tab=Relays", "tab=Signals", "tab=Aux heaters", "cancel")));
            // A missing tab fails its step (and cancels the dialog, as the last step does).
            Assert.DoesNotContain("step failed", output);
            // The first request sent through the exchange asks for the demo file names.
            Assert.Contains("<RequestType>RequestFileNames</RequestType>", exchange.Requests[0]);
        }

        [Fact]
        public void OneInstalledAuxHeaterLeavesTheSecondSlotEmpty()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Sample);
            // XPath positions are 1-based, so [2] is the second aux temperature config; removing
            // it leaves one installed heater.
            XmlNode second = doc.SelectSingleNode("/Configuration/Driver/Trace1300Config/InstalledAuxTempConfigs/Trace1300AuxTemperatureConfig[2]");
            second.ParentNode.RemoveChild(second);
            Assert.True(Open(Plugin(doc.OuterXml), out _, null, "tab=Aux heaters", "ok"));
        }

        [Fact]
        public void GeneralSettingsReachTheConfiguration()
        {
            var plugin = Plugin(Sample);
            // A step without "=" acts on the control alone. Here it selects the demo-off radio
            // button, which makes OperationMode Online and gives ConnectInfo an address instead of
            // "Demo mode".
            Assert.True(Open(plugin, out _, null, "textBoxDeviceName=GC_Left", "radioButtonDemoOff", "ok"));
            string xml = plugin.Configuration;
            Assert.Equal("GC_Left", Node(xml, "OvenConfig/ModuleName"));
            Assert.Equal("Online", Node(xml, "OperationMode"));
            Assert.Equal("127.0.0.1", plugin.ConnectInfo);
        }

        [Fact]
        public void AuxiliaryCarrierLeftUnused()
        {
            var plugin = Plugin(Sample);
            Assert.True(Open(plugin, out _, null, "tab=tabPageAuxiliaryCarriers", "checkBoxCarrierUsed1_1=False", "ok"));
            Assert.Equal("false", Node(plugin.Configuration, "InstalledAuxModuleConfigs/AuxModuleConfig/AuxPressure1/IsUsed"));
            // Showing the tab keeps each carrier's stored gas.
            Assert.Equal("Nitrogen", Node(plugin.Configuration, "InstalledAuxModuleConfigs/AuxModuleConfig/AuxPressure2/UsedCarrierGas"));
        }

        [Fact]
        public void GetTakesTheInstrumentsFirmwareUnitAndSignalsAndKeepsTheNames()
        {
            var plugin = Plugin(Sample);
            // Only the driver-side XML is edited; the plugin still starts from the unchanged
            // sample. Each Replace needs its exact text in the sample, or the matching assertion
            // below fails.
            string instrument = Sample.Replace("<MainFirmwareVersion>1.2</MainFirmwareVersion>", "<MainFirmwareVersion>2.5</MainFirmwareVersion>")
                .Replace("<SelectedPressureUnit>Kpa</SelectedPressureUnit>", "<SelectedPressureUnit>bar</SelectedPressureUnit>")
                .Replace("<RemoteStartIn>EdgeUnknown</RemoteStartIn>", "<RemoteStartIn>EdgeRising</RemoteStartIn>");
            Assert.True(Open(plugin, out var exchange, instrument, "textBoxDeviceName=GC_Left", "tab=tabPageSignals", "buttonGet", "ok", "ok"));
            Assert.Equal("2.5", Node(plugin.Configuration, "MainFirmwareVersion"));
            // The rebinding after Get leaves the instrument's unit and signals as they came.
            Assert.Equal("bar", Node(plugin.Configuration, "SelectedPressureUnit"));
            Assert.Equal("EdgeRising", Node(plugin.Configuration, "SignalSettings/RemoteStartIn"));
            // A name typed before Get survives it, while firmware comes from the instrument.
            Assert.Equal("GC_Left", Node(plugin.Configuration, "OvenConfig/ModuleName"));
            // Accepting the dialog sends the configuration to the driver as the last request.
            Assert.Contains("<RequestType>SetConfiguration</RequestType>", exchange.Requests[exchange.Requests.Count - 1]);
        }

        [Theory]
        [InlineData("tabPageGeneral", "textBoxDeviceName=GC Left")]
        [InlineData("tabPageGeneral", "textBoxDeviceName=FrontInlet")]
        [InlineData("tabPageAuxiliaryCarriers", "textBoxCarrierName1_1=bad name")]
        [InlineData("tabPageAuxiliaryCarriers", "textBoxCarrierName1_1=FrontInlet")]
        public void InvalidOrRepeatedNameKeepsTheDialogOpen(string tab, string step)
        {
            var plugin = Plugin(Sample);
            Assert.False(Open(plugin, out var exchange, null, "tab=" + tab, step, "ok", "ok", "cancel"));
            Assert.DoesNotContain(exchange.Requests, r => r.Contains("SetConfiguration"));
        }

        [Fact]
        public void ReportNamesModeInstrumentsAndModules()
        {
            // The report comes from Configuration alone, without opening the dialog.
            string report = Plugin(Sample).ConfigurationReport;
            Assert.Contains("Simulation mode: Read", report);
            Assert.Contains("Front instrument: HPLC", report);
            Assert.Contains("Module name: FID_Front (Detector)", report);
        }

        [Fact]
        public void HelpFollowsTheTab()
        {
            // F1 prints the help topic of the tab that is shown, here the oven tab.
            string output = Output(() => Open(Plugin(Sample), out _, null, "tab=tabPageOven", "F1", "cancel"));
            Assert.Contains("help: TraceConfigurationOven", output);
        }

        [Fact]
        public void DemoReadShowsNoAddressAndTheTimebasesNameTheirSide()
        {
            var plugin = Plugin(Sample);
            // With the sample in demo mode, Instrument1 carries both timebase sides and
            // Instrument2 gets an empty string.
            Assert.Equal("Demo mode", plugin.ConnectInfo);
            Assert.Equal("Front and back", plugin.InstrumentInfo(InstrumentID.Instrument1));
            Assert.Equal("", plugin.InstrumentInfo(InstrumentID.Instrument2));
        }

        [Fact]
        public void AttachingMovesOnlyTheSideMoreThanOneBitAway()
        {
            var plugin = Plugin(Sample.Replace("<BackTimebaseVector>1</BackTimebaseVector>", "<BackTimebaseVector>3</BackTimebaseVector>"));
            // 7 is binary 111. Back's 3 (011) differs from 7 in one bit (3 xor 7 = 4) and is kept.
            // Front ends as 4 (100), the bit of 7 that back does not hold.
            plugin.AttachedTo = 7;
            Assert.Equal("4", Node(plugin.Configuration, "FrontTimebaseVector"));
            Assert.Equal("3", Node(plugin.Configuration, "BackTimebaseVector"));
        }

        [Fact]
        public void TimebaseAndSignalsReachTheConfiguration()
        {
            // The Exchange takes its instrument list from this variable. It is saved and restored
            // in finally because the environment is shared by the whole test process.
            string before = Environment.GetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable);
            Environment.SetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable, "HPLC#GC2");
            try
            {
                var plugin = Plugin(Sample);
                Assert.True(Open(plugin, out _, null, "tab=tabPageTimebase", "comboBoxBackTimebase=GC2", "tab=tabPageSignals", "comboBoxRemoteStartIn=Rising edge", "ok"));
                // GC2 is second in "HPLC#GC2" and is stored as vector 2. The combo text "Rising
                // edge" is stored as EdgeRising.
                Assert.Equal("2", Node(plugin.Configuration, "BackTimebaseVector"));
                Assert.Equal("EdgeRising", Node(plugin.Configuration, "SignalSettings/RemoteStartIn"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable, before);
            }
        }

        [Fact]
        public void TheDualTimeoutStopsAtZero()
        {
            string before = Environment.GetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable);
            Environment.SetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable, "HPLC#GC2");
            try
            {
                // The trailing "<" matches the value 1 exactly. Back moves to the second
                // instrument and flexible dual control is turned on before the dual timeout is
                // set.
                var plugin = Plugin(Sample.Replace("<BackTimebaseVector>1<", "<BackTimebaseVector>2<").Replace("<EnableFlexibleDualControl>false<", "<EnableFlexibleDualControl>true<"));
                Assert.True(Open(plugin, out _, null, "tab=tabPageTimebase", "numericUpDownDualTimeout=-5", "ok"));
                // The entered -5 is stored as 0.
                Assert.Equal("0", Node(plugin.Configuration, "DualTimeout"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ConfigVerb.Exchange.InstrumentsVariable, before);
            }
        }

        [Theory]
        [InlineData(false, "pA", 1.0, "The user-defined signal unit is not known. Keep it?")]
        [InlineData(false, null, 1e6, "With these signal settings the signal range exceeds what the data interface can carry. Keep them?")]
        [InlineData(true, null, 1e6, null)]
        [InlineData(false, null, 1.0, null)]
        public void SignalSettingsMustFitTheDataInterface(bool int64, string unknownUnit, double factor, string warning)
        {
            // Each row pairs the data interface width, an unknown unit name and a factor with the
            // expected warning. With factor 1e6, the range warning appears only on the 32-bit
            // interface.
            var plugin = Plugin(int64 ? Sample.Replace("<UseInt64DataInterface>false", "<UseInt64DataInterface>true") : Sample);
            var signal = new GcUtils.ConfigurationHelper.SignalConfig
            {
                DeviceUnit = unknownUnit == null ? CmHelpers.UnitConversion.PhysUnitEnum.bar : CmHelpers.UnitConversion.PhysUnitEnum.Unknown,
                UserDefinedUnit = CmHelpers.UnitConversion.PhysUnitEnum.bar,
                UnknownUnitName = unknownUnit,
                Digits = 3,
                LowerLimit = -1000,
                UpperLimit = 10000,
                Factor = factor,
            };
            string result = plugin.ValidateSignalSettings(signal, GcUtils.Defines.DetectorType.FID);
            // Null and empty results both mean no warning; they are mapped to null to match the
            // InlineData rows.
            Assert.Equal(warning, string.IsNullOrEmpty(result) ? null : result);
        }

        [Fact]
        public void SignalFormChangesTheDetectorsSignal()
        {
            var plugin = Plugin(Sample);
            // buttonSignal opens the signal form that holds numericUpDownFactor. The steps end
            // with two ok.
            Assert.True(Open(plugin, out _, null, "tab=tabPageFrontDetector", "buttonSignal", "numericUpDownFactor=2", "ok", "ok"));
            // SelectSingleNode returns the first DetectorConfig in document order.
            Assert.Equal("2", Node(plugin.Configuration, "InstalledDetectorConfigs/DetectorConfig/SignalConfig/Factor"));
        }
    }
}
