/*
 * Exercises the Hermes configuration plug-in through the host's configuration verb. Each test
 * builds a fresh plug-in loaded with the shipped sample XML. It opens the dialog through an
 * exchange, which records every request the plug-in sends to the driver. The dialog then runs the
 * scripted steps, and the test checks the requests, the return value and the resulting
 * configuration. Show returns true when the dialog closes on "ok" and false on "cancel". Results
 * are read back by XPath from the plug-in's Configuration string.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Brimerel.GCMS.Chromeleon.Hermes.Config;
using Host;
using Mivotor.Chromeleon.DDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hermes.Config.Tests
{
    /// <summary>
    /// The Hermes plug-in as the host uses it: Configuration set, ShowConfigurationDialog with the host's exchange (answered by
    /// its stand-in Hermes driver), the steps run in the dialog once it shows.
    /// </summary>
    public class HermesConfigTests
    {
        /// <summary>
        /// Read once per test class from the output directory, so HermesConfig.xml must be copied
        /// next to the test assembly. It serves both as the plug-in's starting configuration and as
        /// the exchange's configuration.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HermesConfig.xml"));

        /// <summary>
        /// A new plug-in per call keeps one test's edits from leaking into the next.
        /// </summary>
        private static IConfigurationPlugin Plugin()
        {
            IConfigurationPlugin plugin = new HermesDriverConfig();
            plugin.Configuration = Sample;
            return plugin;
        }

        private static bool Open(IConfigurationPlugin plugin, out ConfigVerb.Exchange exchange, params string[] steps)
        {
            // The exchange starts empty of requests, so Requests[0] is always the dialog's opening
            // query and later indexes follow in the order the steps cause them.
            exchange = new ConfigVerb.Exchange("Brimerel.TraceII", Sample, AppDomain.CurrentDomain.BaseDirectory);
            return ConfigVerb.Show(plugin, exchange, steps);
        }

        /// <summary>
        /// The path is relative to the HermesConfig element. If the path is missing,
        /// SelectSingleNode returns null and reading InnerText throws instead of failing an
        /// assertion.
        /// </summary>
        private static string Node(IConfigurationPlugin plugin, string path)
        {
            var doc = new XmlDocument();
            doc.LoadXml(plugin.Configuration);
            return doc.SelectSingleNode("/Configuration/Driver/Device/HermesConfig/" + path).InnerText;
        }

        private static string Output(Action action)
        {
            // Console.Out is process-wide, so this swap relies on the assembly-wide setting that
            // keeps tests from running in parallel. The finally block restores the writer even
            // when the action throws.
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
        public void OpeningAsksWhetherTheGcIsConnected()
        {
            // A cancelled dialog still sends exactly one request, the connection query, whose
            // recorded answer is T.
            Assert.False(Open(Plugin(), out var exchange, "cancel"));
            Assert.Equal("IsConnected -> T", exchange.Requests.Single());
        }

        [Fact]
        public void EditsAreValidatedSentAndKept()
        {
            var plugin = Plugin();
            // Each "tab=" step switches pages before the fields on that page are edited. The first
            // inlet and the first channel are index 0.
            Assert.True(Open(plugin, out var exchange, "textBoxDeviceName=GC_2", "tab=Inlets", "textBoxInletName0=SSL_Front", "tab=Detectors", "textBoxChannelName0=FID_A", "ok"));
            Assert.Equal("GC_2", Node(plugin, "DeviceName"));
            Assert.Equal("SSL_Front", Node(plugin, "Inlet/InletConfig/Name"));
            Assert.Equal("FID_A", Node(plugin, "Detector/DetectorConfig/ChannelName"));
            // Requests[0] is the connection query. On "ok", validation is sent before the
            // configuration, and both happen before the dialog returns true.
            Assert.StartsWith("ValidateConfig:", exchange.Requests[1]);
            Assert.StartsWith("SendConfig:", exchange.Requests[2]);
        }

        [Fact]
        public void GetTakesTheGcsConfiguration()
        {
            var plugin = Plugin();
            // The device name typed before btnGet does not survive: the configuration fetched from
            // the GC replaces it, and the name goes back to the sample's "GC".
            Assert.True(Open(plugin, out var exchange, "textBoxDeviceName=GC_2", "btnGet", "ok"));
            Assert.StartsWith("GetConfig:", exchange.Requests[1]);
            Assert.Equal("GC", Node(plugin, "DeviceName"));
        }

        [Theory]
        [InlineData("textBoxDeviceName=")]
        [InlineData("textBoxDeviceName=fid 1")]
        public void MissingOrRepeatedNameKeepsTheDialogOpen(string step)
        {
            var plugin = Plugin();
            // Each "ok" is refused while the name is empty or repeated. Only "cancel" closes the
            // dialog, which is why Show returns false and no SendConfig request is ever made.
            Assert.False(Open(plugin, out var exchange, step, "ok", "ok", "cancel"));
            Assert.DoesNotContain(exchange.Requests, r => r.StartsWith("SendConfig:"));
            // The plug-in's configuration stays at the sample value because nothing was accepted.
            Assert.Equal("GC", Node(plugin, "DeviceName"));
        }

        [Fact]
        public void ReportAndConnectInfoFollowTheEditedConfiguration()
        {
            var plugin = Plugin();
            Assert.True(Open(plugin, out _, "textBoxDeviceName=GC_2", "textBoxIPAddress=192.168.0.20", "ok"));
            // One tab-indented line per entry of the configuration, each ending in CRLF.
            string[] lines = plugin.ConfigurationReport.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // Because every line ends in CRLF, splitting leaves one empty string after the last
            // line.
            Assert.Equal("", lines.Last());
            // Each non-empty line starts with a single tab followed by visible text.
            Assert.All(lines.Take(lines.Length - 1), line => Assert.Matches("^\t[^\t\r\n]", line));
            Assert.Contains(lines, line => line.Contains("GC_2"));
            Assert.Contains(lines, line => line.Contains("192.168.0.20"));
            // ConnectInfo is taken from the edited IP address, not from the sample.
            Assert.Equal("192.168.0.20", ((IConfigurationDescriptors)plugin).ConnectInfo);
        }

        [Fact]
        public void HelpFollowsThePage()
        {
            // The help identifier is written to the console, so the output is captured. The ID
            // follows the selected tab, here the valve oven page.
            string output = Output(() => Open(Plugin(), out _, "tab=Valve oven", "F1", "cancel"));
            Assert.Contains("help: GENERAL_TABVALVEOVEN", output);
        }
    }
}
