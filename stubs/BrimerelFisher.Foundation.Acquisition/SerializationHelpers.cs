// Stand-in for the maker's serialization helpers: DataContract XML, XmlSerializer and an attribute reader over XPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    public static class DataContractSerializationHelper
    {
        public static string ToXml(this object value)
        {
            using (StringWriter writer = new StringWriter())
            {
                using (XmlWriter xml = XmlWriter.Create(writer))
                {
                    new DataContractSerializer(value.GetType()).WriteObject(xml, value);
                }
                return writer.ToString();
            }
        }

        public static T FromXml<T>(this string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }

    public static class XmlSerializationHelper
    {
        public static object FromXml(string xml, Type type)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }

    public class XMLParser
    {
        private readonly XmlDocument _document = new XmlDocument();

        public XMLParser(string xml)
        {
            _document.LoadXml(xml);
        }

        /// <summary>The values of the attribute on every node the XPath selects that has it.</summary>
        public List<string> GetAttributes(string xpath, string attributeName)
        {
            return _document.SelectNodes(xpath).Cast<XmlNode>()
                .Select(node => node.Attributes?[attributeName])
                .Where(attribute => attribute != null)
                .Select(attribute => attribute.Value).ToList();
        }
    }
}
