/*
 * Opens the thermal desorber configuration plug-in with ConfigVerb.Show and a Replies exchange
 * that answers its serialized requests. It then reads back the configuration XML, the connect
 * info, the report and the printed help ids. Each step string switches a tab, sets a control by
 * name, or presses "ok", "cancel", "validate" or "F1". Refusals, disabled controls, validation
 * errors and help ids are checked in the console output ConsoleOutput.Of captures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Host;
using Mivotor.Chromeleon.DDK;
using Norrato.ThermalDesorber;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThermalDesorber.Tests
{
    /// <summary>
    /// The thermal desorber plug-in as the host opens it: Configuration set, ShowConfigurationDialog with an exchange
    /// that answers the driver's three requests (SendReceiveEx, serialized requests), steps run in the dialog
    /// (the vendor setup's pages, the plug-in's two tabs), then the XML, report and connect info read back.
    /// </summary>
    public class ThermalDesorberConfigTests
    {
        /// <summary>
        /// Each Open starts from this one-device configuration, unless a test stores its own XML
        /// first.
        /// </summary>
        private const string Xml = "<Configuration><Driver name=\"Norrato.ThermalDesorber\"><Device name=\"MainDevice\" /></Driver></Configuration>";

        /// <summary>
        /// It deserializes each request, records it in Sent, sets its result and serializes it back
        /// as the reply.
        /// </summary>
        private sealed class Replies : IConfigDriverExchange, IConfigSendReceive
        {
            /// <summary>
            /// Check sets the config check's success and Update the success of the property-values
            /// update. Debug is reported as DebugMode.
            /// </summary>
            public bool Debug, Check = true, Update = true;
            public List<SendReceiveRequest> Sent = new List<SendReceiveRequest>();

            public IWin32Window ParentWindow => null;

            public bool DebugMode => Debug;

            public void GetPortNames(PortTypes type, out string portNamesXml) => portNamesXml = "<PortNames/>";

            /// <summary>
            /// The plain call throws, so only SendReceiveEx can serve the driver.
            /// </summary>
            public void SendReceive(string inputString, out string outputString) => throw new NotSupportedException();

            public void SendReceiveEx(string inputString, out string outputString)
            {
                SendReceiveRequest request = SendReceiveHelper.Deserialize(inputString);
                Sent.Add(request);
                // Every other request type succeeds.
                request.Success = request.RequestType == SendReceiveRequestType.CheckInstrumentConfig ? Check
                                  : request.RequestType == SendReceiveRequestType.UpdateBonanzaPropertyValues ? Update : true;
                if (request.RequestType == SendReceiveRequestType.ListSerialPorts)
                    request.ComPorts = new List<string> { "COM3", "COM4" };
                if (request.RequestType == SendReceiveRequestType.UpdateBonanzaPropertyValues)
                {
                    // A successful update counts the Variable elements of the request's instrument
                    // config, for example 7 for the default setup. A failed one returns no entries
                    // and an error message.
                    request.PropertyEntriesXML = Update ? "<PropertyEntries count=\"" + XElement.Parse(request.Configuration.BonanzaInstrumentConfig).Elements("Variable").Count() + "\" />" : null;
                    request.ErrorMessage = Update ? null : "analysis failed";
                }
                outputString = SendReceiveHelper.Serialize(request);
            }
        }

        private static ConfigUIPlugin Open(Replies exchange, bool accepted, params string[] steps)
        {
            var plugin = new ConfigUIPlugin { Configuration = Xml };
            // Show's result must equal accepted, so a refused dialog fails the test unless false
            // was expected.
            Assert.Equal(accepted, ConfigVerb.Show(plugin, exchange, steps));
            return plugin;
        }

        private static NorratoTDConfig Config(ConfigUIPlugin plugin)
        {
            return new ConfigHelper().ExtractConfiguration(plugin.Configuration);
        }

        private static string Variable(NorratoTDConfig config, string name)
        {
            // Single throws if the variable is missing or appears twice.
            return XElement.Parse(config.BonanzaInstrumentConfig).Elements("Variable").Single(v => (string)v.Attribute("name") == name).Value;
        }

        [Fact]
        public void OpeningChecksListsPortsAndAcceptingAsksForTheAnalysis()
        {
            var exchange = new Replies();
            // The three requests must arrive in this order: check, list ports, then the update
            // after OK.
            Open(exchange, true, "tab=tabPageAdditional", "tab=tabPageStandby", "ok");
            Assert.Equal(new[] { SendReceiveRequestType.CheckInstrumentConfig, SendReceiveRequestType.ListSerialPorts, SendReceiveRequestType.UpdateBonanzaPropertyValues },
                exchange.Sent.Select(r => r.RequestType).ToArray());
        }

        [Fact]
        public void ASecondConfigurationIsRefused()
        {
            // With the check failing, only the check request is sent and Show returns false.
            var exchange = new Replies { Check = false };
            // The refusal's message box is closed with OK; no dialog opens.
            Open(exchange, false, "ok");
            Assert.Single(exchange.Sent);
        }

        [Fact]
        public void VendorSetupValuesAndTheUsedPortsAreStored()
        {
            // The port chosen on the setup page is stored as the COMPort variable and as the only
            // used port.
            ConfigUIPlugin plugin = Open(new Replies(), true, "COMPort=COM4", "tab=tabPageGas", "CarrierGas=Nitrogen", "ok");
            NorratoTDConfig config = Config(plugin);
            Assert.Equal("COM4", Variable(config, "COMPort"));
            Assert.Equal("Nitrogen", Variable(config, "CarrierGas"));
            Assert.Equal(new[] { "COM4" }, config.UsedComPorts);
            // The connect info follows the configuration the host sets.
            plugin.Configuration = plugin.Configuration;
            // Setting Configuration again recomputes ConnectInfo from the XML. With no port chosen
            // in the second run it is null.
            Assert.Equal("COM4", plugin.ConnectInfo);
            plugin = Open(new Replies(), true, "ok");
            plugin.Configuration = plugin.Configuration;
            Assert.Null(plugin.ConnectInfo);
        }

        [Fact]
        public void TheConnectInfoShowsTheChosenPortOnceOkIsPressed()
        {
            // Here ConnectInfo is read straight after OK, without Configuration being set again.
            Assert.Equal("COM4", Open(new Replies(), true, "COMPort=COM4", "ok").ConnectInfo);
        }

        [Fact]
        public void ChromeleonOptionsWriteTheNameUnitAndLoadTemperature()
        {
            // Debug mode is on because the logging box is disabled without it, as the last
            // assertion shows.
            ConfigUIPlugin plugin = Open(new Replies { Debug = true }, true,
                "tab=tabPageAdditional", "textBoxDeviceName=TD_1", "comboBoxPressureUnit=psi", "numericUpDownLoadTemperature=40", "checkBoxEnableLogging=True", "ok");
            NorratoTDConfig config = Config(plugin);
            Assert.Equal("TD_1", config.DeviceName);
            // The "psi" entry maps to the PSI unit value.
            Assert.Equal(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitEnum_PSI, config.SelectedPressureUnit);
            Assert.Equal("40", Variable(config, "LoadTemp"));
            Assert.True(config.EnableLogging);
            Assert.Contains("checkBoxEnableLogging is disabled", ConsoleOutput.Of(() => Open(new Replies(), false, "tab=tabPageAdditional", "checkBoxEnableLogging=True")));
        }

        [Fact]
        public void AnInvalidOrEmptyNameIsShownAndRefusedByOk()
        {
            // "TD 1" fails the name check and an empty name fails as required. Both OK presses are
            // refused, so only "cancel" closes and Show returns false.
            string printed = ConsoleOutput.Of(() => Open(new Replies(), false,
                "tab=tabPageAdditional", "textBoxDeviceName=TD 1", "validate", "textBoxDeviceName=", "validate", "ok", "ok", "cancel"));
            Assert.Contains("error: textBoxDeviceName: Invalid module name", printed);
            Assert.Contains("error: textBoxDeviceName: A name is required", printed);
        }

        [Fact]
        public void StandbyValuesAndTheModulePanels()
        {
            // A module is added to the configured list before the Standby tab is set.
            ConfigUIPlugin plugin = Open(new Replies(), true, "Add to configured=Kori-xr", "tab=tabPageStandby",
                "checkBoxStandbySplitOn=True", "numericUpDownStandbyFlow=20", "numericUpDownKoriTrapLowTemp=-10", "checkBoxPelteirTimout=True", "numericUpDownPeltierTimeout=5",
                "numericUpDownStandbyTimeout=0", "numericUpDownTrapLowTemp=0", "ok");
            NorratoTDConfig config = Config(plugin);
            // 0 typed over the stored 30 and 25 (the boxes bind on Text) is kept.
            Assert.Equal(0, config.StandbyTimeout);
            Assert.Equal(0, config.StandbyTrapLowTemp);
            Assert.True(config.StandbySplitOn);
            Assert.Equal(20, config.StandbySplitFlow);
            Assert.Equal(-10, config.StandbyKoriTrapLowTemp);
            Assert.True(config.EnablePeltierTimeout);
            Assert.Equal(5, config.PeltierTimeout);
            // Without split on, the flow is disabled.
            Assert.Contains("numericUpDownStandbyFlow is disabled", ConsoleOutput.Of(() => Open(new Replies(), false, "tab=tabPageStandby", "numericUpDownStandbyFlow=20")));
        }

        [Fact]
        public void AStoredConfigurationShowsItsFlagsAndKeepsItsUnitList()
        {
            // Stored with the flags on: they show ticked, so unticking them writes them off; the unit list stays three long.
            string xml = new ConfigHelper().SetConfiguration(Xml, new NorratoTDConfig { EnableLogging = true, StandbySplitOn = true });
            // Two plain open-and-OK rounds over the stored XML check that the flags and the unit
            // list survive repeated saves.
            for (int round = 0; round < 2; ++round)
            {
                var plugin = new ConfigUIPlugin { Configuration = xml };
                Assert.True(ConfigVerb.Show(plugin, new Replies { Debug = true }, "ok"));
                xml = plugin.Configuration;
            }
            var reopened = new ConfigUIPlugin { Configuration = xml };
            Assert.True(ConfigVerb.Show(reopened, new Replies { Debug = true },
                "tab=tabPageAdditional", "checkBoxEnableLogging=False", "tab=tabPageStandby", "checkBoxStandbySplitOn=False", "ok"));
            NorratoTDConfig config = Config(reopened);
            Assert.False(config.EnableLogging);
            Assert.False(config.StandbySplitOn);
            Assert.Equal(3, config.SupportPressureUnits.Count());
        }

        [Fact]
        public void TheAnalysisResultIsStoredAndItsFailureRefusesTheConfiguration()
        {
            // The default setup has seven Variable elements, so the stored reply counts seven.
            Assert.Equal("<PropertyEntries count=\"7\" />", Config(Open(new Replies(), true, "ok")).PropertyEntriesXML);
            // The failure's message box is closed with OK.
            Open(new Replies { Update = false }, false, "ok", "ok");
        }

        [Fact]
        public void ReportListsOptionsSetupVariablesModulesAndStandby()
        {
            // Carriage returns are removed so the report compares on '\n' alone.
            string report = Open(new Replies(), true, "Add to configured=Kori-xr", "ok").ConfigurationReport.Replace("\r", "");
            // An untouched setup reports the name TD, bar, debug logging off and the simulated
            // port, then the added module.
            Assert.StartsWith("\t\tDevice name: TD\n\t\tPressure unit: [bar]\n\t\tDebug logging enabled: False\n\t\tSerial port: Simulate\n\t\tInstalled module: Kori-xr\n", report);
            Assert.Contains("\t\tLoad temperature: 25 [°C]\n", report);
            Assert.EndsWith("\t\tEnable peltier timeout: False\n\t\tPeltier timeout: 10 [min]\n", report);
        }

        [Fact]
        public void HelpFollowsTheTab()
        {
            // F1 on each of the four tabs prints one help line. Only lines starting "help:" are
            // kept and compared in order, and "cancel" makes Show return false.
            string printed = ConsoleOutput.Of(() => Open(new Replies(), false, "F1", "tab=tabPageGas", "F1", "tab=tabPageAdditional", "F1", "tab=tabPageStandby", "F1", "cancel"));
            Assert.Equal(new[] { "help: 555", "help: 556", "help: 558", "help: 559" },
                printed.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("help:")).ToArray());
        }
    }
}
