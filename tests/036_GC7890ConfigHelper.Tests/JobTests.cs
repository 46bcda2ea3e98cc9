/*
 * Covers each job of the configuration helper in the order a caller uses it. Loading a stored
 * document goes through SetXmlDriverConfig. Building from an instrument goes through
 * CreateConfigFromHardware. The typed getters only work after CreateConfigObjectsFromXmlDocument
 * has run, and edits made through the typed objects show up in the next GetXmlDriverConfig.
 * Further tests cover changing a device's type, packing the Driver element into CDATA and back,
 * upgrading an older document with ConfigUpdater, and the lookups of XmlHelper.
 */
using System.Linq;
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;
using XmlTools;
using Xunit;

namespace GC7890ConfigHelper.Tests
{
    /// <summary>One test per job of the configuration helper, as its caller uses it.</summary>
    public class JobTests
    {
        [Fact]
        public void DefaultTemplateIsLoadedAsEqualVersion()
        {
            // A new manager already holds the default document, templates included, with nothing
            // loaded.
            var manager = new ConfigManager();

            Assert.True(ConfigManager.DefaultConfigVersion >= 0);
            Assert.Equal(ConfigManager.DefaultConfigVersion, manager.ActualConfigVersion);
            Assert.Equal(ConfigManager.ConfigurationVersionState.EQUAL, manager.ConfigVersionState);
            Assert.NotNull(Instrument.Doc(manager.GetXmlDriverConfig()).SelectSingleNode("/Configuration/Driver/ConfigurationTemplate"));
        }

        [Fact]
        public void StoredConfigurationWithTimebaseIsTakenWholeAndComparedWithTheDefault()
        {
            var manager = new ConfigManager();

            // Because the Driver element carries a timebase attribute, the stored document
            // replaces the default whole. Its Version of 3 is then compared with the default
            // version, which is higher, so the state is OLDER.
            manager.SetXmlDriverConfig("<Configuration Version=\"3\"><Driver timebase=\"GC_Front\"><WorkingConfiguration /></Driver></Configuration>");

            Assert.Equal(3, manager.ActualConfigVersion);
            Assert.Equal(ConfigManager.ConfigurationVersionState.OLDER, manager.ConfigVersionState);
        }

        [Fact]
        public void TypedViewFollowsTheDocument()
        {
            // Builds a document in one manager and loads it into a second one, so the typed view
            // is made only from the XML text.
            string xml = Instrument.Built(Instrument.Make()).GetXmlDriverConfig();
            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(xml);

            // Must run before any getter: the typed objects are made from the loaded document
            // here.
            Assert.True(manager.CreateConfigObjectsFromXmlDocument());

            XmlDocument doc = Instrument.Doc(xml);
            // The inlet list has exactly one typed entry per inlet device in the document.
            Assert.Equal(doc.SelectNodes("//WorkingConfiguration/InletList/Device[@name='Inlet']").Count, manager.GetInletConfig().Count);
            Assert.Equal(2, manager.GetColumnConfig().Count);
            Assert.Equal(ValveType.Switching, manager.GetValveConfig()[0].ExtendedConfiguration.Type);
            Assert.Equal("FrontInlet", manager.GetInletConfig()[0].ExtendedConfiguration.DeviceName);
            Assert.Equal(150, manager.GetSamplerConfig().TrayConfiguration.ExtendedConfiguration.Positions);
            Assert.Equal("bar", manager.GetMainDeviceConfig().VariableConfiguration.PressureUnit);
        }

        [Fact]
        public void StoredValveTypeAndBeadVoltageLimitsAreRead()
        {
            // The exact text of the built parameter has to match for Replace to act. If it does
            // not, the value stays 0 and the 4.5 check below fails.
            string xml = Instrument.Built(Instrument.Make()).GetXmlDriverConfig()
                .Replace("<Parameter name=\"MaxBeadVoltage\">0</Parameter>", "<Parameter name=\"MaxBeadVoltage\">4.5</Parameter>");
            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(xml);

            Assert.True(manager.CreateConfigObjectsFromXmlDocument());
            // The valve type is read into the variable part as well as into the extended part.
            Assert.Equal(ValveType.Switching, manager.GetValveConfig()[0].VariableConfiguration.Type);
            Assert.Equal(4.5, manager.GetDetectorConfig()[0].ExtendedConfiguration.MaxBeadVoltage);
        }

