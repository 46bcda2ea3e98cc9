// Stand-in for the maker's bus message types: VIExtensionMessage, its transport envelope, ExchangeType and Severity.
using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    public enum ExchangeType { Register, Request, Response }

    public enum Severity { Information, Warning, Error, Critical }

    [DataContract]
    public class VIExtensionMessage
    {
        public VIExtensionMessage(DateTime dateTime, PeerType originator, ExchangeType exchangePattern, string messageType, string messageBody)
        {
            DateTime = dateTime;
            Originator = originator == null ? Guid.Empty : originator.Id;
            ExchangePattern = exchangePattern;
            MessageType = messageType;
            MessageBody = messageBody;
        }

        /// <summary>Reads a message from its XmlMessage form.</summary>
        public VIExtensionMessage(string xmlMessage)
        {
            VIExtensionMessage read = xmlMessage.FromXml<VIExtensionMessage>();
            DateTime = read.DateTime;
            Originator = read.Originator;
            ExchangePattern = read.ExchangePattern;
            MessageType = read.MessageType;
            MessageBody = read.MessageBody;
        }

        [DataMember] public DateTime DateTime { get; set; }
        [DataMember] public Guid Originator { get; set; }
        [DataMember] public ExchangeType ExchangePattern { get; set; }
        [DataMember] public string MessageType { get; set; }
        [DataMember] public string MessageBody { get; set; }

        public string XmlMessage { get { return this.ToXml(); } }
    }

    [DataContract]
    public class VIExtensionMessageTransport
    {
        public VIExtensionMessageTransport(Guid requestId, string viExtensionMessage)
        {
            RequestId = requestId;
            VIExtensionMessage = viExtensionMessage;
        }

        [DataMember] public Guid RequestId { get; set; }

        /// <summary>The message in its XmlMessage form.</summary>
        [DataMember] public string VIExtensionMessage { get; set; }
    }
}
