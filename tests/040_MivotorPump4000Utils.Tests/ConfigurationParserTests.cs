/*
 * Tests ConfigurationParser against one XML driver configuration template. Parse fills the {DEMO},
 * {ADDRESS}, {TYPE}, {RANGE} and {DRIVER} placeholders for each test. Every test builds its own
 * parser, so the constant template is the only thing tests share. The tests check reading of
 * driver, device, channel, relay, input and column values, and pump type parsing. They also check
 * the demo-mode and double-flow rules, the defaults returned for duplicated or unreadable
 * parameters, and the insertion of a missing PurgePort node into the document.
 */
using System.Xml;
using Mivotor.Pump4000Utils;
using Xunit;

namespace Pump4000Utils.Tests
{
    public class ConfigurationParserTests
    {
        /// <summary>
        /// The channel counts asserted below depend on these supportedtype values: P is HPG_32, T
        /// is HPG_32SERVICE, C is NCP_32SERVICE and D is DEBUG.
        /// </summary>
        private const string Config =
            "<Configuration><Driver timebase=\"3\">" +
            "<Parameter name=\"Version\">2</Parameter><Parameter name=\"Demo Mode\">{DEMO}</Parameter>" +
            "<Parameter name=\"Debug File\">pump.log</Parameter>{DRIVER}" +
            "<Communication>{ADDRESS}</Communication>" +
            "<Device name=\"MainDevice\"><Parameter name=\"Type\">{TYPE}</Parameter><Parameter name=\"Degasser\">Internal</Parameter></Device>" +
            "<Device name=\"Pump\"><Parameter name=\"Instruments\">1</Parameter><Parameter name=\"MaxPurgeFlow\">8.5</Parameter>" +
            "<Parameter name=\"HasCurve\">1</Parameter><Parameter name=\"CoronaStopFlow\">false</Parameter>" +
            "<Limits><Flow><Maximum>10</Maximum><RangeMaximum>{RANGE}</RangeMaximum></Flow></Limits>" +
            "<Solvents><Number>2</Number><A>Water</A><B>Acetonitrile</B></Solvents></Device>" +
            "<Channels><Channel name=\"P\" supportedtype=\"HPG_32\"><Parameter name=\"Enabled\">true</Parameter>" +
            "<Parameter name=\"Factor\" digits=\"2\">0.1</Parameter></Channel>" +
            "<Channel name=\"T\" supportedtype=\"HPG_32SERVICE\" hidden=\"true\"><Parameter name=\"Type\">Temperature</Parameter></Channel>" +
            "<Channel name=\"C\" supportedtype=\"NCP_32SERVICE\"/><Channel name=\"D\" supportedtype=\"DEBUG\"/></Channels>" +
            "<Relays><Relay name=\"Relay_1\"><Parameter name=\"Enabled\">true</Parameter><Parameter name=\"Name\">Waste</Parameter></Relay></Relays>" +
            "<Inputs><Input name=\"Input_1\"><Parameter name=\"Enabled\">true</Parameter></Input></Inputs>" +
            "<Columns><Column name=\"Column_1\"><Parameter name=\"Name\">C18</Parameter></Column></Columns>" +
            "</Driver></Configuration>";

        /// <summary>
        /// The defaults describe a non-demo HPG-3200BX pump on USB1 whose flow RangeMaximum of 5 is
        /// below its Maximum of 10. Each argument replaces its placeholder verbatim, so an address
        /// of "" removes the Address parameter entirely.
        /// </summary>
        private static ConfigurationParser Parse(string demo = "false", string address = "<Parameter name=\"Address\">USB1</Parameter>",
            string type = "HPG-3200BX", string range = "5", string driver = "")
        {
            return new ConfigurationParser(Config.Replace("{DEMO}", demo).Replace("{ADDRESS}", address).Replace("{TYPE}", type)
                .Replace("{RANGE}", range).Replace("{DRIVER}", driver));
        }

        [Fact]
        public void DriverConfigurationIsRead()
        {
            var cfg = Parse(demo: "true");
            Assert.Equal(2, cfg.DriverConfigurationVersion());
            // The expected 3 matches the Driver element's timebase attribute.
            Assert.Equal(3, cfg.GetDriverInstrumentMap());
            Assert.Equal("pump.log", cfg.DebugFileName);
            Assert.Equal("USB1", cfg.USBAddress);
            Assert.True(cfg.IsDemoMode);
            Assert.Equal(1, cfg.GetDeviceInstrumentMap("Pump"));
            // MainDevice has no Instruments parameter and is still expected to map to 3, the
            // driver's value, while Pump's own Instruments parameter gives 1.
            Assert.Equal(3, cfg.GetDeviceInstrumentMap("MainDevice"));
            Assert.Equal("Pump", cfg.GetDeviceName("Pump"));
            Assert.Equal(8.5, cfg.MaxPurge("Pump"));
            Assert.True(cfg.HasCurve("Pump"));
            Assert.False(cfg.CoronaSupportEnabled("Pump"));
            Assert.Equal(10, cfg.IntLimitParameter("Pump", "Flow", "Maximum", 0));
            Assert.Equal(2, cfg.NumberOfSolvents("Pump"));
            // Index 1 selects the second solvent listed.
            Assert.Equal("Acetonitrile", cfg.SolventName("Pump", 1));
            Assert.True(cfg.ChannelEnabled("P"));
            Assert.Equal(0.1, cfg.ChannelFactor("P"));
            Assert.Equal(2, cfg.ChannelDigits("P"));
            Assert.Equal(Pump4000_ChannelTypes.Temperature, cfg.ChannelType("T"));
            Assert.True(cfg.ChannelIsHidden("T"));
            Assert.Equal("Waste", cfg.RelayName("Relay_1"));
            Assert.True(cfg.RelayEnabled("Relay_1"));
            Assert.True(cfg.InputEnabled("Input_1"));
            Assert.Equal("C18", cfg.ColumnName("Column_1"));
            // Column_1 has no Enabled parameter, so it is expected to count as disabled.
            Assert.False(cfg.ColumnEnabled("Column_1"));
        }

