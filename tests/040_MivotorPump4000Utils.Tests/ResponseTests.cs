using Mivotor.Pump4000Utils;
using Xunit;

namespace Pump4000Utils.Tests
{
    public class ResponseTests
    {
        [Fact]
        public void IntParameterIsReadFromResponse()
        {
            Assert.Equal(42, Pump4000Utilities.GetIntParameterFromResponse("Flow=42\n"));
        }
    }
}
