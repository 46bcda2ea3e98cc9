using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the EnterpriseService event argument
    /// </summary>
    public class EnterpriseServiceEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enterpriseServiceEventType">The event type</param>
        /// <param name="originator">The enterprise service event originator</param>
        /// <param name="originatorCallbackHashCode">The enterprise service xml message receiver hashcode</param>
        /// <param name="addressees">The enterprise service xml message receivers</param>
        /// <param name="requestId">The requestId guid</param>
        /// <param name="parameters">The event parameters</param>
        public EnterpriseServiceEventArgs(EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, List<PeerType> addressees, Guid requestId, List<object> parameters)
        {
            // Argument values are stored as given, with no checks for null.
            EnterpriseServiceEventType = enterpriseServiceEventType;
            Originator = originator;
            // Pings raised by EnterpriseServiceAccessor pass -1 here.
            OriginatorCallbackHashCode = originatorCallbackHashCode;
            // The list is held by reference, so later changes by the caller show through.
            Addressees = addressees;
            // Guid.Empty when built through the overloads without a request id.
            RequestId = requestId;
            // Null when built through the four-argument overload, as pings are.
            Parameters = parameters;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enterpriseServiceEventType">The event type</param>
        /// <param name="originator">The enterprise service event originator</param>
        /// <param name="originatorCallbackHashCode">The enterprise service xml message receiver hashcode</param>
        /// <param name="addressees">The enterprise service xml message receivers</param>
        /// <param name="parameters">The event parameters</param>
        public EnterpriseServiceEventArgs(EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, List<PeerType> addressees, List<object> parameters)
            : this(enterpriseServiceEventType, originator, originatorCallbackHashCode, addressees, Guid.Empty, parameters)
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enterpriseServiceEventType">The event type</param>
        /// <param name="originator">The enterprise service event originator</param>
        /// <param name="originatorCallbackHashCode">The enterprise service xml message receiver hashcode</param>
        /// <param name="addressees">The enterprise service xml message receivers</param>
        public EnterpriseServiceEventArgs(EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, List<PeerType> addressees)
            : this(enterpriseServiceEventType, originator, originatorCallbackHashCode, addressees, Guid.Empty, null)
        {
        }

        /// <summary>
        /// Gets or sets the enterprise service event originator
        /// </summary>
        public PeerType Originator { get; set; }

        /// <summary>
        /// Gets or sets the enterprise service xml message receiver hashcode
        /// </summary>
        public int OriginatorCallbackHashCode { get; set; }

        /// <summary>
        /// Gets or sets the xml message receivers
        /// </summary>
        public List<PeerType> Addressees { get; set; }

        /// <summary>
        /// Gets or sets the EnterpriseServiceEvent type
        /// </summary>
        public EnterpriseServiceEvent EnterpriseServiceEventType { get; set; }

        /// <summary>
        /// Gets or sets the request ID
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or sets the event parameters
        /// </summary>
        public List<object> Parameters { get; set; }
    }
}
