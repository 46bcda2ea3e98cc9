using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines event arguments for receiving messages
    /// </summary>
    public class ReceivedMessageArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ReceivedMessageArgs(PeerType originator, Guid requestId, VIExtensionMessage viExtensionMessage)
        {
            // Values are stored as given with no null checks, and the public setters let any
            // handler change them.
            Originator = originator;
            RequestId = requestId;
            VIExtensionMessage = viExtensionMessage;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identifier of the source of the event
        /// </summary>
        public PeerType Originator { get; set; }

        /// <summary>
        /// Gets the identifier of the extension request associated with this XML message
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets the value of the XML message containing the response
        /// </summary>
        public VIExtensionMessage VIExtensionMessage { get; set; }
        #endregion
    }
}
