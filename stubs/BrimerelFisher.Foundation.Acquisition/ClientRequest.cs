// Stand-in for the maker's request records: a client's bus request and a message to a device user control container.
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class ClientRequest
    {
        public VIExtensionMessage RequestMessage { get; set; }
        public List<PeerType> ReceiverTypes { get; set; }
    }

    public class VIExtensionContainerMessage
    {
        public string ContainerId { get; set; }
        public string UserControlId { get; set; }
        public List<ContainerParameter> Parameters { get; set; }
    }

    public class ContainerParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