        [Fact]
        public void ConfigurationIsBuiltFromTheInstrument()
        {
            // Make configures one inlet, one detector signal and no aux modules, so each of the
            // three lists checked at the end has one entry.
            ConfigManager manager = Instrument.Built(Instrument.Make());

            string xml = manager.GetXmlDriverConfig();
            Assert.Equal("FrontInlet", Instrument.Param(xml, "Inlet", 0, "Extended", "DeviceName"));
            Assert.Equal("Mmi", Instrument.Param(xml, "Inlet", 0, "Extended", "TypeID"));
            // The detector in slot 0 is named GC_1, and its signal gets channel id 0.
            Assert.Equal("GC_1", Instrument.Param(xml, "Detector", 0, "Extended", "DeviceName"));
            Assert.Equal("TYPE_FID", Instrument.Param(xml, "Detector", 0, "Extended", "TypeID"));
            Assert.Equal("0", Instrument.Param(xml, "ChannelInfo", 0, "Extended", "ChannelInfoID"));
            Assert.Equal("FrontInjector", Instrument.Param(xml, "Injector", 0, "Extended", "DeviceName"));
            Assert.Equal("CO2", Instrument.Param(xml, "Oven", 0, "Extended", "CryoType"));
            Assert.Equal(new[] { 1, 1, 1 }, new[] { manager.GetInletConfig().Count, manager.GetDetectorConfig().Count, manager.GetChannelInfoConfig().Count });
        }

        [Fact]
        public void RebuildingWithoutASamplerDropsTheEarlierOne()
        {
            ConfigManager manager = Instrument.Built(Instrument.Make());
            GC_Configuration instrument = Instrument.Make();
            // The second build starts from a fresh instrument that has no sampler.
            instrument.Fixed.ALS = null;

            Assert.True(manager.CreateConfigFromHardware(instrument));
            // The earlier sampler is not kept: the rebuild replaces the whole configuration.
            Assert.Null(manager.GetSamplerConfig());
        }

        [Fact]
        public void SettingsAreWrittenIntoTheDocument()
        {
            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(Instrument.Built(Instrument.Make()).GetXmlDriverConfig());
            // Its result is not checked here; the typed objects only need to exist so the valve
            // can be edited.
            manager.CreateConfigObjectsFromXmlDocument();

            ValveExtendedConfig valve = manager.GetValveConfig()[0].ExtendedConfiguration;
            valve.Type = ValveType.GasSampling;
            valve.DeviceName = "SampleValve";
            valve.InstalledOnInstrument = TimebaseLocation.Right;

            // Reading the document after editing the typed object shows that the edits were
            // written into the XML and not only held in memory.
            string xml = manager.GetXmlDriverConfig();
            Assert.Equal("GasSampling", Instrument.Param(xml, "Valve", 0, "Extended", "Type"));
            Assert.Equal("SampleValve", Instrument.Param(xml, "Valve", 0, "Extended", "DeviceName"));
            Assert.Equal("Right", Instrument.Param(xml, "Valve", 0, "Extended", "InstalledOnInstrument"));
        }

