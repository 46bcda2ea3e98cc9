using System.Linq;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Every operation here is one-way, so the device gets no return value and no service fault.
    /// The call completes once the message is sent, not when the service has handled it. Any result
    /// or error has to come back through a separate contract, such as the OnX methods of
    /// IDeviceUserControlResponse. This contract does not enforce any call order, so a Request can
    /// arrive before or without a Register.
    /// </summary>
    [ServiceContract]
    public interface IDeviceUserControlRequest
    {
        /// <summary>
        /// Device calls this function to send a request from the user control
        /// </summary>
        /// <param name="userControlIdentifier"></param>
        /// <param name="requestMessage"></param>
        [OperationContract(IsOneWay = true)]
        void Request(string userControlIdentifier, string requestMessage);

        /// <summary>
        /// Device calls this function to publish an event from the user control 
        /// </summary>
        /// <param name="userControlIdentifier"></param>
        /// <param name="eventMessage"></param>
        [OperationContract(IsOneWay = true)]
        void PublishEvent(string userControlIdentifier, string eventMessage);

        /// <summary>
        /// Device calls this function to validate user controls signature
        /// </summary>
        /// <param name="userControlAssemblySignature"></param>
        [OperationContract(IsOneWay = true)]
        void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature);

        /// <summary>
        /// Device calls this function to request the available user control signatures on the server
        /// the OnSendServerUserControlSignaturList will be called back to return the result
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RequestServerUserControlSignatureList();

        /// <summary>
        /// Device calls this function to request the downloads of a list of user controls
        /// </summary>
        /// <param name="userControlIdentifiers"></param>
        [OperationContract(IsOneWay = true)]
        void RequestDeviceUserControlsDownload(string[] userControlIdentifiers);

        /// <summary>
        /// Device calls this function to register that it is creating a user controls container 
        /// </summary>
        /// <param name="userControlsContainerIdentifier"></param>
        [OperationContract(IsOneWay = true)]
        void Register(string userControlsContainerIdentifier);

        /// <summary>
        /// Device calls this function to unregister that it is destroying a user controls container 
        /// </summary>
        /// <param name="userControlsContainerIdentifier"></param>
        [OperationContract(IsOneWay = true)]
        void Unregister(string userControlsContainerIdentifier);
    }
}
