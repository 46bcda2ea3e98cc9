/*
 * Connects a VI to the enterprise WCF service, registers it under its PeerType, and lets it send
 * and receive VI Extension messages as one-way events, requests and responses. Incoming callbacks
 * arrive in OnMessageReceived, and outgoing sends pass through RaiseEvent, Request and Respond. In
 * both directions the work is handed to a new thread: its arguments are stored in a dictionary
 * keyed by that thread's ManagedThreadId before the thread is started, and the thread procedure
 * takes and removes its own entry. Request records each new request id with a timestamp, so a
 * later incoming message with that id can be routed to the response handler. A background loop
 * purges old request ids, and IsConnected turns false once the enterprise Windows service is seen
 * not running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.ServiceProcess;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// A class to provide VI Extension from a VI
    /// </summary>
    public class VIExtensionClient : VIExtensionCallbackImp
    {
        /// <summary>
        /// Windows service name looked up through ServiceController to decide whether the host is
        /// running, both at construction and in IsHostUp.
        /// </summary>
        private const string ServiceNameOfEnterpriseService = "Brimerel.Foundation.EnterpriseService";
        /// <summary>
        /// The three delegates share one signature; which one is raised depends on the request id
        /// and exchange pattern of an incoming message.
        /// </summary>
        public delegate void ReceivedMessageHandler(object source, ReceivedMessageArgs receivedMessageArgs);
        public delegate void ReceivedResponseHandler(object source, ReceivedMessageArgs receivedMessageArgs);
        public delegate void ReceivedRequestHandler(object source, ReceivedMessageArgs receivedMessageArgs);
        /// <summary>
        /// Backing fields for the three events; PlatformEnterpriseServiceEventThreadProc invokes
        /// them directly, and OnMessageReceived only queues work when at least one is non-null.
        /// </summary>
        private ReceivedMessageHandler _receivedMessageHandler;
        private ReceivedResponseHandler _receivedResponseHandler;
        private ReceivedRequestHandler _receivedRequestHandler;

        /// <summary>
        /// Incoming messages waiting for their dispatch thread, keyed by that thread's
        /// ManagedThreadId; written by OnMessageReceived and consumed by
        /// PlatformEnterpriseServiceEventThreadProc under a lock on the dictionary.
        /// </summary>
        private readonly Dictionary<Int32, EnterpriseServiceEventArgs> _events;
        /// <summary>
        /// Outgoing sends waiting for their sender thread, keyed by ManagedThreadId; filled by
        /// RaiseEvent, Request and Respond and consumed by RaiseEventThreadProc.
        /// </summary>
        private readonly Dictionary<Int32, RaiseEventParameters> _eventsRaised;
        /// <summary>
        /// Request ids issued by Request, with the local time they were issued; an incoming message
        /// carrying one of these ids is treated as a response.
        /// </summary>
        private readonly Dictionary<Guid, DateTime> _requestIds;
        /// <summary>
        /// Ten minutes between cleanup passes; combined with the 30-minute window, an id is purged
        /// between 30 and about 40 minutes after it was issued.
        /// </summary>
        private const Int32 RequestIdsCheckIntervalInMs = 600000;
        /// <summary>
        /// Age after which a request id is dropped, after which a reply carrying it is no longer
        /// seen as a response.
        /// </summary>
        private readonly TimeSpan _cleanUpWindow = new TimeSpan(0, 0, 30, 0);
        /// <summary>
        /// Background thread, so it does not keep the process alive; it runs
        /// RequestIdsCleanupThreadProc.
        /// </summary>
        private readonly Thread _requestIdsCheckLoop;
        /// <summary>
        /// Cleared by Close and the finalizer; the cleanup loop and ThreadSleep poll it to stop.
        /// </summary>
        private Boolean _runRequestIdsCleanupLoop;

        /// <summary>
        /// Constructor for the client
        /// This is the incoming deterministic GUID then the PeerType endpoint of the service will be that translated GUID
        /// </summary>
        /// <param name="friendlyUniqueEntityModeId">
        /// Friendly instrument connection SN like "FUSIONID_0001_0002"
        /// </param>
        public VIExtensionClient(String friendlyUniqueEntityModeId) :
            this(new PeerType(SystemIdentityUtility.ToDeterministicGuid(friendlyUniqueEntityModeId)))
        {
        }

        /// <summary>
        /// Constructor for the client
        /// </summary>
        /// <param name="peerType"></param>
        public VIExtensionClient(PeerType peerType)
        {
            // Every failure, including WCF faults from registration, is rethrown as a plain
            // Exception prefixed with the constructor name.
            try
            {
                // When the service is not running the constructor returns early: IsConnected stays
                // false and the dictionaries and cleanup thread stay null, so public methods throw
                // through ThrowExceptionWhenHostIsDown.
                if (IsServiceInThisState(ServiceNameOfEnterpriseService, ServiceControllerStatus.Running) == false)
                    return;
                // Set before the proxy is created, so a failure later in this block still leaves
                // IsConnected true while the exception propagates.
                IsConnected = true;
                // Init privates
                _eventsRaised = new Dictionary<Int32, RaiseEventParameters>();
                _events = new Dictionary<Int32, EnterpriseServiceEventArgs>();
                _requestIds = new Dictionary<Guid, DateTime>();
                _runRequestIdsCleanupLoop = true;
                // Created here but started only after registration, so a failed Register leaves no
                // cleanup thread running.
                _requestIdsCheckLoop = new Thread(RequestIdsCleanupThreadProc) {Name = "Request IDs Cleanup ThreadProc", IsBackground = true};
                // Public properties assignment
                MyPeerType = peerType;

                // MyPeerType must be assigned first, because registration sends its string form or
                // entity id.
                CreateVIExtensionClient(true);
                // If CreateVIExtensionClient throws, this line is never reached and the cleanup
                // thread is not started.
                _requestIdsCheckLoop.Start();
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                // Fault details come from the service's typed fault contract; the message text
                // carries them to callers.
                throw new Exception("VIExtensionClient.VIExtensionClient: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.VIExtensionClient: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.VIExtensionClient: " + ex.Message);
            }
        }

        /// <summary>
        /// Only set to true by the constructor and set to false by IsHostUp; nothing in this class
        /// sets it back to true after the host goes down.
        /// </summary>
        public Boolean IsConnected { get; private set; }

        /// <summary>
        /// Identity of this client, registered with the service and stamped as sender on every
        /// outgoing message.
        /// </summary>
        public PeerType MyPeerType { get; private set; }

        /// <summary>
        /// Synchronized accessors lock on this instance, so concurrent subscribe and unsubscribe do
        /// not lose delegates.
        /// </summary>
        public event ReceivedMessageHandler OnReceivedMessageEventHandler
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _receivedMessageHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _receivedMessageHandler -= value; }
        }

        /// <summary>
        /// Raised only for a message whose request id was issued by this client's Request and whose
        /// exchange pattern is Response.
        /// </summary>
        public event ReceivedResponseHandler OnReceivedResponseHandler
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _receivedResponseHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _receivedResponseHandler -= value; }
        }

        /// <summary>
        /// Raised for a message with a non-empty request id that this client did not issue and
        /// whose exchange pattern is Request.
        /// </summary>
        public event ReceivedRequestHandler OnReceivedRequestHandler
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _receivedRequestHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _receivedRequestHandler -= value; }
        }

        /// <summary>
        /// OnMessageReceived pushes event queue
        /// </summary>
        /// <param name="originator">
        /// This can be "entityId" as well
        /// </param>
        /// <param name="viExtensionMessageTransport"></param>
        public sealed override void OnMessageReceived(String originator, String viExtensionMessageTransport)
        {
            // Any exception here, including a malformed transport XML or an originator that is not
            // a GUID, is rethrown to the WCF callback as a plain Exception.
            try
            {
                // Empty callbacks are dropped without an error.
                if (String.IsNullOrEmpty(originator) || String.IsNullOrEmpty(viExtensionMessageTransport))
                    return;
                // Queued when any handler is subscribed; PlatformEnterpriseServiceEventThreadProc
                // raises the one that matches the message (event, response or request).
                if (_receivedMessageHandler != null || _receivedResponseHandler != null || _receivedRequestHandler != null)
                {
                    // Event
                    var transport = viExtensionMessageTransport.FromXml<VIExtensionMessageTransport>();
                    // The thread is created before the lock, so its ManagedThreadId can be used as
                    // the key under which the dispatch thread finds its event.
                    var thread = new Thread(PlatformEnterpriseServiceEventThreadProc);
                    lock (_events)
                    {
                        // The originator is a GUID string; a default-type representation is mapped
                        // with PeerType.GetPeerType, and any other value becomes a new PeerType
                        // from the GUID.
                        var isDefault = PeerType.IsValidStringRepresentationOfDefaultType(originator);
                        // Type ReceivedMessage, an index of -1 and a single parameter holding the
                        // transport's message; the dispatch thread later reads Parameters[0] as a
                        // string.
                        EnterpriseServiceEventArgs eventArgs =
                            new EnterpriseServiceEventArgs(EnterpriseServiceEvent.ReceivedMessage,
                                                           isDefault
                                                               ? PeerType.GetPeerType(new Guid(originator))
                                                               : new PeerType(new Guid(originator)), -1, null,
                                                           new List<object> {transport.VIExtensionMessage})
                                {RequestId = transport.RequestId};
                        // A managed thread id can be reused after an earlier thread ends, so an
                        // existing entry is overwritten instead of Add throwing on a duplicate
                        // key.
                        if (_events.ContainsKey(thread.ManagedThreadId))
                            _events[thread.ManagedThreadId] = eventArgs;
                        else
                            _events.Add(thread.ManagedThreadId, eventArgs);
                    }
                    // Started only after the entry is stored; starting first could let the thread
                    // look before the entry exists and return without dispatching.
                    thread.Start();
                }
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.OnMessageReceived: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.OnMessageReceived: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.OnMessageReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when not connected, which also covers an instance whose constructor
        /// returned early.
        /// </summary>
        public void Close()
        {
            if (IsConnected)
            {
                try
                {
                    // Cleared first so the cleanup loop and its 10 ms sleep slices exit even if
                    // closing the proxy fails.
                    _runRequestIdsCleanupLoop = false;
                    // Close runs the normal WCF shutdown; every catch below calls Abort instead,
                    // then rethrows a plain Exception that describes the kind of failure.
                    Proxy.Close();
                }
                catch (FaultException<VIExtensionFault> ex)
                {
                    // A typed service fault is logged at Critical, and the other failures at
                    // Error.
                    Tracing.WriteLine(Tracing.Severity.Critical, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.Close", "Error: " + ex.Detail.Details);
                    Proxy.Abort();
                    throw new Exception("VIExtensionClient.Close: VI Extension WCF Service has faulted");
                }
                catch (FaultException ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.Close", "Error: " + ex.Message);
                    Proxy.Abort();
                    throw new Exception("VIExtensionClient.Close: VI Extension WCF Service has faulted");
                }
                catch (System.TimeoutException ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.Close", "Error: " + ex.Message);
                    Proxy.Abort();
                    throw new Exception("VIExtensionClient.Close: request to disconnect from VI Extension WCF Service has timed out");
                }
                catch (CommunicationException ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.Close", "Error: " + ex.Message);
                    Proxy.Abort();
                    throw new Exception("VIExtensionClient.Close: VI Extension WCF Service is down");
                }
                catch (Exception ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.Close", "Error: " + ex.Message);
                    Proxy.Abort();
                    throw new Exception("VIExtensionClient.Close: request to disconnect from VI Extension WCF Service has failed");
                }
            }
        }

        /// <summary>
        /// Attempts to discover if the specified instance ID of the type of instrument specified has a 
        /// Virtual Instrument published. Returns true if it does, false if it does not.
        /// </summary>
        /// <param name="peerType"></param>
        /// <returns></returns>
        public Boolean DeviceExists(PeerType peerType)
        {
            // Remains false if the call fails with a non-fault exception while the host is still
            // reported up.
            Boolean result = false;
            // ThrowExceptionWhenHostIsDown always throws, so execution does not continue past this
            // check when disconnected.
            if (IsConnected == false)
                ThrowExceptionWhenHostIsDown();
            try
            {
                // The service is asked using the peer type's string form.
                result = Proxy.DeviceExists(peerType.StringRepresentation);
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.DeviceExists: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                // Non-fault errors such as timeouts go to the catch below: if the service is no
                // longer running the method throws, otherwise the error is dropped and false is
                // returned.
                throw new Exception("VIExtensionClient.DeviceExists: " + ex.Message);
            }
            catch (Exception)
            {
                // This will throw an exception when the host is down
                if (IsHostUp() == false)
                    ThrowExceptionWhenHostIsDown();
            }
            return result;
        }

        /// <summary>
        /// Gets the types of instruments for which there is a published Virtual Instrument.
        /// </summary>
        /// <returns></returns>
        public PeerType[] GetExtensionList()
        {
            // Throw an exception when the host service is down
            if (IsConnected == false)
                ThrowExceptionWhenHostIsDown();
            try
            {
                // The service returns GUID strings; a null array is passed on as null, while an
                // empty array gives an empty PeerType array.
                var ReturnedList = Proxy.GetExtensionList();
                if (ReturnedList == null)
                    return null;
                var result = new PeerType[ReturnedList.Length];
                // Each string is parsed as a GUID, so a malformed entry raises FormatException,
                // which the general catch wraps.
                for (var i = 0; i < ReturnedList.Length; i++)
                    result[i] = new PeerType(new Guid(ReturnedList[i]));
                return result;
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.GetExtensionList: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.GetExtensionList: " + ex.Message);
            }
            catch (System.TimeoutException)
            {
                // Timeout is caught before CommunicationException, its base type in WCF, so it
                // gets its own message.
                throw new Exception("VIExtensionClient.GetExtensionList: request to VI Extension WCF Service has timed out");
            }
            catch (CommunicationException)
            {
                throw new Exception("VIExtensionClient.GetExtensionList: VI Extension WCF Service is down");
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.GetExtensionList: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes straight to the proxy with no connection check or exception wrapping.
        /// </summary>
        public void Log(Severity severity, String xmlMessage)
        {
            Proxy.WriteLog(severity, xmlMessage);
        }

        /// <summary>
        /// A Virtual Instrument may fire/raise an event to provide client components with a way of receiving
        /// a one-way notification of something. No response is expected and the components do not query events.
        /// For example, events may be a way of notifying client components that a status property has changed.
        /// </summary>
        /// <param name="receivers"></param>
        /// <param name="viExtensionMessage"></param>
        public void RaiseEvent(PeerType[] receivers, VIExtensionMessage viExtensionMessage)
        {
            // Sending requires that the host was running at construction and has not since been
            // seen down.
            if (IsConnected == false)
                ThrowExceptionWhenHostIsDown();
            try
            {
                // receivers may be empty; only null is rejected, as is a message with no XML.
                if (receivers == null || viExtensionMessage == null || String.IsNullOrEmpty(viExtensionMessage.XmlMessage))
                    throw new Exception("VIExtensionClient.RaiseEvent: invalid NULL input parameters");
                // Events carry Guid.Empty as request id, so a receiving VIExtensionClient routes
                // them to its message handler; the message is rebuilt with this client as sender
                // and ExchangeType.Register.
                RaiseEventParameters raiseEventParameters = new RaiseEventParameters(receivers.ToList(), Guid.Empty,
                    new VIExtensionMessage(viExtensionMessage.DateTime, MyPeerType, ExchangeType.Register,
                        viExtensionMessage.MessageType, viExtensionMessage.MessageBody));
                // The actual WCF call runs on this new thread, so RaiseEvent returns before
                // delivery and send failures are not reported to the caller.
                var thread = new Thread(RaiseEventThreadProc);
                lock (_eventsRaised)
                {
                    if (_eventsRaised.ContainsKey(thread.ManagedThreadId))
                        _eventsRaised[thread.ManagedThreadId] = raiseEventParameters;
                    else
                        _eventsRaised.Add(thread.ManagedThreadId, raiseEventParameters);
                }
                // Started only after the parameters are stored under its id, which
                // RaiseEventThreadProc looks up.
                thread.Start();
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (CommunicationObjectFaultedException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (EndpointNotFoundException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (CommunicationObjectAbortedException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (ChannelTerminatedException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (ServerTooBusyException ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
            catch (System.TimeoutException)
            {
                // Timeout is caught before CommunicationException, which is its base type in WCF.
                throw new Exception("VIExtensionClient.RaiseEvent: request to VI Extension WCF Service has timed out");
            }
            catch (CommunicationException)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: VI Extension WCF Service is down");
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.RaiseEvent: " + ex.Message);
            }
        }

        /// <summary>
        /// A Virtual Instrument may request services from other Virtual Instrument components to gather additional
        /// information to prepare a response. A request expects an asynchronous response some time later.
        /// </summary>
        /// <param name="receivers"></param>
        /// <param name="viExtensionMessage"></param>
        /// <returns>Returns the requestId GUID for this request</returns>
        public Guid Request(PeerType[] receivers, VIExtensionMessage viExtensionMessage)
        {
            // Same connection precondition as RaiseEvent.
            if (IsConnected == false)
                ThrowExceptionWhenHostIsDown();
            try
            {
                // A request must name concrete receivers: broadcast and group types such as All,
                // Applications, ControlsContainer, AcquisitionService and NotDefined are rejected,
                // along with null inputs and a message without XML.
                if (receivers == null || viExtensionMessage == null || receivers.Contains(PeerType.All) ||
                    receivers.Contains(PeerType.Applications) || receivers.Contains(PeerType.ControlsContainer) ||
                    receivers.Contains(PeerType.AcquisitionService) || receivers.Contains(PeerType.NotDefined) ||
                    String.IsNullOrEmpty(viExtensionMessage.XmlMessage))
                    throw new Exception("VIExtensionClient.Request: invalid NULL input parameters");

                // The list of registered entity-mode devices is refreshed on every request.
                try
                {
                    EntityModeDeviceIds = Proxy.GetEntityModeExtensionList().ToList();
                }
                catch (Exception)
                {
                    // If the list cannot be fetched, IsConnected is updated through IsHostUp and
                    // Guid.Empty is returned with nothing sent, so callers must treat an empty id
                    // as a failed request.
                    IsHostUp();
                    return Guid.Empty;
                }
                // Each entity receiver must appear in the refreshed list by its EntityId string;
                // receivers that are not entities skip this check.
                if(receivers.Any(item => item.IsEntity && !EntityModeDeviceIds.Contains(item.EntityId.ToString())))
                    throw new Exception("VIExtensionClient.Request: invalid request to application");
                Guid requestId = Guid.NewGuid();
                // The new request id travels with the message so the receiver's Respond can echo
                // it back.
                RaiseEventParameters raiseEventParameters = new RaiseEventParameters(receivers.ToList(), requestId,
                    new VIExtensionMessage(viExtensionMessage.DateTime, MyPeerType, ExchangeType.Request,
                        viExtensionMessage.MessageType, viExtensionMessage.MessageBody));
                var thread = new Thread(RaiseEventThreadProc);
                lock (_eventsRaised)
                {
                    if (_eventsRaised.ContainsKey(thread.ManagedThreadId))
                        _eventsRaised[thread.ManagedThreadId] = raiseEventParameters;
                    else
                        _eventsRaised.Add(thread.ManagedThreadId, raiseEventParameters);
                }
                Guid result = requestId;
                // The id is recorded before the sender thread starts, so even a very fast response
                // finds it and is routed to the response handler.
                lock (_requestIds)
                {
                    _requestIds.Add(result, DateTime.Now);
                }
                // The id is returned at once; delivery happens asynchronously on the started
                // thread.
                thread.Start();
                return result;
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (CommunicationObjectFaultedException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (EndpointNotFoundException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (CommunicationObjectAbortedException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (ChannelTerminatedException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (ServerTooBusyException ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
            catch (System.TimeoutException)
            {
                throw new Exception("VIExtensionClient.Request: request to VI Extension WCF Service has timed out");
            }
            catch (CommunicationException)
            {
                throw new Exception("VIExtensionClient.Request: VI Extension WCF Service is down");
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.Request: " + ex.Message);
            }
        }

        /// <summary>
        /// A Virtual Instrument may respond to another component’s request. A response comes some time
        /// after and asynchronous request is received.
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="originalRequestId"></param>
        /// <param name="viExtensionMessage"></param>
        public void Respond(PeerType receiver, Guid originalRequestId, VIExtensionMessage viExtensionMessage)
        {
            // Respond skips the receiver validation done by Request; only the message is checked.
            if (IsConnected == false)
                ThrowExceptionWhenHostIsDown();
            try
            {
                if (viExtensionMessage == null || String.IsNullOrEmpty(viExtensionMessage.XmlMessage))
                    throw new Exception("VIExtensionClient.Respond: invalid NULL input parameters");
                // originalRequestId is sent unchanged; the requester matches it against its own
                // recorded ids, so a response sent after that requester's 30 to 40 minute cleanup
                // window is treated there as a request and, with a Response pattern, is not
                // raised.
                RaiseEventParameters raiseEventParameters = new RaiseEventParameters(new List<PeerType> {receiver},
                    originalRequestId, new VIExtensionMessage(viExtensionMessage.DateTime, MyPeerType,
                        ExchangeType.Response,
                        viExtensionMessage.MessageType, viExtensionMessage.MessageBody));
                // The send is asynchronous like RaiseEvent, and its failures only update
                // IsConnected.
                var thread = new Thread(RaiseEventThreadProc);
                lock (_eventsRaised)
                {
                    if (_eventsRaised.ContainsKey(thread.ManagedThreadId))
                        _eventsRaised[thread.ManagedThreadId] = raiseEventParameters;
                    else
                        _eventsRaised.Add(thread.ManagedThreadId, raiseEventParameters);
                }
                thread.Start();
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                throw new Exception("VIExtensionClient.Respond: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                throw new Exception("VIExtensionClient.Respond: " + ex.Message);
            }
            catch (System.TimeoutException)
            {
                throw new Exception("VIExtensionClient.Respond: request to VI Extension WCF Service has timed out");
            }
            catch (CommunicationException)
            {
                throw new Exception("VIExtensionClient.Respond: VI Extension WCF Service is down");
            }
            catch (Exception ex)
            {
                throw new Exception("VIExtensionClient.Respond: " + ex.Message);
            }
        }

        /// <summary>
        /// WCF generated interface available internally
        /// </summary>
        internal VIExtensionClientBase Proxy { get; private set; }

        /// <summary>
        /// Only signals the cleanup loop to stop; the proxy is not closed here.
        /// </summary>
        ~VIExtensionClient()
        {
            // The cleanup loop sees this within one 10 ms sleep slice.
            _runRequestIdsCleanupLoop = false;
        }

        /// <summary>
        /// Wraps this object in the InstanceContext, so service callbacks arrive in
        /// OnMessageReceived on this instance.
        /// </summary>
        private void CreateVIExtensionClient(Boolean register)
        {
            Tracing.WriteLine(Tracing.Severity.Critical, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.CreateVIExtensionClient", " ENTERED");
            // Replaces any previous proxy; callers holding the old Proxy reference are not
            // updated.
            Proxy = new VIExtensionClientBase(new InstanceContext(this));
            // Each new proxy's channel factory gets the fault handler, so a fault rebuilds the
            // connection.
            Proxy.ChannelFactory.Faulted += OnChannelFaulted;
            // Entities register by their EntityId string and other peer types by their string
            // form, with a flag telling the service which one it is.
            if (register)
                Proxy.Register(!MyPeerType.IsEntity ? MyPeerType.StringRepresentation : MyPeerType.EntityId.ToString(), MyPeerType.IsEntity);
        }

        /// <summary>
        /// Recovery path: the faulted object is aborted, then a new proxy is created and registered
        /// again under the same peer type.
        /// </summary>
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Critical, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.OnChannelFaulted", " ENTERED");
            ((ICommunicationObject)sender).Abort();
            // Exceptions from registration here are not caught in this method.
            CreateVIExtensionClient(true);
        }

        /// <summary>
        /// Cache of entity-mode device id strings; it is only refreshed and read by Request.
        /// </summary>
        private List<string> EntityModeDeviceIds { get; set; }

        #region Thread Proc

        /// <summary>
        /// Runs on the background thread started by the constructor; each pass removes ids older
        /// than _cleanUpWindow, then waits RequestIdsCheckIntervalInMs.
        /// </summary>
        private void RequestIdsCleanupThreadProc()
        {
            // A do-while, so one purge pass runs immediately when the thread starts, before any
            // wait.
            do
            {
                // Periodically purge the requestTimes dictionary
                if (_requestIds == null)
                    return;
                // Expired keys are collected first because a Dictionary cannot be modified while
                // it is being enumerated.
                List<Guid> purge = new List<Guid>();
                lock (_requestIds)
                {
                    foreach (var pair in _requestIds)
                    {
                        // An id issued 31 minutes ago is older than the 30-minute window and is
                        // purged; one issued 29 minutes ago stays until the next pass.
                        if (DateTime.Now - pair.Value > _cleanUpWindow)
                            purge.Add(pair.Key);
                    }
                    foreach (var guid in purge)
                    {
                        if (_requestIds.ContainsKey(guid))
                            _requestIds.Remove(guid);
                    }
                }
                // Returns early when Close, the finalizer or IsHostUp stops the loop, so shutdown
                // does not wait out the ten minutes.
                ThreadSleep(RequestIdsCheckIntervalInMs);
            } while (_runRequestIdsCleanupLoop && IsConnected);
        }

        /// <summary>
        /// Sleeps in 10 ms slices, checking the stop flag and IsConnected between slices; 600000 ms
        /// is 60000 slices, and the real time can be longer because Sleep is not exact.
        /// </summary>
        private void ThreadSleep(Int32 sleepTime)
        {
            for (Int32 inSleep = 0; _runRequestIdsCleanupLoop && IsConnected && inSleep < sleepTime; inSleep += 10)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sender thread for RaiseEvent, Request and Respond: it takes and removes the parameters
        /// stored under its own ManagedThreadId, then makes one WCF RaiseEvent call.
        /// </summary>
        private void RaiseEventThreadProc()
        {
            // The dictionary is null when the constructor returned early without a running
            // service.
            if (_eventsRaised == null)
                return;
            RaiseEventParameters raiseEventParameters;
            lock (_eventsRaised)
            {
                // With no entry for this thread there is nothing to send, and the thread ends
                // quietly.
                if (_eventsRaised.ContainsKey(Thread.CurrentThread.ManagedThreadId) == false)
                    return;
                raiseEventParameters = _eventsRaised[Thread.CurrentThread.ManagedThreadId];
                _eventsRaised.Remove(Thread.CurrentThread.ManagedThreadId);
            }
            // The transport pairs the request id (Guid.Empty for events) with the message XML, and
            // is serialized to XML for the call.
            var transport = new VIExtensionMessageTransport(raiseEventParameters.RequestId,
                raiseEventParameters.ExtensionMessage.XmlMessage);
            try
            {
                // Each receiver is wrapped in a DataContractPeerType and sent as its JSON string.
                Proxy.RaiseEvent(raiseEventParameters.Receivers.Select(receiver => new DataContractPeerType(receiver)).Select(dataContractPeerType => dataContractPeerType.JSon).ToArray(), transport.ToXml());
            }
            catch (Exception)
            {
                // Loose the exceptions within threads...
                IsHostUp();
            }
        }

        /// <summary>
        /// Dispatch thread for OnMessageReceived: takes and removes its event by ManagedThreadId,
        /// then picks the handler from the request id and exchange pattern; every exception is
        /// traced, never rethrown.
        /// </summary>
        private void PlatformEnterpriseServiceEventThreadProc()
        {
            try
            {
                // Stays null if no entry exists for this thread, in which case nothing is raised.
                EnterpriseServiceEventArgs eventArgs = null;
                lock (_events)
                {
                    if (_events.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        eventArgs = _events[Thread.CurrentThread.ManagedThreadId];
                        _events.Remove(Thread.CurrentThread.ManagedThreadId);
                    }
                }
                if (eventArgs != null)
                {
                    // Only ReceivedMessage is handled; any other event type is ignored.
                    switch (eventArgs.EnterpriseServiceEventType)
                    {
                        case EnterpriseServiceEvent.ReceivedMessage:
                            {
                                Tracing.WriteLine(Tracing.Severity.Critical, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", String.Format("EnterpriseServiceEvent.ReceivedMessage: {0}, {1}", eventArgs.RequestId, eventArgs.Parameters[0]));
                                // The stored parameter is read as a string to rebuild the message
                                // and its exchange pattern.
                                var message = new VIExtensionMessage(eventArgs.Parameters[0] as string);
                                // An empty request id means a one-way event, raised to the message
                                // handler whatever its exchange pattern.
                                if (Guid.Empty == eventArgs.RequestId)
                                {
                                    if (_receivedMessageHandler != null)
                                        // We have a event, the message is not sent through a request
                                        _receivedMessageHandler(this, new ReceivedMessageArgs(eventArgs.Originator, eventArgs.RequestId, message));
                                }
                                else if (_requestIds.ContainsKey(eventArgs.RequestId))
                                {
                                    // A known request id with any pattern other than Response is
                                    // dropped without calling a handler.
                                    if (_receivedResponseHandler != null && ExchangeType.Response == message.ExchangePattern)
                                        // We have a response, the message is sent through response
                                        _receivedResponseHandler(this, new ReceivedMessageArgs(eventArgs.Originator, eventArgs.RequestId, message));
                                }
                                else
                                {
                                    // An unknown non-empty id is treated as someone else's
                                    // request; the Request pattern is required, so a response
                                    // arriving after its id was purged is dropped.
                                    if (_receivedRequestHandler != null && ExchangeType.Request == message.ExchangePattern)
                                        // We have a request, the message is sent through request
                                        _receivedRequestHandler(this, new ReceivedMessageArgs(eventArgs.Originator, eventArgs.RequestId, message));
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (FaultException<VIExtensionFault> ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", "Error: " + ex.Detail.Details);
            }
            catch (FaultException ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", "Error: " + ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", "Error: " + ex.Message);
            }
            catch (CommunicationException ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", "Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionClient.PlatformEnterpriseServiceEventThreadProc", "Error: " + ex.Message);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Can only lower IsConnected, never raise it, so once the service is seen stopped, later
        /// calls keep throwing even if it comes back.
        /// </summary>
        private Boolean IsHostUp()
        {
            if (IsServiceInThisState(ServiceNameOfEnterpriseService, ServiceControllerStatus.Running) == false)
                IsConnected = false;
            return IsConnected;
        }

        /// <summary>
        /// True only when a service with this name, compared case-insensitively, is found in
        /// exactly the requested state; a missing service or any exception while listing services
        /// gives false.
        /// </summary>
        private static Boolean IsServiceInThisState(String serviceName, ServiceControllerStatus state)
        {
            var result = false;
            try
            {
                var services = ServiceController.GetServices();
                if (0 < services.Length && 0 < services.Length)
                {
                    foreach (var service in services)
                    {
                        // Stops at the first service whose name and state both match.
                        if (String.Compare(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (state == service.Status)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }catch(Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Always throws; callers put it in an if with no else, relying on it never returning.
        /// </summary>
        private void ThrowExceptionWhenHostIsDown()
        {
            throw new Exception("VIExtensionClient: host is down or were restarted");
        }

        #endregion
    }
}
