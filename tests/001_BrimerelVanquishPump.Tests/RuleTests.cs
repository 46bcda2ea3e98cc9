using System;
using Xunit;

namespace Brimerel.Vanquish.Pump.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void WithAnAddressTheDriverTalksToARealModuleAndFailsWithoutOne()
        {
            using (DriverHost host = new DriverHost(new VanquishIsocraticPump(), false,
                "<Parameter name=\"Demo Mode\">true</Parameter>", "<Parameter name=\"Demo Mode\">false</Parameter>",
                "<Parameter name=\"Address\"></Parameter>", "<Parameter name=\"Address\">192.168.0.99</Parameter>"))
            {
                Exception ex = Record.Exception(() => host.Driver.Connect());
                Assert.NotNull(ex);
                Assert.Contains("did not send its whole status", ex.Message);
            }
        }
    }
}
