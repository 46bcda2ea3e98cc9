using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.StatusParameters;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States
{
    /// <summary>
    /// The connected state. SamplingState derives from it and inherits status polling, alarm
    /// logging and SendConfiguration.
    /// </summary>
    internal class IdleState : BaseTriPlusState
    {
        /// <summary>
        /// The IP Address
        /// </summary>
        protected string mIpAddress;

        /// <summary>
        /// The time at which we should do another full GetStatus
        /// </summary>
        private DateTime mNextFullGetStatus = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdleState"/> class.
        /// </summary>
        /// <param name="owner">The state machine.</param>
        /// <param name="ipAddress">The IP Address.</param>
        public IdleState(ITriPlus300HSStateSideStateMachine owner, string ipAddress) : base(owner) 
        {
            mIpAddress = ipAddress;
        }

        #region ITriPlus300State Implementation

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public override TriPlusStateType StateType
        {
            get { return TriPlusStateType.Idle; }
        }

        /// <summary>
        /// Connects the specified method instrument request.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        public override void Connect(string ipAddress)
        {
            // The address is compared with ordinal, case-sensitive equality. A different address
            // reconnects through Connecting, which disposes the current device first.
            if (mIpAddress == ipAddress)
                return;

            ChangeState(new ConnectingState(Owner, ipAddress));
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void GetConfiguration(ConfigurationParameters configuration)
        {
            Owner.TriPlus300HS.GetConfigurationParameters(configuration);
        }

        /// <summary>
        /// Sends the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void SendConfiguration(ConfigurationParameters configuration)
        {
            Owner.TriPlus300HS.SendConfigurationParameters(configuration);
        }

        /// <summary>
        /// Performs the direct control.
        /// </summary>
        public override void DoDirectControl(DirectControlCommand directControlCommand, object value)
        {
            Owner.TriPlus300HS.DoDirectControl(directControlCommand, value);
        }

        public override void AbortAnalysis()
        {
            Owner.TriPlus300HS.AbortAnalysis();
        }

        /// <summary>
        /// Gets the status of the acquisition and updates the current status in the given statusParameters object.
        /// </summary>
        /// <param name="statusParameters">Status parameters object to update.</param>
        public override void GetStatus(TriPlus300HSStatusParameters statusParameters)
        {
            try
            {
                // A full status read happens about once a second, and the lighter analysis status
                // is read at other polls. At a 100 ms poll that is roughly one full read in ten.
                // The deadline moves on from its old value, not from now. A deadline at t polled
                // at t+5 s becomes t+1 s, so the following polls keep doing full reads until the
                // deadline passes the current time.
                if (DateTime.Now >= mNextFullGetStatus)
                {
                    Owner.TriPlus300HS.GetStatusParameters(statusParameters);
                    mNextFullGetStatus = mNextFullGetStatus.AddSeconds(1);
                }
                else
                {
                    Owner.TriPlus300HS.GetAnalysisStatusParameters(statusParameters);
                }
            }
            catch (DriverException ex)
            {
                // A failed read is logged, not thrown.
                Owner.OnErrorLog(AuditLevel.Warning, Resources.FailedToGetCurrentStatus);
                Owner.OnErrorLog(AuditLevel.AuditTrail, String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
            // Raised after every poll, even after a failure. The object then holds earlier or
            // partly updated values.
            Owner.OnStatusChanged(statusParameters);

        }

        /// <summary>
        /// Sends the method to instrument.
        /// </summary>
        public override void SendMethodToInstrument(ITriPlus300HSAllProperties allProperties, IList<SetPropertyEventArgs> list)
        {
            try
            {
                Owner.TriPlus300HS.SendMethodToInstrument(allProperties, list);
            }
            catch (DriverException ex)
            {
                // A failed download is logged, not thrown, so the proxy's ThrowExceptionIfAny
                // finds nothing.
                Owner.OnErrorLog(AuditLevel.Error, Resources.FailedToDownloadMethod);
                Owner.OnErrorLog(AuditLevel.AuditTrail, String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        /// <summary>
        /// Starts the analysis.
        /// </summary>
        /// <param name="subsequence">The subsequence.</param>
        public override void StartAnalysis(Subsequence subsequence)
        {
            // The run starts in SamplingState.EnterState. If it fails there, the state machine
            // returns to Idle.
            SamplingState newState =  new SamplingState(Owner, mIpAddress, subsequence);
            ChangeState(newState);
        }

        public override void EnterState()
        {
            base.EnterState();
            // Guards against entering without a device. Connecting always creates one before
            // moving here.
            if (Owner != null && Owner.TriPlus300HS != null)
            {
                try
                {
                    // Paired with the removal in LeaveState. Errors are logged so the transition
                    // still completes.
                    Owner.TriPlus300HS.AlarmChanged += new EventHandler<AlarmChangedEventArgs>(this.TriPlus300HS_AlarmChanged);
                }
                catch (Exception ex)
                {
                    Owner.OnErrorLog(AuditLevel.AuditTrail, ex.ToString());
                }
            }
        }

        public override void LeaveState()
        {
            base.LeaveState();
            if (Owner != null && Owner.TriPlus300HS != null)
            {
                try
                {
                    Owner.TriPlus300HS.AlarmChanged -= new EventHandler<AlarmChangedEventArgs>(this.TriPlus300HS_AlarmChanged);
                }
                catch (Exception ex)
                {
                    Owner.OnErrorLog(AuditLevel.AuditTrail, ex.ToString());
                }
            }
        }

        #endregion
    }
}
