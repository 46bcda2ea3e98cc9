using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Norrato.ThermalDesorber
{
    /// <summary>What the plug-in asks its driver through SendReceiveEx.</summary>
    public enum SendReceiveRequestType
    {
        /// <summary>Whether this configuration may be opened (one instance per PC).</summary>
        CheckInstrumentConfig,
        /// <summary>The serial ports the driver can use (<see cref="SendReceiveRequest.ComPorts"/>).</summary>
        ListSerialPorts,
        /// <summary>The driver analyses <see cref="SendReceiveRequest.Configuration"/> and answers its property entries.</summary>
        UpdateBonanzaPropertyValues,
    }

    /// <summary>A request and, filled in by the driver, its reply; sent as XML (<see cref="SendReceiveHelper"/>).</summary>
    public class SendReceiveRequest
    {
        public SendReceiveRequestType RequestType { get; set; }

        public NorratoTDConfig Configuration { get; set; }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public List<string> ComPorts { get; set; }

        public string PropertyEntriesXML { get; set; }
    }

    /// <summary>A <see cref="SendReceiveRequest"/> to and from the text that SendReceiveEx carries.</summary>
    public static class SendReceiveHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SendReceiveRequest));

        public static string Serialize(SendReceiveRequest request)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, request);
                return writer.ToString();
            }
        }

        public static SendReceiveRequest Deserialize(string text)
        {
            using (var reader = new StringReader(text))
                return (SendReceiveRequest)Serializer.Deserialize(reader);
        }
    }
}
