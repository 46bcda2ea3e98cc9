using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;
using System.Xml.Serialization;
using BrimerelFisher.Foundation.Enterprise.Client;


namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Callable interface of VIExtension
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IVIExtensionCallback))]
    public interface IVIExtension
    {
        /// <summary>
        /// Registers VIExtension service client with its type
        /// </summary>
        /// <param name="peerType">Peer type</param>
        /// <param name="isEntityModeParticipant">Value indicating if the extension service client is in entity mode</param>
        /// <returns>Value indicating if registration succeeded</returns>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        bool Register(string peerType, bool isEntityModeParticipant);

        /// <summary>
        /// Retrieves a list of device extensions that are active on this instrument
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        string[] GetExtensionList();

        /// <summary>
        /// Retrieves a list of entity mode device extension that is active on this instrument
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        string[] GetEntityModeExtensionList();

        /// <summary>
        /// Check whether the VIExtension service client is mounted to the server
        /// </summary>
        /// <param name="peerType"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        bool DeviceExists(string peerType);

        /// <summary>
        /// Helper function to detect whether the service is available or healthy
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        bool IsAlive();

        /// <summary>
        /// Raises an event that targets one extension or all extensions
        /// </summary>
        /// <param name="addressees"></param>
        /// <param name="xmlEvent"></param>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        void RaiseEvent(string[] addressees, string xmlEvent);

        /// <summary>
        /// Writes a log message
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="xmlMessage"></param>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        void WriteLog(Severity severity, string xmlMessage);
    }

    /// <summary>
    /// The callback interface class 
    /// </summary>
    public interface IVIExtensionCallback
    {
        /// <summary>
        /// Unlike the user-control contracts, these callbacks are request-reply and not one-way.
        /// The service waits until the client returns, so a slow or stuck client holds up the call
        /// that sent the ping. An error in the client reaches the service as a VIExtensionFault
        /// fault rather than being lost.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        void OnPinged(string originator);

        /// <summary>
        /// xmlMessage is a plain string, and the contract does not check that it is XML. Both sides
        /// must agree on its format. This callback is also request-reply, like OnPinged.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(VIExtensionFault))]
        void OnMessageReceived(string originator, string xmlMessage);

    }
}
