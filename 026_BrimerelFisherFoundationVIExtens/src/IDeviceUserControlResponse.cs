using System.Linq;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// All callbacks are one-way, so none of them can return a fault. Failures are reported in the
    /// ExceptionDetail error argument instead. A receiver should check error before using the other
    /// arguments, because they may be empty when the operation failed. The service gets no
    /// acknowledgement that the container handled a callback.
    /// </summary>
    [ServiceContract]
    public interface IDeviceUserControlResponse
    {
        // This function is used to receive responses from Request. 
        [OperationContract(IsOneWay = true)]
        void OnResponseReceived(string userControlIdentifier, string eventMessage, ExceptionDetail error);

        // This function is used to receive responses from Event. 
        [OperationContract(IsOneWay = true)]
        void OnEvent(string userControlIdentifier, string eventMessage, ExceptionDetail error);

        /// <summary>
        /// The server will call this to notify the container that it's successfully registered
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnRegisetered(string sessionId, ExceptionDetail error);

        /// <summary>
        /// This is the function that's called back by the server to let the container to know the assemblies it uploaded are validated
        /// </summary>
        /// <param name="userControlIdentifiers"></param>
        [OperationContract(IsOneWay = true)]
        void OnUserControlAssembliesValidated(string[] userControlIdentifiers, ExceptionDetail error);

        /// <summary>
        /// This is the function that's called back by the server to let the container to know the signature of the assemblies on server
        /// </summary>
        /// <param name="userControlAssemblySignatures"></param>
        [OperationContract(IsOneWay = true)]
        void OnSendServerUserControlSignaturList(UserControlAssemblySignature[] userControlAssemblySignatures, ExceptionDetail error);

        /// <summary>
        /// This is the function that's called back by the server to let the container to know requested user control assembly downloads
        /// </summary>
        /// <param name="userControlAssemblies"></param>
        [OperationContract(IsOneWay = true)]
        void OnDownloadDeviceUserControls(UserControlAssembly[] userControlAssemblies, ExceptionDetail error);
    }
}
