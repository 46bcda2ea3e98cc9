using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This class contains information for a send and/or receive operation.
    /// </summary>
    public class SendReceiveRequest : IXmlSerializable
    {
        /// <summary>
        /// Initializes an instance of this class with the provided identifier.
        /// </summary>
        /// <param name="identifier">Request identifier.</param>
        public SendReceiveRequest( string identifier )
        {
            Identifier = identifier;
            // Arguments is never null, so ReadXml adds to it directly and WriteXml always writes
            // an arguments element, even an empty one.
            Arguments = new Dictionary<string, string>();
        }

        /// <summary>
        /// Initializes an instance of this class with an empty identifier.
        /// </summary>
        public SendReceiveRequest()
            : this( string.Empty )
        {
        }

        /// <summary>
        /// Gets the Identifier.
        /// </summary>
        /// <value>The Identifier.</value>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the Arguments.
        /// </summary>
        /// <value>The Arguments.</value>
        public Dictionary<string, string> Arguments { get; private set; }

        #region IXmlSerializable members

        /// <summary>
        /// Not implemented, and should return a null value.
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Converts the provided XML stream to a <see cref="SendReceiveRequest"/>
        /// instance.
        /// </summary>
        /// <param name="reader">XML stream reader.</param>
        public void ReadXml( XmlReader reader )
        {
            XmlDocument document = new XmlDocument();

            // XmlSerializer hands over the reader on the wrapping element. Loading consumes that
            // whole element, so identifier and arguments are looked up as its direct children.
            document.Load( reader );

            XmlNode identifierNode = document.DocumentElement.SelectSingleNode( "identifier" );
            if ( identifierNode != null )
            {
                // A missing identifier element keeps the current value, which is the empty string
                // after the parameterless constructor.
                Identifier = identifierNode.InnerText;
            }

            XmlNode argumentsNode = document.DocumentElement.SelectSingleNode( "arguments" );
            if ( argumentsNode != null )
            {
                // Every item needs a key attribute; without one, GetNamedItem returns null and
                // reading Value throws. Items are added without clearing first, so a repeated key,
                // or one already in Arguments, makes Add throw ArgumentException.
                foreach ( XmlNode argumentNode in argumentsNode.SelectNodes( "item" ) )
                {
                    string key = argumentNode.Attributes.GetNamedItem( "key" ).Value;
                    Arguments.Add( key, argumentNode.InnerText );
                }
            }
        }

        /// <summary>
        /// Converts the <see cref="SendReceiveRequest"/> instance to a XML stream.
        /// </summary>
        /// <param name="writer">XML stream writer.</param>
        public void WriteXml( XmlWriter writer )
        {
            // Write the Identifier
            writer.WriteElementString( "identifier", Identifier );

            // Write the parameters.
            writer.WriteStartElement( "arguments" );

            // Keys go into an attribute and values into escaped element text, the item/key layout
            // that ReadXml reads back.
            foreach ( KeyValuePair<string, string> item in Arguments )
            {
                writer.WriteStartElement( "item" );
                writer.WriteAttributeString( "key", item.Key );
                writer.WriteString( item.Value );
                writer.WriteEndElement();
            }
            // Closes only the arguments element; XmlSerializer opens and closes the outer element
            // itself.
            writer.WriteEndElement();
        }
        #endregion IXmlSerializable members
    }

    /// <summary>
    /// This class provides methods used to serialize/deserialize a <see cref="SendReceiveRequest"/>
    /// instance.
    /// </summary>
    public static class SendReceiveRequestSerializationHelper
    {
        /// <summary>
        /// This method serialize a <see cref="SendReceiveRequest"/> instance to
        /// a string, using the IXmlSerializable implementation, and a
        /// XmlTextWriter instance.
        /// <para/>
        /// This method is mainly used to check that the <see cref="SendReceiveRequest"/>
        /// serializable implementation is used the right way.
        /// </summary>
        /// <param name="request">The SendReceiveRequest to serialize.</param>
        /// <returns>Returns the XML corresponding string of the
        /// <see cref="SendReceiveRequest"/> instance.</returns>
        public static string Serialize( SendReceiveRequest request )
        {
            // Create a new XML serializer.
            XmlSerializer serializer = new XmlSerializer( typeof( SendReceiveRequest ) );

            // Use a XmlTextWriter instance to serialize the request instance.
            StringWriter writer = new StringWriter( CultureInfo.InvariantCulture );
            // Serialize flushes the writer, so the StringWriter holds the full text when it is
            // read inside the using block. A StringWriter reports UTF-16, so the XML declaration
            // names that encoding.
            using ( XmlTextWriter textWriter = new XmlTextWriter( writer ) )
            {
                serializer.Serialize( textWriter, request );
                return writer.ToString();
            }
        }

        /// <summary>
        /// This method deserialize a <see cref="SendReceiveRequest"/> instance from
        /// a string, using the IXmlSerializable implementation.
        /// <para/>
        /// This method is mainly used to check that the <see cref="SendReceiveRequest"/>
        /// serializable implementation is used the right way.
        /// </summary>
        /// <param name="xmlRequest">The XML string to deserialize.</param>
        /// <returns>Returns a <see cref="SendReceiveRequest"/> instance built from
        /// the provided XML string.</returns>
        public static SendReceiveRequest Deserialize( string xmlRequest )
        {
            // Create a new XML serializer.
            XmlSerializer serializer = new XmlSerializer( typeof( SendReceiveRequest ) );

            // DTDs are rejected and no resolver is set, so the input cannot pull in entities or
            // external resources.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

            // Return the deserialized instance.
            using ( StringReader reader = new StringReader( xmlRequest ) )
            using ( XmlReader xmlReader = XmlReader.Create( reader, settings ) )
            {
                // The as cast yields null rather than throwing. Malformed XML surfaces from
                // XmlSerializer as InvalidOperationException.
                return serializer.Deserialize( xmlReader ) as SendReceiveRequest;
            }
        }
    }
}
