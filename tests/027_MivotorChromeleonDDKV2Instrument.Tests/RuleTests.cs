/*
 * Tests framework rules of the SmartX startup, shutdown and standby components on a SmartXHost
 * built from a tiny text symbol tree and a text method. Host writes both texts to temporary files,
 * reads the devices and the base method from them, and wraps the first device in the host. The
 * tests cover a pump without a flow property, the pressure-limit checks in startup and standby,
 * and AcqOn detection regardless of letter case.
 */
using System;
using System.IO;
using System.Linq;
using Host.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Xunit;

namespace SmartX.Tests
{
    /// <summary>
    /// Rules and error paths of the framework that the plug-ins' jobs (tested in 010 and 016) rest on,
    /// through 027's own classes on a host made from a small symbol tree.
    /// </summary>
    public class RuleTests
    {
        private static SmartXHost Host(string symbols, string method = "")
        {
            string file = Path.GetTempFileName(), methodFile = Path.GetTempFileName();
            File.WriteAllText(file, symbols);
            File.WriteAllText(methodFile, method);
            var devices = SymbolFile.Read(file);
            var table = new SymbolTable(devices);
            var baseMethod = new BaseMethod(table);
            // The method file is read against the table built from the same symbols, so method
            // lines must name symbols from that text.
            baseMethod.Read(methodFile);
            return new SmartXHost((IDevice)devices[0], "test", table, baseMethod);
        }

        /// <summary>
        /// Both pressure limits share "unit=bar". A single Replace therefore moves both limits to
        /// another unit, as the standby test does.
        /// </summary>
        private const string Pump = "device P\nproperty P.Standby type=int min=0 max=1 names=NoStandby:0,Standby:1\n"
            + "property P.Flow type=double digits=3 min=0 max=10 unit=ml/min\n"
            + "struct P.Pressure\nproperty P.Pressure.LowerLimit type=double min=0 max=400 unit=bar\nproperty P.Pressure.UpperLimit type=double min=0 max=400 unit=bar\n";

        [Fact]
        public void APumpWithoutFlowIsRefused()
        {
            var host = Host("device D\n");
            var node = host.SmartStartup.Settings.RegisterDevice(DeviceCategory.Pump, host.Symbol);
            // Device D has no Flow property, so the component constructor throws. StartsWith
            // leaves room for text appended after the message, such as a parameter name.
            var error = Assert.Throws<ArgumentException>(() => new PumpFlowDeviceComponent(host.SmartStartup, host.Symbol, node));
            Assert.StartsWith("Device must have a flow property.", error.Message);
        }

        [Fact]
        public void TheStartupPressureCheckHoldsOnlyWhileBothLimitsAreActive()
        {
            // A lower limit of 300 above an upper limit of 100 should make the startup check
            // report an error.
            var host = Host(Pump, "DeviceCommands 0 P.Pressure.LowerLimit 300\nDeviceCommands 0 P.Pressure.UpperLimit 100\n");
            var node = host.SmartStartup.Settings.RegisterDevice(DeviceCategory.Pump, host.Symbol);
            // The auto-purge predicate is cleared before CreateComponents, and ChangeBaseMethod is
            // called after the components exist.
            new PumpFlowDeviceComponent(host.SmartStartup, host.Symbol, node) { IsAutoPurgeSamplerPredicate = null }.CreateComponents();
            host.ChangeBaseMethod();
            var lower = (ValueNode)host.FindNode(SmartXMethodType.Startup, "P.Pressure.LowerLimit");
            Assert.Contains("error", lower.Describe());
            ((SettingsNode)node).Select(false);
            // Deselecting the pump's startup settings node removes the error from the lower-limit
            // node.
            Assert.DoesNotContain("error", lower.Describe());
        }

        [Fact]
        public void TheStandbyPressureCheckAsksForFiveBarInTheLimitsUnit()
        {
            // With the limits in MPa, five bar is 0.5 MPa, which is below the upper limit of 3.
            // The standby lower-limit node therefore shows no error.
            var host = Host(Pump.Replace("unit=bar", "unit=MPa"), "DeviceCommands 0 P.Pressure.UpperLimit 3\n");
            // This is the shutdown namespace's component. It takes the host together with both the
            // shutdown and the standby settings nodes.
            new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents.PumpFlowDeviceComponent(host, host.Symbol,
                host.SmartShutdown.Settings.RegisterDevice(DeviceCategory.Pump, host.Symbol), host.SmartStandby.Settings.RegisterDevice(DeviceCategory.Pump, host.Symbol)).CreateComponents();
            host.ChangeBaseMethod();
            Assert.DoesNotContain("error", ((ValueNode)host.FindNode(SmartXMethodType.Standby, "P.Pressure.LowerLimit")).Describe());
        }

        [Fact]
        public void AChannelCountsAsUsedByAnAcqOnStepInAnyLetterCase()
        {
            var host = Host("device D\nstruct D.A\ncommand D.A.acqon\nstruct D.B\ncommand D.B.AcqOn\n", "TimeProgram 0 D.A.acqon\n");
            var channels = host.Symbol.Children.ToList();
            // The method only uses D.A.acqon. The check passes with all channels and fails without
            // A, even though B has its own AcqOn command.
            Assert.True(host.BaseMethod.IsAnyChannelUsed(channels));
            Assert.False(host.BaseMethod.IsAnyChannelUsed(channels.Skip(1)));
            Assert.Throws<ArgumentNullException>(() => host.BaseMethod.IsAnyChannelUsed(null));
            // A null channel list and an empty name are rejected with their own exception types.
            Assert.Throws<StringNullOrEmptyException>(() => host.Symbol.EqualsName(""));
        }
    }
}
