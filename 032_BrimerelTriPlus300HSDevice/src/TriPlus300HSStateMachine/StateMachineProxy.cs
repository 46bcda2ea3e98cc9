#region UsingDirectives
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Subsequence = Brimerel.TriPlus300HS.Device.SequenceManagerTools.Subsequence;
#endregion

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    #region TriPlusStateType enum
    /// <summary>
    /// Values are explicit, from 0 to 3, so reordering the members does not change their numbers.
    /// </summary>
    public enum TriPlusStateType : int
    {
        /// <summary>
        /// Defines the user-side state which represents the offline status of the device.
        /// </summary>
        Offline = 0,
        /// <summary>
        /// Defines the user-side state which represents the connecting status of the device.
        /// </summary>
        Connecting = 1,
        /// <summary>
        /// Defines the user-side state which represents the idle status of the device.
        /// </summary>
        Idle = 2,
        /// <summary>
        /// Defines the user-side state which represents the sampling status of the device.
        /// </summary>
        Sampling = 3,
    }
    #endregion

    #region ITriPlusUserSideState
    /// <summary>
    /// Every state must implement every operation listed here, including those its state cannot act
    /// on. StateType reports which state an instance is.
    /// </summary>
    public interface ITriPlusUserSideState
    {
        /// <summary>
        /// Contains the state type.
        /// </summary>
        TriPlusStateType StateType { get; }

        /// <summary>
        /// Defines the connect event.
        /// </summary>
        /// <param name="ipAddress">The IpAddress.</param>
        void Connect(string ipAddress);

        /// <summary>
        /// Defines the disconnect event.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Gets controller configuration
        /// </summary>
        void GetConfiguration(ConfigurationParameters configuration);

        /// <summary>
        /// Sends controller configuration
        /// </summary>
        void SendConfiguration(ConfigurationParameters configuration);

        /// <summary>
        /// Gets instrument status
        /// </summary>
        void GetStatus(TriPlus300HSStatusParameters statusParameters);

        /// <summary>
        /// Performs a expected direct control action
        /// </summary>
        void DoDirectControl(DirectControlCommand directControlCommand, object value);

        /// <summary>
        /// SendMethodToInstrument
        /// </summary>
        void SendMethodToInstrument(Brimerel.TriPlus300HS.Device.SymbolsHandler.ITriPlus300HSAllProperties allProperties, System.Collections.Generic.IList<SetPropertyEventArgs> list);

        /// <summary>
        /// StartAnalysis
        /// </summary>
        void StartAnalysis(Subsequence subsequence);

        /// <summary>
        /// AbortAnalysis
        /// </summary>
        void AbortAnalysis();

        /// <summary>
        /// StopSequenceAfterCurrentSample
        /// </summary>
        void StopSequenceAfterCurrentSample();

        /// <summary>
        /// Provide Injection handler
        /// </summary>
        void ProvideInjectHandler(Mivotor.Chromeleon.Symbols.IInjectHandler injectHandler);

        /// <summary>
        /// AbortCurrentSample
        /// </summary>
        void AbortCurrentSample();
    }
    #endregion
}