        [Fact]
        public void DeviceTypeIsChangedToTheTemplateOfTheNewType()
        {
            ConfigManager manager = Instrument.Built(Instrument.Make());
            DetectorConfig detector = manager.GetDetectorConfig()[0];

            // The new type text is looked up among the templates' InitializationType entries. The
            // detector then takes the template of the new type in place of its own.
            manager.ReconfigureDevice(detector, "Detector", "SIMMAKEUPECD");

            string xml = manager.GetXmlDriverConfig();
            Assert.Equal(DeviceTypeID.SIM_microECD, detector.ExtendedConfiguration.TypeID);
            Assert.Equal("SIM_microECD", Instrument.Param(xml, "Detector", 0, "Extended", "TypeID"));
            // The detector is replaced, not added: the working list still has one detector, and
            // the three detector templates are left as they were.
            Assert.Single(Instrument.Doc(xml).SelectNodes("//WorkingConfiguration/DetectorList/Device").Cast<XmlNode>());
            Assert.Equal(3, Instrument.Doc(xml).SelectNodes("//ConfigurationTemplate/Device[@name='Detector']").Count);
        }

        [Fact]
        public void DriverElementIsPackedAndUnpacked()
        {
            XmlDocument doc = Instrument.Doc(Instrument.Built(Instrument.Make()).GetXmlDriverConfig());
            string driver = doc.SelectSingleNode("/Configuration/Driver").InnerXml;

            // Packing replaces the Driver element's children with one CDATA section, so the
            // working configuration can no longer be found as elements.
            ConfigManager.EncodeDriverConfig(ref doc);
            Assert.Null(doc.SelectSingleNode("/Configuration/Driver/WorkingConfiguration"));
            Assert.Equal(XmlNodeType.CDATA, doc.SelectSingleNode("/Configuration/Driver").FirstChild.NodeType);
            ConfigManager.DecodeDriverConfig(ref doc);

            // Unpacking must restore the Driver element's inner XML character for character.
            Assert.Equal(driver, doc.SelectSingleNode("/Configuration/Driver").InnerXml);
        }

        [Fact]
        public void OldConfigurationIsUpgradedToTheDefaultVersion()
        {
            // Turns the default document into a version 3 one. It lowers the Version, drops the
            // two parameters added at version 4, and adds a timebase so the upgraded text is later
            // taken whole instead of being merged.
            string old = new ConfigManager().GetXmlDriverConfig()
                .Replace("Version=\"4\"", "Version=\"3\"")
                .Replace("<Parameter name=\"EnableFlexibleDualControl\">False</Parameter><Parameter name=\"DualTimeout\">0</Parameter>", "")
                .Replace("<Driver>", "<Driver timebase=\"GC_Front\">");
            // Guards that the removal above matched. Otherwise the upgrade below would have
            // nothing to add.
            Assert.DoesNotContain("DualTimeout", old);

            string upgraded;
            Assert.True(new ConfigUpdater(old).Update(out upgraded, ConfigManager.DefaultConfigVersion));

            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(upgraded);
            Assert.Equal(ConfigManager.ConfigurationVersionState.EQUAL, manager.ConfigVersionState);
            Assert.True(manager.CreateConfigObjectsFromXmlDocument());
            // The upgrade put the dropped setting back with its value 0.
            Assert.Equal(0, manager.GetMainDeviceConfig().ExtendedConfiguration.DualTimeout);
        }

        [Fact]
        public void XmlHelperFindsAndDumpsNodes()
        {
            XmlDocument doc = Instrument.Doc("<a><b x=\"1\"><c /></b><b x=\"2\" InitializationType=\"p|q\" /><b InitializationType=\"default\" /></a>");
            var helper = new XmlHelper(doc.DocumentElement);

            // FormatXml writes each element on its own line, with four spaces of indent per level
            // and '\n' endings, and writes even an empty element as an opening and a closing tag.
            Assert.Equal("<b x=\"1\">\n    <c>\n    </c>\n</b>\n", helper.FormatXml(doc.DocumentElement.FirstChild));
            Assert.Equal("c", helper.RecursiveFindNodeWithName(doc.DocumentElement, "c").Name);
            // "q" is one whole entry of "p|q", so the second b matches. The third b also has the
            // name but not x="2".
            Assert.Equal("2", helper.FindNodeWithNameAndAttribute_WhereInitializationTypeContains(doc.DocumentElement, "b", "x", "2", "q").Attributes["x"].Value);
        }
    }
}
