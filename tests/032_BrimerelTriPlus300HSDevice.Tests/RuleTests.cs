/*
 * Tests the rules the driver applies apart from a running device: the configuration XML round
 * trip, the compatibility check between a stored and an instrument configuration, and the reverse
 * lookup in the value tables. Other tests use DriverHost on the demo to check the carrier symbols
 * for each control mode and the preflight audit messages. The connect tests instead give the
 * driver the fake Instrument through the Driver helper. That instrument reports a fixed
 * configuration and records each configuration message as "Error: ..." or "Warning: ...".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Kit;
using Mivotor.Chromeleon.Symbols;
using Xunit;

namespace Brimerel.TriPlus300HS.Device.Tests
{
    /// <summary>The rules the jobs rest on: the configuration XML, the compatibility check, the device value tables, the carrier control, the preflight.</summary>
    public class RuleTests
    {
        [Fact]
        public void ConfigurationReadsBackAndKeepsWhatTheXmlLacks()
        {
            var written = new ConfigurationParameters { IPAddress = "10.0.0.7", PressureUnit = PressureUnitType.Psi, MissingVial = MissingVialInRun.Abort };
            var read = new ConfigurationParameters { DeviceName = "Kept" };
            // The DeviceName element is cut out of the written XML, so the assertions show that
            // elements present overwrite fields and an absent element leaves the value already
            // held.
            read.DeserializeFromXml(written.SerializeToXml().Replace("<DeviceName>TriPlus300HS</DeviceName>", ""));

            Assert.Equal("10.0.0.7", read.IPAddress);
            Assert.Equal(PressureUnitType.Psi, read.PressureUnit);
            Assert.Equal(MissingVialInRun.Abort, read.MissingVial);
            Assert.Equal("Kept", read.DeviceName);
        }

        [Fact]
        public void CompatibilityCheckNamesWhatTheInstrumentContradicts()
        {
            var stored = new ConfigurationParameters { SHSSerialNumber = "S1", SHSFirmwareVersion = "1.0", PressureUnit = PressureUnitType.Bar };
            var instrument = new ConfigurationParameters { SHSSerialNumber = "S2", SHSFirmwareVersion = "2.0", PressureUnit = PressureUnitType.Psi, Barcode = true };
            // Assert.Equal on arrays compares order too, so the four differing fields must be
            // reported in exactly this order.
            Assert.Equal(new[] { FeatureToCheck.SerialNumber, FeatureToCheck.Firmware, FeatureToCheck.PressureUnit, FeatureToCheck.Barcode },
                stored.CheckConfigurationIsCompatible(instrument).ToArray());

            // Two default configurations match in everything, yet ValidFirmware is still reported,
            // so that check judges the firmware value itself rather than a mismatch.
            Assert.Contains(FeatureToCheck.ValidFirmware, new ConfigurationParameters().CheckConfigurationIsCompatible(new ConfigurationParameters()));
        }

        [Fact]
        public void ConnectWithoutDemoLogsEachMismatchWithItsOwnTextAndRefusesOnErrors()
        {
            var serial = new Instrument(new ConfigurationParameters { SHSSerialNumber = "S2", SHSFirmwareVersion = "2.0" });
            // Only the serial is stored, so the instrument's firmware draws no message. The serial
            // mismatch, logged as an error, is what makes Connect throw.
            var driver = Driver("<TriPlus300HSConfiguration><SHSSerialNumber>S1</SHSSerialNumber></TriPlus300HSConfiguration>", serial);
            Assert.Throws<DriverException>(() => driver.Connect());
            Assert.Equal(new[] { "Error: Serial number does not match." }, serial.Messages);

            var barcode = new Instrument(new ConfigurationParameters { SHSFirmwareVersion = "2.0", Barcode = true });
            // With nothing stored, the instrument's barcode draws only a warning, and Connect
            // completes.
            Driver("<TriPlus300HSConfiguration />", barcode).Connect();
            Assert.Equal(new[] { "Warning: Barcode does not match." }, barcode.Messages);
        }

        [Fact]
        public void ADriverValueFindsItsDeviceValueAndAnUnmappedValueIsRefused()
        {
            Assert.Equal(ActionFromProtocol.Wait, ParametersDictionaries.GCNotReadyActionsDictionary.FindKeyByValue(GCNotReadyActionFromDriver.Wait));
            // The cast gives a value the table does not hold, and the reverse lookup throws
            // instead of returning a default.
            Assert.Throws<KeyNotFoundException>(() => ParametersDictionaries.LeakTestInRunActionsDictionary.FindKeyByValue((LeakTestInRun)7));
        }

        [Theory]
        [InlineData("Flow", "InjectionFlow", "10.00 ml/min")]
        [InlineData("Pressure", "ColumnLength", "5.0 m")]
        [InlineData("Flow", "AuxiliaryGas", "Helium")]
        [InlineData("Pressure", "CarrierGas", "0 (Helium)")]
        public void TheStatusPollReadsTheCarrierSymbolsOfTheConfiguredControl(string control, string symbol, string demoValue)
        {
            // Each row pairs a carrier control mode with a symbol that the status poll fills in
            // that mode. The failure message shows the value read.
            using (var host = new DriverHost(DriverHost.Demo.Replace("<PressureUnit>", "<CarrierGasControl>" + control + "</CarrierGasControl><PressureUnit>")))
            {
                Assert.True(DriverHost.WaitFor(() => host.Get(symbol) == demoValue), host.Get(symbol));
                // This text is the standard .NET NullReferenceException message, and it must not
                // appear in the audit trail.
                Assert.False(host.Audited("Object reference not set"));
            }
        }

        [Fact]
        public void TemperatureControlOnRequiresTheNominalAndOffWarnsOfIt()
        {
            using (var host = new DriverHost())
            {
                // Both controls are on without nominals. The oven's gap is reported as a required
                // nominal, and the transfer line's as a missing wait for ready.
                host.Ddk.Preflight("semantic,ready", "0 TriPlus300HS.OvenTemperature.Control=1; 0 TriPlus300HS.TransferLineTemperature.Control=1");
                Assert.True(host.Audited("Oven temperature nominal must be present when Oven control is checked."));
                Assert.True(host.Audited("Wait for transfer line temp ready must be present"));

                // A second preflight on the same host turns oven control off but sets nominal 85,
                // which draws the warning instead.
                host.Ddk.Preflight("semantic,ready", "0 TriPlus300HS.OvenTemperature.Control=0; 0 TriPlus300HS.OvenTemperature=85");
                Assert.True(host.Audited("Oven temperature nominal might not behave as expected when Oven control is not checked."));
            }
        }

        [Fact]
        public void ASingleTooSteepRampIsReported()
        {
            using (var host = new DriverHost(DriverHost.Demo.Replace("<PressureUnit>", "<CarrierGasControl>Flow</CarrierGasControl><PressureUnit>")))
            {
                host.Ddk.Preflight("semantic", "0 TriPlus300HS.Temperature=40..240/1");
                Assert.True(host.Audited("Temperature ramp rate exceeded at"));
            }
        }

        private static TriPlus300HSDriver Driver(string configuration, Instrument instrument)
        {
            // Configuration is set before Init, and Connect is left to each test. The Ddk discards
            // its output.
            var driver = new TriPlus300HSDriver();
            driver.Configuration = configuration;
            driver.Init(new Ddk(TextWriter.Null), instrument);
            return driver;
        }

        /// <summary>An instrument that is reachable and reports the configuration it was given.</summary>
        private sealed class Instrument : ITriPlus300HSDevice
        {
            private readonly ConfigurationParameters m_Configuration;
            /// <summary>
            /// Connect and Disconnect toggle this flag and IsConnected reads it; the IP address is
            /// ignored.
            /// </summary>
            private bool m_Connected;

            public Instrument(ConfigurationParameters configuration) { m_Configuration = configuration; }

            public List<string> Messages { get; } = new List<string>();
            public void InitializeSymbolTable(IDDK ddk) { }
            public void Connect(string ipAddress) { m_Connected = true; }
            public void Disconnect() { m_Connected = false; }
            public bool IsConnected() { return m_Connected; }
            /// <summary>
            /// The configuration is copied into the object the driver passes, through an XML round
            /// trip, so m_Configuration itself is never handed out.
            /// </summary>
            public void GetConfiguration(ConfigurationParameters configuration) { configuration.DeserializeFromXml(m_Configuration.SerializeToXml()); }
            public void SendConfiguration(ConfigurationParameters configuration) { }
            public void LogDebugMessage(string line, params object[] args) { }
            /// <summary>
            /// Error maps to "Error" and every other level to "Warning", so tests compare the
            /// messages as plain strings in the order they were logged.
            /// </summary>
            public void LogConfigurationMessage(AuditLevel level, string message) { Messages.Add((level == AuditLevel.Error ? "Error" : "Warning") + ": " + message); }
            public void Dispose() { }
        }
    }
}
