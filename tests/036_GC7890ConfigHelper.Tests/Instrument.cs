/*
 * Builds a hand-made instrument description for the configuration-helper tests and offers small
 * XML look-ups on the documents the helper produces. A test usually starts from Make and changes
 * one field. It then passes the result to Built, which runs the hardware-to-configuration build
 * and fails the test at once if that build reports false. Finally it reads single parameters back
 * with Param, which parses with Doc and selects by XPath.
 */
using Agilent.Analytical.WS7890.Client;
using System.Xml;

namespace GC7890ConfigHelper.Tests
{
    /// <summary>A hand-made instrument description and small XML look-ups for the tests.</summary>
    internal static class Instrument
    {
        /// <summary>
        /// ALS (front injector, controller, tray), a front Mmi inlet, a front FID with its EPC, two
        /// columns (InletA; INLET_PRE into the front detector), one switching valve, no aux modules.
        /// </summary>
        public static GC_Configuration Make()
        {
            // Every one of the four detector slots gets two signals, an EPC and two heaters, all
            // as default objects. Code walking any slot therefore finds objects and no nulls, and
            // only slot 0 is configured below.
            var detectors = new GC_ConfigurationFixedDetector[4];
            var variableDetectors = new VariableConfigurationDetector[4];
            for (int i = 0; i < 4; i++)
            {
                detectors[i] = new GC_ConfigurationFixedDetector
                {
                    Signal = new[] { new PoP_DeviceInfo(), new PoP_DeviceInfo() },
                    EPC = new PoP_DeviceInfo(),
                    Heater = new[] { new HeaterFixedInfo(), new HeaterFixedInfo() },
                };
                variableDetectors[i] = new VariableConfigurationDetector();
            }
            // Signal 0 of slot 0 is the single configured detector signal, at address 3.
            detectors[0].Signal[0] = new PoP_DeviceInfo { TypeID = DeviceTypeID.TYPE_FID, ConfiguredForGC = true, Address = 3 };
            detectors[0].EPC = new PoP_DeviceInfo { TypeID = DeviceTypeID.TYPE_FID, ConfiguredForGC = true };
            // The variable part of slot 0 carries the fuel gas. The other three variable entries
            // stay default.
            variableDetectors[0].FuelGas = GasID.H2;
            return new GC_Configuration
            {
                Fixed = new GC_ConfigurationFixed
                {
                    ALS = new ALSInfo
                    {
                        FrontInjector = new ALSInjectorInfo { Present = true, Model = "Injector-16", TurretMaxSamples = 16, SyringeVolume = 10 },
                        Controller = new ALSControllerInfo { Present = true, Model = "Controller-1" },
                        Tray = new ALSTrayInfo { Present = true, Model = "Tray-150", Positions = 150 },
                    },
                    Inlet = new[]
                    {
                        new GC_ConfigurationFixedInlet { TypeID = DeviceTypeID.Mmi, ConfiguredForGC = true, Heater = new HeaterFixedInfo { ConfiguredForGC = true } },
                        new GC_ConfigurationFixedInlet { Heater = new HeaterFixedInfo() },
                    },
                    Detector = detectors,
                    APC = new[] { new PoP_DeviceInfo() },
                    PCM = new GC_ConfigurationFixedPCM[0],
                    Valve = new[] { new GC_ConfigurationFixedValve { ConfiguredForGC = true } },
                    CryoType = CryoTypeID.CO2,
                },
                Variable = new VariableConfiguration
                {
                    PressureUnits = PressureUnitsEnum.bar,
                    ALS = new ALSVariableInfo { FrontInjector = new ALSInjectorVariableInfo { SyringeVolume = 10 }, Tray = new ALSVariableInfoTray() },
                    Inlet = new[] { new GC_InletInfo { Gas = GasID.He }, new GC_InletInfo() },
                    Detector = variableDetectors,
                    Column = new[]
                    {
                        new GC_ColumnInfo { Present = true, InletConnection = PneumaticConnectionEnum.InletA },
                        new GC_ColumnInfo { Present = true, InletConnection = PneumaticConnectionEnum.INLET_PRE, OutletConnection = PneumaticConnectionEnum.FRONT_DET },
                    },
                    Oven = new OvenInfo { Voltage = 230, Type = "Standard", MaximumTemperature = 450 },
                    Valve = new[] { new VariableConfigurationValve { Type = ValveType.Switching } },
                },
            };
        }

        /// <summary>
        /// The build result is asserted here, so a test fails at this point rather than later on an
        /// empty or unchanged document.
        /// </summary>
        public static ConfigManager Built(GC_Configuration instrument)
        {
            var manager = new ConfigManager();
            Xunit.Assert.True(manager.CreateConfigFromHardware(instrument));
            return manager;
        }

        /// <summary>
        /// Parses the text into a new document. Text that is not well-formed XML makes LoadXml
        /// throw.
        /// </summary>
        public static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>A parameter's text in the working configuration of a device, e.g. ("Valve", 0, "Extended", "Type").</summary>
        public static string Param(string xml, string device, int index, string section, string name)
        {
            // XPath positions start at 1, hence index + 1. The example in the summary becomes
            // .../WorkingConfiguration/ValveList/Device[1]/Extended/Parameter[@name='Type']. When
            // nothing matches, SelectSingleNode returns null and reading InnerText throws.
            return Doc(xml).SelectSingleNode("/Configuration/Driver/WorkingConfiguration/" + device + "List/Device[" + (index + 1)
                + "]/" + section + "/Parameter[@name='" + name + "']").InnerText;
        }
    }
}
