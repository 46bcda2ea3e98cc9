/*
 * Opens the Vanquish pump configuration plug-ins the way the host does and checks what they write
 * back. Plugin picks the dual or binary plug-in from the sample XML, sets Configuration and then
 * AttachedTo; Open adds the Replies exchange and runs scripted dialog steps through
 * ConfigVerb.Show. Replies stands in for the instrument side: it lists ports, names instruments,
 * records every request and answers GetConfig with a set model. After the dialog closes, Node and
 * Set read and edit the result by XPath under /Configuration/Driver, and the report text and
 * captured console output are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Brimerel.Vanquish.Config;
using Host;
using Mivotor.Chromeleon.DDK;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VanquishConfig.Tests
{
    /// <summary>
    /// The Vanquish pump dialogs as the host opens them: Configuration set from a sample, AttachedTo and the
    /// instruments handed in, ShowConfigurationDialog with an exchange that answers as 001's driver does for a
    /// module of a set model, the steps run once it shows (ConfigVerb), then the XML and report read back.
    /// </summary>
    public class PumpConfigDialogTests
    {
        private static string Sample(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name));

        /// <summary>
        /// Answers every host query from public fields, so each test tunes the model, the port list
        /// or debug mode before opening the dialog.
        /// </summary>
        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive, IInstrumentInfo
        {
            /// <summary>
            /// Sent back in each GetConfig reply; the default 102 is the model the binary-pump test
            /// expects its limits from.
            /// </summary>
            public int ModelId = 102;
            /// <summary>
            /// Port names separated by '#'; empty entries are dropped, so the default "" yields an
            /// empty PortNames element.
            /// </summary>
            public string Ports = "";
            public bool Debug;
            /// <summary>
            /// Every SendReceive input is kept in order, so a test can check which requests were or
            /// were not sent.
            /// </summary>
            public readonly List<string> Requests = new List<string>();

            public IWin32Window ParentWindow => null;

            public bool DebugMode => Debug;

            public void GetPortNames(PortTypes type, out string portNamesXml)
            {
                // Each port becomes its own Driver element named Sampler, e.g. "Valve1#Valve2"
                // gives two entries, which the dialog lists as "Valve1 (Sampler)" and "Valve2
                // (Sampler)".
                portNamesXml = "<PortNames>" + string.Concat(Array.ConvertAll(Ports.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries),
                    p => "<Driver name=\"Sampler\"><Port name=\"" + p + "\"/></Driver>")) + "</PortNames>";
            }

            public InstrumentID InstrumentMap => (InstrumentID)3;

            /// <summary>
            /// Instrument 1 is HPLC and 2 is UHPLC; any other id gets an empty name.
            /// </summary>
            public string GetInstrumentName(InstrumentID instrument) => (long)instrument == 1 ? "HPLC" : (long)instrument == 2 ? "UHPLC" : "";

            public void SendReceive(string inputString, out string outputString)
            {
                Requests.Add(inputString);
                // Only a request starting with <GetConfig> gets the model reply; every other
                // request, such as <GetFirmwareList/>, gets a one-module firmware list.
                outputString = inputString.StartsWith("<GetConfig>")
                    ? "<SendReceiveResponse><GetConfig><ModelID>" + ModelId + "</ModelID><IsUpgrade>true</IsUpgrade><Error>false</Error></GetConfig></SendReceiveResponse>"
                    : "<SendReceiveResponse><FirmwareList><Module><Version>1.00</Version></Module></FirmwareList></SendReceiveResponse>";
            }

            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);
        }

        private static IConfigurationPluginSharedInstruments Plugin(string xml, long attachedTo = 1)
        {
            // Any XML containing "DualPump" anywhere selects the DGP plug-in; everything else gets
            // the HPG plug-in.
            IConfigurationPluginSharedInstruments plugin = xml.Contains("DualPump") ? (IConfigurationPluginSharedInstruments)new PumpVanquishDGPConfig() : new PumpVanquishHPGConfig();
            plugin.Configuration = xml;
            // AttachedTo is set after Configuration because assigning it rewrites the Instruments
            // parameters in the loaded configuration, as the AttachedTo test shows.
            plugin.AttachedTo = attachedTo;
            return plugin;
        }

        private static IConfigurationPluginSharedInstruments Open(string xml, Replies exchange, params string[] steps)
        {
            IConfigurationPluginSharedInstruments plugin = Plugin(xml);
            plugin.InstrumentConfiguration = exchange;
            // Show must return true, so every step list given here has to end with the dialog
            // accepted.
            Assert.True(ConfigVerb.Show(plugin, exchange, steps));
            return plugin;
        }

        private static string Node(string xml, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // The path is relative to /Configuration/Driver; a path that matches nothing gives a
            // null node, and reading InnerText then throws NullReferenceException.
            return doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText;
        }

        private static string Set(string xml, string xpath, string value)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText = value;
            // The edited document comes back as a new string, so samples on disk stay unchanged
            // between tests.
            return doc.OuterXml;
        }

        private const string Pump1Limits = "Device[@name=\"Pump1\"]/Limits/";

        [Fact]
        public void OkWritesThePagesBackClearsDefaultConfigAndReports()
        {
            // Default Config is forced to true before opening, so the later "false" proves OK
            // cleared it.
            string xml = Set(Sample("DualPump.xml"), "Parameter[@name=\"Default Config\"]", "true");
            IConfigurationPluginSharedInstruments plugin = Open(xml, new Replies(), "tab=taPa_Pump", "teBo_MainDeviceName=Main_2", "ok");
            Assert.Equal("Main_2", Node(plugin.Configuration, "Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]"));
            Assert.Equal("false", Node(plugin.Configuration, "Parameter[@name=\"Default Config\"]"));
            string report = plugin.ConfigurationReport;
            Assert.Contains("Device name: Main_2", report);
            Assert.Contains("Flow unit 2", report);
            Assert.Contains("PRESSURE MAX : 1200 bar", report);
            // Newlines are normalised to \r\n before matching, so the tab-indented relay and input
            // block compares the same on any platform newline.
            Assert.Contains("\t\tRelays\r\n\t\t\tRelay_1\r\n\t\tInputs\r\n\t\t\tInput_Leak", report.Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void OkWithoutAddressOffersDemoMode()
        {
            // Demo off and no address: OK asks; Cancel keeps the dialog, OK then switches demo mode on.
            var exchange = new Replies();
            string output = ConsoleOutput.Of(() =>
            {
                // The first "ok" prompts because demo mode is off and there is no address;
                // "Cancel" keeps the dialog open, the second "ok" prompts again and "OK" switches
                // demo mode on.
                IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), exchange, "checkBoxVirtualMode=False", "ok", "Cancel", "ok", "OK");
                Assert.Equal("True", Node(plugin.Configuration, "Parameter[@name=\"Demo Mode\"]"));
            });
            // Splitting on "step: ok" yields one more piece than there are matches, so 2 means OK
            // was pressed twice.
            Assert.Equal(2, output.Split(new[] { "step: ok" }, StringSplitOptions.None).Length - 1);
            // In demo mode the module is never queried, so no GetConfig request may be recorded.
            Assert.DoesNotContain(exchange.Requests, r => r.StartsWith("<GetConfig>"));
        }

        [Fact]
        public void ModuleModelSetsLimitsAndHpgSyncId()
        {
            // 102 = VPHP0_6_500: 1517 bar, 5 mL/min; the trap of 1200 bar stays; SyncID from serial 70000.
            var exchange = new Replies();
            IConfigurationPluginSharedInstruments plugin = Open(Sample("BinaryPump.xml"), exchange, "ok");
            // The binary sample carries the USB address, which is sent in GetConfig and also
            // becomes ConnectInfo.
            Assert.Contains("<GetConfig><USBAdress>USB-70000</USBAdress></GetConfig>", exchange.Requests);
            string limits = "Device[@name=\"Pump\"]/Limits/";
            Assert.Equal("1517.000", Node(plugin.Configuration, limits + "Pressure/RangeMaximum"));
            // The model raises RangeMaximum to 1517 while the stored Maximum of 1200 is kept.
            Assert.Equal("1200.000", Node(plugin.Configuration, limits + "Pressure/Maximum"));
            Assert.Equal("5.00", Node(plugin.Configuration, limits + "Flow/RangeMaximum"));
            Assert.Equal("4466", Node(plugin.Configuration, "Device[@name=\"Pump\"]/Parameter[@name=\"HPGSyncID\"]"));
            Assert.Equal("USB-70000", plugin.ConnectInfo);
        }

        [Fact]
        public void DeviceTypeWithFewerSolventsAsksFirst()
        {
            // VPFP5_0_700 allows 2 solvents where 4 are configured: No keeps the type, Yes takes it with 700 bar and 10 mL/min.
            IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Solvents1",
                "tab=taPa_General", "coBo_DeviceType=VPFP5_0_700", "No", "ok");
            // With "No", Subtype and the 500 bar pressure range keep their sample values.
            Assert.Equal("VF-P32-A", Node(plugin.Configuration, "Device[@name=\"MainDevice\"]/Parameter[@name=\"Subtype\"]"));
            Assert.Equal("500", Node(plugin.Configuration, Pump1Limits + "Pressure/RangeMaximum"));
            plugin = Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Solvents1", "tab=taPa_General", "coBo_DeviceType=VPFP5_0_700", "Yes", "ok");
            Assert.Equal("VPFP5_0_700", Node(plugin.Configuration, "Device[@name=\"MainDevice\"]/Parameter[@name=\"Subtype\"]"));
            Assert.Equal("700.000", Node(plugin.Configuration, Pump1Limits + "Pressure/RangeMaximum"));
            Assert.Equal("700.000", Node(plugin.Configuration, Pump1Limits + "Pressure/Maximum"));
            // With "Yes", both pumps take the new limits, including Pump2's flow range and purge
            // flow, and Pump1 drops to 2 solvents.
            Assert.Equal("10.00", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Limits/Flow/RangeMaximum"));
            Assert.Equal("8.00", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Parameter[@name=\"MaxPurgeFlow\"]"));
            Assert.Equal("2", Node(plugin.Configuration, "Device[@name=\"Pump1\"]/Solvents/Number"));
        }

        [Fact]
        public void DeviceNamesAreCheckedInOrder()
        {
            // Each validate step hits one rule in turn: PumpModule clashes with the main device's
            // name, "Pump-2" breaks the character rule, 25 letters exceed 24, and an empty name is
            // missing; Pump_R passes, so "ok" can close.
            string output = ConsoleOutput.Of(() => Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Pump",
                "teBo_PumpDeviceName2=PumpModule", "validate", "teBo_PumpDeviceName2=Pump-2", "validate",
                "teBo_PumpDeviceName2=ABCDEFGHIJKLMNOPQRSTUVWXY", "validate", "teBo_PumpDeviceName2=", "validate", "teBo_PumpDeviceName2=Pump_R", "ok"));
            Assert.Contains("error: teBo_PumpDeviceName2: The main device already has this name.", output);
            Assert.Contains("error: teBo_PumpDeviceName2: A device name starts with a letter", output);
            Assert.Contains("error: teBo_PumpDeviceName2: A device name has at most 24 characters.", output);
            Assert.Contains("error: teBo_PumpDeviceName2: Enter a device name.", output);
        }

        [Fact]
        public void TheRightPumpStaysEditableWithOneDegasserChoice()
        {
            // The degasser combo is cut to a single choice "Internal" before opening; the right
            // pump's name must still be editable and saved.
            IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml").Replace("coBo_Names=\"None;Internal;External\"", "coBo_Names=\"Internal\""),
                new Replies(), "tab=taPa_Pump", "teBo_PumpDeviceName2=Pump_R", "ok");
            Assert.Equal("Pump_R", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Parameter[@name=\"Device Name\"]"));
        }

        [Fact]
        public void EqualPurgePortsAreAnError()
        {
            var exchange = new Replies { Ports = "Valve1#Valve2" };
            string output = ConsoleOutput.Of(() =>
            {
                // Setting both combos to Valve1 triggers the clash on the left pump; after
                // switching both to Valve2, moving the right one back to Valve1 ends with distinct
                // ports.
                IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), exchange, "tab=taPa_Pump",
                    "coBo_WPSPurgePort2=Valve1 (Sampler)", "coBo_WPSPurgePort1=Valve1 (Sampler)", "validate", "coBo_WPSPurgePort1=Valve2 (Sampler)",
                    "coBo_WPSPurgePort2=Valve2 (Sampler)", "validate", "coBo_WPSPurgePort2=Valve1 (Sampler)", "ok");
                // Saved ports take the form "Sampler\Valve2", the driver name and port joined by a
                // backslash.
                Assert.Equal("Sampler\\Valve2", Node(plugin.Configuration, "Device[@name=\"Pump1\"]/Parameter[@name=\"PurgePort\"]"));
                Assert.Equal("Sampler\\Valve1", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Parameter[@name=\"PurgePort\"]"));
            });
            Assert.Contains("error: coBo_WPSPurgePort1: Both pumps cannot purge through the same port.", output);
            // A clash made on the right pump is shown on its combo as well.
            Assert.Contains("error: coBo_WPSPurgePort2: Both pumps cannot purge through the same port.", output);
        }

        [Fact]
        public void SharedBottles()
        {
            // The checkbox ends up as ShareWasteBottles True and as a yes line in the report.
            IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_EluentConsumption", "chBo_ShareWasteBottle=True", "ok");
            Assert.Equal("True", Node(plugin.Configuration, "Device[@name=\"MainDevice\"]/Parameter[@name=\"ShareWasteBottles\"]"));
            Assert.Contains("Shared waste bottle: yes", plugin.ConfigurationReport);
        }

        [Fact]
        public void GridsCheckNamesAndLeakDecompRows()
        {
            string output = ConsoleOutput.Of(() =>
            {
                // Order matters: relay row 3 is enabled before input row 3 is set, so the input is
                // refused, while relay row 2 is refused because that input is already on.
                IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Signals",
                    "daGrVi_Signals[1,1]=1x", "daGrVi_Signals[1,3]=2.5", "tab=taPa_Relays", "daGrVi_Relays[0,1]=Input_Leak",
                    "daGrVi_Relays[2,0]=true", "daGrVi_Relays[3,0]=true", "tab=taPa_Inputs", "daGrVi_Inputs[3,0]=true", "ok");
                // The refused "1x" name does not block the valid factor 2.5 in the same row, which
                // reaches channel dgp_2.
                Assert.Equal("2.5", Node(plugin.Configuration, "Channels/Channel[@name=\"dgp_2\"]/Parameter[@name=\"Factor\"]"));
                Assert.Equal("false", Node(plugin.Configuration, "Relays/Relay[@name=\"relay_3\"]/Parameter[@name=\"Enabled\"]"));
                Assert.Equal("true", Node(plugin.Configuration, "Relays/Relay[@name=\"relay_4\"]/Parameter[@name=\"Enabled\"]"));
            });
            Assert.Contains("daGrVi_Signals[1,1]: refused: A device name starts with a letter", output);
            Assert.Contains("daGrVi_Relays[0,1]: refused: An input already has this name.", output);
            Assert.Contains("daGrVi_Relays[2,0]: refused: This resource is already enabled as an input.", output);
            Assert.Contains("daGrVi_Inputs[3,0]: refused: This resource is already enabled as a relay.", output);
        }

        [Fact]
        public void AGridNameEqualToAnEnabledSignalIsRefused()
        {
            // Pump_Left_Pressure is an enabled signal in the sample, so a relay may not take that
            // name.
            string output = ConsoleOutput.Of(() => Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Relays", "daGrVi_Relays[0,1]=Pump_Left_Pressure", "ok"));
            Assert.Contains("daGrVi_Relays[0,1]: refused: A signal already has this name.", output);
        }

        [Fact]
        public void FlowDigitsOnlyZeroToSixInDebugMode()
        {
            // Debug mode shows the debug tab; 7 is outside 0–6 and leaves Pump1's precision at 3,
            // while 2 is accepted and shows up in Pump2's precision.
            IConfigurationPluginSharedInstruments plugin = Open(Sample("DualPump.xml"), new Replies { Debug = true }, "tab=taPa_DebugSignals", "teBo_FlowDigits=7", "ok");
            Assert.Equal("3", Node(plugin.Configuration, Pump1Limits + "Flow/Precision"));
            plugin = Open(Sample("DualPump.xml"), new Replies { Debug = true }, "tab=taPa_DebugSignals", "teBo_FlowDigits=2", "ok");
            Assert.Equal("2", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Limits/Flow/Precision"));
        }

        [Fact]
        public void FirmwareListOnlyOutsideDemoMode()
        {
            // One exchange serves both samples, so requests accumulate; DualPump runs first,
            // letting the check after it see no firmware request before BinaryPump adds one.
            var exchange = new Replies();
            foreach (string sample in new[] { "DualPump.xml", "BinaryPump.xml" })
            {
                IConfigurationPluginSharedInstruments plugin = Plugin(Sample(sample));
                plugin.InstrumentConfiguration = exchange;
                // Cancel makes Show return false; the firmware list is requested only for the
                // binary sample.
                Assert.False(ConfigVerb.Show(plugin, exchange, "cancel"));
                Assert.Equal(sample == "BinaryPump.xml", exchange.Requests.Contains("<GetFirmwareList/>"));
            }
        }

        [Fact]
        public void AttachedToKeepsEachPumpOnAnInstrument()
        {
            // Stored configuration, Pump1 and Pump2 on instrument 1: attached to 2 and 4 only, both move to 2.
            IConfigurationPluginSharedInstruments plugin = Plugin(Sample("DualPump.xml"), 6);
            Assert.Equal("6", Node(plugin.Configuration, "Device[@name=\"MainDevice\"]/Parameter[@name=\"Instruments\"]"));
            Assert.Equal("2", Node(plugin.Configuration, "Device[@name=\"Pump2\"]/Parameter[@name=\"Instruments\"]"));
            // With Pump2 already on 2 and AttachedTo 3 (instruments 1 and 2), each instrument is
            // described by the pump it holds.
            plugin = Plugin(Set(Sample("DualPump.xml"), "Device[@name=\"Pump2\"]/Parameter[@name=\"Instruments\"]", "2"), 3);
            Assert.Equal("VF-P32-A - left pump", plugin.InstrumentInfo((InstrumentID)1));
            Assert.Equal("VF-P32-A - right pump", plugin.InstrumentInfo((InstrumentID)2));
        }

        [Fact]
        public void HelpFollowsTheTab()
        {
            // F1 and the Help button both open the topic of the tab active at the time.
            string output = ConsoleOutput.Of(() => Open(Sample("DualPump.xml"), new Replies(), "tab=taPa_Limits2", "F1", "tab=taPa_Inputs", "bu_Help", "ok"));
            Assert.Contains("help: VanquishPump_Limits", output);
            Assert.Contains("help: VanquishPump_Inputs", output);
        }

        [Fact]
        public void OnlyConfigurationVersionsOneAndTwoOpen()
        {
            // A Version of 3 makes ShowConfigurationDialog return false.
            IConfigurationPluginSharedInstruments plugin = Plugin(Set(Sample("DualPump.xml"), "Parameter[@name=\"Version\"]", "3"));
            plugin.InstrumentConfiguration = new Replies();
            Assert.False(plugin.ShowConfigurationDialog(new Replies()));
        }
    }
}
