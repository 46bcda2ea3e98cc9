/*
 * Runs one analysis on the instrument. Entering the state hooks the device's purge-finished and
 * injection-done events and starts the subsequence, and leaving it unhooks them. While it is
 * current, connect, direct control, method download and further start requests are ignored, but
 * configuration reads, configuration sends and status polling still reach the device through the
 * IdleState code it inherits. It goes back to IdleState with the same address when the start
 * fails, when an abort is requested, or when a purge finishes and the device reports the
 * subsequence finished.
 */
using System;
using System.Collections.Generic;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using Brimerel.TriPlus300HS.Configuration;
using Mivotor.Chromeleon.Symbols;
using System.Globalization;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States
{
    /// <summary>
    /// Deriving from IdleState brings in GetStatus, SendConfiguration and alarm logging unchanged,
    /// and gives access to mIpAddress, which every exit path uses to build the next IdleState.
    /// </summary>
    class SamplingState : IdleState
    {
        #region Privates
        /// <summary>
        /// Captured at construction and handed to the device only in EnterState.
        /// </summary>
        private Subsequence mSubsequence;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SamplingState"/> class.
        /// </summary>
        /// <param name="owner">The state machine.</param>
        /// <param name="ipAddress">The IP Address.</param>
        /// <param name="subsequence">The subsequence.</param>
        public SamplingState(ITriPlus300HSStateSideStateMachine owner, string ipAddress, Subsequence subsequence) : base(owner, ipAddress)
        {
            mSubsequence = subsequence;
        }

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public override TriPlusStateType StateType
        {
            get { return TriPlusStateType.Sampling; }
        }

        /// <summary>
        /// Connects the specified method instrument request.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        public override void Connect(string ipAddress)
        {
            // Ignore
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
        /// Performs the direct control. Ignored while acquiring!
        /// </summary>
        public override void DoDirectControl(DirectControlCommand directControlCommand, object value)
        {
            // Ignore
        }

        /// <summary>
        /// Sends the method to instrument.
        /// </summary>
        public override void SendMethodToInstrument(ITriPlus300HSAllProperties allProperties, IList<SetPropertyEventArgs> list)
        {
            // Ignore
        }

        public override void EnterState()
        {
            // Runs IdleState.EnterState first, which clears the abort-error flag and attaches the
            // alarm-logging handler.
            base.EnterState();
            // The handlers are attached before StartAnalysis, so events raised once the run begins
            // reach this state.
            Owner.TriPlus300HS.PurgeFinished += new EventHandler(TriPlus300HS_PurgeFinished);
            Owner.TriPlus300HS.InjectionDone += new EventHandler(TriPlus300HS_InjectionDone);
            try
            {
                Owner.TriPlus300HS.StartAnalysis(mSubsequence);
            }
            catch (DriverException ex)
            {
                // A failed start is logged at Error level with only the exception message, and the
                // machine falls back to IdleState.
                Owner.OnErrorLog(AuditLevel.Error, ex.Message);
                ChangeState(new IdleState(Owner, mIpAddress));
            }
        }

        void TriPlus300HS_PurgeFinished(object sender, EventArgs e)
        {
            // The state is left only when the device reports the whole subsequence finished;
            // otherwise it stays Sampling and keeps waiting for further purges.
            if (Owner.TriPlus300HS.IsSubsequenceFinished())
            {
                ChangeState(new IdleState(Owner, mIpAddress));
            }
            // The owner's PurgeFinished event is raised in both cases, after any state change.
            Owner.OnPurgeFinished();
        }

        void TriPlus300HS_InjectionDone(object sender, EventArgs e)
        {
            // No inject handler may have been provided, in which case only the owner's event is
            // raised.
            if (Owner.InjectHandler != null)
            {
                Owner.InjectHandler.NotifyInjectResponse();
            }
            Owner.OnInjectionDone();
            // The barcode read and its reporting run inside the scope of the configuration's Lock
            // value, which is disposed when the block ends.
            using (Owner.Configuration.Lock)
            {
                string barCode = Owner.TriPlus300HS.ReadBarCode();
                // A null or empty barcode is neither reported nor logged.
                if (!String.IsNullOrEmpty(barCode))
                {
                    Owner.OnBarcodeRead(barCode);
                    Owner.OnErrorLog(AuditLevel.AuditTrail,
                                String.Format(CultureInfo.CurrentCulture, Resources.VialBarCode, barCode));
                }
            }
        }

        public override void LeaveState()
        {
            base.LeaveState();
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in EnterState.
            Owner.TriPlus300HS.PurgeFinished -= new EventHandler(TriPlus300HS_PurgeFinished);
            Owner.TriPlus300HS.InjectionDone -= new EventHandler(TriPlus300HS_InjectionDone);
        }

        /// <summary>
        /// Starts the analysis. IGNORED WHILE SAMPLING
        /// </summary>
        /// <param name="subsequence">The subsequence.</param>
        public override void StartAnalysis(Subsequence subsequence)
        {
        }

        /// <summary>
        /// Aborts the analysis.
        /// </summary>
        public override void AbortAnalysis()
        {
            // The abort goes to the device first, and the state then returns to idle without
            // waiting for a purge event.
            Owner.TriPlus300HS.AbortAnalysis();
            ChangeState(new IdleState(Owner, mIpAddress));
        }

        /// <summary>
        /// Only forwards the request; the state stays Sampling until a purge-finished check sees
        /// the subsequence done.
        /// </summary>
        public override void StopSequenceAfterCurrentSample()
        {
            Owner.TriPlus300HS.StopSequenceAfterCurrentSample();
        }
    }
}
