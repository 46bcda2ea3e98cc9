/*
 * Wraps the queued request client so each call to the server is tagged with a fresh request id and
 * the address that replies should go to. Every public method opens an OperationContextScope on the
 * inner channel and sets a new ResponseContext as current inside it. It then makes the base call
 * and returns the id, which the caller later matches against the id raised by the response
 * service's events. The scope is disposed right after the call, so the context covers only that
 * one outgoing request.
 */
using System;
using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    public class DeviceUserControlRequestServiceProxy : DeviceUserControlRequestClientBase
    {
        /// <summary>
        /// responseAddress is handed to the base and read back as ResponseAddress when each
        /// ResponseContext is built.
        /// </summary>
        public DeviceUserControlRequestServiceProxy(string responseAddress)
            : base(responseAddress)
        {
        }
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName)
            : base(responseAddress, endpointName)
        {
        }
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName, string remoteAddress)
            : base(responseAddress, endpointName, remoteAddress)
        {
        }
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName, EndpointAddress remoteAddress)
            : base(responseAddress, endpointName, remoteAddress)
        {
        }
        public DeviceUserControlRequestServiceProxy(string responseAddress, NetMsmqBinding binding, EndpointAddress remoteAddress)
            : base(responseAddress, binding, remoteAddress)
        {
        }
        /// <summary>
        /// A new GUID string per call keeps ids distinct across requests; derived classes can
        /// override this to supply other ids.
        /// </summary>
        protected virtual string GenerateRequestId()
        {
            return Guid.NewGuid().ToString();
        }
        public string Register(string userControlsContainerIdentifier)
        {
            // The context is set after the scope opens and before the base call, so it is current
            // while this request is sent.
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.Register(userControlsContainerIdentifier);
                return context.RequestId;
            }
        }
        public string Unregister(string userControlsContainerIdentifier)
        {
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.Unregister(userControlsContainerIdentifier);
                return context.RequestId;
            }
        }
        public string ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature)
        {
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.ValidateUserControls(userControlAssemblySignature);
                return context.RequestId;
            }
        }
        public string RequestServerUserControlSignatureList()
        {
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.RequestServerUserControlSignatureList();
                return context.RequestId;
            }
        }
        public string RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.RequestDeviceUserControlsDownload(userControlIdentifiers);
                return context.RequestId;
            }
        }
        /// <summary>
        /// Sends a value committed by one user control; the container stores the returned id so it
        /// accepts only the reply to this request.
        /// </summary>
        public string Request(string userControlIdentifier, string eventMessage)
        {
            using (var scope = new OperationContextScope(InnerChannel))
            {
                var requestId = GenerateRequestId();
                var context = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = context;
                base.Request(userControlIdentifier, eventMessage);
                return context.RequestId;
            }
        }
    }
}
