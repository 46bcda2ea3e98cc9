/*
 * Drives the LC200 pump configuration plug-in the way the host does and checks what it saves. Each
 * test sets Configuration from the LC200Pump.xml sample or an edited copy. ConfigVerb.Show then
 * runs named steps against the shown dialog, with Replies answering the host's port query. The
 * saved XML is read back through Node and the report through Report. Set and Node share the
 * /Configuration/Driver root, so every xpath below is written relative to the Driver element. Test
 * parallelization is off for the assembly, so one test's captured console output holds only its
 * own steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GalleVan.LC200Series.PelvaZa;
using Host;
using Mivotor.Chromeleon.DDK;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaZa.Tests
{
    /// <summary>
    /// The LC200 pump dialog as the host opens it: Configuration set from the sample, ShowConfigurationDialog with an
    /// exchange that lists set ports, the steps run once it shows (ConfigVerb), then the XML and report read back.
    /// </summary>
    public class PumpConfigTests
    {
        /// <summary>
        /// The static initializer reads the file once from the output folder. Every test starts
        /// from this text and edits copies of it, never the file.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LC200Pump.xml"));

        /// <summary>
        /// Plays the host's side of the exchange. ParentWindow is null and DebugMode follows Debug.
        /// The only request SendReceive accepts is ListComPorts.
        /// </summary>
        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// The answer to ListComPorts: port names joined by '#', here COM1 and COM3. The port
            /// test depends on these two for its preselection and fallback cases.
            /// </summary>
            public string Ports = "COM1#COM3";
            /// <summary>
            /// When false, DebugMode is false and, as the report test notes, the Limits and
            /// Solvents controls are never made. Tests that visit those tabs therefore set it.
            /// </summary>
            public bool Debug;

            public IWin32Window ParentWindow => null;

            public bool DebugMode => Debug;

            /// <summary>
            /// Always answers with an empty list. The COM ports the tests pick from arrive through
            /// SendReceive instead.
            /// </summary>
            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            public void SendReceive(string inputString, out string outputString)
            {
                // Fails the test on any other request. A new query from the dialog shows up here
                // instead of quietly receiving the port list.
                Assert.Equal("ListComPorts", inputString);
                outputString = Ports;
            }

            /// <summary>
            /// Routes the extended call through the same check, so both entry points see the same
            /// port list and the same assertion.
            /// </summary>
            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);
        }

        /// <summary>
        /// Loads the XML before showing because the dialog fills its controls from Configuration.
        /// Show must report success, so tests that expect a refused step call ConfigVerb.Show
        /// themselves and assert false.
        /// </summary>
        private static IConfigurationPlugin Open(string xml, Replies exchange, params string[] steps)
        {
            IConfigurationPlugin plugin = new GalleVan.LC200Series.PelvaZa.PelvaZa();
            plugin.Configuration = xml;
            Assert.True(ConfigVerb.Show(plugin, exchange, steps));
            return plugin;
        }

        /// <summary>
        /// When the path matches nothing, SelectSingleNode returns null and InnerText throws. A
        /// missing node therefore fails loudly instead of reading as empty.
        /// </summary>
        private static string Node(string xml, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText;
        }

        /// <summary>
        /// Returns an edited, serialized copy and leaves the input string alone. Calls can
        /// therefore nest to change several nodes, as in Set(Set(Sample, ...), ...).
        /// </summary>
        private static string Set(string xml, string xpath, string value)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.SelectSingleNode("/Configuration/Driver/" + xpath).InnerText = value;
            return doc.OuterXml;
        }

        /// <summary>The report with one line end (it mixes "\r\n" with AppendLine's Environment.NewLine).</summary>
        private static string Report(IConfigurationPlugin plugin)
        {
            // After this every line ends in a single \n, which the Contains, StartsWith and
            // EndsWith checks below spell out.
            return plugin.ConfigurationReport.Replace("\r\n", "\n");
        }


        [Fact]
        public void LoadFillsTheControlsThatOkWritesBack()
        {
            // Only "ok", with no edits, so the loaded values must come back unchanged. A value
            // lost between load and save would show up here.
            IConfigurationPlugin plugin = Open(Sample, new Replies(), "ok");
            Assert.Equal("Pump", Node(plugin.Configuration, "Device/Parameter[@name=\"Device Name\"]"));
            Assert.Equal("False", Node(plugin.Configuration, "Parameter[@name=\"Demo Mode\"]"));
            Assert.Equal("Binary", Node(plugin.Configuration, "Device/Parameter[@name=\"Module\"]"));
        }

        [Fact]
        public void LoadThrowsOnAMissingNodeOrADemoModeThatIsNoBool()
        {
            IConfigurationPlugin plugin = new GalleVan.LC200Series.PelvaZa.PelvaZa();
            // "1" does not parse as a bool, so the load throws FormatException. Renaming the
            // Device Name parameter leaves its lookup empty, so the load throws
            // NullReferenceException.
            Assert.Throws<FormatException>(() => plugin.Configuration = Set(Sample, "Parameter[@name=\"Demo Mode\"]", "1"));
            Assert.Throws<NullReferenceException>(() => plugin.Configuration = Sample.Replace("name=\"Device Name\"", "name=\"Name\""));
        }

        [Fact]
        public void OkSavesTheEditsAndTheTypeByItsNameSoThatAReloadKeepsIt()
        {
            var exchange = new Replies { Debug = true };
            // The combo item is Quaternary, but the saved Module text is Quarternary. The reload
            // below shows that this spelling is read back as the same type.
            IConfigurationPlugin plugin = Open(Sample, exchange, "textBoxDeviceName=PumpA", "checkBoxDemoMode=True", "m_coboType=Quaternary", "checkBoxMicroPump=True", "ok");
            string xml = plugin.Configuration;
            Assert.Equal("PumpA", Node(xml, "Device/Parameter[@name=\"Device Name\"]"));
            Assert.Equal("True", Node(xml, "Parameter[@name=\"Demo Mode\"]"));
            Assert.Equal("Quarternary", Node(xml, "Device/Parameter[@name=\"Module\"]"));
            Assert.Equal("True", Node(xml, "Device/IsMicroPump"));
            // Reopened on the saved XML, the type is still Quaternary (its solvents tab shows four lines).
            plugin = Open(xml, new Replies { Debug = true }, "tab=Solvents", "txtSolvent4=Ethanol", "ok");
            // txtSolvent4 lands in the fourth slot, D, of the QuarternarySolvents block.
            Assert.Equal("Ethanol", Node(plugin.Configuration, "QuarternarySolvents/D"));
        }

        [Fact]
        public void MissingModuleAndMicroNodesAreAddedForTheNextSession()
        {
            // Strips both nodes from the sample, so the load has to cope without them.
            string xml = Sample.Replace("<Parameter name=\"Module\" Description=\"Specifies the type of the pump\">Binary</Parameter>", "").Replace("<IsMicroPump>False</IsMicroPump>", "");
            IConfigurationPlugin plugin = Open(xml, new Replies(), "ok");
            // The Module node comes back but empty, while IsMicroPump comes back holding False.
            Assert.Equal("", Node(plugin.Configuration, "Device/Parameter[@name=\"Module\"]"));
            Assert.Equal("False", Node(plugin.Configuration, "Device/IsMicroPump"));
            // The next session loads the saved XML and keeps the micro option from then on.
            Assert.Equal("True", Node(Open(plugin.Configuration, new Replies { Debug = true }, "checkBoxMicroPump=True", "ok").Configuration, "Device/IsMicroPump"));
        }

        [Fact]
        public void TheStoredPortIsPreselectedElseTheFirstAndDemoModeDisablesTheList()
        {
            string port = "Communication/Parameter[@name=\"Port\"]";
            // COM3 is in the Ports answer, so the stored COM3 is preselected. COM7 is not, so the
            // first entry, COM1, is saved. A choice of COM3 in the combo is saved as made.
            Assert.Equal("COM3", Node(Open(Set(Sample, port, "COM3"), new Replies(), "ok").Configuration, port));
            Assert.Equal("COM1", Node(Open(Set(Sample, port, "COM7"), new Replies(), "ok").Configuration, port));
            Assert.Equal("COM3", Node(Open(Sample, new Replies(), "comboBoxCOMPort=COM3", "ok").Configuration, port));
            IConfigurationPlugin plugin = new GalleVan.LC200Series.PelvaZa.PelvaZa();
            plugin.Configuration = Set(Sample, "Parameter[@name=\"Demo Mode\"]", "True");
            // With Demo Mode on, the port step is refused, so Show returns false and prints the
            // reason.
            string printed = ConsoleOutput.Of(() => Assert.False(ConfigVerb.Show(plugin, new Replies(), "comboBoxCOMPort=COM3", "ok")));
            Assert.Contains("comboBoxCOMPort is disabled", printed);
        }

        [Fact]
        public void LimitsAreValidatedInTheirRangeAndConvertedWithTheUnit()
        {
            string printed = ConsoleOutput.Of(() =>
            {
                // 450 bar is refused and 300 accepted. Switching to MPa then turns 300 into 30, a
                // factor of 10. With double flow on, a flow maximum of 15 passes.
                IConfigurationPlugin plugin = Open(Sample, new Replies { Debug = true },
                    "tab=Limits", "mtbPressureMaximum=450", "validate", "mtbPressureMaximum=300", "validate", "cboPressureUnit=MPa",
                    "checkBoxDoubleFlow=True", "mtbFlowMaximum=15", "validate", "ok");
                Assert.Equal("MPa", Node(plugin.Configuration, "ALDETRALimits/Pressure/Unit"));
                Assert.Equal("30", Node(plugin.Configuration, "ALDETRALimits/Pressure/Maximum"));
                Assert.Equal("15", Node(plugin.Configuration, "ALDETRALimits/Flow/Maximum"));
                Assert.Contains("PRESSURE MAX : 30 MPa", plugin.ConfigurationReport);
            });
            // The log shows the refusal, then the corrected step, then a passing check, in that
            // order.
            Assert.Contains("validate: failed\nerror: mtbPressureMaximum: The value must not be above the allowed range.\nstep: mtbPressureMaximum=300\nstep: validate\nvalidate: passed", printed.Replace("\r", ""));
            Assert.EndsWith("validate: passed\nstep: ok\n", printed.Replace("\r", ""));
        }

        [Fact]
        public void LimitsWithoutPressureUnitsKeepTheStoredUnit()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Sample);
            // With PressureUnits removed, the unit saved stays the stored bar.
            XmlNode units = doc.SelectSingleNode("/Configuration/Driver/ALDETRALimits/PressureUnits");
            units.ParentNode.RemoveChild(units);
            // The limits are checked in the stored unit: 450 bar above the range and a minimum above the maximum are refused.
            string printed = ConsoleOutput.Of(() =>
            {
                IConfigurationPlugin plugin = Open(doc.OuterXml, new Replies { Debug = true }, "tab=Limits", "mtbPressureMaximum=450", "validate",
                    "mtbPressureMaximum=300", "mtbPressureMinimum=310", "validate", "mtbPressureMinimum=10", "validate", "ok");
                // A minimum of 310 against a maximum of 300 is refused and 10 is accepted, so the
                // saved pair is 10 to 300.
                Assert.Equal("300", Node(plugin.Configuration, "ALDETRALimits/Pressure/Maximum"));
                Assert.Equal("10", Node(plugin.Configuration, "ALDETRALimits/Pressure/Minimum"));
                Assert.Equal("bar", Node(plugin.Configuration, "ALDETRALimits/Pressure/Unit"));
            });
            Assert.Contains("validate: failed\nerror: mtbPressureMaximum: The value must not be above the allowed range.\n", printed.Replace("\r", ""));
            Assert.Contains("validate: failed\nerror: mtbPressureMinimum: The minimum value must not be larger than the maximum value.\n", printed.Replace("\r", ""));
        }

        [Fact]
        public void AFlowUnitChangeKeepsTheRangeInItsRangeUnit()
        {
            // ul/min shows the range as 0..10000, doubled 0..20000; the XML keeps 10 ml/min as the single range.
            IConfigurationPlugin plugin = Open(Sample, new Replies { Debug = true }, "tab=Limits", "cboFlowUnit=ul/min", "checkBoxDoubleFlow=True", "ok");
            Assert.Equal("ul/min", Node(plugin.Configuration, "ALDETRALimits/Flow/Unit"));
            Assert.Equal("ml/min", Node(plugin.Configuration, "ALDETRALimits/Flow/RangeUnit"));
            Assert.Equal("10", Node(plugin.Configuration, "ALDETRALimits/Flow/RangeMaximum"));
            // Maximum is stored in the display unit: 10 ml/min times 1000 gives 10000 ul/min.
            Assert.Equal("10000", Node(plugin.Configuration, "ALDETRALimits/Flow/Maximum"));
        }

        [Fact]
        public void AConfigurationStoredInUlPerMinChecksItsRangeInUlPerMinOnEveryLoad()
        {
            // Stored doubled in ul/min: the range 7 ml/min allows up to 14000 ul/min, also after a tab change reloads it.
            string xml = Set(Set(Set(Sample, "ALDETRALimits/Flow/RangeMaximum", "7"), "ALDETRALimits/Flow/Unit", "ul/min"), "ALDETRALimits/Flow/Maximum", "12000");
            // 14500 is above 14000 and refused. 13500 is kept and is checked again after the round
            // trip through the Connect and Limits tabs.
            string printed = ConsoleOutput.Of(() => Assert.Equal("13500", Node(Open(xml, new Replies { Debug = true }, "tab=Limits", "mtbFlowMaximum=14500", "validate",
                "mtbFlowMaximum=13500", "tab=Connect", "tab=Limits", "ok", "cancel").Configuration, "ALDETRALimits/Flow/Maximum")));
            Assert.Contains("validate: failed\nerror: mtbFlowMaximum: The value must not be above the allowed range.", printed.Replace("\r", ""));
        }

        [Fact]
        public void ARangeUnitTheConverterDoesNotKnowKeepsTheTypedLimits()
        {
            // The converter has no conversion for cc/min, yet the typed 5.5 and 200 are saved as
            // entered. The 200 replaces the stored pressure maximum of 300.
            string xml = Set(Set(Sample, "ALDETRALimits/Flow/RangeUnit", "cc/min"), "ALDETRALimits/Flow/Maximum", "5");
            string saved = Open(Set(xml, "ALDETRALimits/Pressure/Maximum", "300"), new Replies { Debug = true },
                "tab=Limits", "mtbFlowMaximum=5.5", "mtbPressureMaximum=200", "validate", "ok").Configuration;
            Assert.Equal("5.5", Node(saved, "ALDETRALimits/Flow/Maximum"));
            Assert.Equal("200", Node(saved, "ALDETRALimits/Pressure/Maximum"));
        }

        [Fact]
        public void ASingleFlowRangeRejectsADoubledMaximumAndAMinimumAboveTheMaximum()
        {
            IConfigurationPlugin plugin = new GalleVan.LC200Series.PelvaZa.PelvaZa();
            plugin.Configuration = Sample;
            // 15 exceeds the single range of 10 ml/min. Then a maximum of 5 with a minimum of 6
            // fails on the minimum field.
            string printed = ConsoleOutput.Of(() => Assert.False(ConfigVerb.Show(plugin, new Replies { Debug = true },
                "tab=Limits", "mtbFlowMaximum=15", "validate", "mtbFlowMaximum=5", "mtbFlowMinimum=6", "validate", "cancel")));
            Assert.Contains("error: mtbFlowMaximum: The value must not be above the allowed range.", printed);
            Assert.Contains("error: mtbFlowMinimum: The minimum value must not be larger than the maximum value.", printed);
            // The min-above-max error is attached to the minimum field, not to the maximum.
            Assert.DoesNotContain("error: mtbFlowMaximum: The minimum value", printed);
        }

        [Fact]
        public void ATabChangeIsRefusedWhileARefusedLimitKeepsTheFocus()
        {
            IConfigurationPlugin plugin = new GalleVan.LC200Series.PelvaZa.PelvaZa();
            plugin.Configuration = Sample;
            // The refused 15 keeps the focus, so the tab step is refused and the dialog ends
            // without saving.
            string printed = ConsoleOutput.Of(() => Assert.False(ConfigVerb.Show(plugin, new Replies { Debug = true },
                "tab=Limits", "mtbFlowMaximum=15", "tab=Solvents", "tab=Limits", "ok", "cancel")));
            Assert.Contains("step: tab=Solvents\nstep refused: mtbFlowMaximum keeps the focus\n", printed.Replace("\r", ""));
            // Show returned false, so Configuration still holds the sample's maximum of 10.
            Assert.Equal("10", Node(plugin.Configuration, "ALDETRALimits/Flow/Maximum"));
        }

        [Fact]
        public void SolventsFollowThePumpType()
        {
            // With the number of solvents set to one, Methanol is still saved as solvent B, but
            // the report lists only solvent A.
            IConfigurationPlugin plugin = Open(Sample, new Replies { Debug = true }, "tab=Solvents", "txtSolvent2=Methanol", "nudNofSolvents=1", "ok");
            Assert.Equal("1", Node(plugin.Configuration, "BinarySolvents/Number"));
            Assert.Equal("Methanol", Node(plugin.Configuration, "BinarySolvents/B"));
            // The quaternary block keeps its own solvents, untouched by edits made while the type
            // is Binary.
            Assert.Equal("Acetonitrile", Node(plugin.Configuration, "QuarternarySolvents/B"));
            string report = Report(plugin);
            Assert.Contains("\tSOLVENTS\n\t\tSOLVENT A:  Water\n", report);
            Assert.DoesNotContain("Methanol", report);
        }

        [Fact]
        public void ReportGivesTheSystemThenLimitsAndSolventsInDebugMode()
        {
            string report = Report(Open(Sample, new Replies { Debug = true }, "ok"));
            // The order is fixed: name, type, micro option, port, demo mode, then the limits
            // section.
            Assert.StartsWith("\tDEVICE NAME:  Pump\n\tDEVICE TYPE:  Binary\n\tMICRO OPTION:  Micro Option NOT INSTALLED\n\tPORT:  COM1\n\tDEMO MODE: off\n\tLIMITS\n", report);
            Assert.Contains("\t\tFLOW MAX     : 10 ml/min\n", report);
            // Without debug mode the limits and solvents controls are never made, and the report stops after the system.
            Assert.EndsWith("\tDEMO MODE: on\n", Report(Open(Set(Sample, "Parameter[@name=\"Demo Mode\"]", "True"), new Replies(), "ok")));
        }

        [Fact]
        public void HelpButtonAndF1OpenThePumpTopic()
        {
            // buttonHelp and F1 should each open help once. Splitting on the topic text gives one
            // more piece than there are matches, hence the minus one.
            string printed = ConsoleOutput.Of(() => Open(Sample, new Replies(), "buttonHelp", "F1", "ok"));
            Assert.Equal(2, printed.Split(new[] { "help: PumpDeviceConfigDlg" }, StringSplitOptions.None).Length - 1);
        }
    }
}
