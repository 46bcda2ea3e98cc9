/*
 * Checks the rules the jobs rely on by feeding changed copies of the sample files, or extra
 * settings, to the plug-in and inspecting the stages, values and steps it yields. The last test
 * builds a SmartXHost by hand over the sample symbol file so that it can pass a driver id other
 * than the helper's.
 */
using Host.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Xunit;

namespace VVWD.SmartXPlugIn.Tests
{
    /// <summary>The rules the jobs rest on: lamps from the base method's wavelengths, the detector's selection, demo mode, PeakWidth, a setting's range.</summary>
    public class RuleTests
    {
        private const SmartXMethodType Startup = SmartXMethodType.Startup;

        [Fact]
        public void AVisibleWavelengthSwitchesOnTheVisLampAsWell()
        {
            // Replacing 254 by 550 makes LampOn add the visible lamp between the UV lamp and the
            // shutter. It also turns the lamp check to the visible intensity.
            var smartX = new SmartX(null, SmartX.Changed("method.txt", "VWD.UV_VIS_1.Wavelength 254", "VWD.UV_VIS_1.Wavelength 550"));
            Assert.Equal(new[] { "0.200  VWD.UV_Lamp = 1", "0.200  VWD.Visible_Lamp = 1", "0.200  VWD.Shutter = 0" }, smartX.Steps(Startup, "LampOn"));
            Assert.Contains("0.800  If VWD.VISRelIntensity.Value < VWD.VISRelIntensity.Limit", smartX.Steps(Startup, "LampCheck"));
        }

        [Fact]
        public void WithoutAcquiringChannelTheDetectorIsLeftOutOfStartupAndStandby()
        {
            // Without the acquisition line, the detector gets no startup or standby stages at all.
            var smartX = new SmartX(null, SmartX.Changed("method.txt", "TimeProgram 0 VWD.UV_VIS_1.AcqOn", ""));
            Assert.Empty(smartX.Stages(Startup));
            Assert.Empty(smartX.Stages(SmartXMethodType.Standby));
        }

        [Fact]
        public void AMinimumIntensityOutOfRangeIsRefusedAndTheChosenOneStays()
        {
            // The second setting, 150, lies outside 0 to 100 %, so Describe ends in an error. The
            // lamp check keeps the 30.0 that the first setting gave.
            var smartX = new SmartX(null, null, "startup:VWD.UVRelIntensity.Value=on", "startup:VWD.UVRelIntensity.Value=150");
            Assert.EndsWith("error: '150' is outside [0.0 .. 100.0 %].", smartX.Value(Startup, "VWD.UVRelIntensity.Value").Describe());
            Assert.Contains("0.800  If VWD.UVRelIntensity.Value < 30.0", smartX.Steps(Startup, "LampCheck"));
        }

        [Fact]
        public void OutsideDemoModeTheDemoFileIsLeftAlone()
        {
            // Replacing the SimulationMode entry in a copy of the symbol file takes the device out
            // of demo mode, so PrepareAcquisition emits nothing.
            var smartX = new SmartX(SmartX.Changed("VWD.symbols", "online=SimulationMode", "online=8123456"));
            Assert.Empty(smartX.Steps(Startup, "PrepareAcquisition"));
            Assert.DoesNotContain("1.950  VWD.DemoFileName = demo1.vvwd", smartX.Steps(Startup, "StartEquilibration"));
        }

        [Fact]
        public void PeakWidthIsOfferedOnlyForTheVanquishDriverIdAsWritten()
        {
            // The helper's host offers PeakWidth. The hand-built host with the id string given
            // here does not, while ResponseTime is still offered.
            Assert.NotNull(new SmartX().Host.FindNode(Startup, "VWD.PeakWidth"));
            var devices = SymbolFile.Read(System.IO.Path.Combine(SmartX.Samples, "VWD.symbols"));
            var table = new SymbolTable(devices);
            // The first device read from the symbol file serves as the detector, and the base
            // method is built over the same symbol table.
            var host = new SmartXHost((IDevice)devices[0], "brimerel.vanquish.vwd", table, new BaseMethod(table));
            // The plug-in is started on the host before its nodes are looked up.
            host.Start(new Mivotor.DDK.V2.VVWD.SmartXPlugIn.PlugIn());
            Assert.Null(host.FindNode(Startup, "VWD.PeakWidth"));
            Assert.NotNull(host.FindNode(Startup, "VWD.ResponseTime"));
        }
    }
}
