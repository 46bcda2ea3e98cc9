/*
 * Checks the pump driver's preflight rules and its connect failure through a DriverHost. Each test
 * either passes program text to Ddk.Preflight or calls Driver.Connect, then looks for the expected
 * message in the audit trail or in the exception. The program text is a list of "time command"
 * steps separated by semicolons. Expected texts come from the driver assembly's own resources
 * through Text, so they follow any change to the wording.
 */
using System;
using System.Resources;
using Xunit;

namespace Brimerel.Vanquish.Pump.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A key missing from the resources makes GetString return null and string.Format throw, so
        /// a renamed key fails the test rather than matching nothing.
        /// </summary>
        private static string Text(string key, params object[] args)
        {
            ResourceManager resources = new ResourceManager("Brimerel.Vanquish.Pump.Properties.Resources", typeof(VanquishPump).Assembly);
            return string.Format(resources.GetString(key), args);
        }

        [Fact]
        public void APressureLimitIsCheckedAgainstTheFlowTheProgramSetsBeforeIt()
        {
            using (DriverHost host = new DriverHost())
            {
                host.Ddk.Preflight("", "0 Pump.Flow=1;1 Pump.Pressure.UpperLimit=1000");
                Assert.DoesNotContain(host.Ddk.AuditTrail, line => line.Contains("[Warning]"));
                // The limit is still 1000, but the flow is now 6 instead of 1, and the footprint
                // message is audited; 1000 and 6 in the expected text are the program's own
                // values.
                host.Ddk.Preflight("", "0 Pump.Flow=6;1 Pump.Pressure.UpperLimit=1000");
                Assert.True(host.Audited(Text("Pf_Err_OutOfRange_FlowPressFootPrint_PressSet_Time", 1000.0, 956.0, 6.0, "bar", 1.0)));
            }
        }

        [Fact]
        public void OnceAProgramSetsTheCurveEveryTimeStepThatSetsASolventMustSetIt()
        {
            using (DriverHost host = new DriverHost(new VanquishQuaternaryPump(), true,
                "<Parameter name=\"Device Name\">Pump</Parameter>", "<Parameter name=\"Device Name\">Pump</Parameter><Parameter name=\"HasCurve\">1</Parameter>"))
            {
                string error = Text("PF_Error_CurveAlwaysOrNever");
                host.Ddk.Preflight("semantic", "0 Pump.Curve=5;0 Pump.%B=10;1 Latch;1 Pump.%B=20;1 Pump.Curve=5;2 Latch");
                Assert.False(host.Audited(error));
                // Time 1 sets %B but no longer sets the curve, which breaks the rule once time 0
                // has set it.
                host.Ddk.Preflight("semantic", "0 Pump.Curve=5;0 Pump.%B=10;1 Latch;1 Pump.%B=20;2 Latch");
                Assert.True(host.Audited(error));
            }
        }

        [Fact]
        public void WithAnAddressTheDriverTalksToARealModuleAndFailsWithoutOne()
        {
            using (DriverHost host = new DriverHost(new VanquishIsocraticPump(), false,
                "<Parameter name=\"Demo Mode\">true</Parameter>", "<Parameter name=\"Demo Mode\">false</Parameter>",
                "<Parameter name=\"Address\"></Parameter>", "<Parameter name=\"Address\">127.0.0.1</Parameter>"))
            {
                // Record.Exception returns null when nothing is thrown, so NotNull is what proves
                // that Connect failed.
                Exception ex = Record.Exception(() => host.Driver.Connect());
                Assert.NotNull(ex);
                Assert.Contains("did not send its whole status", ex.Message);
            }
        }
    }
}
