/*
 * Holds the single device object and the events that report device activity to the user side.
 * States call CreateTriPlus300HS and DestroyTriPlus300HS to build or release the device, read
 * TriPlus300HS, Configuration and InjectHandler, and report through the On* methods, which turn
 * each call into an event for whoever subscribed. The class implements both the user-side
 * interface, which exposes the events, and the state-side interface, which exposes the device and
 * helpers. Transitions between states are left to the generic StateMachine base.
 */
using System;
using System.IO;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.Dispatcher;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    /// <summary>
    /// Implement the state machine for the acquisition instrument.
    /// </summary>
    internal class TriPlus300HSStateMachine : StateMachine<ITriPlus300HSState>, ITriPlus300HSUserSideStateMachine, ITriPlus300HSStateSideStateMachine
    {
        /// <summary>
        /// Makes Dispose release the device at most once.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Initializes a new instance of the <see cref="TriPlus300HSStateMachine"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public TriPlus300HSStateMachine(ParametersProvider<ConfigurationParameters> configuration)
        {
            Configuration = configuration;
            TriPlus300HS = null;
        }

        /// <summary>
        /// Create device.
        /// </summary>
        public void CreateTriPlus300HS()
        {
            // Any existing device is disposed first, so reconnecting never leaves two device
            // objects alive.
            DestroyTriPlus300HS();
            try
            {
                TriPlus300HS = new DeviceControl.TriPlus300HS(Configuration, this);
            }
            catch (FileNotFoundException ex)
            {
                // A missing file becomes a DriverException that names the file, the exception type
                // ConnectingState catches to fall back to OfflineState.
                throw new DriverException(ex, Resources.FileNotFoundDriverIncorrectlyInstalled, ex.FileName);
            }
        }

        /// <summary>
        /// Cleanup TriPlus300HS device.
        /// </summary>
        public void DestroyTriPlus300HS()
        {
            // With no device this does nothing, so it can be called repeatedly, for example on
            // every entry into OfflineState.
            if (TriPlus300HS != null)
            {
                TriPlus300HS.Dispose();
                TriPlus300HS = null;
            }
        }

        #region Properties
        /// <summary>
        /// Null before CreateTriPlus300HS succeeds and again after DestroyTriPlus300HS.
        /// </summary>
        public TriPlus300HS.Device.DeviceControl.ITriPlus300HS TriPlus300HS { get; private set; }
        public ParametersProvider<ConfigurationParameters> Configuration { get; private set; }
        #endregion

        #region IUserSideStateMachine implementation
        /// <summary>
        /// Raised when status changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Raised when error is logged.
        /// </summary>
        public event EventHandler<ErrorLogEventArgs> ErrorLog;

        /// <summary>
        /// Raised when a purge has finished.
        /// </summary>
        public event EventHandler PurgeFinished;

        /// <summary>
        /// Raised when injection done.
        /// </summary>
        public event EventHandler InjectionDone;

        /// <summary>
        /// Raised when barcode read.
        /// </summary>
        public event EventHandler BarcodeRead;
        #endregion

        #region IStateMachine Implementation
        /// <summary>
        /// Set through the states' ProvideInjectHandler and read when an injection completes; it
        /// may stay null.
        /// </summary>
        public IInjectHandler InjectHandler { get; set; }

        /// <summary>
        /// Each On* method raises its event only when at least one handler is attached, with this
        /// machine as the sender.
        /// </summary>
        public void OnStatusChanged(TriPlus300HSStatusParameters statusParameters)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusChangedEventArgs(statusParameters));
        }

        public void OnErrorLog(AuditLevel auditlevel, string errorMessage)
        {
            if (ErrorLog != null)
                ErrorLog(this, new ErrorLogEventArgs(auditlevel, errorMessage));
        }

        /// <summary>
        /// Subscribers get BarcodeEventArgs through the plain EventHandler signature and must cast
        /// the arguments to read the code.
        /// </summary>
        public void OnBarcodeRead(string barcode)
        {
            if (BarcodeRead != null)
                BarcodeRead(this, new BarcodeEventArgs(barcode));
        }

        public void OnPurgeFinished()
        {
            if (PurgeFinished != null)
                PurgeFinished(this, new EventArgs());
        }

        public void OnInjectionDone()
        {
            if (InjectionDone != null)
                InjectionDone(this, new EventArgs());
        }

        #endregion

        #region IDisposable implementation
        /// <summary>
        /// The device is disposed only on explicit disposal and only once, while the base Dispose
        /// runs on every call.
        /// </summary>
        protected override void Dispose(bool cleanManaged)
        {
            if (cleanManaged && !m_disposed)
            {
                DestroyTriPlus300HS();
                m_disposed = true;
            }
            base.Dispose(cleanManaged);
        }
        #endregion
    }
}
