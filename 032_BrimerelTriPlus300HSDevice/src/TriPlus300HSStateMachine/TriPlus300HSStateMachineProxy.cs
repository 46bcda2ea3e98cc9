/*
 * Puts the state machine behind a dedicated dispatcher thread: most public calls queue a lambda
 * that forwards to the current state, so state and device work runs on that thread. Connect,
 * Disconnect, configuration, method download, start, inject-handler and StateType calls enqueue
 * their work. All but Disconnect then wait up to TIMEOUT for it, rethrowing any exception or
 * logging a timeout error. Disconnect, direct control, the aborts and the stop request return
 * without waiting. Connect also starts a 100 ms status poll that Disconnect or Dispose cancels.
 * Status, purge, injection and barcode events pass straight through to the machine, while error
 * and state-change events are re-raised with the proxy as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Drivers.Libraries.Dispatcher;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.TriPlus300HS.Configuration;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    internal class TriPlus300HSStateMachineProxy : ITriPlus300HSStateMachineProxy
    {
        /// <summary>
        /// Makes Dispose clean up at most once.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// The timeout during acquisition
        /// </summary>
        private const int TIMEOUT = 45000;

        /// <summary>
        /// The thread on which all queued state calls and the status poll run.
        /// </summary>
        private IActiveDispatcher mDispatcher;
        /// <summary>
        /// Used through the user-side interface; the state-side view is obtained by a cast only
        /// when building the first state.
        /// </summary>
        private ITriPlus300HSUserSideStateMachine mStateMachine;
        /// <summary>
        /// One status object is reused for every poll; the current state fills it and passes it on
        /// through StatusChanged, so subscribers see the same instance each time.
        /// </summary>
        private TriPlus300HSStatusParameters mStatus = new TriPlus300HSStatusParameters();

        /// <summary>
        /// Handle of the periodic poll; set by Connect and cleared by Disconnect.
        /// </summary>
        private IInvokePeriodicallyResult mStatusInvokeResult;

        /// <summary>
        /// Logs errors sent from the state.
        /// Forwards the event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ErrorLogEventArgs"/> instance containing the event data.</param>
        private void mStateMachine_ErrorLog(object sender, ErrorLogEventArgs e)
        {
            // Errors from the states are forwarded with the proxy as sender.
            if (ErrorLog != null)
            {
                ErrorLog.Invoke(this, e);
            }
        }

        private void mDispatcher_OnException(object sender, OnExceptionEventArgs e)
        {
            if (ErrorLog != null)
            {
                // Exceptions caught by the dispatcher are reported as a Warning with the message
                // and an AuditTrail entry with the stack trace; nothing is rethrown here.
                ErrorLog.Invoke(this, new ErrorLogEventArgs(AuditLevel.Warning, e.CaughtException.Message));
                ErrorLog.Invoke(this, new ErrorLogEventArgs(AuditLevel.AuditTrail, e.CaughtException.StackTrace));
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread at each poll. Offline and Connecting keep the base no-op
        /// GetStatus, so polling reaches the device only in Idle and Sampling.
        /// </summary>
        private object UpdateStatus(params object[] args)
        {
            ((ITriPlusUserSideState)mStateMachine.CurrentState).GetStatus(mStatus);
            return null;
        }

        /// <summary>
        /// Handles the state changed event fired by the state machine
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="StateChangedEventArgs&lt;ITriPlus300HSState&gt;"/> instance containing the event data.</param>
        private void mStateMachine_StateChanged(object sender, StateChangedEventArgs<ITriPlus300HSState> e)
        {
            if (StateChanged != null)
            {
                // Converts the machine's state objects into their StateType values before
                // re-raising.
                StateChanged(this, new StateChangedEventArgs(
                    ((ITriPlusUserSideState)e.PreviousState).StateType,
                    ((ITriPlusUserSideState)e.NewState).StateType));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriPlus300HSStateMachineProxy"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public TriPlus300HSStateMachineProxy(ParametersProvider<ConfigurationParameters> configuration)
            : this(new TriPlus300HSStateMachine(configuration),
            new ActiveDispatcher("TriPlusControlThread", System.Threading.ThreadPriority.AboveNormal))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriPlus300HSStateMachineProxy"/> class.
        /// </summary>
        /// <param name="StateMachine">The state machine.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public TriPlus300HSStateMachineProxy(ITriPlus300HSUserSideStateMachine StateMachine, IActiveDispatcher dispatcher)
        {
            mStateMachine = StateMachine;
            // The state-change handler is attached before Initialize, and the machine begins in
            // OfflineState.
            mStateMachine.StateChanged += new EventHandler<StateChangedEventArgs<ITriPlus300HSState>>(mStateMachine_StateChanged);
            // The cast assumes the machine also implements the state-side interface, as
            // TriPlus300HSStateMachine does; otherwise the state gets a null owner.
            mStateMachine.Initialize(new States.OfflineState(mStateMachine as ITriPlus300HSStateSideStateMachine));
            mDispatcher = dispatcher;
            mDispatcher.OnException += new EventHandler<OnExceptionEventArgs>(mDispatcher_OnException);
            // The dispatcher must be running before any public call queues work on it.
            mDispatcher.Start();
            mStateMachine.ErrorLog += new EventHandler<ErrorLogEventArgs>(mStateMachine_ErrorLog);
        }

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public TriPlusStateType StateType
        {
            get
            {
                // Even a state-type read goes through the dispatcher; on timeout it logs an error
                // and reports Offline instead of throwing.
                IInvokeResult result = mDispatcher.Invoke((e) => { return ((ITriPlusUserSideState)mStateMachine.CurrentState).StateType; });
                if (result.WaitForCompletion(TIMEOUT))
                {
                    result.ThrowExceptionIfAny();
                    return (TriPlusStateType)result.Result;
                }
                else
                {
                    mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
                    return TriPlusStateType.Offline;
                }
            }
        }

        /// <summary>
        /// Connects the specified method instrument request.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        public void Connect(string ipAddress)
        {
            // The poll is started before the connect request is queued, and then repeats every 100
            // ms.
            mStatusInvokeResult = mDispatcher.InvokePeriodically(new TimeSpan(0, 0, 0, 0, 100), true, UpdateStatus);
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).Connect(ipAddress);
                return null;
            });
            // On completion, any exception thrown by the state is rethrown here on the caller's
            // thread; on timeout only an error is logged.
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect()
        {
            // The disconnect is queued without waiting, so the poll may be cancelled before the
            // state has gone offline.
            mDispatcher.Invoke(e =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).Disconnect();
                return null;
            });          
            if(mStatusInvokeResult != null)
            {
                mStatusInvokeResult.Cancel();  
            }
            mStatusInvokeResult = null;
        }

        public bool IsConnected()
        {
            // Reads CurrentState directly on the caller's thread instead of through the
            // dispatcher; Idle and Sampling count as connected.
            return (((ITriPlusUserSideState)mStateMachine.CurrentState).StateType == TriPlusStateType.Idle) ||
                (((ITriPlusUserSideState)mStateMachine.CurrentState).StateType == TriPlusStateType.Sampling);
        }

        public void GetConfiguration(ConfigurationParameters configuration)
        {
            // Same wait, rethrow or log pattern as Connect; in Offline and Connecting the state
            // does nothing and the call returns normally.
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).GetConfiguration(configuration);
                return null;
            });
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }
        }

        public void SendConfiguration(ConfigurationParameters configuration)
        {
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).SendConfiguration(configuration);
                return null;
            });
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }
        }

        public void DoDirectControl(DirectControlCommand directControlCommand, object value)
        {
            // The result is never awaited, so the caller gets no error back and cannot tell when
            // the command ran.
            IInvokeResult result = mDispatcher.Invoke(e =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).DoDirectControl(directControlCommand, value);
                return null;
            });
        }

        public void AbortCurrentSample()
        {
            // Sets the flag that stops alarm logging in the current state until it changes state,
            // enters or leaves, or connects or disconnects.
            mDispatcher.Invoke((e) =>
                                    {
                                        ((ITriPlusUserSideState)mStateMachine.CurrentState).AbortCurrentSample();
                                        return null;
                                    });
        }

        /// <summary>
        /// Gets the status of the acquisition and updates the current status in the given statusParameters object.
        /// </summary>
        /// <param name="statusParameters">Status parameters object to update.</param>
        public void GetStatus(TriPlus300HSStatusParameters statusParameters)
        {
            // Do nothing, the status is updated at each InvokePeriodically
        }

        public void SendMethodToInstrument(ITriPlus300HSAllProperties allProperties, IList<SetPropertyEventArgs> list)
        {
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).SendMethodToInstrument(allProperties, list);
                return null;
            });
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }
        }

        public void StartAnalysis(Subsequence subsequence)
        {
            // In IdleState this switches the machine to SamplingState; in SamplingState the
            // request is ignored.
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).StartAnalysis(subsequence);
                return null;
            });
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }

        }

        public void AbortAnalysis()
        {
            // In Sampling this aborts and returns to Idle; in Idle it only forwards the abort to
            // the device; in the other states it does nothing.
            mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).AbortAnalysis();
                return null;
            });
        }

        public void StopSequenceAfterCurrentSample()
        {
            mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).StopSequenceAfterCurrentSample();
                return null;
            });
        }

        public void ProvideInjectHandler(IInjectHandler iInjectHandler)
        {
            // The handler is stored on the machine whatever the current state is, because
            // ProvideInjectHandler is not virtual in the base state.
            IInvokeResult result = mDispatcher.Invoke((e) =>
            {
                ((ITriPlusUserSideState)mStateMachine.CurrentState).ProvideInjectHandler(iInjectHandler);
                return null;
            });
            if (result.WaitForCompletion(TIMEOUT))
            {
                result.ThrowExceptionIfAny();
            }
            else
            {
                this.mStateMachine_ErrorLog(this, new ErrorLogEventArgs(AuditLevel.Error, Properties.Resources.ATimeoutHasOccuredWhileCommunicatingWithTheInstrument));
            }


        }

        /// <summary>
        /// Raised when status changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            // Handlers attach to the machine itself, so they receive the machine as sender, not
            // the proxy.
            add { mStateMachine.StatusChanged += value; }
            remove { mStateMachine.StatusChanged -= value; }
        }

        /// <summary>
        /// Raised when error is logged.
        /// </summary>
        public event EventHandler<ErrorLogEventArgs> ErrorLog;

        /// <summary>
        /// Carries the previous and new StateType, not the state objects.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> StateChanged;

        /// <summary>
        /// Raised when a purge has finished.
        /// </summary>
        public event EventHandler PurgeFinished
        {
            add { mStateMachine.PurgeFinished += value; }
            remove { mStateMachine.PurgeFinished -= value; }
        }

        /// <summary>
        /// Raised when injection done.
        /// </summary>
        public event EventHandler InjectionDone
        {
            add { mStateMachine.InjectionDone += value; }
            remove 
            { 
                mStateMachine.InjectionDone -= value;
            }
        }

        /// <summary>
        /// Raised when barcode read.
        /// </summary>
        public event EventHandler BarcodeRead
        {
            add 
            { 
                mStateMachine.BarcodeRead += value; 
            }
            remove 
            {
                mStateMachine.BarcodeRead -= value; 
            }
        }

        #region destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="TriPlus300HSStateMachineProxy"/> class.
        /// </summary>
        ~TriPlus300HSStateMachineProxy()
        {
            // Dispose(false) does nothing, because all cleanup sits under cleanManaged.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool cleanManaged)
        {
            if (cleanManaged && !m_disposed)
            {
                // The poll is cancelled first so no status call is queued while the dispatcher and
                // machine are torn down.
                if (mStatusInvokeResult != null)
                {
                    mStatusInvokeResult.Cancel();
                }
                mStateMachine.ErrorLog -= new EventHandler<ErrorLogEventArgs>(mStateMachine_ErrorLog);
                mDispatcher.OnException -= new EventHandler<OnExceptionEventArgs>(mDispatcher_OnException);
                // The dispatcher is disposed before the machine, so no queued work runs against a
                // machine whose device is being released.
                mDispatcher.Dispose();
                mStateMachine.StateChanged -= new EventHandler<StateChangedEventArgs<ITriPlus300HSState>>(mStateMachine_StateChanged);
                // Disposing the machine releases the device through its own Dispose.
                mStateMachine.Dispose();

                m_disposed = true;
            }
        }
        #endregion
    }
}
