/*
 * Names a request type with an optional string argument; XmlSerializer needs the parameterless
 * constructor.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Xml.Serialization;

    [XmlRoot]
    public class Request
    {
        public Request()
        {
        }

        public Request(RequestType type)
        {
            this.Type = type;
        }

        public RequestType Type { get; set; }

        public string Argument { get; set; }
    }
}
