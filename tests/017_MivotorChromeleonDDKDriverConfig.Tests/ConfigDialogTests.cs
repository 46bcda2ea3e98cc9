/*
 * Runs the ELS2100Config dialog the way the host does. Open stores the configuration XML and hands
 * the plug-in, an exchange and step strings to ConfigVerb.Show. The steps are control=value
 * settings, button names, F1, ok or cancel, and the tests expect true after ok and false after
 * cancel or a failed step. Driver builds an exchange that forwards to the real driver, while
 * Replies answers from a dictionary and records each request, so port and demo-file branches can
 * be reached without hardware. Results are read back with Node, an XPath under
 * /Configuration/Driver, or from ConfigurationReport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Host;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.DriverConfig;
using Mivotor.ELS2100Driver;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriverConfig.Tests
{
    /// <summary>
    /// The ELS 2100 dialog as the host opens it: Configuration set, ShowConfigurationDialog with an exchange
    /// forwarding to 035's driver (or, for the rules below the jobs, one that gives set replies), the controls
    /// set once it shows, then OK.
    /// </summary>
    public class ConfigDialogTests
    {
        /// <summary>
        /// Identifier passed to every forwarding exchange that Driver builds.
        /// </summary>
        private static readonly string DriverId = "Mivotor.GarriTro.ELS2100";

        /// <summary>035's default configuration, in demo Read.</summary>
        private static string DefaultRead()
        {
            // Demo Mode is a number string: these tests use "0" for off, "1" for Read and "2" for
            // Write, and the report shows any other number, such as "7", unchanged.
            return SetDemoMode(new ELS2100Driver().Configuration, "1");
        }

        private static string SetDemoMode(string xml, string mode)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Only the Demo Mode parameter's text is replaced; the rest of the driver's default
            // configuration is kept as it is.
            doc.SelectSingleNode("/Configuration/Driver/Parameter[@name=\"Demo Mode\"]").InnerText = mode;
            return doc.OuterXml;
        }

        private static string Node(IConfigurationPlugin plugin, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(plugin.Configuration);
            // Paths are relative to the Driver element, so "Device/Type" reads
            // /Configuration/Driver/Device/Type of the configuration the plug-in holds after the
            // dialog closed.
            return doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText;
        }

        private static bool Open(IConfigurationPlugin plugin, string xml, IConfigDriverExchange exchange, params string[] steps)
        {
            // Configuration must be set first; without it ShowConfigurationDialog returns false,
            // as WithoutConfigurationNoDialogOpens checks.
            plugin.Configuration = xml;
            return ConfigVerb.Show(plugin, exchange, steps);
        }

        private static ConfigVerb.Exchange Driver(string xml)
        {
            // Each call builds a new exchange, so its Requests list only holds the requests of one
            // dialog run.
            return new ConfigVerb.Exchange(DriverId, xml, AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public void DeviceNameIsWrittenToMainDevice()
        {
            var plugin = new ELS2100Config();
            Assert.True(Open(plugin, DefaultRead(), Driver(DefaultRead()), "textBox_DeviceName=ELS left", "ok"));
            Assert.Equal("ELS left", Node(plugin, "Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]"));
        }

        [Fact]
        public void PortListComesFromTheDriverAndTheSelectedPortIsStored()
        {
            var plugin = new ELS2100Config();
            var exchange = Driver(DefaultRead());
            Assert.True(Open(plugin, DefaultRead(), exchange, "ok"));
            // A request is recorded as "request -> reply"; the port reply is '#'-separated, and
            // RemoveEmptyEntries turns an empty reply into zero listed ports.
            string ports = exchange.Requests[0];
            Assert.StartsWith("ListComPorts -> ", ports);
            string[] listed = ports.Substring("ListComPorts -> ".Length).Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            string port = Node(plugin, "Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]");
            // Without ports the combo is disabled and the saved port stays; else a listed port is stored.
            if (listed.Length == 0)
                Assert.Equal("COM1", port);
            else
                Assert.Contains(port, listed);
            // Cooling is expected to be "false" in both branches, with whatever ports the machine
            // has.
            Assert.Equal("false", Node(plugin, "Device/EvaporatorCooling"));
        }

        [Fact]
        public void DemoReadWithoutDemoFilesStoresTheInternalChromatogram()
        {
            var plugin = new ELS2100Config();
            Assert.True(Open(plugin, DefaultRead(), Driver(DefaultRead()), "ok"));
            // OK keeps demo Read, stored as "1".
            Assert.Equal("1", Node(plugin, "Parameter[@name=\"Demo Mode\"]"));
            // The name the driver takes as "no file": 035's own text.
            string driverInternal = new ResourceManager("Mivotor.ELS2100Driver.Properties.Resources", typeof(ELS2100Driver).Assembly).GetString("string_internal");
            Assert.Equal(driverInternal, Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
        }

        [Fact]
        public void ChannelNameAndUsedFlagAreWrittenToChannelOne()
        {
            var plugin = new ELS2100Config();
            Assert.True(Open(plugin, DefaultRead(), Driver(DefaultRead()),
                "tabControl_ELS2100=tabPage_Signals", "textBox_ChannelName=Scatter", "checkBox_Enable=false", "ok"));
            Assert.Equal("Scatter", Node(plugin, "Channels/Channel[@name=\"ELS_1\"]/Parameter[@name=\"Device Name\"]"));
            // Used is stored as "False" with a capital letter, while EvaporatorCooling uses
            // lower-case "false"; the expected strings must keep that casing.
            Assert.Equal("False", Node(plugin, "Channels/Channel[@name=\"ELS_1\"]/Parameter[@name=\"Used\"]"));
            Assert.Equal(StringResource.ELS2100Standard, Node(plugin, "Device/Type"));
        }

        [Fact]
        public void ReportShowsTheAcceptedSettings()
        {
            var plugin = new ELS2100Config();
            Assert.True(Open(plugin, DefaultRead(), Driver(DefaultRead()), "textBox_DeviceName=ELS left", "ok"));
            string report = plugin.ConfigurationReport;
            // Report lines are tab-indented by depth, label and value split by a tab and ended by
            // \r\n: device name and detector type at two tabs, demo mode at three.
            Assert.Contains("\t\t" + StringResource.DeviceName + "\tELS left\r\n", report);
            Assert.Contains("\t\t\t" + StringResource.DemoMode + "\t" + StringResource.Read + "\r\n", report);
            Assert.Contains("\t\t" + StringResource.DetectorType + "\t" + StringResource.ELS2100Standard + "\r\n", report);
        }

        [Fact]
        public void HelpOpensTheTopicOfTheShownTab()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Help requests are seen as "help:" lines on the console, so Console.Out is
            // redirected; the finally restores it even if the dialog throws.
            Console.SetOut(output);
            try
            {
                // F1 is pressed on the General tab and button_Help on the Signals tab, so each
                // help line names the topic of the tab shown at that moment; cancel ends the run.
                Open(new ELS2100Config(), DefaultRead(), Driver(DefaultRead()),
                    "F1", "tabControl_ELS2100=tabPage_Signals", "button_Help", "cancel");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("help: ELS2100Config_General", output.ToString());
            Assert.Contains("help: ELS2100Config_Signals", output.ToString());
        }

        /// <summary>An exchange that gives set replies, for the branches the machine's ports can't reach.</summary>
        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// Keys are exact request strings such as "DetectCoolingOption#COM3"; a request without
            /// an entry gets a null reply.
            /// </summary>
            public Dictionary<string, string> Answers = new Dictionary<string, string>();
            /// <summary>
            /// Every request in arrival order, so a test can check which probes ran and when.
            /// </summary>
            public List<string> Sent = new List<string>();

            public IWin32Window ParentWindow => null;

            public bool DebugMode => false;

            /// <summary>
            /// No port names come through GetPortNames; the tests supply ports through the
            /// ListComPorts answer instead.
            /// </summary>
            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            public void SendReceive(string inputString, out string outputString)
            {
                Sent.Add(inputString);
                Answers.TryGetValue(inputString, out outputString);
            }

            /// <summary>
            /// Goes through the same dictionary and is recorded in Sent as well.
            /// </summary>
            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);
        }

        [Fact]
        public void WithoutConfigurationNoDialogOpens()
        {
            // No Configuration was set, so the call returns false.
            Assert.False(new ELS2100Config().ShowConfigurationDialog(new Replies()));
        }

        [Fact]
        public void CancelLeavesTheConfigurationAsItWas()
        {
            var plugin = new ELS2100Config();
            plugin.Configuration = DefaultRead();
            string before = plugin.Configuration;
            // A changed device name followed by cancel gives false and leaves the configuration
            // string identical.
            Assert.False(ConfigVerb.Show(plugin, Driver(before), "textBox_DeviceName=changed", "cancel"));
            Assert.Equal(before, plugin.Configuration);
        }

        [Theory]
        [InlineData("true#true", "true", true)]
        [InlineData("true#false", "false", false)]
        public void CoolingReplyOfTheChosenPortSetsDetectorType(string reply, string cooling, bool ice)
        {
            var plugin = new ELS2100Config();
            var exchange = new Replies();
            // Demo mode is set to "0" so the chosen port is used; the cooling reply's second field
            // decides here: "true#true" gives cooling "true" and the ice type, "true#false" gives
            // "false" and standard.
            exchange.Answers["ListComPorts"] = "COM1#COM3";
            exchange.Answers["DetectCoolingOption#COM3"] = reply;
            Assert.True(Open(plugin, SetDemoMode(DefaultRead(), "0"), exchange,
                "comboBox_Port=COM3", "tabControl_ELS2100=tabPage_Signals", "ok"));
            Assert.Equal("COM3", Node(plugin, "Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]"));
            Assert.Equal(cooling, Node(plugin, "Device/EvaporatorCooling"));
            Assert.Equal(ice ? StringResource.ELS2100Ice : StringResource.ELS2100Standard, Node(plugin, "Device/Type"));
        }

        [Fact]
        public void UnlistedSavedPortFallsBackToTheFirstAndIsProbedBeforeTheModeIsRead()
        {
            var plugin = new ELS2100Config();
            var exchange = new Replies();
            exchange.Answers["ListComPorts"] = "COM7#COM8";
            Assert.True(Open(plugin, DefaultRead(), exchange, "ok"));
            // The saved port COM1 is not among COM7 and COM8, so the first listed port is taken.
            Assert.Equal("COM7", Node(plugin, "Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]"));
            // The fallback port is probed for cooling before the demo file names are requested.
            Assert.Equal(new[] { "ListComPorts", "DetectCoolingOption#COM7", "ListDemoFileNames" }, exchange.Sent);
        }

        [Fact]
        public void WithoutPortsOnlyReadStaysSelectable()
        {
            // A step on a disabled control fails and cancels the dialog.
            foreach (string step in new[] { "radioButton_DemoModeOff", "radioButton_DemoModeWrite", "comboBox_Port=COM1" })
                Assert.False(Open(new ELS2100Config(), DefaultRead(), new Replies(), step, "ok"));
            // With no ListComPorts answer there are no ports: a step on the off or write option or
            // the port combo fails and the dialog returns false, while Read still accepts OK.
            Assert.True(Open(new ELS2100Config(), DefaultRead(), new Replies(), "radioButton_DemoModeRead", "ok"));
        }

        [Fact]
        public void WithoutPortsOffModeKeepsTheSavedPortAndTheStandardType()
        {
            var plugin = new ELS2100Config();
            // Demo off without ports keeps the saved COM1 and the standard type.
            Assert.True(Open(plugin, SetDemoMode(DefaultRead(), "0"), new Replies(), "ok"));
            Assert.Equal("COM1", Node(plugin, "Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]"));
            Assert.Equal(StringResource.ELS2100Standard, Node(plugin, "Device/Type"));
        }

        [Fact]
        public void ReadWithServerFilesSelectsTheSavedOrFirstFile()
        {
            var plugin = new ELS2100Config();
            var exchange = new Replies();
            exchange.Answers["ListDemoFileNames"] = "a.ELS2100#b.ELS2100";
            // The first run picks b.ELS2100; the second starts again from DefaultRead rather than
            // from that result, and gets the first listed file, a.ELS2100.
            Assert.True(Open(plugin, DefaultRead(), exchange, "comboBox_DemoFileName=b.ELS2100", "ok"));
            Assert.Equal("b.ELS2100", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
            Assert.True(Open(plugin, DefaultRead(), exchange, "ok"));
            Assert.Equal("a.ELS2100", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
        }

        [Fact]
        public void DecliningToOverwriteAnExistingDemoFileClearsTheNameAndTurnsDemoOff()
        {
            var plugin = new ELS2100Config();
            var exchange = new Replies();
            exchange.Answers["ListComPorts"] = "COM1";
            exchange.Answers["ListDemoFileNames"] = "a.ELS2100";
            // The user answers No in the overwrite question that OK raises.
            var answer = new Timer { Interval = 100 };
            // The timer ticks on the UI thread while the dialog is modal; every 100 ms it looks
            // for a visible form titled FileExists, answers No and stops.
            answer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == StringResource.FileExists);
                if (box == null)
                    return;
                answer.Stop();
                box.DialogResult = DialogResult.No;
            };
            answer.Start();
            // The timer is disposed once the dialog has returned.
            using (answer)
                Assert.True(Open(plugin, SetDemoMode(DefaultRead(), "2"), exchange, "ok"));
            // Declining the overwrite leaves an empty file name and Demo Mode "0".
            Assert.Equal("", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
            Assert.Equal("0", Node(plugin, "Parameter[@name=\"Demo Mode\"]"));
        }

        [Theory]
        [InlineData("7", "7")]
        [InlineData("2", "Write")]
        public void ReportNamesTheDemoModeOrKeepsAnUnknownNumber(string mode, string shown)
        {
            // The report is built from Configuration alone, with no dialog shown: mode "2" is
            // named Write, and the unknown "7" is printed as is.
            var plugin = new ELS2100Config();
            plugin.Configuration = SetDemoMode(new ELS2100Driver().Configuration, mode);
            Assert.Contains("\t\t\t" + StringResource.DemoMode + "\t" + shown + "\r\n", plugin.ConfigurationReport);
        }
    }
}
