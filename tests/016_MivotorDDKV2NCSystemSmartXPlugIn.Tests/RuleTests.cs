/*
 * Checks the NC system plug-in's rules through the SmartX sample wrapper. Each test builds the
 * plug-in on the sample symbols, optionally with an edited symbol file or with stage settings. It
 * then looks up nodes in the startup tree, reads a value's description or lists the steps written
 * for a job. FindNode gives null for an absent node, which the pump and composition checks rely
 * on.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Xunit;

namespace NC_System.SmartXPlugIn.Tests
{
    /// <summary>The rules the jobs rest on: which devices are pumps, composition only for a mixing pump, the pressure limit check, a deselected pump.</summary>
    public class RuleTests
    {
        private const SmartXMethodType Startup = SmartXMethodType.Startup;

        [Fact]
        public void ADeviceWithPurgeWhatIsNoPump()
        {
            // Changed replaces the lone device line with that line plus a PurgeWhat command, so
            // the loading pump differs from the sample only by that command and drops out of the
            // tree while the NC pump stays.
            var smartX = new SmartX(SmartX.Changed("NC.symbols", "device NC.Loading_Pump\n", "device NC.Loading_Pump\ncommand NC.Loading_Pump.PurgeWhat\n"));
            Assert.Null(smartX.Host.FindNode(Startup, "NC.Loading_Pump"));
            Assert.NotNull(smartX.Host.FindNode(Startup, "NC.NC_Pump"));
        }

        [Fact]
        public void OnlyAPumpThatMixesSolventsGetsCompositionAndSystemFlush()
        {
            var smartX = new SmartX();
            Assert.NotNull(smartX.Host.FindNode(Startup, "NC.NC_Pump.FlushSystem"));
            Assert.Null(smartX.Host.FindNode(Startup, "NC.Loading_Pump.FlushSystem"));
            Assert.Null(smartX.Host.FindNode(Startup, "NC.Loading_Pump.%A.Value"));
        }

        [Fact]
        public void ALowerPressureLimitAboveTheUpperOneIsMarkedOnBoth()
        {
            // Settings are "stage:node=value" strings: a lower limit of 750 over an upper limit of
            // 100 marks both values, while the unchanged sample's description carries no error
            // text.
            var smartX = new SmartX(null, null, "startup:NC.NC_Pump.Pressure.LowerLimit=750", "startup:NC.NC_Pump.Pressure.UpperLimit=100");
            Assert.Contains(Resources.PressureLimitError, smartX.Value(Startup, "NC.NC_Pump.Pressure.LowerLimit").Describe());
            Assert.Contains(Resources.PressureLimitError, smartX.Value(Startup, "NC.NC_Pump.Pressure.UpperLimit").Describe());
            Assert.DoesNotContain("error", new SmartX().Value(Startup, "NC.NC_Pump.Pressure.LowerLimit").Describe());
        }

        [Fact]
        public void ADeselectedPumpWritesNothing()
        {
            var smartX = new SmartX(null, null, "startup:NC.Loading_Pump=off");
            Assert.DoesNotContain(smartX.Steps(Startup, "FlowRamp"), s => s.Contains("Loading_Pump"));
            Assert.Contains(smartX.Steps(Startup, "FlowRamp"), s => s.Contains("NC_Pump"));
        }
    }
}
