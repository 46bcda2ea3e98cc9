// Stand-in for the vendor's Flux.Rheos.Driver device description: a pump found on a connection, with what its hardware offers.
namespace Flux.Rheos.Driver
{
    public class DeviceInfo
    {
        public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();

        public HardwareCapabilities HardwareCapabilities { get; set; } = new HardwareCapabilities();

        /// <summary>The pump's identity as the user sees it: its address and how it is reached.</summary>
        public override string ToString()
        {
            return ConnectionInfo.ToString();
        }
    }

    /// <summary>How a pump is reached: the kind of connection and the pump's address on it.</summary>
    public class ConnectionInfo
    {
        public CommType CommType { get; set; } = new CommType();

        public string Address { get; set; } = "";

        public override string ToString()
        {
            return Address.Length == 0 ? "" : Address + " (" + CommType.Code + ")";
        }
    }

    public class CommType
    {
        public CommTypeCode Code { get; set; }
    }

    public enum CommTypeCode
    {
        None,
        Usb,
        Simulated,
    }

    public class HardwareCapabilities
    {
        /// <summary>Number of digital inputs of the pump.</summary>
        public int DigInCount { get; set; }
    }
}
