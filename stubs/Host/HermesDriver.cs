// Stand-in for the Hermes GC driver (DriverID "Brimerel.TraceII"), which the project lacks: answers its configuration dialog (037).
using System;
using System.Xml;
using Brimerel.GCMS.Hermes;
using Mivotor.Chromeleon.DDK;

namespace Host
{
    /// <summary>
    /// Answers the dialog's text requests as the driver would, for a GC that is connected: <c>IsConnected</c> ("T"),
    /// <c>GetConfig:XML</c> (the GC's configuration: the one the driver holds), <c>ValidateConfig:XML</c> ("T" where
    /// the XML reads as a configuration) and <c>SendConfig:XML</c> (taken; "" is success).
    /// </summary>
    [DriverID("Brimerel.TraceII")]
    public class HermesDriver : IDriver, IDriverSendReceive
    {
        private const string DevicePath = "Configuration/Driver/Device[@name=\"Brimerel.TraceII\"]";

        public string Configuration { get; set; }

        public void Init(IDDK ddk)
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Exit()
        {
        }

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            int colon = inputString.IndexOf(':');
            string command = colon < 0 ? inputString : inputString.Substring(0, colon);
            string xml = colon < 0 ? "" : inputString.Substring(colon + 1);
            var document = new XmlDocument();
            document.LoadXml(Configuration);
            XmlNode device = document.SelectSingleNode(DevicePath);
            switch (command)
            {
                case "IsConnected":
                    outputString = "T";
                    break;
                case "GetConfig":
                    outputString = device.InnerXml;
                    break;
                case "ValidateConfig":
                    outputString = HermesConfig.ReadAdjustXML(xml) != null ? "T" : "F";
                    break;
                case "SendConfig":
                    HermesConfig config = HermesConfig.ReadAdjustXML(xml);
                    if (config == null)
                    {
                        outputString = "The configuration cannot be read.";
                        break;
                    }
                    var taken = new XmlDocument();
                    taken.LoadXml(xml);
                    device.InnerXml = taken.DocumentElement.OuterXml;
                    Configuration = document.OuterXml;
                    outputString = "";
                    break;
                default:
                    outputString = "!unknown request " + command;
                    break;
            }
            Console.WriteLine("hermes driver: " + command + " -> " + (outputString.Length > 60 ? outputString.Substring(0, 60) + "..." : outputString));
        }
    }
}
