// Stand-in for the maker's WCF binding helpers: the named-pipe binding of the VI extension bus and the MSMQ binding, storage folders and queues of the device user controls.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace BrimerelFisher.Foundation.Acquisition
{
    public static class NetNamedPipeBindingHelper
    {
        public static NetNamedPipeBinding DefaultBinding
        {
            get { return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None); }
        }
    }

    /// <summary>Base of the services that talk over MSMQ.</summary>
    public class NetMsmqBindingHelper
    {
        public static NetMsmqBinding DefaultBinding
        {
            get { return new NetMsmqBinding(NetMsmqSecurityMode.None) { ExactlyOnce = false }; }
        }

        public static string DefaultDeviceUserControlClientStorage
        {
            get { return Path.Combine(Path.GetTempPath(), "DeviceUserControls", "Client"); }
        }

        public static string DefaultDeviceUserControlServerStorage
        {
            get { return Path.Combine(Path.GetTempPath(), "DeviceUserControls", "Server"); }
        }

        public static string GetDeviceUserControlRemoteServerUriString(string remoteServerIpAddress)
        {
            return string.Format("net.msmq://{0}/private/DeviceUserControlRequestService", remoteServerIpAddress);
        }
    }

    /// <summary>MSMQ queues are Windows' own: creating and deleting them is left to the system, so both calls do nothing here.</summary>
    public static class NetMsmqServiceHelper
    {
        public static void VerifyQueue(ServiceEndpoint endpoint)
        {
        }

        public static void DeleteQueue(Uri queueUri)
        {
        }
    }
}
