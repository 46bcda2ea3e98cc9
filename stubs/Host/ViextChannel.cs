// Part of the start of 026: an extension's session with VIExtensionService in this process, standing in
// for the duplex channel that WCF would give the service (Mono's named pipes cannot carry it).
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using BrimerelFisher.Foundation.VIExtension;

namespace Host
{
    /// <summary>
    /// The service sees it as OperationContext.Current.Channel and as the callback channel: callbacks go to
    /// the extension while the channel is open; Close and Abort raise Closed, which the service listens to.
    /// </summary>
    public sealed class ViextChannel : IContextChannel, IVIExtensionCallback
    {
        private readonly IVIExtensionCallback _callback;

        public ViextChannel(IVIExtensionCallback callback)
        {
            _callback = callback;
        }

        public CommunicationState State { get; private set; } = CommunicationState.Opened;

        public void OnPinged(string originator)
        {
            EnsureOpen();
            _callback.OnPinged(originator);
        }

        public void OnMessageReceived(string originator, string xmlMessage)
        {
            EnsureOpen();
            _callback.OnMessageReceived(originator, xmlMessage);
        }

        private void EnsureOpen()
        {
            if (State != CommunicationState.Opened)
                throw new CommunicationObjectAbortedException("The channel is " + State + ".");
        }

        public void Close()
        {
            if (State == CommunicationState.Closed)
                return;
            State = CommunicationState.Closed;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A broken connection: the channel faults, as WCF's does when the other side goes away.</summary>
        public void Fault()
        {
            State = CommunicationState.Faulted;
            Faulted?.Invoke(this, EventArgs.Empty);
        }

        public void Abort() { Close(); }
        public void Close(TimeSpan timeout) { Close(); }
        public void Open() { }
        public void Open(TimeSpan timeout) { }
        public IAsyncResult BeginClose(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public void EndClose(IAsyncResult result) { }
        public IAsyncResult BeginOpen(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public void EndOpen(IAsyncResult result) { }
        public event EventHandler Closed;
        public event EventHandler Closing { add { } remove { } }
        public event EventHandler Faulted;
        public event EventHandler Opened { add { } remove { } }
        public event EventHandler Opening { add { } remove { } }
        public T GetProperty<T>() where T : class { return null; }
        public bool AllowOutputBatching { get; set; }
        public IInputSession InputSession { get { return null; } }
        public EndpointAddress LocalAddress { get { return null; } }
        public TimeSpan OperationTimeout { get; set; }
        public IOutputSession OutputSession { get { return null; } }
        public EndpointAddress RemoteAddress { get { return null; } }
        public string SessionId { get; } = Guid.NewGuid().ToString();
        public IExtensionCollection<IContextChannel> Extensions { get; } = new ExtensionCollection<IContextChannel>(null);
    }
}
