/*
 * Runs the module's jobs on the sample symbols and method and compares the exact step lines. The
 * main samples hold a module with an NC pump and a loading pump, and the oven sample files hold
 * one without pumps. Settings pass as 'method:symbol=value'. The shutdown custom gradient is given
 * first as time:flow pairs and then switched on.
 */
using System.IO;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Xunit;

namespace NC_System.SmartXPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the smartx start runs it on the samples.</summary>
    public class JobTests
    {
        private const SmartXMethodType Startup = SmartXMethodType.Startup;

        [Fact]
        public void PumpStartupSetsLimitsPurgesAndRampsToTheMethodFlow()
        {
            var smartX = new SmartX();
            // PrePurge only sets the NC pump's pressure limits, at 0.200.
            Assert.Equal(new[] { "0.200  NC.NC_Pump.Pressure.LowerLimit = 0.0 bar", "0.200  NC.NC_Pump.Pressure.UpperLimit = 700.0 bar" }, smartX.Steps(Startup, "PrePurge"));
            var purge = smartX.Steps(Startup, "PurgePump");
            // Purging sets both pumps to 1000 µl/min at 1.200. The ramp later brings the NC pump
            // to 0.300 µl/min at 4.200.
            Assert.Contains("1.200  NC.NC_Pump.Flow.Nominal = 1000.000 µl/min", purge);
            Assert.Contains("1.200  NC.Loading_Pump.Flow.Nominal = 1000.000 µl/min", purge);
            Assert.Contains("4.200  NC.NC_Pump.Flow.Nominal = 0.300 µl/min", smartX.Steps(Startup, "FlowRamp"));
            Assert.Contains("5.200  NC.NC_Pump.%B.Value = 5.0 %", smartX.Steps(Startup, "FlushSystem"));
        }

        [Fact]
        public void TheModuleWakesUpOnceForAllPumps()
        {
            // Standby is cleared once for the whole module, and the job then waits until it reads
            // NoStandby.
            Assert.Equal(new[] { "0.000  NC.Standby = 0", "0.200  Wait NC.Standby == NoStandby" }, new SmartX().Steps(Startup, "WakeUp"));
        }

        [Fact]
        public void StandbyRampsDownToTheFinalFlowAndShutdownFollowsTheCustomGradient()
        {
            // The pairs 0:1,5:0.5 mean flow 1 at time 0 and flow 0.5 at time 5, as the
            // FlowGradient steps below show.
            var smartX = new SmartX(null, null, "shutdown:NC.NC_Pump.CustomGradient=0:1,5:0.5", "shutdown:NC.NC_Pump.CustomGradient=on");
            Assert.Equal(5.0, smartX.Value(SmartXMethodType.Standby, "NC.NC_Pump.FinalFlow").ValueAsDouble);
            // Standby sets the lower pressure limit for each pump and then a flow step guarded by
            // If 1, both times with the final flow of 5.000.
            Assert.Equal(new[] { "0.000  NC.NC_Pump.Pressure.LowerLimit = 0.0 bar", "0.000  If 1", "0.000  NC.NC_Pump.Flow.Nominal = 5.000 µl/min", "0.000  EndIf",
                "0.000  NC.Loading_Pump.Pressure.LowerLimit = 0.0 bar", "0.000  If 1", "0.000  NC.Loading_Pump.Flow.Nominal = 5.000 µl/min", "0.000  EndIf" }, smartX.Steps(SmartXMethodType.Standby, "FinalFlow"));
            Assert.Equal(new[] { "0.000  NC.NC_Pump.Flow.Nominal = 1.000 µl/min", "5.000  NC.NC_Pump.Flow.Nominal = 0.500 µl/min" },
                smartX.Steps(SmartXMethodType.Shutdown, "FlowGradient"));
            // Shutdown's final flow repeats the gradient's last flow, 0.500, at 5.050, just after
            // the gradient's last point.
            Assert.Contains("5.050  NC.NC_Pump.Flow.Nominal = 0.500 µl/min", smartX.Steps(SmartXMethodType.Shutdown, "FinalFlow"));
        }

        [Fact]
        public void WithoutPumpsTheModuleIsAColumnOven()
        {
            // The oven sample files describe a module without pumps, so only temperature jobs
            // appear.
            var smartX = new SmartX(Path.Combine(SmartX.Samples, "oven.symbols"), Path.Combine(SmartX.Samples, "oven-method.txt"));
            Assert.Equal(new[] { "0.000  NC.TempCtrl = 1", "0.000  NC.Temperature.Nominal = 40.0 °C", "0.000  NC.Temperature.LowerLimit = 35.0 °C",
                "0.000  NC.Temperature.UpperLimit = 45.0 °C" }, smartX.Steps(Startup, "SetTemperature"));
            Assert.Equal(new[] { "0.000  Wait NC.Temperature.Value <= 40.0" }, smartX.Steps(SmartXMethodType.Standby, "WaitFinish"));
            // Shutdown switches temperature control off and then waits until the temperature is at
            // most 40.0, whereas standby only waits.
            Assert.Equal(new[] { "0.000  NC.TempCtrl = 0", "0.000  Wait NC.Temperature.Value <= 40.0" }, smartX.Steps(SmartXMethodType.Shutdown, "WaitFinish"));
        }
    }
}
