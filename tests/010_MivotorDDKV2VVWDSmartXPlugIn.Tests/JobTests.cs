/*
 * Runs the plug-in's jobs on the sample symbols and method through the SmartX helper and compares
 * the exact step lines each job emits, mostly for the startup method. Each step line is a time
 * with three decimals, two spaces and then the command, so any change in timing, number format or
 * order fails the comparison. The helper's optional arguments either replace text in a copy of a
 * sample file or pass settings as 'method:symbol=value'. The lamp check, standby and shutdown
 * variants are reached that way.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.DDK.V2.VVWD.SmartXPlugIn.Properties;
using Xunit;

namespace VVWD.SmartXPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the smartx start runs it on the sample.</summary>
    public class JobTests
    {
        /// <summary>
        /// Shorthand for the method type that most jobs here are read from.
        /// </summary>
        private const SmartXMethodType Startup = SmartXMethodType.Startup;

        [Fact]
        public void StartupSetsTheChannelAndDeviceSettingsInInitDetectorWithTheLimitsFromTheDefaults()
        {
            var smartX = new SmartX();
            // The noise limit comes from the defaults as 0.05 and shows up formatted as 0.050 mAU
            // in the InitDetector step below.
            Assert.Equal(0.05, smartX.Value(Startup, "VWD.ChannelSettings.Noise.UpperLimit").ValueAsDouble);
            Assert.Equal(new[] { "0.700  VWD.UV_VIS_1.Wavelength = 254 nm", "0.700  VWD.UV_VIS_1.Noise.UpperLimit = 0.050 mAU",
                "0.700  VWD.UV_VIS_1.Drift.UpperLimit = 1.000 mAU/h", "0.700  VWD.Data_Collection_Rate = 10.0 Hz", "0.700  VWD.ResponseTime = 0.50 s" },
                smartX.Steps(Startup, "InitDetector"));
            // The sample method uses 254 nm, so only the UV lamp is switched on before the shutter
            // opens. A visible wavelength adds the second lamp, as RuleTests shows.
            Assert.Equal(new[] { "0.200  VWD.UV_Lamp = 1", "0.200  VWD.Shutter = 0" }, smartX.Steps(Startup, "LampOn"));
            Assert.Equal(new[] { "1.900  Wait VWD.VWD_Wellness.UVLampOnTime > 0.667" }, smartX.Steps(Startup, "LampWarmupWait"));
        }

        [Fact]
        public void AutozeroWaitsForReady()
        {
            // The wait for Ready carries the same time stamp as the autozero command and follows
            // it within the stage.
            Assert.Equal(new[] { "1.400  VWD.Autozero", "1.400  Wait VWD.Ready" }, new SmartX().Steps(Startup, "Autozero"));
        }

        [Fact]
        public void LampCheckComparesTheIntensityWithTheDeviceLimitOrTheChosenMinimum()
        {
            // With no minimum chosen, the check compares against the device's own limit and posts
            // the low-intensity message formatted from the resources.
            Assert.Equal(new[] { "0.700  VWD.UpdateLampIntensity", "0.800  Wait VWD.Ready", "0.800  If VWD.UVRelIntensity.Value < VWD.UVRelIntensity.Limit",
                "0.800  Message " + string.Format(Resources.StartupMessageLampIntensityTooLow, Resources.LampNameUv), "0.800  EndIf" },
                new SmartX().Steps(Startup, "LampCheck"));
            // Switching the setting on without giving a value makes the check compare against 30.0
            // instead of the device limit.
            var chosen = new SmartX(null, null, "startup:VWD.UVRelIntensity.Value=on");
            Assert.Contains("0.800  If VWD.UVRelIntensity.Value < 30.0", chosen.Steps(Startup, "LampCheck"));
        }

        [Fact]
        public void WavelengthVerificationLogsTheTestResult()
        {
            Assert.Equal(new[] { "1.200  Wait VWD.Ready", "1.200  VWD.WavelengthValidation", "1.400  Wait VWD.Ready", "1.400  Log VWD.WavelengthVerTestResult" },
                new SmartX().Steps(Startup, "DeviceReady"));
        }

        [Fact]
        public void WavelengthCalibrationRunsHalfAMinuteIntoItsStage()
        {
            // Both waits for Ready bracket the calibration command, and all three steps share the
            // 0.700 time stamp.
            Assert.Equal(new[] { "0.700  Wait VWD.Ready", "0.700  VWD.WavelengthCalibration", "0.700  Wait VWD.Ready" },
                new SmartX().Steps(Startup, "DeviceInitialization"));
        }

        [Fact]
        public void DemoModeSwitchesToTheSmartStartupDemoFileAndBack()
        {
            var smartX = new SmartX();
            // The sample runs in demo mode. PrepareAcquisition points the demo file at
            // SmartStartup.vvwd, and StartEquilibration points it back to demo1.vvwd at 1.950.
            Assert.Equal(new[] { "1.900  VWD.DemoFileName = SmartStartup.vvwd" }, smartX.Steps(Startup, "PrepareAcquisition"));
            Assert.Contains("1.950  VWD.DemoFileName = demo1.vvwd", smartX.Steps(Startup, "StartEquilibration"));
        }

        [Fact]
        public void StandbySwitchesOffTheSelectedLampsAndClosesTheShutter()
        {
            // With default settings, standby switches off both lamps, waits 30 and then closes the
            // shutter, all in this exact order.
            var expected = new[] { "0.000  VWD.UV_Lamp = 0", "0.000  VWD.Visible_Lamp = 0", "0.000  Delay 30", "0.000  VWD.Shutter = 1" };
            Assert.Equal(expected, new SmartX().Steps(SmartXMethodType.Standby, "EndSequence"));
            // Setting the visible-lamp switch-off to off drops only that one step. The delay and
            // the shutter step stay in place.
            Assert.Equal(new[] { expected[0], expected[2], expected[3] },
                new SmartX(null, null, "standby:VWD.SwitchOffVisLamp=off").Steps(SmartXMethodType.Standby, "EndSequence"));
        }

        [Fact]
        public void ShutdownAlwaysSwitchesOffBothLampsAndClosesTheShutter()
        {
            // Removing the acquisition line takes the detector out of startup and standby (see
            // RuleTests), yet shutdown still emits all four steps.
            var smartX = new SmartX(null, SmartX.Changed("method.txt", "TimeProgram 0 VWD.UV_VIS_1.AcqOn", ""));
            Assert.Equal(new[] { "0.000  VWD.UV_Lamp = 0", "0.000  VWD.Visible_Lamp = 0", "0.000  Delay 30", "0.000  VWD.Shutter = 1" },
                smartX.Steps(SmartXMethodType.Shutdown, "EndSequence"));
        }
    }
}
