/*
 * Exercises ConfigurationData the way a driver and a dialog use it: loading stored XML with a
 * version upgrade, saving it back, growing, shrinking and removing modules, and finding channels,
 * signals and instruments by name. Most tests start from Tcc.Single's one-module layout. Each
 * module has four temperature channels, four columns, two valves and four signals, all named with
 * an "index:" prefix. The last test covers XmlSerializerDeserializer with a hardware browse reply
 * and a request.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Brimerel.Vanquish.TCC.Config.Tests
{
    /// <summary>One test per job of the TCC configuration library, called as its driver and dialog would.</summary>
    public class JobTests
    {
        [Fact]
        public void StoredVersionZeroIsUpgradedToTheDefaultVersion()
        {
            // This is a version 0 file with an older model number; after loading, the version, the
            // model number and the valve fields show what the upgrade set.
            ConfigurationData config = ConfigurationData.Deserialize(
                "<Configuration><Driver configversion=\"0\" baseversion=\"0\">" +
                "<Connections><ConnectionCfg><State>OFF</State><ModelNo>VC-C10-A</ModelNo></ConnectionCfg></Connections>" +
                "<Valves><ValveCfg internalName=\"0:LowerValve\"><Type>NONE</Type></ValveCfg></Valves></Driver></Configuration>");

            Assert.Equal(2, config.Driver.ConfigVersion);
            Assert.Equal("VH-C10-A", config.Driver.Connections[0].ModelNo);
            // The marker matches the letter after V in the upgraded model number.
            Assert.Equal('H', config.Driver.Connections[0].ProductLineMarker);
            Assert.False(config.Driver.Valves[0].UsedAsExtensionValve);
            Assert.Equal(200, config.Driver.Valves[0].MethodTransferKitVolume);
        }

        [Fact]
        public void SavedConfigurationIsOneLineWithoutNamespacesAndLoadsBack()
        {
            ConfigurationData config = Tcc.Single();
            config.Driver.TemperatureModules[2].Instrument = 4;

            string xml = config.Serialize();
            ConfigurationData loaded = ConfigurationData.Deserialize(xml);

            Assert.DoesNotContain("\n", xml);
            Assert.DoesNotContain("xmlns", xml);
            Assert.Contains("<Driver configversion=\"2\" baseversion=\"0\">", xml);
            Assert.Equal(4, loaded.Driver.TemperatureModules[2].Instrument);
            // A signal's name is its channel's name with an s after the module prefix: channel 2
            // is PREH.A of module 0, so its signal is 0:sPREH.A.
            Assert.Equal("0:sPREH.A", loaded.Driver.Signals[2].internalName);
        }

        [Fact]
        public void GrowingToThreeModulesClonesModuleZeroAndNumbersTheNames()
        {
            ConfigurationData config = Tcc.Single();
            config.Driver.TemperatureModules[2].Instrument = 2;
            config.Driver.TemperatureModules[1].Installed = false;

            // Going from one module to three clones module 0's items for each new module, so with
            // 4, 4, 2 and 4 items per module the arrays grow to 12, 12, 6 and 12.
            config.SetConfigModuleCount(3);

            Assert.Equal(new[] { 3, 12, 12, 6, 12 }, new[] { config.Driver.Connections.Length, config.Driver.TemperatureModules.Length,
                config.Driver.Columns.Length, config.Driver.Valves.Length, config.Driver.Signals.Length });
            Assert.True(config.IsCombinedMode);
            // With more than one module, display names carry the module number counted from 1,
            // while internal names keep the prefix counted from 0.
            Assert.Equal("CC1", config.Driver.TemperatureModules[0].Name);
            Assert.Equal("Column_A1", config.Driver.Columns[0].Name);
            // Index 6 is module 1 (6 / 4) at slot 2 (6 % 4), the left preheater, so it gets prefix
            // 1 and display number 2.
            Assert.Equal("1:PREH.A", config.Driver.TemperatureModules[6].internalName);
            Assert.Equal("PrehtLeft2", config.Driver.TemperatureModules[6].Name);
            // Index 9 is module 2 at slot 1, cloned from index 1, which was uninstalled above, so
            // the clone is uninstalled too.
            Assert.False(config.Driver.TemperatureModules[9].Installed);
            Assert.Equal("1:sPREH.A", config.Driver.Signals[6].internalName);
            Assert.Equal("PrehtLeft2_Temp", config.Driver.Signals[6].Name);
            // Columns 4 to 7 belong to module 1, and flow paths go two per module, giving 2, 2, 3,
            // 3.
            Assert.Equal(new[] { 2, 2, 3, 3 }, config.Driver.Columns.Skip(4).Take(4).Select(c => c.FlowPathIndex));
            Assert.Equal("1:UpperValve", config.Driver.Valves[3].internalName);
            Assert.Equal("", config.Driver.Connections[1].USBAddress);
            // The instrument of module 0's left preheater is guessed for every channel, column and valve.
            Assert.All(config.Driver.TemperatureModules, t => Assert.Equal(2, t.Instrument));
            Assert.All(config.Driver.Columns, c => Assert.Equal(2, c.Instrument));
            Assert.All(config.Driver.Valves, v => Assert.Equal(2, v.Instrument));
        }

        [Fact]
        public void RemovingAModuleShiftsTheLaterOnesUpAndRenamesThem()
        {
            ConfigurationData config = Tcc.Single();
            config.SetConfigModuleCount(3);
            // Index 8 is module 2's channel at slot 0.
            TemperatureModuleCfg moved = config.Driver.TemperatureModules[8];
            config.Driver.Columns[8].Installed = true;

            // Removing module 0 of three moves modules 1 and 2 down by one and renames their items
            // after the new index, so index 8 becomes index 4 with prefix 1 and number 2.
            config.RemoveConfigModule(0);

            Assert.Equal(2, config.Driver.Connections.Length);
            Assert.Equal(8, config.Driver.TemperatureModules.Length);
            // The same instance, not a copy: removal moves the existing entries.
            Assert.Same(moved, config.Driver.TemperatureModules[4]);
            Assert.Equal("1:CC", moved.internalName);
            Assert.Equal("CC2", moved.Name);
            Assert.Equal("0:PCC", config.Driver.TemperatureModules[1].internalName);
            Assert.Equal("PCC1", config.Driver.TemperatureModules[1].Name);
            Assert.True(config.Driver.Columns[4].Installed);
            Assert.Equal("1:Col.L.U", config.Driver.Columns[4].internalName);
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3 }, config.Driver.Columns.Select(c => c.FlowPathIndex));
            Assert.Equal("0:LowerValve", config.Driver.Valves[0].internalName);
            // With two modules left, this valve's display name still carries no number, unlike the
            // channels and signals.
            Assert.Equal("LowerValve", config.Driver.Valves[0].Name);
            Assert.Equal("1:sPREH.B", config.Driver.Signals[7].internalName);
            Assert.Equal("PrehtRight2_Temp", config.Driver.Signals[7].Name);
        }

        [Fact]
        public void QueriesFindChannelsSignalsAndInstruments()
        {
            ConfigurationData config = Tcc.Single();
            config.SetConfigModuleCount(2);
            config.Driver.Columns[0].Installed = true;
            config.Driver.Columns[0].Instrument = 1;
            config.Driver.Columns[6].Installed = true;
            config.Driver.Columns[6].Instrument = 4;

            // Lookups strip the module prefix and a leading s, and a name without a prefix means
            // module 0, so 1:sPREH.A finds index 6 and PREH.A finds index 2.
            Assert.Same(config.Driver.TemperatureModules[6], config.GetTempModuleCfgFromChannelName("1:sPREH.A"));
            Assert.Same(config.Driver.TemperatureModules[2], config.GetTempModuleCfgFromChannelName("PREH.A"));
            // 1:PCC is module 1 at slot 1, so its signal sits at 4 + 1 = 5.
            Assert.Same(config.Driver.Signals[5], config.GetSignalCfgFromTempModuleName("1:PCC"));
            Assert.Equal(1, ConfigurationData.ModuleIndexFromName("1:sPREH.A"));
            Assert.Equal("sPREH.A", ConfigurationData.NameWithoutModuleIndex("1:sPREH.A"));
            // Columns 0 and 6 are installed with instruments 1 and 4, so the configuration is
            // shared and AttachedTo combines them to 1 | 4 = 5.
            Assert.True(config.IsShared);
            Assert.Equal(5, config.AttachedTo);
            Assert.False(config.HasValves);
        }

        [Fact]
        public void HardwareLimitsFollowTheProductLineOfTheModelNumber()
        {
            ConfigurationData config = Tcc.Single("VH-C10-A");
            TemperatureModuleCfg column = config.Driver.TemperatureModules[0];

            // VH-C10-A's marker with channel 0 gives 5 to 120; marker C gives the same lower limit
            // but an upper limit of only 85.
            column.SetHWLimits(config.Driver.Connections[0].ProductLineMarker, 0);

            Assert.Equal(new[] { 5.0, 120.0 }, new[] { column.LowerLimit, column.UpperLimit });
            Assert.Equal(5.0, TemperatureModuleCfg.GetLowerHWLimit('C', 0));
            Assert.Equal(85.0, TemperatureModuleCfg.GetUpperHWLimit('C', 0));
        }

        [Fact]
        public void DriverRepliesAndRequestsGoThroughTheSerializer()
        {
            BrowseForHardwareResponse browse = XmlSerializerDeserializer.Deserialize<BrowseForHardwareResponse>(
                "<SendReceiveResponse><HardwareList>" +
                "<Hardware><Address>A1</Address><SerialNumber>8001</SerialNumber><ServerName>PC1</ServerName></Hardware>" +
                "<Hardware><Address>A1</Address><SerialNumber>8002</SerialNumber><ServerName>PC2</ServerName></Hardware>" +
                "</HardwareList></SendReceiveResponse>");
            string request = XmlSerializerDeserializer.Serialize(new Request(RequestType.DownloadFirmware) { Argument = "tcc.hex" });

            Assert.Equal(2, browse.HardwareList.Count);
            // The set keeps one entry even though the serial numbers and servers differ, while the
            // list still holds both.
            Assert.Single(new HashSet<Hardware>(browse.HardwareList));
            Assert.Equal("8002", browse.HardwareList[1].SerialNumber);
            // The request's type is written as its enum name, and deserializing the text gives the
            // type back.
            Assert.EndsWith("<Request><Type>DownloadFirmware</Type><Argument>tcc.hex</Argument></Request>", request);
            Assert.Equal(RequestType.DownloadFirmware, XmlSerializerDeserializer.Deserialize<Request>(request).Type);
        }
    }
}
