/*
 * Tests the LC200 UV configuration plugin (TalraTra) through ConfigVerb.Show. The exchange is a
 * Replies object that answers each SendReceive request from a fixed dictionary, which fills the
 * port, demo file and wavelength range lists. Set edits one node of the sample and returns the new
 * XML; Node reads a node back from the plugin's Configuration. Both resolve their XPath under
 * /Configuration/Driver. Parallel runs are off because tests capture console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GalleVan.LC200Series.TalraTra;
using Host;
using Mivotor.Chromeleon.DDK;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalraTra.Tests
{
    /// <summary>
    /// The LC200 UV dialog as the host opens it: Configuration set from the sample (demo Read, isocratic.dat, 190-380),
    /// ShowConfigurationDialog with an exchange that lists set ports, demo files and ranges, steps, then OK.
    /// </summary>
    public class UVConfigTests
    {
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LC200UV.xml"));
        /// <summary>
        /// Unclosed XPath prefix: callers append the parameter name and "\"]".
        /// </summary>
        private const string Channel = "Channels/Channel[@name=\"UV_VIS\"]/Parameter[@name=\"";

        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// Keyed by the exact request text, with list entries joined by '#'. Any other request
            /// makes the dictionary indexer in SendReceive throw KeyNotFoundException.
            /// </summary>
            public Dictionary<string, string> Answers = new Dictionary<string, string>
            {
                { "ListComPorts", "COM1#COM3" },
                { "ListDemoFileNames", "gradient.dat#isocratic.dat" },
                { "ListWavelengthRanges", "190-380#380-700" },
            };

            public IWin32Window ParentWindow => null;

            public bool DebugMode => false;

            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            public void SendReceive(string inputString, out string outputString) => outputString = Answers[inputString];

            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);
        }

        private static IConfigurationPlugin Open(string xml, bool accepted, params string[] steps)
        {
            IConfigurationPlugin plugin = new GalleVan.LC200Series.TalraTra.TalraTra();
            plugin.Configuration = xml;
            // The assertion sits in the helper, so every call states whether the steps end with
            // the dialog accepted.
            Assert.Equal(accepted, ConfigVerb.Show(plugin, new Replies(), steps));
            return plugin;
        }

        private static string Node(IConfigurationPlugin plugin, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(plugin.Configuration);
            return doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText;
        }

        private static string Set(string xpath, string value)
        {
            var doc = new XmlDocument();
            doc.LoadXml(Sample);
            // Works on a fresh parse of Sample, so Sample itself stays unchanged between tests.
            doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText = value;
            return doc.OuterXml;
        }

        [Fact]
        public void OkWritesAllNineNodes()
        {
            IConfigurationPlugin plugin = Open(Sample, true, "textBoxDeviceName=UV_2", "radioButtonOff", "comboBoxCOMPort=COM3",
                "tab=tabPageSignals", "textBoxChannel=UV_A", "comboBoxWavelengthRange=380-700", "textBoxSamples=20", "checkBoxEnable=False", "ok");
            Assert.Equal("UV_2", Node(plugin, "Device/Parameter[@name=\"Device Name\"]"));
            Assert.Equal("0", Node(plugin, "Parameter[@name=\"Demo Mode\"]"));
            Assert.Equal("COM3", Node(plugin, "Communication/Parameter[@name=\"Port\"]"));
            // The demo file keeps its stored value even after demo mode is switched off.
            Assert.Equal("isocratic.dat", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
            Assert.Equal("UV_A", Node(plugin, Channel + "Device Name\"]"));
            Assert.Equal("20", Node(plugin, Channel + "Samples Per Buffer\"]"));
            Assert.Equal("380-700", Node(plugin, Channel + "Wavelength Range\"]"));
            Assert.Equal("False", Node(plugin, Channel + "Used\"]"));
            // Renaming the "Samples Per Buffer" parameter in the sample makes Open end in a
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Open(Sample.Replace("Samples Per Buffer", "Samples"), false));
        }

        [Fact]
        public void ListedValuesArePreselectedElseTheFirst()
        {
            IConfigurationPlugin plugin = Open(Sample, true, "ok");
            Assert.Equal("isocratic.dat", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
            Assert.Equal("190-380", Node(plugin, Channel + "Wavelength Range\"]"));
            // 200-600 is not in the listed ranges, so the first listed one, 190-380, is written.
            // Likewise COM7 below falls back to COM1.
            plugin = Open(Set(Channel + "Wavelength Range\"]", "200-600"), true, "ok");
            Assert.Equal("190-380", Node(plugin, Channel + "Wavelength Range\"]"));
            Assert.Equal("COM1", Node(Open(Set("Communication/Parameter[@name=\"Port\"]", "COM7"), true, "ok"), "Communication/Parameter[@name=\"Port\"]"));
        }

        [Fact]
        public void DemoModesEnableTheirControlsAndWriteRefusesTheNameDemo()
        {
            // The sample is in demo Read mode, where the port box is disabled and the step prints
            // an error. With demo off, the demo file box is disabled instead. Neither run ends
            // with ok, so both expect false.
            Assert.Contains("comboBoxCOMPort is disabled", ConsoleOutput.Of(() => Open(Sample, false, "comboBoxCOMPort=COM3")));
            Assert.Contains("comboBoxDemoFileName is disabled", ConsoleOutput.Of(() => Open(Sample, false, "radioButtonOff", "comboBoxDemoFileName=gradient.dat")));
            // In Write mode a new name can be typed; "Demo" in any case is refused with a message box (closed by the second ok).
            IConfigurationPlugin plugin = Open(Sample, true, "radioButtonWrite", "comboBoxDemoFileName=DEMO", "ok", "ok", "comboBoxDemoFileName=run1.dat", "ok");
            // Write mode is stored as "2", off as "0".
            Assert.Equal("2", Node(plugin, "Parameter[@name=\"Demo Mode\"]"));
            Assert.Equal("run1.dat", Node(plugin, "Parameter[@name=\"Demo Filename\"]"));
        }

        [Fact]
        public void NamesAreCheckedWhenChangedOnly()
        {
            // "validate" runs the check on the edited control. The 25-character name exceeds the
            // 24-character limit. "UV" restores a valid name before the tab switch, so only the
            // channel error follows.
            string printed = ConsoleOutput.Of(() => Open(Sample, false,
                "textBoxDeviceName=", "validate", "textBoxDeviceName=UV-1", "validate", "textBoxDeviceName=" + new string('U', 25), "validate",
                "textBoxDeviceName=UV", "tab=tabPageSignals", "textBoxChannel=1ch", "validate", "cancel"));
            Assert.Contains("error: textBoxDeviceName: The name must not be empty.", printed);
            Assert.Contains("error: textBoxDeviceName: The name must not start with a digit and may contain only letters, digits, '_' and '%'.", printed);
            Assert.Contains("error: textBoxDeviceName: The name must not be longer than 24 characters.", printed);
            Assert.Contains("error: textBoxChannel: The name must not start with a digit", printed);
            // A stored name that breaks the rules passes until it is edited.
            Assert.Equal("1UV", Node(Open(Set("Device/Parameter[@name=\"Device Name\"]", "1UV"), true, "validate", "ok"), "Device/Parameter[@name=\"Device Name\"]"));
        }

        [Fact]
        public void ReportFollowsDemoModeAndChannelUse()
        {
            // Carriage returns are stripped so the comparison holds whatever newline the report
            // uses. Read mode lists the demo file, off mode lists the port, and an unused channel
            // shows "not used".
            string read = Open(Sample, true, "ok").ConfigurationReport.Replace("\r", "");
            Assert.Equal("\tDEVICE NAME:  UV\n\tDEMO MODE: read\n\tDEMO FILE:  isocratic.dat\n\tCHANNEL UV_VIS\n\t\tNAME:  UV_VIS_1\n\t\tWAVELENGTH RANGE:  190-380\n", read);
            string off = Open(Sample, true, "radioButtonOff", "tab=tabPageSignals", "checkBoxEnable=False", "ok").ConfigurationReport.Replace("\r", "");
            Assert.Equal("\tDEVICE NAME:  UV\n\tPORT:  COM1\n\tDEMO MODE: off\n\tCHANNEL UV_VIS\n\t\tnot used\n", off);
            IConfigurationPlugin plugin = new GalleVan.LC200Series.TalraTra.TalraTra();
            // A non-numeric demo mode makes the report throw FormatException.
            plugin.Configuration = Set("Parameter[@name=\"Demo Mode\"]", "on");
            Assert.Throws<FormatException>(() => plugin.ConfigurationReport);
        }

        [Fact]
        public void HelpTopicFollowsTheTab()
        {
            // F1 on the first tab and buttonHelp on the signals tab give different topics. Trim
            // removes the "\r" left by splitting on '\n'.
            string printed = ConsoleOutput.Of(() => Open(Sample, true, "F1", "tab=tabPageSignals", "buttonHelp", "ok"));
            Assert.Equal(new[] { "help: ConfigSystemSettings", "help: ConfigSignals" },
                printed.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("help:")).ToArray());
        }
    }
}
