/*
 * A duplex client that talks to the service over a named-pipe binding and passes each IVIExtension
 * call to the service channel. The endpoint address is the service Uri and the pipe name joined by
 * a slash. The constructor starts a recurring watchdog timer and sends one liveness ping, and the
 * timer sends the same ping on every tick. RaiseEvent and both list queries turn any failure into
 * a plain Exception whose message starts with the class and method name. IsAlive swallows every
 * failure instead.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.Timers;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    internal sealed class VIExtensionClientBase : DuplexClientBase<IVIExtension>, IVIExtension
    {
        /// <summary>
        /// 300000 ms is five minutes between watchdog pings.
        /// </summary>
        private const int WatchdogIntervalInMs = 300000;
        /// <summary>
        /// Guards against a tick starting while an earlier tick's IsAlive call is still running,
        /// since System.Timers.Timer raises Elapsed on thread-pool threads.
        /// </summary>
        private bool _isProcessingTick;

        private static string Uri
        {
            // Invariant culture keeps the address text the same on any machine locale.
            get { return String.Format(CultureInfo.InvariantCulture, "{0}/{1}", VIExtensionService.Uri, VIExtensionService.PipeName); }
        }

        /// <summary>
        /// System.Timers.Timer repeats by default, so once it is enabled it keeps firing until it
        /// is stopped or disposed.
        /// </summary>
        private readonly Timer _watchDog = new Timer(WatchdogIntervalInMs);

        /// <summary>
        /// The timer is wired and started before the first ping. Because IsAlive swallows all
        /// exceptions, the ping cannot make construction fail when the service is unreachable.
        /// </summary>
        public VIExtensionClientBase(InstanceContext callbackInstance) :
            base(callbackInstance, NetNamedPipeBindingHelper.DefaultBinding, new EndpointAddress(new Uri(VIExtensionClientBase.Uri)))
        {
            InitializeTimer();
            IsAlive();
        }

        public bool IsAlive()
        {
            // If the channel call throws, this initial value is what gets returned.
            bool isAlive = true;
            // Derived exception types are caught before their bases, such as
            // FaultException<VIExtensionFault> before FaultException and both before
            // CommunicationException. The compiler requires this order, and the final Exception
            // catch means no failure leaves this method.
            try
            {
                isAlive = Channel.IsAlive();
            }
            catch (FaultException<VIExtensionFault>)             { }
            catch (FaultException)                              { }
            catch (CommunicationObjectFaultedException)         { }
            catch (EndpointNotFoundException)                   { }
            catch (ObjectDisposedException)                     { }
            catch (CommunicationObjectAbortedException)         { }
            catch (ChannelTerminatedException)                  { }
            catch (ServerTooBusyException)                      { }
            catch (TimeoutException)                            { }
            catch (CommunicationException)                      { }
            catch (Exception)                                   { }
            return isAlive;
        }

        /// <summary>
        /// Each failure is rethrown as a new Exception without the original as inner exception, so
        /// callers see only the prefixed message and the original type and stack are lost.
        /// </summary>
        public void RaiseEvent(string[] addressees, string compressedVIExtensionMessageTransport)
        {
            try
            {
			  Channel.RaiseEvent(addressees, compressedVIExtensionMessageTransport);
            }
            catch (FaultException<VIExtensionFault> e)          { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Detail.Details); }
            catch (FaultException e)                            { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (CommunicationObjectFaultedException e)       { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (EndpointNotFoundException e)                 { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (ObjectDisposedException e)                   { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (CommunicationObjectAbortedException e)       { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (ChannelTerminatedException e)                { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (ServerTooBusyException e)                    { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (TimeoutException e)                          { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (CommunicationException e)                    { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
            catch (Exception e)                                 { throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message); }
        }

        public void WriteLog(Severity severity, string xmlMessage)
        {
            // Null or empty log text is dropped without contacting the service.
            if (String.IsNullOrEmpty(xmlMessage)) return;
            Channel.WriteLog(severity, xmlMessage);
        }

        public bool DeviceExists(string peerType)
        {
            // The && short-circuits, so an invalid peer type returns false without a round trip to
            // the service.
            return PeerType.IsValidStringRepresentationOfDefaultType(peerType) && Channel.DeviceExists(peerType);
        }

        /// <summary>
        /// Uses the same failure wrapping as RaiseEvent, with this method's name as the message
        /// prefix.
        /// </summary>
        public string[] GetEntityModeExtensionList()
        {
            try
            {
                return Channel.GetEntityModeExtensionList();
            }
            catch (FaultException<VIExtensionFault> e)          { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Detail.Details); }
            catch (FaultException e)                            { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (CommunicationObjectFaultedException e)       { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (EndpointNotFoundException e)                 { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (ObjectDisposedException e)                   { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (CommunicationObjectAbortedException e)       { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (ChannelTerminatedException e)                { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (ServerTooBusyException e)                    { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (TimeoutException e)                          { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (CommunicationException e)                    { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
            catch (Exception e)                                 { throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message); }
        }

        /// <summary>
        /// Only non-participants are checked against the default peer types. An entity-mode
        /// participant's peerType goes to the service unvalidated. Unlike the list queries, channel
        /// exceptions here are not wrapped.
        /// </summary>
        public bool Register(string peerType, bool isEntityModeParticipant)
        {
            if (!isEntityModeParticipant)
            {
                return PeerType.IsValidStringRepresentationOfDefaultType(peerType) && Channel.Register(peerType, false);
            }

            return Channel.Register(peerType, isEntityModeParticipant);
        }

        public string[] GetExtensionList()
        {
            try
            {
                // Channel failures are wrapped the same way as in RaiseEvent.
                return Channel.GetExtensionList();
            }
            catch (FaultException<VIExtensionFault> e)          { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Detail.Details); }
            catch (FaultException e)                            { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (CommunicationObjectFaultedException e)       { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (EndpointNotFoundException e)                 { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (ObjectDisposedException e)                   { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (CommunicationObjectAbortedException e)       { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (ChannelTerminatedException e)                { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (ServerTooBusyException e)                    { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (TimeoutException e)                          { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (CommunicationException e)                    { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
            catch (Exception e)                                 { throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message); }
        }

        private void InitializeTimer()
        {
            // The handler is attached before the timer is enabled so the first tick cannot be
            // missed.
            _watchDog.Elapsed += ProcessSessionTick;
            _watchDog.Enabled = true;
        }

        private void ProcessSessionTick(object sender, EventArgs e)
        {
            // A tick that arrives while another is still pinging returns at once rather than
            // queueing a second call.
            if (_isProcessingTick) return;
            _isProcessingTick = true;
            IsAlive();
            _isProcessingTick = false;
        }
    }
}
