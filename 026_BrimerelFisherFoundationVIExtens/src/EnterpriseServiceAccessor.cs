using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the VI extension service accessor
    /// </summary>
    public sealed class EnterpriseServiceAccessor
    {
        #region Events

        /// <summary>
        /// Notifies VI extension request event
        /// </summary>
        public event VIExtensionRequestHandler OnVIExtensionRequestHandler;

        /// <summary>
        /// Notifies HostEvent from VI
        /// </summary>
        internal event HostEventHandler OnHostEventHandler;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the boolean value indicating whether any extension device is connecting to VI
        /// </summary>
        public bool AnyExtensionDeviceConnected { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Send a request to VI
        /// </summary>
        /// <param name="command">The command value</param>
        /// <returns>The response value</returns>
        public object SendRequest(CommandSignature command)
        {
            // Stays null when no handler is attached, no return value is required, no response was
            // stored, or any exception occurs.
            object ret = null;
            try
            {
                if (null != OnVIExtensionRequestHandler)
                {
                    // A new id per request; ProcessResponse stores responses under
                    // VIExtensionResponseArgs.SessionId, which must equal this id to be found.
                    Guid requestId = Guid.NewGuid();
                    // The handler is called synchronously, so a response is found only if
                    // ProcessResponse stored it before the handler returned.
                    OnVIExtensionRequestHandler(this, new VIExtensionRequestArgs(DateTime.Now, requestId, command));
                    lock (_responses)
                    {
                        if (command.RequireReturnValue && _responses.ContainsKey(requestId))
                        {
                            ret = _responses[requestId];
                            // The entry is removed after reading, so each response is returned at most
                            // once.
                            _responses.Remove(requestId);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Load response results
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The arguments containing response results</param>
        public void ProcessResponse(object sender, VIExtensionResponseArgs e)
        {
            try
            {
                lock (_responses)
                {
                    // A repeated SessionId replaces the earlier response instead of making Add
                    // throw.
                    if (_responses.ContainsKey(e.SessionId))
                    {
                        _responses.Remove(e.SessionId);
                    }
                    _responses.Add(e.SessionId, e.Response);
                }
            }
            catch (Exception)
            {
            }
        }

        #region Notify methods

        /// <summary>
        /// Notify the ping event, send ping signal and GC address to WCF from host
        /// </summary>
        /// <param name="originator">Gets or sets the ping event originator</param>
        /// <param name="addressees">Gets or sets the ping event addressees</param>
        public void OnPinged(PeerType originator, List<PeerType> addressees)
        {
            // Pings carry -1 as callback hash code and Guid.Empty as request id.
            if (null != OnHostEventHandler)
                OnHostEventHandler(
                    this,
                    new EnterpriseServiceEventArgs(
                        EnterpriseServiceEvent.Pinged,
                        originator,
                        -1,
                        addressees));
        }

        /// <summary>
        /// Notify the ping event, send ping signal and GC address to WCF from host
        /// </summary>
        /// <param name="originator">Gets or sets the ping event originator</param>
        public void OnPinged(PeerType originator)
        {
            // Same as the overload above, but with null addressees.
            if (null != OnHostEventHandler)
                OnHostEventHandler(
                    this,
                    new EnterpriseServiceEventArgs(
                        EnterpriseServiceEvent.Pinged,
                        originator,
                        -1,
                        null));
        }

        /// <summary>
        /// Notify the message received event
        /// </summary>
        /// <param name="originator">The originator of the message</param>
        /// <param name="originatorCallbackHashCode">The callback hashcode</param>
        /// <param name="addressees">The message addressees</param>
        /// <param name="requesId">The request guid</param>
        /// <param name="xmlMessage">The received message in xml format</param>
        public void OnMessageReceived(PeerType originator, int originatorCallbackHashCode, List<PeerType> addressees, Guid requesId, string xmlMessage)
        {
            // The XML text travels as the only element of Parameters.
            if(null != OnHostEventHandler)
                OnHostEventHandler(
                    this,
                    new EnterpriseServiceEventArgs(
                        EnterpriseServiceEvent.ReceivedMessage,
                        originator,
                        originatorCallbackHashCode,
                        addressees,
                        requesId,
                        new List<object> { xmlMessage }));
        }

        #endregion

        #endregion
        #region Private methods

        /// <summary>
        /// Keyed by request id; ProcessResponse and SendRequest lock this dictionary while reading
        /// or changing it.
        /// </summary>
        private readonly Dictionary<Guid, object> _responses = new Dictionary<Guid, object>();

        #endregion
        #region Delegates

        /// <summary>
        /// Defines the VI extension request delegate
        /// <param name="source">The event sender object</param>
        /// <param name="viExtensionEventArgs">The request arguments</param>
        public delegate void VIExtensionRequestHandler(object source, VIExtensionRequestArgs viExtensionEventArgs);

        /// <summary>
        /// Defines the HostEventHandler delegate
        /// </summary>
        /// <param name="source">The event sender object</param>
        /// <param name="enterpriseServiceEventEventArgs">The EnterpriseService event arguments</param>
        internal delegate void HostEventHandler(object source, EnterpriseServiceEventArgs enterpriseServiceEventEventArgs);
        #endregion
    }
}
