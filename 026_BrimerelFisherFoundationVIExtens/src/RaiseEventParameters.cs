using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the Raise Event parameters
    /// </summary>
    internal class RaiseEventParameters
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public RaiseEventParameters(List<PeerType> receivers, Guid requestId, VIExtensionMessage viExtensionMessage)
        {
            // The receivers list is held by reference, not copied.
            Receivers = receivers;
            // Identifies the request that the message belongs to.
            RequestId = requestId;
            ExtensionMessage = viExtensionMessage;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the receivers of the XML message requests
        /// </summary>
        public List<PeerType> Receivers { get; set; }

        /// <summary>
        /// Gets Request ID
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or sets the XML message generated from a VI Extension
        /// </summary>
        public VIExtensionMessage ExtensionMessage { get; set; }

        #endregion
    }

    /// <summary>
    /// Defines the EnterpriseServiceEvent types
    /// </summary>
    public enum EnterpriseServiceEvent
    {
        /// <summary>
        /// Ping event
        /// </summary>
        Pinged,

        /// <summary>
        /// XML message received event
        /// </summary>
        ReceivedMessage,

        /// <summary>
        /// XML message was sent event
        /// </summary>
        SendMessage
    }
}
