using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Norrato.ThermalDesorber
{
    /// <summary>
    /// Reads and writes the <see cref="NorratoTDConfig"/> inside the driver's configuration XML: it is the element
    /// <c>NorratoTDConfig</c> under <c>/Configuration/Driver</c>; the rest of the configuration is kept as it is.
    /// </summary>
    public class ConfigHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(NorratoTDConfig));

        /// <summary>The configuration's NorratoTDConfig; the defaults when it has none yet.</summary>
        public NorratoTDConfig ExtractConfiguration(string configuration)
        {
            var doc = new XmlDocument();
            doc.LoadXml(configuration);
            XmlNode node = doc.SelectSingleNode("/Configuration/Driver/NorratoTDConfig");
            if (node == null)
                return new NorratoTDConfig();
            using (var reader = new XmlNodeReader(node))
                return (NorratoTDConfig)Serializer.Deserialize(reader);
        }

        /// <summary><paramref name="configuration"/> with its NorratoTDConfig replaced by <paramref name="config"/>.</summary>
        public string SetConfiguration(string configuration, NorratoTDConfig config)
        {
            var doc = new XmlDocument();
            doc.LoadXml(configuration);
            XmlNode driver = doc.SelectSingleNode("/Configuration/Driver");
            XmlNode old = driver.SelectSingleNode("NorratoTDConfig");
            if (old != null)
                driver.RemoveChild(old);
            var written = new XmlDocument();
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, config);
                written.LoadXml(writer.ToString());
            }
            driver.AppendChild(doc.ImportNode(written.DocumentElement, true));
            return doc.OuterXml;
        }
    }
}
