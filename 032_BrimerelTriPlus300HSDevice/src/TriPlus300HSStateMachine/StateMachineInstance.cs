#region UsingDirectives
using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
#endregion

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    /// <summary>
    /// Defines the TriPlus state machine.
    /// </summary>
    public interface ITriPlus300HSUserSideStateMachine : IUserSideStateMachine<ITriPlus300HSState>, IDisposable
    {
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        event EventHandler<ErrorLogEventArgs> ErrorLog;

        event EventHandler PurgeFinished;

        /// <summary>
        ///     Define this event if you want to receive a notification when the device finishes an inject, for example when connected to a
        ///     UI-Less device.
        /// </summary>
        event EventHandler InjectionDone;

        /// <summary>
        /// The event carries no barcode text, although OnBarcodeRead on the state side receives a
        /// string. Subscribers do not get the value from this event.
        /// </summary>
        event EventHandler BarcodeRead;
    }
    /// <summary>
    /// Define the TriPlus state machine proxy.
    /// </summary>
    /// <remarks>
    /// This is the user-side state machine. It exposes the device interface to
    /// an upper component, for example to the device manager.
    /// </remarks>
    public interface ITriPlus300HSStateMachineProxy : ITriPlusUserSideState, IDisposable
    {
        /// <summary>
        /// StatusChange event.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// ErrorLog event.
        /// </summary>
        event EventHandler<ErrorLogEventArgs> ErrorLog;

        /// <summary>
        /// Only the proxy exposes StateChanged. The user-side state machine interface does not
        /// declare it.
        /// </summary>
        event EventHandler<StateChangedEventArgs> StateChanged;

        event EventHandler PurgeFinished;

        /// <summary>
        ///     Define this event if you want to receive a notification when the device finishes an inject, for example when connected to a
        ///     UI-Less device.
        /// </summary>
        event EventHandler InjectionDone;

        event EventHandler BarcodeRead;

        /// <summary>
        /// IsConnected is declared on the proxy, not on ITriPlusUserSideState, so individual states
        /// do not answer it.
        /// </summary>
        bool IsConnected();
    }
    #region ITriPlus300HSStateSideStateMachine
    /// <summary>
    /// These are the members states use to reach the shared TriPlus300HS and configuration and to
    /// report status, errors, barcodes and injection events back.
    /// </summary>
    internal interface ITriPlus300HSStateSideStateMachine
    {
        void CreateTriPlus300HS();

        void DestroyTriPlus300HS();

        ITriPlus300HS TriPlus300HS { get; }

        ParametersProvider<ConfigurationParameters> Configuration { get; }

        void OnStatusChanged(TriPlus300HSStatusParameters statusParameters);

        void OnBarcodeRead(string barcode);

        /// <summary>Event Handler</summary>
        /// <param name="auditlevel">audit log level</param>
        /// <param name="errorMessage">audit log message</param>
        void OnErrorLog(AuditLevel auditlevel, string errorMessage);

        void OnPurgeFinished();

        void OnInjectionDone();

        /// <summary>
        /// This is settable so that the handler passed through ProvideInjectHandler on the user
        /// side can be stored here.
        /// </summary>
        IInjectHandler InjectHandler { get; set; }
    }
    #endregion
}
