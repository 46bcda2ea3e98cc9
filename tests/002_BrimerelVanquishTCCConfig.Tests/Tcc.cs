/*
 * Builds, from the library's public constructors, the one-module configuration that most TCC
 * configuration tests start from.
 */
namespace Brimerel.Vanquish.TCC.Config.Tests
{
    /// <summary>A single-module configuration as the TCC configuration creates one, from the library's constructors.</summary>
    internal static class Tcc
    {
        public static ConfigurationData Single(string modelNo = "VC-C10-A")
        {
            var driver = new DriverCfg
            {
                ConfigVersion = ConfigurationData.DefaultVersion,
                PhysUnitTemperature = "°C",
                Connections = new[] { new ConnectionCfg(modelNo) },
                TemperatureModules = new TemperatureModuleCfg[ConfigurationData.TempCfgPerModule],
                Columns = new ColumnCfg[4],
                Valves = new[] { new ValveCfg(false, 0), new ValveCfg(false, 1) },
                Signals = new SignalCfg[ConfigurationData.TempCfgPerModule],
            };
            // Columns has a fixed length of four while the loop runs to TempCfgPerModule, so this
            // layout relies on that constant being four, one column per temperature channel.
            for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
            {
                driver.TemperatureModules[i] = new TemperatureModuleCfg(i);
                // Each signal is built from its channel and the unit set above.
                driver.Signals[i] = new SignalCfg(driver.TemperatureModules[i], driver.PhysUnitTemperature);
                driver.Columns[i] = new ColumnCfg(false, i);
            }
            return new ConfigurationData { Driver = driver };
        }
    }
}
