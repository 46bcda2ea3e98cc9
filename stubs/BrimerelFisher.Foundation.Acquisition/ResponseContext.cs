// Stand-in for the maker's MSMQ response-context pattern: a request carries its response address and id in a message header, and the service answers through a ResponseScope.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BrimerelFisher.Foundation.Acquisition
{
    [DataContract(Namespace = HeaderNamespace)]
    public class ResponseContext
    {
        private const string HeaderName = "ResponseContext";
        private const string HeaderNamespace = "urn:BrimerelFisher.Foundation.Acquisition";

        public ResponseContext(string responseAddress, string requestId)
        {
            ResponseAddress = responseAddress;
            RequestId = requestId;
        }

        [DataMember] public string ResponseAddress { get; private set; }
        [DataMember] public string RequestId { get; private set; }

        /// <summary>Read from the incoming message; set on the outgoing one.</summary>
        public static ResponseContext Current
        {
            get
            {
                OperationContext context = OperationContext.Current;
                if (context == null) return null;
                int index = context.IncomingMessageHeaders.FindHeader(HeaderName, HeaderNamespace);
                return index < 0 ? null : context.IncomingMessageHeaders.GetHeader<ResponseContext>(index);
            }
            set
            {
                MessageHeaders headers = OperationContext.Current.OutgoingMessageHeaders;
                int index = headers.FindHeader(HeaderName, HeaderNamespace);
                if (index >= 0) headers.RemoveAt(index);
                headers.Add(MessageHeader.CreateHeader(HeaderName, HeaderNamespace, value));
            }
        }
    }

    /// <summary>A channel back to the current request's response address, carrying the same context.</summary>
    public sealed class ResponseScope<T> : IDisposable
    {
        private readonly ChannelFactory<T> _factory;
        private readonly OperationContextScope _scope;

        public ResponseScope(Binding binding)
        {
            ResponseContext context = ResponseContext.Current;
            _factory = new ChannelFactory<T>(binding, new EndpointAddress(context.ResponseAddress));
            Response = _factory.CreateChannel();
            _scope = new OperationContextScope((IContextChannel)Response);
            ResponseContext.Current = context;
        }

        public T Response { get; private set; }

        public void Dispose()
        {
            _scope.Dispose();
            ((IClientChannel)Response).Close();
            _factory.Close();
        }
    }
}
