/*
 * A WCF client proxy for the IDeviceUserControlRequest contract. Each operation passes its
 * arguments straight to the ClientBase Channel and returns nothing, so any answer has to come back
 * some other way. Every constructor stores a response address next to the endpoint settings it
 * hands to ClientBase. The constructors are protected, so only derived classes can create an
 * instance.
 */
using System.ServiceModel;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// The client channel for the DeviceUserControlRequest service.
    /// </summary>
    public class DeviceUserControlRequestClientBase : ClientBase<IDeviceUserControlRequest>, IDeviceUserControlRequest
    {
        /// <summary>
        /// Each constructor sets this once. Nothing in this class reads it, so any use of it is
        /// left to derived classes.
        /// </summary>
        public readonly string ResponseAddress;
        /// <summary>
        /// Constructor
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress)
        {
            // The parameterless ClientBase constructor takes its endpoint from the application's
            // configuration file.
            ResponseAddress = responseAddress;
        }
        /// <summary>
        /// Selects the endpoint in the configuration file whose name matches endpointName.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName)
            : base(endpointName)
        {
            ResponseAddress = responseAddress;
        }
        /// <summary>
        /// Uses the named endpoint from configuration but replaces its address with remoteAddress.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName, string remoteAddress)
            : base(endpointName, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }
        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName, EndpointAddress remoteAddress)
            : base(endpointName, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }
        /// <summary>
        /// The binding and address are given in code, so no endpoint entry in configuration is
        /// needed.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :base(binding, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }

        #region IDeviceUserControlRequest Members

        /// <summary>
        /// The Client request
        /// </summary>
        public void Request(string userControlIdentifier, string requestMessage)
        {
            // Every operation below works the same way: a one-line call through the proxy channel
            // with no local checks, so null or empty arguments go to the service unchanged.
            Channel.Request(userControlIdentifier, requestMessage);
        }

        /// <summary>
        /// The Client request
        /// </summary>
        public void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature)
        {
            Channel.ValidateUserControls(userControlAssemblySignature);
        }

        /// <summary>
        /// The Client request
        /// </summary>
        public void RequestServerUserControlSignatureList()
        {
            Channel.RequestServerUserControlSignatureList();
        }

        public void PublishEvent(string userControlIdentifier, string eventMessage)
        {
            Channel.PublishEvent(userControlIdentifier, eventMessage);
        }

        public void RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            Channel.RequestDeviceUserControlsDownload(userControlIdentifiers);
        }

        public void Register(string userControlsContainerIdentifier)
        {
            Channel.Register(userControlsContainerIdentifier);
        }

        public void Unregister(string userControlsContainerIdentifier)
        {
            Channel.Unregister(userControlsContainerIdentifier);
        }
        #endregion
    }
}
