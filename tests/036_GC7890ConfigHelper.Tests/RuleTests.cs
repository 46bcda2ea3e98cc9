/*
 * Tests the rules behind the helper's jobs. Loading either replaces the document when the Driver
 * element has a timebase or merges only the working configuration into the default one, and that
 * choice decides the reported version. Templates are chosen by whole '|'-separated
 * InitializationType entries with a default fallback. Device names, sides, channel ids and aux
 * channels are derived from the instrument description. Failed builds either leave the document
 * alone or drop it, the packed Driver text can be split, and the upgrader adds a parameter and
 * fails on a version it cannot reach.
 */
using System;
using System.Linq;
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using XmlTools;
using Xunit;

namespace GC7890ConfigHelper.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Joins the DeviceName parameters of one working list in document order, e.g.
        /// "FrontInlet,BackInlet".
        /// </summary>
        private static string Names(ConfigManager manager, string list)
        {
            return string.Join(",", Instrument.Doc(manager.GetXmlDriverConfig())
                .SelectNodes("//WorkingConfiguration/" + list + "/Device/Extended/Parameter[@name='DeviceName']")
                .Cast<XmlNode>().Select(n => n.InnerText));
        }

        // --- loading and version state ---

        [Theory]
        [InlineData("<Configuration Version=\"7\"><Driver timebase=\"t\"><WorkingConfiguration /></Driver></Configuration>", "NEWER", 7)]
        [InlineData("<Configuration><Driver timebase=\"t\"><WorkingConfiguration /></Driver></Configuration>", "OLDER", -1)]
        // Merge path: the state is that of the document already loaded, whatever the incoming Version.
        [InlineData("<Configuration Version=\"6\"><Driver><WorkingConfiguration /></Driver></Configuration>", "EQUAL", 4)]
        public void VersionStateComesFromTheLoadedDocument(string xml, string state, int version)
        {
            // The merge case expects version 4 and EQUAL: without a timebase only the working
            // configuration is taken, and the version stays that of the default document already
            // loaded.
            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(xml);

            Assert.Equal(state, manager.ConfigVersionState.ToString());
            Assert.Equal(version, manager.ActualConfigVersion);
        }

        [Fact]
        public void NonNumericVersionThrowsAndLeavesNoDocument()
        {
            var manager = new ConfigManager();

            // int parsing of "x" throws FormatException, and the manager is left without any
            // document.
            Assert.Throws<FormatException>(() => manager.SetXmlDriverConfig("<Configuration Version=\"x\"><Driver timebase=\"t\" /></Configuration>"));
            // With no document left, the next read fails with a NullReferenceException until a
            // load succeeds.
            Assert.Throws<NullReferenceException>(() => manager.GetXmlDriverConfig());
        }

        [Fact]
        public void MergeTakesOnlyTheWorkingConfigurationAndKeepsTheTemplates()
        {
            string built = Instrument.Built(Instrument.Make()).GetXmlDriverConfig();
            XmlDocument stored = Instrument.Doc(built);
            XmlNode templates = stored.SelectSingleNode("//ConfigurationTemplate");
            // The stored copy has no templates and no timebase, so loading it takes the merge
            // path.
            templates.ParentNode.RemoveChild(templates);
            var manager = new ConfigManager();

            manager.SetXmlDriverConfig(stored.OuterXml);

            XmlDocument merged = Instrument.Doc(manager.GetXmlDriverConfig());
            // All three detector templates of the default document are still there after the
            // merge.
            Assert.Equal(3, merged.SelectNodes("//ConfigurationTemplate/Device[@name='Detector']").Count);
            Assert.True(manager.CreateConfigObjectsFromXmlDocument());
            // The working configuration came from the stored document: the built switching valve
            // and its single inlet.
            Assert.Equal(ValveType.Switching, manager.GetValveConfig()[0].ExtendedConfiguration.Type);
            Assert.Single(manager.GetInletConfig());
        }

        [Fact]
        public void SideIsParsedCaseSensitively()
        {
            var manager = new ConfigManager();
            // Only the case of the side text changes, from "Left" to "left".
            manager.SetXmlDriverConfig(manager.GetXmlDriverConfig().Replace(">Left<", ">left<"));

            // The side is parsed case-sensitively, so the lowercase text throws ArgumentException
            // instead of being accepted.
            Assert.Throws<ArgumentException>(() => manager.CreateConfigObjectsFromXmlDocument());
        }

        // --- template choice by InitializationType ---

        [Theory]
        [InlineData("TYPE_FID", "TYPE_FID")]
        [InlineData("SIMMAKEUPECD", "SIM_microECD|SIMMAKEUPECD")]
        [InlineData("SIM_microTCD", "default")]
        [InlineData("SIM_micro", "default")]
        public void TemplateIsChosenByWholeInitializationTypeEntryElseDefault(string type, string chosen)
        {
            XmlNode templates = Instrument.Doc(new ConfigManager().GetXmlDriverConfig()).SelectSingleNode("//ConfigurationTemplate");

            // An InitializationType matches only when one of its '|'-separated entries equals the
            // type. "SIM_micro" is part of "SIM_microECD" but is no entry of its own, so it falls
            // back to the "default" template.
            XmlNode template = new XmlHelper().FindNodeWithNameAndAttribute_WhereInitializationTypeContains(templates, "Device", "name", "Detector", type);

            Assert.Equal(chosen, template.Attributes["InitializationType"].Value);
        }

        [Fact]
        public void KindWithoutAnyTemplateGivesNull()
        {
            XmlNode templates = Instrument.Doc(new ConfigManager().GetXmlDriverConfig()).SelectSingleNode("//ConfigurationTemplate");

            // There is no Pump template and no default among the matches, so the lookup returns
            // null instead of throwing.
            Assert.Null(new XmlHelper().FindNodeWithNameAndAttribute_WhereInitializationTypeContains(templates, "Device", "name", "Pump", "x"));
        }

        [Fact]
        public void DetectorIsBuiltFromTheTemplateOfItsSignalType()
        {
            GC_Configuration gc = Instrument.Make();
            // The signal of slot 0 is changed to a type that is listed in the microECD template.
            gc.Fixed.Detector[0].Signal[0].TypeID = DeviceTypeID.SIMMAKEUPECD;

            string xml = Instrument.Built(gc).GetXmlDriverConfig();

            Assert.Equal("SIM_microECD|SIMMAKEUPECD", Instrument.Doc(xml).SelectSingleNode("//WorkingConfiguration/DetectorList/Device/@InitializationType").Value);
            // The built detector takes its parameters from that template, here MaxFuel 0.
            Assert.Equal("0", Instrument.Param(xml, "Detector", 0, "Extended", "MaxFuel"));
        }

        // --- building from the instrument ---

        [Fact]
        public void InletPositionsNameTheInlets()
        {
            GC_Configuration gc = Instrument.Make();
            // Configuring the second inlet slot adds a back inlet. The names and the location
            // follow the slot position and not the inlet type.
            gc.Fixed.Inlet[1].ConfiguredForGC = true;

            ConfigManager manager = Instrument.Built(gc);

            Assert.Equal("FrontInlet,BackInlet", Names(manager, "InletList"));
            Assert.Equal("Back", Instrument.Param(manager.GetXmlDriverConfig(), "Inlet", 1, "Extended", "Location"));
        }

        [Theory]
        [InlineData(DeviceTypeID.CapColumn, "99")]
        [InlineData(DeviceTypeID.UNIQUE_19, "1")]
        public void InletInjectCountFollowsItsType(DeviceTypeID type, string maxInjectCount)
        {
            GC_Configuration gc = Instrument.Make();
            // The inlet type alone decides the inject count: CapColumn gives 99 and UNIQUE_19
            // gives 1.
            gc.Fixed.Inlet[0].TypeID = type;

            Assert.Equal(maxInjectCount, Instrument.Param(Instrument.Built(gc).GetXmlDriverConfig(), "Inlet", 0, "Extended", "MaxInjectCount"));
        }

        [Theory]
        [InlineData(PneumaticConnectionEnum.INLET_PRE, PneumaticConnectionEnum.FRONT_DET, "Front_Inlet")]
        [InlineData(PneumaticConnectionEnum.INLET_POST, PneumaticConnectionEnum.FRONT_DET, "Back_Inlet")]
        [InlineData(PneumaticConnectionEnum.INLET_POST, PneumaticConnectionEnum.BACK_DET, "Left")]
        public void DetectorSideFollowsTheColumnIntoIt(PneumaticConnectionEnum inlet, PneumaticConnectionEnum outlet, string side)
        {
            GC_Configuration gc = Instrument.Make();
            // Column 1 is the only one with an outlet. Which inlet it starts from and which
            // detector it ends at decide the front detector's side. When it ends at the back
            // detector instead, the front detector gets Left.
            gc.Variable.Column[1].InletConnection = inlet;
            gc.Variable.Column[1].OutletConnection = outlet;

            Assert.Equal(side, Instrument.Param(Instrument.Built(gc).GetXmlDriverConfig(), "Detector", 0, "Extended", "InstalledOnInstrument"));
        }

        [Fact]
        public void ColumnSideFollowsItsInletConnection()
        {
            GC_Configuration gc = Instrument.Make();
            // The side of a column comes from its inlet connection: InletB gives Right.
            gc.Variable.Column[0].InletConnection = PneumaticConnectionEnum.InletB;

            Assert.Equal("Right", Instrument.Param(Instrument.Built(gc).GetXmlDriverConfig(), "Column", 0, "Extended", "InstalledOnInstrument"));
        }

        [Fact]
        public void DetectorSignalsOwnTwoChannelIdsPerLocation()
        {
            GC_Configuration gc = Instrument.Make();
            // Adds a second configured signal, signal 1 of slot 2. It comes after slot 0 in the
            // lists, so index 1 is used below.
            gc.Fixed.Detector[2].Signal[1] = new PoP_DeviceInfo { TypeID = DeviceTypeID.TYPE_FID, ConfiguredForGC = true };

            string xml = Instrument.Built(gc).GetXmlDriverConfig();

            // Slot 2 is named GC_3 after its position plus one. Its unconfigured signal 0 has
            // ChannelRef -1, and signal 1 gets id 2 × 2 + 1 = 5, just as slot 0 signal 0 gets 0.
            Assert.Equal(new[] { "GC_3", "-1", "5" }, new[] { "DeviceName", "ChannelRef_0", "ChannelRef_1" }.Select(p => Instrument.Param(xml, "Detector", 1, "Extended", p)));
            // The channel entry for id 5 is named GC_5 and uses port 10005.
            Assert.Equal(new[] { "GC_5", "5", "10005" }, new[] { "DeviceName", "ChannelInfoID", "Port" }.Select(p => Instrument.Param(xml, "ChannelInfo", 1, "Extended", p)));
        }

        [Theory]
        [InlineData(true, "UNIQUE_20")]
        [InlineData(false, "TYPE_FID")]
        public void ConfiguredEpcTypeOverridesTheSignalType(bool epcConfigured, string type)
        {
            GC_Configuration gc = Instrument.Make();
            // Only a configured EPC replaces the detector type; an EPC that is not configured
            // leaves the signal's TYPE_FID in place.
            gc.Fixed.Detector[0].EPC = new PoP_DeviceInfo { TypeID = DeviceTypeID.UNIQUE_20, ConfiguredForGC = epcConfigured };

            Assert.Equal(type, Instrument.Param(Instrument.Built(gc).GetXmlDriverConfig(), "Detector", 0, "Extended", "TypeID"));
        }

        [Fact]
        public void AuxModulesGiveThreeEpcAndTwoPcmChannels()
        {
            GC_Configuration gc = Instrument.Make();
            // One configured auxiliary pressure module gives three channels, and one configured
            // PCM gives two entries.
            gc.Fixed.APC[0].ConfiguredForGC = true;
            gc.Fixed.PCM = new[] { new GC_ConfigurationFixedPCM { ManufacturingID = "PCM-7", Address = 5, FWRevCode = 12, ConfiguredForGC = true,
                EPC = new PoP_DeviceInfo { ConfiguredForGC = true } } };

            ConfigManager manager = Instrument.Built(gc);

            Assert.Equal("AuxPress1,AuxPress2,AuxPress3", Names(manager, "AuxEPCList"));
            Assert.Equal("PCM_A,AuxPCM_A", Names(manager, "AuxPCMList"));
            string xml = manager.GetXmlDriverConfig();
            // The PCM's manufacturing id, address and configured flag are copied into the Fixed
            // section of the second AuxPCM entry.
            Assert.Equal("PCM-7", Instrument.Param(xml, "AuxPCM", 1, "Fixed", "ManufacturingID"));
            Assert.Equal("5", Instrument.Param(xml, "AuxPCM", 1, "Fixed", "Address"));
            Assert.Equal("True", Instrument.Param(xml, "AuxPCM", 1, "Fixed", "ConfiguredForGC"));
        }

        [Fact]
        public void NoSamplerGivesNoInjectorsAndNoSamplerAndReadsBack()
        {
            GC_Configuration gc = Instrument.Make();
            // Without a sampler, no injector and no sampler entries are made.
            gc.Fixed.ALS = null;

            ConfigManager manager = Instrument.Built(gc);

            Assert.Empty(manager.GetInjectorConfig());
            Assert.Null(manager.GetSamplerConfig());

            var reloaded = new ConfigManager();
            // Reloading the built text must also give no sampler instead of failing on its
            // absence.
            reloaded.SetXmlDriverConfig(manager.GetXmlDriverConfig());
            Assert.True(reloaded.CreateConfigObjectsFromXmlDocument());
            Assert.Null(reloaded.GetSamplerConfig());
        }

        [Fact]
        public void IncompleteInstrumentLeavesTheDocumentAlone()
        {
            var manager = new ConfigManager();
            string before = manager.GetXmlDriverConfig();

            // An empty description with no Fixed or Variable parts is refused, and the document
            // stays exactly as it was.
            Assert.False(manager.CreateConfigFromHardware(new GC_Configuration()));
            Assert.Equal(before, manager.GetXmlDriverConfig());
        }

        [Fact]
        public void FailedDeviceDiscardsTheWholeDocument()
        {
            var manager = new ConfigManager();
            XmlDocument doc = Instrument.Doc(manager.GetXmlDriverConfig());
            // Damages the valve template by removing its Index parameter. The empty timebase
            // attribute then makes the load take this document whole, damaged template included.
            XmlNode index = doc.SelectSingleNode("//ConfigurationTemplate/Device[@name='Valve']/Extended/Parameter[@name='Index']");
            index.ParentNode.RemoveChild(index);
            doc.SelectSingleNode("/Configuration/Driver").Attributes.Append(doc.CreateAttribute("timebase"));
            manager.SetXmlDriverConfig(doc.OuterXml);

            Assert.False(manager.CreateConfigFromHardware(Instrument.Make()));
            // A device that cannot be built fails the whole build and discards the document, so
            // reading it afterwards throws.
            Assert.Throws<NullReferenceException>(() => manager.GetXmlDriverConfig());
        }

        // --- settings ---

        [Fact]
        public void ValveMultiPositionLimitIsWrittenUnderTheNameItIsReadBy()
        {
            var manager = new ConfigManager();
            manager.SetXmlDriverConfig(Instrument.Built(Instrument.Make()).GetXmlDriverConfig());
            manager.CreateConfigObjectsFromXmlDocument();

            // The minimum is written through the typed object, saved as text and read by a second
            // manager. The value survives only if the written and read parameter names agree.
            manager.GetValveConfig()[0].ExtendedConfiguration.MinMultiPosition = 3;
            var reloaded = new ConfigManager();
            reloaded.SetXmlDriverConfig(manager.GetXmlDriverConfig());
            reloaded.CreateConfigObjectsFromXmlDocument();

            Assert.Equal(3, reloaded.GetValveConfig()[0].ExtendedConfiguration.MinMultiPosition);
        }

        // --- packing ---

        [Fact]
        public void DecodeJoinsCDataPiecesInOrderAndSkipsOtherNodes()
        {
            XmlDocument doc = Instrument.Doc(new ConfigManager().GetXmlDriverConfig());
            string driver = doc.SelectSingleNode("/Configuration/Driver").InnerXml;
            ConfigManager.EncodeDriverConfig(ref doc);
            XmlNode node = doc.SelectSingleNode("/Configuration/Driver");
            string packed = node.InnerText;
            // Splits the packed text after 10 characters into two CDATA sections, with a comment
            // and whitespace between them.
            node.InnerXml = "<![CDATA[" + packed.Substring(0, 10) + "]]><!-- gap -->\n <![CDATA[" + packed.Substring(10) + "]]>";

            // PreserveWhitespace keeps the newline and space as a node of their own, so decoding
            // has to skip it along with the comment.
            XmlDocument reread = new XmlDocument { PreserveWhitespace = true };
            reread.LoadXml(doc.OuterXml);
            ConfigManager.DecodeDriverConfig(ref reread);

            // The pieces are joined in order, and the result equals the Driver content before
            // packing.
            Assert.Equal(driver, reread.SelectSingleNode("/Configuration/Driver").InnerXml);
        }

        // --- upgrade ---

        private static string Version3()
        {
            // Makes a version 3 document from the default one by lowering the Version and removing
            // the two parameters that were added at version 4.
            return new ConfigManager().GetXmlDriverConfig().Replace("Version=\"4\"", "Version=\"3\"")
                .Replace("<Parameter name=\"EnableFlexibleDualControl\">False</Parameter><Parameter name=\"DualTimeout\">0</Parameter>", "");
        }

        [Fact]
        public void UpdateInsertsAfterTheNamedNodeInEveryMatchingParent()
        {
            string upgraded;
            // Updating 3 to 4 adds the missing setting. BackInstrument is the anchor that the new
            // parameter is placed after.
            Assert.True(new ConfigUpdater(Version3()).Update(out upgraded, 4));

            XmlNodeList inserted = Instrument.Doc(upgraded).SelectNodes("//Device[@name='MainDevice']/Extended/Parameter[@name='BackInstrument']/following-sibling::Parameter[1]");
            // Both MainDevice entries in the document get the parameter directly after
            // BackInstrument, so the check finds it twice.
            Assert.Equal(new[] { "EnableFlexibleDualControl", "EnableFlexibleDualControl" }, inserted.Cast<XmlNode>().Select(n => n.Attributes["name"].Value));
            // The update also raises the document's Version to 4.
            Assert.Equal("4", Instrument.Doc(upgraded).SelectSingleNode("/Configuration/@Version").Value);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(5)]
        public void UpdateFailsWhenTheVersionCannotBeReached(int toVersion)
        {
            string upgraded;
            // Version 3 is the document's own version and 5 is beyond the known steps, so both
            // updates report false and give an empty string.
            Assert.False(new ConfigUpdater(Version3()).Update(out upgraded, toVersion));
            Assert.Equal(string.Empty, upgraded);
        }
    }
}
