/*
 * Tests the Fluspeed pump configuration form through the IConfigurationPlugin calls a host makes:
 * setting Configuration, showing the dialog over a driver exchange, then reading Configuration and
 * ConfigurationReport back. Open runs the modal dialog with a Windows Forms timer that waits until
 * the form is visible, runs the test's action once, and cancels the dialog if it is still open.
 * Console output is captured meanwhile so the message and help lines can be asserted. The
 * exchanges come either from the host's ConfigVerb.Exchange or from the Pumps and NoSendReceive
 * classes below. Tests run one at a time, which the capture needs because Console.SetOut is
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Flux.Chromeleon.Fluspeed.Configuration;
using Flux.Chromeleon.Fluspeed.Shared;
using Flux.Rheos.Driver;
using Host;
using Mivotor.Chromeleon.DDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fluspeed.Configuration.Tests
{
    /// <summary>
    /// The Fluspeed dialog as the host opens it: Configuration set, ShowConfigurationDialog with the host's exchange (answered by
    /// its stand-in Fluspeed driver, one simulated pump with four inputs) or with one that gives other replies, then OK or Cancel.
    /// </summary>
    public class PumpConfigurationTests
    {
        /// <summary>
        /// The file is read once from the test output directory, and tests that need other content
        /// derive it from this text with Replace.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FluspeedConfig.xml"));

        private static ConfigVerb.Exchange Host(string xml)
        {
            // The exchange answers driver requests itself and keeps the requests it received in
            // Requests, which the capabilities test counts.
            return new ConfigVerb.Exchange("Brimerel.PumpLPG3400XRS", xml, AppDomain.CurrentDomain.BaseDirectory);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Find searches nested containers too and takes the first match, so a wrong name
            // throws IndexOutOfRangeException from [0].
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Opens the dialog on <paramref name="xml"/>, runs <paramref name="act"/> once it shows, cancels if it is still open; the console output comes back.</summary>
        private static string Open(IConfigurationPlugin plugin, string xml, IConfigDriverExchange exchange, Action<Form> act, out bool accepted)
        {
            // Configuration is set before the dialog is shown, so the dialog opens on this XML.
            plugin.Configuration = xml;
            var form = (Form)plugin;
            // ShowConfigurationDialog blocks in a modal loop, so the action has to run from a
            // Windows Forms timer whose ticks that loop dispatches.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Ticks that arrive before the form is shown are skipped.
                if (!form.Visible)
                    return;
                // Stopping the timer first means the action runs only once.
                timer.Stop();
                act(form);
                // A refused close leaves no result; the dialog is still open then.
                if (form.DialogResult == DialogResult.None)
                    form.CancelButton.PerformClick();
            };
            // Output is redirected for the whole showing, and the original writer is restored in
            // finally even if the dialog throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            timer.Start();
            try
            {
                accepted = plugin.ShowConfigurationDialog(exchange);
            }
            finally
            {
                timer.Dispose();
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static void Ok(Form form)
        {
            form.AcceptButton.PerformClick();
        }

        private static XmlNode Settings(IConfigurationPlugin plugin)
        {
            var doc = new XmlDocument();
            doc.LoadXml(plugin.Configuration);
            // Returns the ConfigurationSettings element of the XML the plugin now holds, or null
            // if that path is absent.
            return doc.SelectSingleNode("/Configuration/Driver/ConfigurationSettings");
        }

        [Fact]
        public void EnumerationListsThePumpAndSelectsTheSavedOne()
        {
            string items = null, selected = null;
            bool okEnabled = false;
            Open(new PumpConfigurationForm(), Sample, Host(Sample), form =>
            {
                var combo = Find<ComboBox>(form, "_deviceIdComboBox");
                // Joining the items with | lets one string assertion check both the entries and
                // their order.
                items = string.Join("|", combo.Items.Cast<object>());
                selected = combo.Text;
                okEnabled = ((Button)form.AcceptButton).Enabled;
            }, out _);
            Assert.Equal("FLUSPEED-SIM-1 (Simulated)", items);
            // The saved pump is preselected, so the combo text equals the only item.
            Assert.Equal(items, selected);
            Assert.True(okEnabled);
        }

        [Fact]
        public void SimulatedPumpShowsTheSimulationInfo()
        {
            string info = null;
            bool shown = false;
            Open(new PumpConfigurationForm(), Sample, Host(Sample), form =>
            {
                var label = Find<Label>(form, "_infoLabel");
                info = label.Text;
                shown = label.Visible;
            }, out _);
            Assert.True(shown);
            Assert.StartsWith("The pump is simulated", info);
        }

        [Fact]
        public void EditedSettingsReachTheConfiguration()
        {
            var plugin = new PumpConfigurationForm();
            Open(plugin, Sample, Host(Sample), form =>
            {
                // PumpDeviceName and SolventBName take the text as typed.
                Find<TextBox>(form, "_pumpDeviceNameTextBox").Text = "LPG";
                Find<TextBox>(form, "_solventBNameTextBox").Text = "MeCN";
                Find<ComboBox>(form, "_pressureUnitsComboBox").SelectedItem = "bar";
                // 350 ms in the text box is stored under HomeTriggerSignalDuration as the XML
                // duration PT0.35S.
                Find<TextBox>(form, "_strokeSyncSignalDurationTextBox").Text = "350";
                Ok(form);
            }, out bool accepted);
            Assert.True(accepted);
            XmlNode settings = Settings(plugin);
            Assert.Equal("LPG", settings["PumpDeviceName"].InnerText);
            Assert.Equal("MeCN", settings["SolventBName"].InnerText);
            Assert.Equal("bar", settings["PressureUnits"].InnerText);
            Assert.Equal("PT0.35S", settings["HomeTriggerSignalDuration"].InnerText);
        }

        [Fact]
        public void OkAsksTheCapabilitiesAndDropsThePortsBeyondThem()
        {
            var plugin = new PumpConfigurationForm();
            var exchange = Host(Sample);
            // Ok as the action accepts at once. The two exchange requests are the pump enumeration
            // made when the dialog opens and the capabilities request made by OK.
            Open(plugin, Sample, exchange, Ok, out bool accepted);
            Assert.True(accepted);
            Assert.Equal(2, exchange.Requests.Count);
            XmlNode settings = Settings(plugin);
            Assert.Equal("0 1 2 3", string.Join(" ", settings.SelectNodes("InputPorts/InputPort/Index").Cast<XmlNode>().Select(n => n.InnerText)));
            Assert.Equal("4", settings.SelectSingleNode("DeviceInfo/HardwareCapabilities/DigInCount").InnerText);
        }

        [Fact]
        public void ReportListsTheEnabledSignalsAndInputs()
        {
            IConfigurationPlugin plugin = new PumpConfigurationForm();
            plugin.Configuration = Sample;
            // The report is split into lines. Tab depth marks nesting: two tabs for a heading and
            // three for its entries.
            string[] report = plugin.ConfigurationReport.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains("\t\tPump ID: FLUSPEED-SIM-1 (Simulated)", report);
            Assert.Contains("\t\t\tSolvent B name: Acetonitrile", report);
            Assert.Contains("\t\t\tStroke sync signal duration: 200 ms", report);
            // Inject and Input5 must be the two lines right after the Inputs heading, in that
            // order.
            int inputs = Array.IndexOf(report, "\t\tInputs");
            Assert.Equal(new[] { "\t\t\tInject", "\t\t\tInput5" }, report.Skip(inputs + 1).Take(2));
            // ConnectInfo is the same pump text that the device combo shows.
            Assert.Equal("FLUSPEED-SIM-1 (Simulated)", ((IConfigurationDescriptors)plugin).ConnectInfo);
        }

        [Fact]
        public void ReportSaysNoneWhereNothingIsEnabled()
        {
            IConfigurationPlugin plugin = new PumpConfigurationForm();
            // Setting every Enabled element to false leaves both lists empty, which the report
            // prints as None.
            string xml = Sample.Replace("<Enabled>true</Enabled>", "<Enabled>false</Enabled>");
            plugin.Configuration = xml;
            string report = plugin.ConfigurationReport;
            Assert.Contains("\t\tSignals" + Environment.NewLine + "\t\t\tNone", report);
            Assert.Contains("\t\tInputs" + Environment.NewLine + "\t\t\tNone", report);
        }

        [Fact]
        public void HelpFollowsTheSelectedTab()
        {
            string output = Open(new PumpConfigurationForm(), Sample, Host(Sample), form =>
            {
                Find<Button>(form, "_helpButton").PerformClick();
                // Switching to the third tab changes the help topic that the next click writes.
                Find<TabControl>(form, "_tabControl").SelectedIndex = 2;
                Find<Button>(form, "_helpButton").PerformClick();
            }, out _);
            Assert.Contains("help: GenLCscLpgPcfConfiguringGeneral", output);
            Assert.Contains("help: GenLCscLpgPcfConfiguringSolvents", output);
        }

        /// <summary>
        /// Each row makes one entry invalid. OK must then show the error list with that entry's
        /// bullet, leave DialogResult at None and write nothing back into Configuration.
        /// </summary>
        [Theory]
        [InlineData("_mainDeviceNameTextBox", "1Pump", "Device name cannot begin with a digit.")]
        [InlineData("_pumpDeviceNameTextBox", "Pump 2", "Device name must be a valid identifier")]
        [InlineData("_solventCNameTextBox", "", "Solvent C name is empty.")]
        [InlineData("_strokeSyncSignalDurationTextBox", "2000", "Stroke sync signal duration must be between 1 and 1000 ms.")]
        [InlineData("_strokeSyncSignalDurationTextBox", "2.5", "Stroke sync signal duration is not a valid integer.")]
        public void InvalidEntryKeepsTheDialogOpenAndTheConfigurationUnchanged(string control, string text, string message)
        {
            var plugin = new PumpConfigurationForm();
            bool stillOpen = false;
            string output = Open(plugin, Sample, Host(Sample), form =>
            {
                Find<TextBox>(form, control).Text = text;
                Ok(form);
                // The result is read right after the click: a refused OK leaves it at None, and
                // Open then cancels the dialog.
                stillOpen = form.DialogResult == DialogResult.None;
            }, out bool accepted);
            Assert.True(stillOpen);
            Assert.False(accepted);
            Assert.Contains("message (Error): The highlighted items are invalid:", output);
            Assert.Contains("• " + message, output);
            // The last input port is read back from Configuration, which must still hold what
            // Sample set, since the refused OK wrote nothing.
            Assert.Equal("false", Settings(plugin)["InputPorts"].LastChild["Enabled"].InnerText);
        }

        [Fact]
        public void AfterARefusedOkTheCorrectedEntryIsTaken()
        {
            IConfigurationPlugin plugin = new PumpConfigurationForm();
            plugin.Configuration = Sample;
            // Through the host's steps: OK refused (the dialog stays open), the name corrected, OK again. Should the steps stop
            // after the refusal, the watchdog cancels the dialog.
            var watchdog = new Timer { Interval = 20000 };
            // Setting DialogResult on a modal form ends its loop, so the watchdog turns a stuck
            // run into a failed assertion instead of a hang.
            watchdog.Tick += (s, e) => ((Form)plugin).DialogResult = DialogResult.Cancel;
            watchdog.Start();
            try
            {
                // A "control=value" step sets a text, and "ok" presses OK. The first OK is refused
                // because of the leading digit, and the second succeeds with Pump1.
                Assert.True(ConfigVerb.Show(plugin, Host(Sample), "_mainDeviceNameTextBox=1Pump", "ok", "_mainDeviceNameTextBox=Pump1", "ok"));
            }
            finally
            {
                watchdog.Dispose();
            }
            // The main device name text box writes PumpModuleDeviceName.
            Assert.Equal("Pump1", Settings(plugin)["PumpModuleDeviceName"].InnerText);
        }

        /// <summary>An exchange whose driver lists the pumps given (until <see cref="Failing"/> is set), and fails the capabilities request.</summary>
        private sealed class Pumps : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// These pumps are returned, in the order given, for every successful enumeration.
            /// </summary>
            private readonly DeviceInfo[] m_Devices;

            /// <summary>
            /// Failing is checked on each request, so a test can set it while the dialog is open to
            /// make the next enumeration fail.
            /// </summary>
            public bool Failing;

            public Pumps(params DeviceInfo[] devices)
            {
                m_Devices = devices;
            }

            public IWin32Window ParentWindow => null;

            public bool DebugMode => false;

            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            /// <summary>
            /// Both entry points share one implementation.
            /// </summary>
            public void SendReceive(string inputString, out string outputString) => SendReceiveEx(inputString, out outputString);

            public void SendReceiveEx(string inputString, out string outputString)
            {
                // Requests arrive compressed and serialized, and they are unpacked in the reverse
                // of the way the response is packed below.
                var request = ObjectSerializer.Deserialize<SendReceiveRequest>(StringCompressor.Decompress(inputString));
                // Only an enumeration succeeds, and only while Failing is false. Every other
                // request, such as the capabilities request on OK, gets a Failure carrying "pump
                // gone".
                var response = request.Code == SendReceiveRequest.RequestCode.DeviceEnumeration && !Failing
                    ? new SendReceiveResponse { Response = ObjectSerializer.Serialize(new DeviceEnumerationResponse { DeviceInfos = m_Devices.ToList() }) }
                    : new SendReceiveResponse { Code = SendReceiveResponse.ResponseCode.Failure, Description = "pump gone" };
                outputString = StringCompressor.Compress(ObjectSerializer.Serialize(response));
            }
        }

        private static DeviceInfo Usb(string address)
        {
            // Only the comm type and the address are set, and the combo shows such a device as its
            // address followed by "(Usb)".
            return new DeviceInfo { ConnectionInfo = new ConnectionInfo { CommType = new CommType { Code = CommTypeCode.Usb }, Address = address } };
        }

        [Fact]
        public void WithoutPumpsOnlyGeneralIsOpenAndTheSavedPumpIsReportedMissing()
        {
            // The flags start true so the assertions fail unless the action actually read them as
            // false.
            bool okEnabled = true, devicesEnabled = true;
            string info = null;
            // An empty pump list leaves OK and the devices tab disabled, and the pump saved in
            // Sample is reported missing in a warning.
            string output = Open(new PumpConfigurationForm(), Sample, new Pumps(), form =>
            {
                okEnabled = ((Button)form.AcceptButton).Enabled;
                devicesEnabled = Find<TabPage>(form, "_devicesTabPage").Enabled;
                info = Find<Label>(form, "_infoLabel").Text;
            }, out _);
            Assert.False(okEnabled);
            Assert.False(devicesEnabled);
            Assert.Equal("No Fluspeed pumps detected.", info);
            Assert.Contains("message (Warning): The configured pump FLUSPEED-SIM-1 (Simulated) is not listed.", output);
        }

        [Fact]
        public void RealPumpsAreListedFirstAndAFreshConfigurationMissesNothing()
        {
            string items = null;
            string output = Open(new PumpConfigurationForm(), ConfigurationSettingsHelper.DefaultConfigurationXml,
                new Pumps(FluspeedDriver.Devices[0], Usb("USB-7")), form => items = string.Join("|", Find<ComboBox>(form, "_deviceIdComboBox").Items.Cast<object>()), out _);
            Assert.Equal("USB-7 (Usb)|FLUSPEED-SIM-1 (Simulated)", items);
            // The default configuration names no pump, so no missing-pump warning is written.
            Assert.DoesNotContain("not listed", output);
        }

        [Fact]
        public void FailedCapabilitiesRequestKeepsTheDialogOpen()
        {
            // The enumeration succeeds, so the dialog opens normally. OK then fails on the
            // capabilities request, the error is shown, and Open cancels the dialog that is still
            // open.
            string output = Open(new PumpConfigurationForm(), Sample, new Pumps(FluspeedDriver.Devices[0]), Ok, out bool accepted);
            Assert.False(accepted);
            Assert.Contains("message (Error): Failed to apply settings: pump gone", output);
        }

        [Fact]
        public void FailedRefreshShowsItsMessageAndKeepsTheDialogOpen()
        {
            var pumps = new Pumps(FluspeedDriver.Devices[0]);
            bool open = false;
            string output = Open(new PumpConfigurationForm(), Sample, pumps, form =>
            {
                // Failing is set only after the dialog opens, so the first enumeration still lists
                // the pump and the refresh is the request that fails.
                pumps.Failing = true;
                Find<Button>(form, "_refreshDeviceIdsButton").PerformClick();
                open = form.Visible;
            }, out _);
            Assert.True(open);
            Assert.Contains("message (Error): pump gone", output);
        }

        [Fact]
        public void ReopenedDialogListsEachUnitAndColumnOnce()
        {
            var plugin = new PumpConfigurationForm();
            int units = 0, columns = 0;
            // The first showing does nothing and is cancelled. The second checks that loading
            // again did not append units or columns a second time.
            Open(plugin, Sample, Host(Sample), form => { }, out _);
            Open(plugin, Sample, Host(Sample), form =>
            {
                units = Find<ComboBox>(form, "_pressureUnitsComboBox").Items.Count;
                columns = Find<DataGridView>(form, "_signalsDataGridView").Columns.Count;
                // Mono keeps the last result of the first showing; the dialog closes on a new one.
                form.DialogResult = DialogResult.None;
            }, out _);
            // Three pressure units and four signal columns are the counts a single load gives.
            Assert.Equal(3, units);
            Assert.Equal(4, columns);
        }

        [Fact]
        public void HostWithoutSendReceiveIsRefused()
        {
            IConfigurationPlugin plugin = new PumpConfigurationForm();
            // An exchange that does not implement IConfigSendReceive is refused with this message,
            // and Assert.Throws requires the exact type, NullReferenceException.
            var e = Assert.Throws<NullReferenceException>(() => plugin.ShowConfigurationDialog(new NoSendReceive()));
            Assert.Equal("The host offers no send/receive to the driver.", e.Message);
        }

        /// <summary>
        /// NoSendReceive implements only IConfigDriverExchange, without the send/receive interface
        /// that Pumps adds.
        /// </summary>
        private sealed class NoSendReceive : IConfigDriverExchange
        {
            public IWin32Window ParentWindow => null;

            public bool DebugMode => false;

            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";
        }
    }
}