        [Fact]
        public void PumpTypeIsParsedWithItsFirstDashRemoved()
        {
            var cfg = Parse();
            // "HPG-3200BX" matches HPG3200BX once its single dash is dropped; with "HPG-3200-BX"
            // removing only the first dash leaves no match, so the result is Unknown.
            Assert.Equal(Pump4000_DriverTypes.HPG3200BX, cfg.PumpDriverType);
            Assert.Equal(Pump4000_DegasserTypes.Internal, cfg.DegasserType);
            Assert.Equal(Pump4000_ModelIDs.Unknown, cfg.PumpSubType);
            Assert.Equal(Pump4000_DriverTypes.Unknown, Parse(type: "HPG-3200-BX").PumpDriverType);
            Assert.Equal(Pump4000_DriverTypes.Unknown, Parse(type: "XYZ").PumpDriverType);
        }

        [Fact]
        public void PumpViewFollowsTheAdditionalDebugInfoFlag()
        {
            // With no Additional Debug Info parameter the pump view is on; only an explicit false
            // turns it off.
            Assert.True(Parse().ActivatePumpView);
            Assert.True(Parse(driver: "<Parameter name=\"Additional Debug Info\">true</Parameter>").ActivatePumpView);
            Assert.False(Parse(driver: "<Parameter name=\"Additional Debug Info\">false</Parameter>").ActivatePumpView);
        }

        [Fact]
        public void DemoModeIsOnWithoutAnAddress()
        {
            // The Demo Mode parameter says false here, yet a missing or empty Address is expected
            // to switch demo mode on.
            Assert.False(Parse().IsDemoMode);
            Assert.True(Parse(address: "").IsDemoMode);
            Assert.True(Parse(address: "<Parameter name=\"Address\"></Parameter>").IsDemoMode);
        }

        [Fact]
        public void DuplicatedOrUnreadableParametersGiveTheDefault()
        {
            // A second Debug File makes that parameter duplicated, and Debug Mode holds "yes",
            // which is not a boolean.
            var cfg = Parse(driver: "<Parameter name=\"Debug File\">other.log</Parameter><Parameter name=\"Debug Mode\">yes</Parameter>");
            // For a duplicated parameter the caller's default "-" comes back, not either file
            // name.
            Assert.Equal("-", cfg.DriverParameter("Debug File", "-"));
            // IsDebugMode throws on the unreadable value, while DriverFlag returns its supplied
            // default of true instead.
            Assert.Throws<System.FormatException>(() => cfg.IsDebugMode);
            Assert.True(cfg.DriverFlag("", "Debug Mode", true));
            // 8.5 is not an integer, so the default 7 is returned.
            Assert.Equal(7, cfg.IntDeviceParameter("Pump", "MaxPurgeFlow", 7));
            // MainDevice has no MaxPurgeFlow, and 5.0 is expected as the fallback.
            Assert.Equal(5.0, cfg.MaxPurge("MainDevice"));
        }

        [Fact]
        public void ChannelCountsIncludeServiceChannels()
        {
            var cfg = Parse();
            // "HPG_32" counts both P and T, but "HPG" counts none, so sharing a bare prefix is not
            // enough to match.
            Assert.Equal(2, cfg.NumberOfChannels("HPG_32"));
            Assert.Equal(0, cfg.NumberOfChannels("HPG"));
            Assert.Equal(2, cfg.NumberOfDebugChannels);
            // T and C are the two channels whose types end in SERVICE.
            Assert.Equal(2, cfg.GetChannelNodeListPattern("SERVICE").Count);
        }

        [Fact]
        public void DoubleFlowModeNeedsHpg3200BxAndALowerRangeMaximum()
        {
            // Only an HPG-3200BX whose range maximum is below 10 is in double-flow mode; a range
            // of 10 or another pump type is not.
            Assert.True(Parse().IsInDoubleFlowMode);
            Assert.False(Parse(range: "10").IsInDoubleFlowMode);
            Assert.False(Parse(type: "HPG-3x00RS").IsInDoubleFlowMode);
        }

        [Fact]
        public void MissingPurgePortIsAddedAfterMaxPurgeFlowOnce()
        {
            var cfg = Parse();
            // Pump has no PurgePort, so this first call is expected to insert an empty one right
            // after MaxPurgeFlow.
            XmlNode port = cfg.GetPurgePortNode("Pump");
            Assert.Equal("MaxPurgeFlow", port.PreviousSibling.Attributes["name"].Value);
            Assert.Contains("<Parameter name=\"MaxPurgeFlow\">8.5</Parameter><Parameter name=\"PurgePort\" />", cfg.XML);
            // The second call returns the inserted node rather than adding another.
            Assert.Same(port, cfg.GetPurgePortNode("Pump"));
            // MainDevice, which has no MaxPurgeFlow, gets null.
            Assert.Null(cfg.GetPurgePortNode("MainDevice"));
        }
    }
}
