// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared messages: what a configuration dialog asks the driver and what it answers.
using System.Collections.Generic;
using Flux.Rheos.Driver;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    /// <summary>The envelope of a request: its kind, the format version, and the serialized request itself.</summary>
    public class SendReceiveRequest
    {
        public enum RequestCode
        {
            DeviceEnumeration,
            HardwareCapabilities,
        }

        public RequestCode Code { get; set; }
        public bool Emulated { get; set; }
        public int Version { get; set; }
        public string Request { get; set; }
    }

    /// <summary>The envelope of a reply: success or the reason of the failure, and the serialized reply.</summary>
    public class SendReceiveResponse
    {
        public enum ResponseCode
        {
            Success,
            Failure,
        }

        public ResponseCode Code { get; set; }
        public string Description { get; set; }
        public string Response { get; set; }
    }

    public class DeviceEnumerationRequest
    {
    }

    public class DeviceEnumerationResponse
    {
        public List<DeviceInfo> DeviceInfos { get; set; } = new List<DeviceInfo>();
    }

    public class HardwareCapabilitiesRequest
    {
        public ConnectionInfo ConnectionInfo { get; set; }
    }

    public class HardwareCapabilitiesResponse
    {
        public HardwareCapabilities HardwareCapabilities { get; set; }
    }
}
