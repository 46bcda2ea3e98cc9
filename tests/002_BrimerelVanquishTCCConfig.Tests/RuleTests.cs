/*
 * Covers the edge cases of ConfigurationData that the job tests rely on. These are base versions
 * that are rejected and current versions kept as stored, removals that change nothing, and
 * shrinking. They also include when the instrument guess is made, which items count toward
 * sharing, how module prefixes are parsed, and the hardware limit table per channel and product
 * line.
 */
using System.Linq;
using Brimerel.Vanquish.Utils;
using Xunit;

namespace Brimerel.Vanquish.TCC.Config.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void OtherBaseVersionIsRejectedAndCurrentVersionIsKeptAsStored()
        {
            // Any base version other than 0 makes Deserialize return null instead of a
            // configuration.
            Assert.Null(ConfigurationData.Deserialize("<Configuration><Driver configversion=\"0\" baseversion=\"1\" /></Configuration>"));

            // Stored at version 2, nothing is upgraded: the model number and valve values stay as
            // written, and an element the class does not know survives into Serialize's output.
            ConfigurationData current = ConfigurationData.Deserialize(
                "<Configuration><Driver configversion=\"2\" baseversion=\"0\">" +
                "<Connections><ConnectionCfg><ModelNo>VN-C10-A</ModelNo></ConnectionCfg></Connections>" +
                "<Valves><ValveCfg><UsedAsExtensionValve>true</UsedAsExtensionValve><MethodTransferKitVolume>50</MethodTransferKitVolume></ValveCfg></Valves>" +
                "<Unknown>kept</Unknown></Driver></Configuration>");
            Assert.Equal("VN-C10-A", current.Driver.Connections[0].ModelNo);
            Assert.True(current.Driver.Valves[0].UsedAsExtensionValve);
            Assert.Equal(50, current.Driver.Valves[0].MethodTransferKitVolume);
            Assert.Contains("<Unknown>kept</Unknown>", current.Serialize());
        }

        [Fact]
        public void RemovingTheOnlyModuleOrAMissingOneChangesNothing()
        {
            ConfigurationData single = Tcc.Single();
            single.RemoveConfigModule(0);
            Assert.Single(single.Driver.Connections);

            ConfigurationData two = Tcc.Single();
            two.SetConfigModuleCount(2);
            // For two modules, index 2 and index -1 are both out of range, and both calls leave
            // the configuration as it was.
            two.RemoveConfigModule(2);
            two.RemoveConfigModule(-1);
            Assert.Equal(2, two.Driver.Connections.Length);

            // Removing the last module moves nothing; back at one module the names lose their number.
            two.RemoveConfigModule(1);
            Assert.Equal(new[] { "CC", "PCC", "PrehtLeft", "PrehtRight" }, two.Driver.TemperatureModules.Select(t => t.Name));
            Assert.Equal("Column_D", two.Driver.Columns[3].Name);
            Assert.Equal("PrehtRight_Temp", two.Driver.Signals[3].Name);
        }

        [Fact]
        public void ShrinkingKeepsTheLeadingModulesAndAtOneModuleDropsTheNumbers()
        {
            ConfigurationData config = Tcc.Single();
            config.SetConfigModuleCount(3);
            // Index 5 is module 1 at slot 1; going from three modules to two only drops module 2,
            // keeping this entry in place.
            TemperatureModuleCfg kept = config.Driver.TemperatureModules[5];

            config.SetConfigModuleCount(2);
            Assert.Same(kept, config.Driver.TemperatureModules[5]);
            // Two modules remain, so the name keeps its number.
            Assert.Equal("PCC2", kept.Name);

            config.SetConfigModuleCount(1);
            Assert.Equal("CC", config.Driver.TemperatureModules[0].Name);
            Assert.Equal("CC_Temp", config.Driver.Signals[0].Name);
            Assert.Equal("Column_B", config.Driver.Columns[1].Name);
            Assert.False(config.IsCombinedMode);
        }

        [Fact]
        public void InstrumentGuessFallsBackToTheLeftColumnsAndIsMadeOnlyWhenGrowingFromOne()
        {
            ConfigurationData config = Tcc.Single();
            // Only columns 1 and 2 get instruments before growing; the guess takes 8 from column 1
            // over 16 from column 2 and spreads it to every channel and column.
            config.Driver.Columns[1].Instrument = 8;
            config.Driver.Columns[2].Instrument = 16;

            config.SetConfigModuleCount(2);
            Assert.All(config.Driver.TemperatureModules, t => Assert.Equal(8, t.Instrument));
            Assert.All(config.Driver.Columns, c => Assert.Equal(8, c.Instrument));

            config.Driver.Columns[0].Instrument = 32;
            config.SetConfigModuleCount(3);
            // No guess now: the new module takes module 0's column at the same place, module 1 keeps its own.
            Assert.Equal(32, config.Driver.Columns[8].Instrument);
            Assert.Equal(8, config.Driver.Columns[4].Instrument);
        }

        [Fact]
        public void SharingCountsOnlyInstalledChannelsColumnsAndTypedValves()
        {
            ConfigurationData config = Tcc.Single();
            config.Driver.TemperatureModules[0].Instrument = 1;
            config.Driver.Columns[0].Instrument = 2;
            config.Driver.Valves[0].Instrument = 4;
            // There are three different instruments, yet the configuration is not shared, because
            // the column and the still untyped valve are not counted.
            Assert.False(config.IsShared);

            config.Driver.Valves[0].Type = (Vanquish_ValveType)1;
            // Giving the valve a type is enough to make its instrument 4 count.
            Assert.True(config.IsShared);
            Assert.True(config.HasValves);

            // AttachedTo takes every valve and column but of the temperature channels only the preheaters.
            config.Driver.TemperatureModules[2].Instrument = 8;
            // Channel 0 is not a preheater, so its 1 is left out; column 0's 2, the valve's 4 and
            // preheater channel 2's 8 give 14.
            Assert.Equal(2 | 4 | 8, config.AttachedTo);
        }

        [Fact]
        public void NamesWithoutAValidPrefixBelongToModuleZero()
        {
            ConfigurationData config = Tcc.Single();

            Assert.Equal(0, ConfigurationData.ModuleIndexFromName("CC"));
            // A prefix that is not a number falls back to module 0, while a numeric prefix is
            // taken as is even when no such module exists, as 12 shows.
            Assert.Equal(0, ConfigurationData.ModuleIndexFromName("x:CC"));
            Assert.Equal(12, ConfigurationData.ModuleIndexFromName("12:CC"));
            Assert.Equal("CC", ConfigurationData.NameWithoutModuleIndex("CC"));
            Assert.Same(config.Driver.TemperatureModules[0], config.GetTempModuleCfgFromChannelName("sCC"));
            // With only one module, a name prefixed with 1 finds neither a channel nor a signal,
            // and both lookups give null.
            Assert.Null(config.GetTempModuleCfgFromChannelName("1:CC"));
            Assert.Null(config.GetSignalCfgFromTempModuleName("1:CC"));
        }

        [Fact]
        public void LimitsDependOnChannelAndProductLine()
        {
            // The rows are channels 0 to 3: the lower limits for H, the upper limits for N and the
            // upper limits for F; channel 1 stands apart in each upper row.
            Assert.Equal(new[] { 5.0, 40.0, 30.0, 30.0 }, Enumerable.Range(0, 4).Select(i => TemperatureModuleCfg.GetLowerHWLimit('H', i)));
            Assert.Equal(new[] { 85.0, 80.0, 85.0, 85.0 }, Enumerable.Range(0, 4).Select(i => TemperatureModuleCfg.GetUpperHWLimit('N', i)));
            Assert.Equal(new[] { 120.0, 80.0, 120.0, 120.0 }, Enumerable.Range(0, 4).Select(i => TemperatureModuleCfg.GetUpperHWLimit('F', i)));
        }
    }
}
