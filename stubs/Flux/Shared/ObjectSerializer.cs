// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.ObjectSerializer: an object as XML text and back.
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public static class ObjectSerializer
    {
        public static string Serialize(object value)
        {
            var writer = new StringWriter();
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            using (var xml = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(value.GetType()).Serialize(xml, value, namespaces);
            return writer.ToString();
        }

        public static T Deserialize<T>(string text)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(text));
        }
    }
}
