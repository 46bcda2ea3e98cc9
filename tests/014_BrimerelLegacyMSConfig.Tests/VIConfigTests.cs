/*
 * Drives the VIConfig dialog through the host's ConfigVerb with a scripted list of steps, then
 * reads back the parameters the dialog wrote into its configuration XML. The fake exchange,
 * Replies, answers the driver's requests from a dictionary and answers False to anything else.
 * Tests add keys to it to simulate a type already in use or a different machine. The constructor
 * reseeds the registry before every test, which matters because one test deletes the devices key.
 * Steps either set a control to a value or act, as with ok, cancel, validate and tab. Refusals and
 * errors are printed to the console and captured with ConsoleOutput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Brimerel.LegacyMSConfig;
using Host;
using Mivotor.Chromeleon.DDK;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LegacyMSConfig.Tests
{
    /// <summary>
    /// The legacy MS dialog as the host opens it, on the registry that samples/014/devices.reg seeds (ltq and tsq
    /// managed by this driver, orbitrap not), with an exchange that answers the driver's three requests.
    /// </summary>
    public class VIConfigTests
    {
        /// <summary>
        /// The minimal configuration holds a MainDevice with only DeviceName MS and MSType tsq, so
        /// loading must add every other parameter.
        /// </summary>
        private const string Xml = "<Configuration><Driver><Device name=\"MainDevice\"><Parameter name=\"DeviceName\">MS</Parameter>"
                                   + "<Parameter name=\"MSType\">tsq</Parameter></Device></Driver></Configuration>";

        public VIConfigTests()
        {
            // xUnit creates a new instance for each test, so this import runs before every test
            // and undoes the registry changes made by earlier ones.
            RegistryVerb.Import(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.reg")));
        }

        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// The file list is separated and ended by '#'. The machine name matches the local one,
            /// and a different name makes the dialog refuse, as the last test shows.
            /// </summary>
            public Dictionary<string, string> Answers = new Dictionary<string, string>
            {
                { "GetVirtualModeFiles", "caffeine.raw#reserpine.raw#" },
                { "GetMachineName", Environment.MachineName },
            };
            public bool Debug;

            public IWin32Window ParentWindow => null;

            public bool DebugMode => Debug;

            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            /// <summary>
            /// Any request without an entry, such as an in-use query the test did not add, is
            /// answered with the string False.
            /// </summary>
            public void SendReceive(string inputString, out string outputString)
            {
                if (!Answers.TryGetValue(inputString, out outputString))
                    outputString = "False";
            }

            /// <summary>
            /// The extended call answers exactly as SendReceive does.
            /// </summary>
            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);
        }

        /// <summary>
        /// Sets the XML, shows the dialog with the steps and asserts whether it closed accepted. It
        /// returns the plug-in so that the stored parameters can be read.
        /// </summary>
        private static VIConfig Open(Replies exchange, bool accepted, params string[] steps)
        {
            var plugin = new VIConfig { Configuration = Xml };
            Assert.Equal(accepted, ConfigVerb.Show(plugin, exchange, steps));
            return plugin;
        }

        /// <summary>
        /// The XPath picks the first parameter with that name under any Device. If there is none,
        /// reading InnerText throws NullReferenceException.
        /// </summary>
        private static string Parameter(VIConfig plugin, string name)
        {
            var doc = new XmlDocument();
            doc.LoadXml(plugin.Configuration);
            return doc.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name=\"" + name + "\"]").InnerText;
        }


        [Fact]
        public void LoadAddsEveryMissingParameterWithItsDefault()
        {
            var plugin = new VIConfig { Configuration = Xml };
            // Setting Configuration alone fills in the defaults, without the dialog ever opening.
            Assert.Equal("False", Parameter(plugin, "TemporarilyUsedInXCalibur"));
            Assert.Equal("False", Parameter(plugin, "HardwareSync"));
            Assert.Equal("False", Parameter(plugin, "LogCommunication"));
            Assert.Equal("True", Parameter(plugin, "FollowTheVIDisconnect"));
            Assert.Equal("None", Parameter(plugin, "SimulationMode"));
            Assert.Equal("", Parameter(plugin, "SimulationFile"));
            Assert.Equal("", Parameter(plugin, "DeviceFamily"));
            // Without a device named MainDevice, the load throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new VIConfig { Configuration = Xml.Replace("MainDevice", "Other") });
        }

        [Fact]
        public void TheTypesThisDriverManagesAreListedAndTheChosenKeyIsStored()
        {
            // Accepting without changes keeps tsq. Picking an entry by its display text stores
            // that entry's registry key, ltq.
            VIConfig plugin = Open(new Replies(), true, "ok");
            Assert.Equal("tsq", Parameter(plugin, "MSType"));
            plugin = Open(new Replies(), true, "comboBoxDeviceType=LTQ linear ion trap", "ok");
            Assert.Equal("ltq", Parameter(plugin, "MSType"));
            // A type the registry does not mark for this driver is not listed, so the step fails
            // and the dialog ends refused.
            string printed = ConsoleOutput.Of(() => Open(new Replies(), false, "comboBoxDeviceType=Orbitrap", "ok"));
            Assert.Contains("comboBoxDeviceType lists no Orbitrap", printed);
        }

        [Fact]
        public void WithoutInstalledTypesOkIsDisabled()
        {
            // Deleting the devices key leaves no installed types. The constructor restores the key
            // for the next test.
            RegistryVerb.Import(new[] { "[-HKEY_LOCAL_MACHINE\\Software\\Finnigan\\XCalibur\\Devices]" });
            string printed = ConsoleOutput.Of(() => Open(new Replies(), false, "validate", "button_OK"));
            Assert.Contains("error: comboBoxDeviceType: No mass spectrometer device is installed.", printed);
            Assert.Contains("button_OK is disabled", printed);
        }

        [Fact]
        public void SimulationStoresReadAndTheFileAndDropsXCaliburAndHardwareSync()
        {
            // Both boxes are ticked before simulation is switched on, yet both end up stored as
            // False. The mode becomes Read and the family Simulation.
            VIConfig plugin = Open(new Replies(), true, "checkBoxHardwareSync=True", "checkBoxXCalibur=True", "checkBoxSimulationMode=True", "comboBoxSimulationFile=reserpine.raw", "ok");
            Assert.Equal("Read", Parameter(plugin, "SimulationMode"));
            Assert.Equal("reserpine.raw", Parameter(plugin, "SimulationFile"));
            Assert.Equal("Simulation", Parameter(plugin, "DeviceFamily"));
            Assert.Equal("False", Parameter(plugin, "HardwareSync"));
            Assert.Equal("False", Parameter(plugin, "TemporarilyUsedInXCalibur"));
            // ConnectInfo appends (simulation) to the type key.
            Assert.Equal("tsq (simulation)", plugin.ConnectInfo);
            // Simulation on preselects the first file listed.
            Assert.Equal("caffeine.raw", Parameter(Open(new Replies(), true, "checkBoxSimulationMode=True", "ok"), "SimulationFile"));
        }

        [Fact]
        public void ATypeInUseInXCaliburKeepsItsStoredFlag()
        {
            var exchange = new Replies();
            // The query key is the request name followed by the type key, with each ended by '#'.
            exchange.Answers["IsUsedInXCalibur#ltq#"] = "True";
            // The answer counts once the type is chosen in the open dialog.
            string printed = ConsoleOutput.Of(() => Open(exchange, false, "comboBoxDeviceType=LTQ linear ion trap", "checkBoxXCalibur=True", "ok"));
            // The box is locked, so ticking it fails and the dialog ends refused. With the plain
            // exchange, the same box can be ticked and is stored as True.
            Assert.Contains("checkBoxXCalibur is disabled", printed);
            Assert.Equal("True", Parameter(Open(new Replies(), true, "checkBoxXCalibur=True", "ok"), "TemporarilyUsedInXCalibur"));
        }

        [Fact]
        public void TheStoredTypeInUseInXCaliburLocksTheBoxOnOpening()
        {
            var exchange = new Replies();
            // Here the stored type itself answers True, so the box is locked as the dialog opens.
            exchange.Answers["IsUsedInXCalibur#tsq#"] = "True";
            Assert.Contains("checkBoxXCalibur is disabled", ConsoleOutput.Of(() => Open(exchange, false, "checkBoxXCalibur=True", "ok")));
        }

        [Fact]
        public void DeviceNameRulesShowThroughTheErrorProvider()
        {
            // The name 123 fails with the letters message and 25 letters exceed the 24-character
            // limit. The name 12ab then passes, and ok is accepted.
            string printed = ConsoleOutput.Of(() => Open(new Replies(), true,
                "textBox_DeviceName=123", "validate", "textBox_DeviceName=" + new string('a', 25), "validate", "textBox_DeviceName=12ab", "validate", "ok"));
            // Carriage returns are stripped so that the expected text matches either line-ending
            // style.
            Assert.Contains("validate: failed\nerror: textBox_DeviceName: The device name may contain only letters", printed.Replace("\r", ""));
            Assert.Contains("error: textBox_DeviceName: The device name must not be longer than 24 characters.", printed);
            Assert.EndsWith("step: textBox_DeviceName=12ab\nstep: validate\nvalidate: passed\nstep: ok\n", printed.Replace("\r", ""));
        }

        [Fact]
        public void OkIsRefusedWhileARefusedNameKeepsTheFocus()
        {
            // As a click on OK: the name box, left with a refused name, is validated again and keeps the focus.
            string printed = ConsoleOutput.Of(() => Open(new Replies(), false, "textBox_DeviceName=" + new string('a', 28), "ok", "cancel"));
            // The refused ok leaves the dialog open, so cancel closes it and Show returns false.
            Assert.Contains("step: ok\nstep refused: textBox_DeviceName keeps the focus\nstep: cancel", printed.Replace("\r", ""));
        }

        [Fact]
        public void OkRefusesAStoredInvalidNameNeverFocused()
        {
            // A stored name like 123 is refused at ok even though the name box never had the
            // focus.
            Assert.False(ConfigVerb.Show(new VIConfig { Configuration = Xml.Replace(">MS<", ">123<") }, new Replies(), "ok", "cancel"));
        }

        [Fact]
        public void DebugOptionsOnlyInDebugMode()
        {
            // With Debug set on the exchange, the Debug tab is shown and both of its boxes are
            // stored. Without it, the tab step fails.
            VIConfig plugin = Open(new Replies { Debug = true }, true, "tab=Debug", "checkBoxLogCommunication=True", "checkBoxFollowVIDisconnect=False", "ok");
            Assert.Equal("True", Parameter(plugin, "LogCommunication"));
            Assert.Equal("False", Parameter(plugin, "FollowTheVIDisconnect"));
            Assert.Contains("no tab Debug", ConsoleOutput.Of(() => Open(new Replies(), false, "tab=Debug", "ok")));
        }

        [Fact]
        public void ReportAndConnectInfo()
        {
            VIConfig plugin = Open(new Replies(), true, "textBox_DeviceName=MS_1", "checkBoxHardwareSync=True", "ok");
            // The report has one tab-indented line each for name and type, followed by a line for
            // the set hardware synchronization box.
            Assert.Equal("\t\tDevice name: MS_1\n\t\tVI device type: tsq\n\t\tHardware synchronization\n", plugin.ConfigurationReport.Replace("\r", ""));
            Assert.Equal("tsq", plugin.ConnectInfo);
            // Instrument id 1 yields an empty string.
            Assert.Equal("", plugin.InstrumentInfo((InstrumentID)1));
        }

        [Fact]
        public void HelpOpensTheMassSpectrometerTopic()
        {
            // The help button prints its topic id to the console.
            Assert.Contains("help: ferHVF_C", ConsoleOutput.Of(() => Open(new Replies(), true, "button_Help", "ok")));
        }

        [Fact]
        public void RemoteConfigurationIsRefused()
        {
            var exchange = new Replies();
            // A machine name other than the local one makes the dialog refuse ok.
            exchange.Answers["GetMachineName"] = "other-pc";
            Assert.False(ConfigVerb.Show(new VIConfig { Configuration = Xml }, exchange, "ok"));
        }
    }
}
