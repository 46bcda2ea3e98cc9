using System;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the base event argument for VI extension
    /// </summary>
    public class VIExtensionBaseArgs : EventArgs
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="eventTime">Gets or sets the event time</param>
        /// <param name="sessionId">Gets or sets the session id</param>
        public VIExtensionBaseArgs(DateTime eventTime, Guid sessionId)
        {
            // EventTime is fixed at construction because its setter is private.
            EventTime = eventTime;
            // SessionId can still be set; EnterpriseServiceAccessor uses it as the key that pairs
            // a response with its request.
            SessionId = sessionId;
        }

        /// <summary>
        /// Gets or sets the event time
        /// </summary>
        public DateTime EventTime { get; private set; }

        /// <summary>
        /// Gets or sets the session id
        /// </summary>
        public Guid SessionId { get; set; }
    }
}
