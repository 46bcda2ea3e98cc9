/*
 * Checks two helpers. SendReceiveRequestSerializationHelper turns a SendReceiveRequest into XML
 * and back, and XmlConfigurationHelper stores typed parameters under
 * Configuration/Driver/ConfigurationParameters. The round trip uses an argument with XML special
 * characters, and a document that carries a DTD must be refused. The configuration tests pin the
 * exact XML, overwriting, the fallback to the given initial value, and clearing.
 */
using System;
using Brimerel.Drivers.Libraries;
using Xunit;

namespace DriversLibraries.Tests
{
    public class RequestAndConfigurationTests
    {
        [Fact]
        public void ARequestReadsBackFromItsXml()
        {
            var request = new SendReceiveRequest("RequestConfiguration");
            // The value holds <, & and quotes, so the round trip fails unless they are escaped on
            // writing and unescaped on reading.
            request.Arguments.Add("Port", "5 < 6 & \"x\"");

            string xml = SendReceiveRequestSerializationHelper.Serialize(request);
            SendReceiveRequest back = SendReceiveRequestSerializationHelper.Deserialize(xml);

            Assert.Contains("<identifier>RequestConfiguration</identifier>", xml);
            Assert.Equal("RequestConfiguration", back.Identifier);
            Assert.Equal("5 < 6 & \"x\"", Assert.Single(back.Arguments, a => a.Key == "Port").Value);
        }

        [Fact]
        public void ARequestWithADtdIsRefused()
        {
            // The entity e would expand inside identifier; Deserialize is expected to throw
            // InvalidOperationException instead of resolving it.
            string xml = "<!DOCTYPE SendReceiveRequest [<!ENTITY e \"x\">]><SendReceiveRequest><identifier>&e;</identifier></SendReceiveRequest>";

            Assert.Throws<InvalidOperationException>(() => SendReceiveRequestSerializationHelper.Deserialize(xml));
        }

        [Fact]
        public void AParameterIsStoredUnderConfigurationParametersAndReadBack()
        {
            var config = new XmlConfigurationHelper();
            config.SetParameterValue("Port", 5);
            // Setting Port twice must replace the element rather than add a second one, as the
            // single <Port>6</Port> in the exact XML below shows.
            config.SetParameterValue("Port", 6);

            Assert.Equal("<Configuration><Driver><ConfigurationParameters><Port>6</Port></ConfigurationParameters></Driver></Configuration>", config.Xml);
            Assert.Equal(6, config.GetParameterValue("Port", -1));
        }

        [Fact]
        public void AMissingOrUnreadableParameterGivesTheInitialValue()
        {
            var config = new XmlConfigurationHelper();
            config.SetParameterValue("Rate", "fast");

            // Rate holds "fast", which does not parse as a double, so 2.5 comes back. Demo was
            // never set, so true comes back. Read as a string, Rate gives its stored text.
            Assert.Equal(2.5, config.GetParameterValue("Rate", 2.5));
            Assert.True(config.GetParameterValue("Demo", true));
            Assert.Equal("fast", config.GetParameterValue("Rate", "slow"));
        }

        [Fact]
        public void RemoveAllClearsTheParametersButKeepsThePath()
        {
            var config = new XmlConfigurationHelper();
            config.SetParameterValue("Port", 5);

            config.RemoveAll();
            // After RemoveAll a new parameter can still be set and read back, so the path down to
            // ConfigurationParameters stays usable while the old Port is gone.
            config.SetParameterValue("Demo", true);

            Assert.Equal(-1, config.GetParameterValue("Port", -1));
            Assert.True(config.GetParameterValue("Demo", false));
        }
    }
}
