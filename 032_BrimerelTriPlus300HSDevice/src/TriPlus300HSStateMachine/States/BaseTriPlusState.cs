using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.StatusParameters;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States
{
    /// <summary>
    /// Default behaviour for all states: commands do nothing and Disconnect goes Offline. States
    /// override only what they support.
    /// </summary>
    internal abstract class BaseTriPlusState : ITriPlus300HSState
    {
        /// <summary>
        /// Gets or sets the instance of the state machine currently managing this state.
        /// </summary>
        /// <value></value>
        protected ITriPlus300HSStateSideStateMachine Owner { get; private set; }

        /// <summary>
        /// Change state protected method, prevent anyone outside of calling it.
        /// </summary>
        /// <param name="newState">The new state.</param>
        protected void ChangeState(ITriPlus300HSState newState)
        {
            // Clears the flag on the state being left. The new state is a fresh object whose flag
            // is already false.
            mIgnoreAbortErrors = false;
            (Owner as IStatesideStateMachine<ITriPlus300HSState>).ChangeState(newState);
        }

        /// <summary>
        /// Set by AbortCurrentSample to stop alarm logging on this state object. Connect,
        /// Disconnect, EnterState, LeaveState and ChangeState clear it again.
        /// </summary>
        private bool mIgnoreAbortErrors;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseTriPlusState"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public BaseTriPlusState(ITriPlus300HSStateSideStateMachine owner)
        {
            Owner = owner;
        }

        #region ITriPlusUserSideState Members

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public abstract TriPlusStateType StateType { get; }

        /// <summary>
        /// Connects the specified method instrument request.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        public virtual void Connect(string ipAddress)
        {
            mIgnoreAbortErrors = false;
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public virtual void Disconnect()
        {
            mIgnoreAbortErrors = false;
            // Applies to every state that does not override it, Sampling included. Disconnecting
            // while Offline re-enters Offline, which finds no device to destroy.
            ChangeState(new OfflineState(Owner));
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public virtual void GetConfiguration(ConfigurationParameters configuration)
        {
            
        }

        /// <summary>
        /// Sends the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public virtual void SendConfiguration(ConfigurationParameters configuration)
        {

        }

        /// <summary>
        /// Gets the status of the acquisition and updates the current status in the given statusParameters object.
        /// </summary>
        /// <param name="statusParameters">Status parameters object to update.</param>
        public virtual void GetStatus(TriPlus300HSStatusParameters statusParameters)
        {

        }

        /// <summary>
        /// Performs the direct control.
        /// </summary>
        /// <param name="directControlCommand">The direct control command.</param>
        /// <param name="value">The value.</param>
        public virtual void DoDirectControl(DirectControlCommand directControlCommand, object value)
        {
            
        }

        public virtual void SendMethodToInstrument(ITriPlus300HSAllProperties allProperties, IList<SetPropertyEventArgs> list)
        {

        }

        /// <summary>
        /// Starts the analysis.
        /// </summary>
        /// <param name="subsequence">The subsequence.</param>
        public virtual void StartAnalysis(Subsequence subsequence)
        {
           
        }

        /// <summary>
        /// Aborts the analysis.
        /// </summary>
        public virtual void AbortAnalysis()
        {
   
        }

        /// <summary>
        /// Stops the sequence after current sample.
        /// </summary>
        public virtual void StopSequenceAfterCurrentSample()
        {

        }

        /// <summary>
        /// Provide inject handler.
        /// </summary>
        /// <param name="iInjectHandler">inject handler.</param>
        public void ProvideInjectHandler(IInjectHandler iInjectHandler)
        {
            // Stored on the owner, so the handler survives state changes.
            Owner.InjectHandler = iInjectHandler;
        }

        /// <summary>
        /// Aborts the current sample.
        /// </summary>
        public virtual void AbortCurrentSample()
        {
            // No state overrides this method, so aborting the current sample only silences alarm
            // logging. Nothing is sent to the instrument.
            mIgnoreAbortErrors = true;
        }

        #endregion

        #region ITriPlus300HSState Members

        /// <summary>
        /// Entered this instance.
        /// </summary>
        public virtual void EnterState()
        {
            mIgnoreAbortErrors = false;
        }

        /// <summary>
        /// Logs the active alarms when the alarms changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Brimerel.TriPlus300HS.Device.DeviceControl.AlarmChangedEventArgs"/> instance containing the event data.</param>
        public virtual void TriPlus300HS_AlarmChanged(object sender, AlarmChangedEventArgs e)
        {
            // A null alarm list logs nothing. Each alarm is logged at its own audit level.
            if (e.ActiveAlarms != null)
            {
                if (!mIgnoreAbortErrors)
                {
                    foreach (AlarmInfo alarm in e.ActiveAlarms)
                    {
                        Owner.OnErrorLog(alarm.AuditLevel, alarm.GetAuditTrailMessage());
                    }
                }
            }
        }

        /// <summary>
        /// Left the state.
        /// </summary>
        public virtual void LeaveState()
        {
            mIgnoreAbortErrors = false;
        }
        #endregion
    }
}
