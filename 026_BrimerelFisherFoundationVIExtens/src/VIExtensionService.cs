/*
 * Hosts one shared WCF service on a named pipe where extension clients register a duplex callback,
 * exchange messages with the enterprise service through EnterpriseServiceAccessor, and get pinged
 * so dropped connections are found. Registered clients live in one dictionary keyed by their
 * callback's hash code, and every change to it is made under a lock on that dictionary. Host
 * events and client RaiseEvent calls are each passed to a new thread: their data is stored under
 * that thread's ManagedThreadId before Start, and the thread takes it out again. A background
 * thread purges and pings clients about once a minute and keeps the accessor's
 * AnyExtensionDeviceConnected flag in step with the registry. A helper class builds and reads the
 * small device-user-control event XML documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.Globalization;
using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// One instance serves every client, and Reentrant lets other calls run while this service is
    /// calling out to a callback. So the dictionaries below are shared across request, event and
    /// ping threads, which is why they are locked.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public sealed class VIExtensionService : IVIExtension
    {
        /// <summary>
        /// Pause between ping passes in CheckClientConnection, which ThreadSleep waits out in 10 ms
        /// steps.
        /// </summary>
        private const int CallbackPingIntervalInMs = 60000;
        private readonly ManualResetEvent _shutdownEvent;
        private readonly EnterpriseServiceAccessor _enterpriseServiceAccessor;
        private readonly Thread _callbackCheckLoop;
        /// <summary>
        /// Loop flag for the ping thread, also checked on every 10 ms step of ThreadSleep; clearing
        /// it ends both.
        /// </summary>
        private bool _checkClientConnection;
        /// <summary>
        /// Host events waiting for their worker thread, keyed by that thread's ManagedThreadId;
        /// each entry is removed by the thread that reads it.
        /// </summary>
        private readonly Dictionary<int, EnterpriseServiceEventArgs> _events;
        /// <summary>
        /// Registered clients keyed by callback.GetHashCode(), so one callback channel can be
        /// registered only once.
        /// </summary>
        private readonly Dictionary<int, VIExtensionInfo> _viExtensionCallbacks;
        /// <summary>
        /// CommandSignature objects waiting for their SendRequestThreadProc thread, keyed the same
        /// way as _events.
        /// </summary>
        private readonly Dictionary<int, CommandSignature> _sendRequestThreadInfo;
        /// <summary>
        /// Entity ids that Register marks as Remote; GetEntityModeExtensionList reads them back.
        /// </summary>
        private readonly EntityToServiceRegionMap _mapEntityIdToServiceRegion;

        [System.CLSCompliant(false)] 
        public VIExtensionService(EntityToServiceRegionMap mapEntityIdToServiceRegion, EnterpriseServiceAccessor enterpriseServiceAccessor, ManualResetEvent shutdownEvent)
        {
            // Any failure while building the service is rethrown as a VIExtensionFault so a WCF
            // caller gets a typed fault.
            try
            {
                this._mapEntityIdToServiceRegion = mapEntityIdToServiceRegion;

                this._shutdownEvent = shutdownEvent;
                this._sendRequestThreadInfo = new Dictionary<int, CommandSignature>();
                this._viExtensionCallbacks = new Dictionary<int, VIExtensionInfo>();
                this._events = new Dictionary<int, EnterpriseServiceEventArgs>();

                this._enterpriseServiceAccessor = enterpriseServiceAccessor;
                // A null accessor is allowed here and only skips the host-event subscription;
                // later calls that lock or use the accessor still dereference it.
                if (null != this._enterpriseServiceAccessor)
                {
                    this._enterpriseServiceAccessor.OnHostEventHandler += this.OnHostEventReceived;
                }

                // The thread is a background thread, so it does not keep the process alive; the
                // flag is set before Start so the do-while loop keeps running after its first
                // pass.
                this._callbackCheckLoop = new Thread(this.CheckClientConnection) { Name = "Check Client Connection", IsBackground = true };
                this._checkClientConnection = true;
                this._callbackCheckLoop.Start();
            }
            catch (Exception ex)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceConstructor, ex));
            }            
        }


        // ------------------------------------------------------------------------------------
        // Destructor
        // ------------------------------------------------------------------------------------
        ~VIExtensionService()
        {
            // Clearing the flag stops the ping loop after its current pass and cuts short any
            // ThreadSleep that is under way.
            this._checkClientConnection = false;
        }

        public static string Uri { get; private set; }
        public static string PipeName { get; private set; }

        /// <summary>
        /// Fixed endpoint values, set once before first use of the type.
        /// </summary>
        static VIExtensionService()
        {
            VIExtensionService.PipeName = "PIPE_ACQUISITION_VIEXTENSION";
            VIExtensionService.Uri = @"net.pipe://localhost/VIExtension";
        }

        /// <summary>
        /// Runs on the accessor's event thread and returns at once: delivery happens on a new
        /// thread, so a slow client callback cannot hold up the host event source.
        /// </summary>
        private void OnHostEventReceived(object sender, EnterpriseServiceEventArgs e)
        {
            string methodInfo = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0} - ENTERED", methodInfo);
            try
            {
                // With no clients registered the event is dropped and no thread is created.
                if (0 == this._viExtensionCallbacks.Count)
                {
                    return;
                }

                // A Thread's ManagedThreadId exists as soon as the object is built, so the event
                // can be parked under that id before Start and the worker finds it through
                // Thread.CurrentThread.
                Thread thread = new Thread(this.PlatformEnterpriseServiceEventThreadProc);
                lock (this._events)
                {
                    if (this._events.ContainsKey(thread.ManagedThreadId))
                    {
                        this._events[thread.ManagedThreadId] = e;
                    }
                    else
                    {
                        this._events.Add(thread.ManagedThreadId, e);
                    }
                }
                thread.Start();
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnHostEventReceived", ex.Message);
            }
        }

        /// <summary>
        /// Worker for one host event: takes its event args from _events and sends them to each
        /// matching live client.
        /// </summary>
        private void PlatformEnterpriseServiceEventThreadProc()
        {
            string entering = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0} - ENTERED", entering);
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.PlatformEnterpriseServiceEventThreadProc", " ENTERED");
            try
            {
                // A client list that empties between the handoff and this check leaves the parked
                // event in _events, because the removal below is never reached.
                if (0 == this._viExtensionCallbacks.Count)
                {
                    return;
                }

                EnterpriseServiceEventArgs e = null;
                lock (this._events)
                {
                    if (this._events.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        e = this._events[Thread.CurrentThread.ManagedThreadId];
                        this._events.Remove(Thread.CurrentThread.ManagedThreadId);
                    }
                }

                // Events with no addressees are taken out of _events but delivered to no one.
                if ((null != e) && (0 < e.Addressees.Count))
                {
                    lock (this._viExtensionCallbacks)
                    {
                        // Only callbacks whose channel is neither Faulted nor Closed are kept, and
                        // of those only clients addressed directly by PeerType or through All or
                        // AllDevices. The dictionary lock is held for the whole loop, so
                        // registration and removal wait until delivery ends.
                        foreach (KeyValuePair<int, VIExtensionInfo> item in this._viExtensionCallbacks
                                    .Where(value => (CommunicationState.Faulted != ((ICommunicationObject)value.Value.Callback).State)
                                        && !(CommunicationState.Closed == ((ICommunicationObject)value.Value.Callback).State))
                                    .Where(value => e.Addressees.Contains(PeerType.All)
                                        || e.Addressees.Contains(PeerType.AllDevices)
                                        || e.Addressees.Contains(value.Value.PeerType)))
                        {
                            // A client never gets back an event it started itself, matched by
                            // callback hash. An originator hash of -1 sends the event to every
                            // matching client.
                            if ((item.Value.CallbackHashCode != e.OriginatorCallbackHashCode) || (-1 == e.OriginatorCallbackHashCode))
                            {
                                EnterpriseServiceEvent eventType = e.EnterpriseServiceEventType;
                                switch (eventType)
                                {
                                    case EnterpriseServiceEvent.ReceivedMessage:
                                    {
                                        // The first event parameter is the message text; it is
                                        // wrapped with the RequestId and serialized to XML for the
                                        // client.
                                        VIExtensionMessageTransport viExtensionMessageTransport = new VIExtensionMessageTransport(e.RequestId, (string)e.Parameters[0]);
                                        // _callbackLock lets only one event thread call into a
                                        // client callback at a time, even when several events
                                        // arrive together.
                                        lock (this._callbackLock)
                                        {
                                            // The sender is reported as its entity id for entity
                                            // originators and as its PeerType string otherwise.
                                            item.Value.Callback.OnMessageReceived(e.Originator.IsEntity ? e.Originator.EntityId.ToString() : e.Originator.StringRepresentation, DataContractSerializationHelper.ToXml(viExtensionMessageTransport));
                                        }
                                    }
                                    break;
                                    case EnterpriseServiceEvent.Pinged:
                                    {
                                        lock (this._callbackLock)
                                        {
                                            item.Value.Callback.OnPinged(e.Originator.IsEntity ? e.Originator.EntityId.ToString() : e.Originator.StringRepresentation);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.PlatformEnterpriseServiceEventThreadProc", ex.Message);
            }
            Console.WriteLine("{0} - EXITING", entering);
        }

        /// <summary>
        /// Shared by all event worker threads to serialize outgoing OnMessageReceived and OnPinged
        /// calls.
        /// </summary>
        private readonly object _callbackLock = new object();

        // IVIExtension interface methods
        public bool IsAlive()
        {
            // Each call recomputes the accessor's connected flag from the registry size and then
            // always reports true.
            lock (this._enterpriseServiceAccessor)
            {
                this._enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < this._viExtensionCallbacks.Count;
            }

            return true;
        }

        /// <summary>
        /// Returns the PeerType string of each registered client; two clients of the same type give
        /// two entries.
        /// </summary>
        public string[] GetExtensionList()
        {
            List<string> peerTypeString = new List<string>();

            try
            {
                lock (this._viExtensionCallbacks)
                {
                    peerTypeString.AddRange(this._viExtensionCallbacks.Select(value => value.Value.PeerType.StringRepresentation));
                }
            }
            catch(Exception ex)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceGetExtensionList, ex));
            }

            return peerTypeString.ToArray();
        }

        public bool DeviceExists(string peerType)
        {
            bool deviceExists;
            // Invalid type strings give false without touching the registry.
            if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType))
            {
                return false;
            }

            try
            {
                lock (this._viExtensionCallbacks)
                {
                    // string.CompareTo uses the current culture, so 0 means equal under that
                    // culture's rules, not an ordinal match.
                    deviceExists = this._viExtensionCallbacks.Any(value => 0 == value.Value.PeerType.StringRepresentation.CompareTo(peerType));
                }
            }
            catch(Exception ex)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceDeviceExits, ex));
            }

            return deviceExists;
        }

        public string[] GetEntityModeExtensionList()
        {
            // Lists every key marked Remote, which Register adds for entity-mode participants.
            return this._mapEntityIdToServiceRegion.Where(item => ServiceRegion.Remote == item.Value).Select(item => item.Key).ToArray();
        }

        /// <summary>
        /// Forwards a client's message to the enterprise service on a separate thread so the WCF
        /// call returns before the request is sent. Errors are traced, not faulted back.
        /// </summary>
        public void RaiseEvent(string[] addressees, string viExtensionMessageTransport)
        {
            string methodInfo = MethodBase.
            GetCurrentMethod().ToString();
            Console.WriteLine("{0}", methodInfo);

            try
            {
                // Empty addressee lists and empty transports are ignored without error; a null
                // addressees array throws here and is only traced.
                if ((0 == addressees.Length) || string.IsNullOrEmpty(viExtensionMessageTransport))
                {
                    return;
                }

                IVIExtensionCallback callback = OperationContext.Current.GetCallbackChannel<IVIExtensionCallback>();
                // Callers that never registered are ignored, because their PeerType is needed as
                // the originator.
                if (!this._viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                {
                    return;
                }

                Thread thread = new Thread(this.SendRequestThreadProc);
                VIExtensionMessageTransport viExtensionMessageObject = DataContractSerializationHelper.FromXml<VIExtensionMessageTransport>(viExtensionMessageTransport);
                // The caller's callback hash goes with the request, so an event carrying the same
                // OriginatorCallbackHashCode is not echoed back to this client. The addressees and
                // the inner message become the two parameters, and no reply is expected.
                CommandSignature commandSignature = new CommandSignature
                {
                    Originator = this._viExtensionCallbacks[callback.GetHashCode()].PeerType,
                    OriginatorCallbackHashCode = callback.GetHashCode(),
                    MethodName = VIExtensionMethod.RaiseEvent,
                    RequestId = viExtensionMessageObject.RequestId,
                    Parameters = new List<object> { addressees, viExtensionMessageObject.VIExtensionMessage },
                    RequireReturnValue = false,
                };

                // Same handoff as host events: the command is parked under the new thread's id
                // before Start.
                lock (this._sendRequestThreadInfo)
                {
                    if (this._sendRequestThreadInfo.ContainsKey(thread.ManagedThreadId))
                    {
                        this._sendRequestThreadInfo[thread.ManagedThreadId] = commandSignature;
                    }
                    else
                    {
                        this._sendRequestThreadInfo.Add(thread.ManagedThreadId, commandSignature);
                    }
                }
                thread.Start();
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RaiseEvent", ex.Message);
            }
        }

        /// <summary>
        /// Takes the command parked for this thread and passes it to the accessor; a thread with
        /// nothing parked ends at once.
        /// </summary>
        private void SendRequestThreadProc()
        {
            CommandSignature commandSignature;
            lock(this._sendRequestThreadInfo)
            {
                if (!this._sendRequestThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    return;
                }

                commandSignature = this._sendRequestThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this._sendRequestThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            try
            {
                this._enterpriseServiceAccessor.SendRequest(commandSignature);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.SendRequestThreadProc", ex.Message);
            }
        }

        /// <summary>
        /// Adds the calling client's callback to the registry. Entity-mode participants skip the
        /// PeerType check but must still pass a GUID string, since both branches parse peerType
        /// with new Guid, and a bad string surfaces as a VIExtensionFault.
        /// </summary>
        public bool Register(string peerType, bool isEntityModeParticipant)
        {
            if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType) && !isEntityModeParticipant)
            {
                return false;
            }

            bool bReturn;
            IVIExtensionCallback callback = OperationContext.Current.GetCallbackChannel<IVIExtensionCallback>();
            try
            {
                if (null != callback)
                {
                    lock (this._viExtensionCallbacks)
                    {
                        if (!this._viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                        {
                            // Entity-mode clients get a new PeerType from the GUID, while device
                            // clients resolve one of the known types through GetPeerType.
                            this._viExtensionCallbacks.Add(callback.GetHashCode(), new VIExtensionInfo(callback, (isEntityModeParticipant ? new PeerType(new Guid(peerType)) : PeerType.GetPeerType(new Guid(peerType))), callback.GetHashCode()));

                            // A 30-minute operation timeout lets long callback calls run, and the
                            // Faulted and Closed handlers remove the client as soon as its channel
                            // drops instead of waiting for the next ping pass.
                            OperationContext.Current.Channel.OperationTimeout = new TimeSpan(0, 30, 0);
                            OperationContext.Current.Channel.Faulted += this.OnClientFaulted;
                            OperationContext.Current.Channel.Closed += this.OnClientClosed;

                            lock (this._enterpriseServiceAccessor)
                            {
                                this._enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < this._viExtensionCallbacks.Count;
                            }
                        }

                        // This runs even when the callback was already registered, so a repeated
                        // entity-mode Register adds the id to the map again.
                        if (isEntityModeParticipant)
                        {
                            this._mapEntityIdToServiceRegion.Add(peerType, ServiceRegion.Remote);
                        }
                    }
                }

                // True is returned even when there was no callback channel and nothing was
                // registered.
                bReturn = true;
            }
            catch (Exception ex)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceRegister, ex));
            }

            return bReturn;
        }

        /// <summary>
        /// The client's own severity goes into the text only; the trace entry is always written at
        /// Information level.
        /// </summary>
        public void WriteLog(Severity severity, string xmlMessage)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.WriteLog", severity + ": " + xmlMessage);
        }

        private void OnClientFaulted(object sender, EventArgs e)
        {
            string methodInfo = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0}", methodInfo);

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnClientFaulted", "called");
            this.RemoveClient(sender);
        }

        private void OnClientClosed(object sender, EventArgs e)
        {
            string methodInfo = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0}", methodInfo);

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnClientClosed", "called");
            this.RemoveClient(sender);
        }

        /// <summary>
        /// Shared by the Faulted and Closed handlers. The sender is looked up by hash code, and a
        /// sender that is not an IVIExtensionCallback or is not registered changes nothing.
        /// </summary>
        private void RemoveClient(object sender)
        {
            try
            {
                IVIExtensionCallback callback = sender as IVIExtensionCallback;
                if (null != callback)
                {
                    lock (this._viExtensionCallbacks)
                    {
                        if (this._viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                        {
                            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RemoveClient", callback.GetHashCode().ToString(CultureInfo.InvariantCulture));
                            this._viExtensionCallbacks.Remove(callback.GetHashCode());

                            lock (this._enterpriseServiceAccessor)
                            {
                                this._enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < this._viExtensionCallbacks.Count;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RemoveClient", ex.Message);
            }
        }

        /// <summary>
        /// Runs on the background thread for the service's lifetime. Each pass drops Faulted or
        /// Closed channels, pings the rest, updates the connected flag, then sleeps about 60 s
        /// unless told to stop.
        /// </summary>
        private void CheckClientConnection()
        {
            do
            {
                try
                {
                    List<int> hashCodes;
                    lock (this._viExtensionCallbacks)
                    {
                        // Hash codes are gathered into a list first, because entries cannot be
                        // removed while the dictionary is being enumerated.
                        hashCodes = this._viExtensionCallbacks.Where(value => (CommunicationState.Faulted == ((ICommunicationObject)value.Value.Callback).State)
                                        || (CommunicationState.Closed == ((ICommunicationObject)value.Value.Callback).State))
                                        .Select(value => value.Key).ToList();
                        if (0 < hashCodes.Count)
                        {
                            foreach (int hashCode in hashCodes
                                        .Where(hashCode => this._viExtensionCallbacks.ContainsKey(hashCode)))
                            {
                                this._viExtensionCallbacks.Remove(hashCode);
                            }
                        }

                        // Holds the key of the callback being pinged, so the catch knows which one
                        // threw.
                        int hashCodeOfBadCallback = -1;
                        try
                        {
                            // The catch sits outside the loop, so the first callback that throws
                            // is removed and the rest are not pinged again until the next pass.
                            foreach (KeyValuePair<int, VIExtensionInfo> item in this._viExtensionCallbacks)
                            {
                                hashCodeOfBadCallback = item.Key;
                                item.Value.Callback.OnPinged(PeerType.PlatformEnterpriseService.StringRepresentation);
                            }
                        }
                        catch(Exception)
                        {
                            this._viExtensionCallbacks.Remove(hashCodeOfBadCallback);
                            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", "Remove bad callback: " + hashCodeOfBadCallback.ToString(CultureInfo.InvariantCulture));
                        }

                        Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", "After OnPinged");
                        // Runs after both removals so the flag matches the registry as it stands
                        // after this pass.
                        lock (this._enterpriseServiceAccessor)
                        {
                            this._enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < this._viExtensionCallbacks.Count;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", ex.Message);
                }

                this.ThreadSleep(CallbackPingIntervalInMs);
            }
            while (this._checkClientConnection);
        }

        /// <summary>
        /// Waits in 10 ms slices instead of one long sleep, so a cleared flag or a set shutdown
        /// event ends the wait within about 10 ms. With 60000 ms that is up to 6000 slices.
        /// </summary>
        private void ThreadSleep(int sleepTime)
        {
            for (int i = 0; this._checkClientConnection && i < sleepTime; i += 10)
            {
                if (this._shutdownEvent.WaitOne(10))
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The request data that RaiseEvent hands to the accessor's SendRequest.
    /// </summary>
    public class CommandSignature
    {
        public PeerType Originator { get; set; }
        public int OriginatorCallbackHashCode { get; set; }
        public Guid RequestId { get; set; }
        public VIExtensionMethod MethodName { get; set; }
        public List<object> Parameters { get; set; }
        public bool RequireReturnValue { get; set; }
    }

    /// <summary>
    /// Writes and reads the XML for a device user control event: a root element with an id
    /// attribute and one Property child per name/value pair.
    /// </summary>
    public class XmlDeviceUserControlEventHelper
    {
        /// <summary>
        /// Null when the helper was built from a null or empty string; both properties then return
        /// empty results.
        /// </summary>
        private readonly XMLParser _xmlParser;

        // ----------------------------------------------------------------------------
        //  Supporting XML Strings
        // ------------------------------------------------------------------------------------
        private static readonly String[] QueryTemplate = 
        { 
            "DeviceUserControlEvent",
            "DeviceUserControlId",
            "Property",
            "Name",
            "Value",
            "<?xml version='1.0' encoding='UTF-8'?>{0}",
            "/DeviceUserControlEvent/Property",
        };

        /// <summary>
        /// Builds the event XML. For example, id "A1" with the one pair Gain=5 gives the UTF-8
        /// declaration followed by &lt;DeviceUserControlEvent
        /// DeviceUserControlId="A1"&gt;&lt;Property Name="Gain" Value="5"
        /// /&gt;&lt;/DeviceUserControlEvent&gt;. Any exception, such as a null pair value on
        /// ToString, gives an empty string.
        /// </summary>
        public static string CreateDeviceUserControlEvent(DeviceUserControlEvent deviceUserControlEvent)
        {
            string deviceUserControlEventXml = string.Empty;

            try
            {
                XmlDocument deviceUserControlEventXmlDoc = new XmlDocument();
                // QueryTemplate is indexed by casting VIExtensionQueryStringId members to int, so
                // the array order must stay in step with that enum.
                XmlElement deviceUserControlEventNode = deviceUserControlEventXmlDoc.CreateElement(QueryTemplate[(int)VIExtensionQueryStringId.DeviceUserControlEvent]);
                XmlAttribute idAttr = deviceUserControlEventXmlDoc.CreateAttribute(QueryTemplate[(int)VIExtensionQueryStringId.DeviceUserControlId]);
                idAttr.Value = deviceUserControlEvent.DeviceUserControlId;
                deviceUserControlEventNode.SetAttributeNode(idAttr);
                deviceUserControlEventXmlDoc.AppendChild(deviceUserControlEventNode);

                foreach(KeyValuePair<string, object> filterItem in deviceUserControlEvent.NameValuePairs)
                {
                    XmlNode propertyNode = deviceUserControlEventXmlDoc.CreateElement(QueryTemplate[(int)VIExtensionQueryStringId.Property]);
                    XmlAttribute nameAttr = deviceUserControlEventXmlDoc.CreateAttribute(QueryTemplate[(int)VIExtensionQueryStringId.Name]);
                    nameAttr.Value = filterItem.Key;
                    XmlAttribute valueAttr = deviceUserControlEventXmlDoc.CreateAttribute(QueryTemplate[(int)VIExtensionQueryStringId.Value]);
                    valueAttr.Value = filterItem.Value.ToString();

                    // The Attributes collection of an element is not null in practice, so both
                    // attributes are added and the Property element is then appended either way.
                    if (null != propertyNode.Attributes)
                    {
                        propertyNode.Attributes.Append(nameAttr);
                        propertyNode.Attributes.Append(valueAttr);
                    }
                    deviceUserControlEventNode.AppendChild(propertyNode);
                }

                // The declaration is put in front of the whole document once all properties have
                // been added.
                deviceUserControlEventXml = string.Format(CultureInfo.InvariantCulture, QueryTemplate[(int)VIExtensionQueryStringId.xml], deviceUserControlEventXmlDoc.OuterXml);
            }
            catch (Exception)
            {
                deviceUserControlEventXml = string.Empty;
            }

            return deviceUserControlEventXml;
        }

        /// <summary>
        /// Parsing is done by XMLParser; a null or empty input leaves the parser unset instead of
        /// failing.
        /// </summary>
        public XmlDeviceUserControlEventHelper(string xmlDeviceUserControlEvent)
        {
            if (!string.IsNullOrEmpty(xmlDeviceUserControlEvent))
            {
                this._xmlParser = new XMLParser(xmlDeviceUserControlEvent);
            }
        }

        public string DeviceUserControlId 
        { 
            get
            {
                string deviceUserControlId = string.Empty;

                try
                {
                    if (null == this._xmlParser) return deviceUserControlId;

                    List<string> nodes = this._xmlParser.GetAttributes(QueryTemplate[(int)VIExtensionQueryStringId.DeviceUserControlEvent], QueryTemplate[(int)VIExtensionQueryStringId.DeviceUserControlId]);
                    // Exactly one id attribute is required; none, several or a parse error all
                    // give an empty string.
                    deviceUserControlId = (1 != nodes.Count) ? string.Empty : nodes[0];
                }
                catch(Exception)
                {
                    deviceUserControlId = string.Empty;
                }

                return deviceUserControlId;
            }
        }

        public Dictionary<string, string> EventProperties 
        {
            get
            {
                Dictionary<string, string> eventProperties = new Dictionary<string, string>();

                try
                {
                    if (null != this._xmlParser)
                    {
                        // Names and values are read in separate queries and paired by position, so
                        // they are used only when the two counts match; otherwise the result is
                        // empty.
                        List<string> propertyNames = this._xmlParser.GetAttributes(QueryTemplate[(int)VIExtensionQueryStringId.XPath], QueryTemplate[(int)VIExtensionQueryStringId.Name]);
                        List<string> propertyValues = this._xmlParser.GetAttributes(QueryTemplate[(int)VIExtensionQueryStringId.XPath], QueryTemplate[(int)VIExtensionQueryStringId.Value]);
                        if (propertyNames.Count == propertyValues.Count)
                        {
                            for (int i = 0; i < propertyNames.Count; i++)
                            {
                                eventProperties.Add(propertyNames[i], propertyValues[i]);
                            }
                        }
                    }
                }
                catch(Exception)
                {
                    // A repeated property name makes Add throw, and the catch then empties the
                    // whole result instead of returning the pairs read before it.
                    eventProperties.Clear();
                }

                return eventProperties;
            }
        }
    }
}
