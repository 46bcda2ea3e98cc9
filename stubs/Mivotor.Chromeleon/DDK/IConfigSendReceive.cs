// Stand-in for the host kit's IConfigSendReceive: a configuration dialog's request to its driver (the driver's OnSendReceive answers).
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>Sends a request string to the driver of the same DriverID and returns its reply.</summary>
    public interface IConfigSendReceive
    {
        /// <summary>The reply comes back in <paramref name="outputString"/>, as the driver's OnSendReceive gives it.</summary>
        void SendReceive(string inputString, out string outputString);

        /// <summary>The same exchange for requests and replies of any length (the parts that send serialized objects call it).</summary>
        void SendReceiveEx(string inputString, out string outputString);
    }
}
