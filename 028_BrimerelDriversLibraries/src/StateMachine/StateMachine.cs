namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// This class provides a state machine implementation.<para />
    /// This class manages states change by notifying the current states of
    /// <see cref="IState.EnterState"/>, <see cref="IState.LeaveState"/> states
    /// transitions each time a change occurs.
    /// </summary>
    /// <typeparam name="T">The type of state handled by this machine.</typeparam>
    public class StateMachine<T> : IUserSideStateMachine<T>, System.IDisposable, IStatesideStateMachine<T>
        where T : class
    {
        // Call current state's EnterState() method.
        void EnterState()
        {
            (CurrentState as IState).EnterState();
        }

        // Call current state's LeaveState() method.
        void LeaveState()
        {
            // States must implement IState; otherwise the as cast yields null. The null check
            // covers a machine that was never initialized.
            if ( CurrentState != null )
            {
                ( CurrentState as IState ).LeaveState();
            }
        }

        // Call the StateChanged event from the object.
        /// <summary>
        /// Handles a state changed event.
        /// </summary>
        /// <param name="previousState">The previous state.</param>
        /// <param name="newState">The new state.</param>
        protected void OnStateChanged( T previousState, T newState )
        {
            // Handlers run synchronously on the caller's thread, before the new state's
            // EnterState.
            if ( StateChanged != null )
            {
                StateChanged( this, new StateChangedEventArgs<T>( previousState, newState ) );
            }
        }

        /// <summary>
        /// Object finalizer.
        /// </summary>
        ~StateMachine()
        {
            // Passes false, so states are never left from the finalizer thread.
            Dispose( false );
        }

        /// <summary>
        /// Initialize the context to the given state.
        /// </summary>
        /// <param name="initialState">Initial state of the context.</param>
        public void Initialize( T initialState )
        {
            // Does not call LeaveState on any state already current. The event reports a null
            // previous state.
            CurrentState = initialState;
            OnStateChanged( null, CurrentState );
            EnterState();
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        public T CurrentState { get; private set; }

        /// <summary>
        /// This event is raised as soon as the state machine changes to a
        /// different state.
        /// </summary>
        /// <value>The StateChanged event.</value>
        public event System.EventHandler<StateChangedEventArgs<T>> StateChanged;

        /// <summary>
        /// Change the state of this stateMachine.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void ChangeState( T newState )
        {
            T oldState = CurrentState;
            // The order matters: the old state leaves while still current, then the event fires
            // with CurrentState already set, then the new state enters. Passing the current state
            // again leaves it and re-enters it.
            LeaveState();
            CurrentState = newState;
            OnStateChanged( oldState, CurrentState );
            EnterState();
        }

        /// <summary>
        /// Cleans up managed and unmanaged resources if needed.
        /// </summary>
        /// <param name="cleanManaged">If true, then managed and unmanaged resources
        /// will be cleaned. Otherwise, it will only clean the unmanaged
        /// resources.</param>
        protected virtual void Dispose( bool cleanManaged )
        {
            if ( cleanManaged )
            {
                // Leaves the current state but keeps it as CurrentState, so a second Dispose calls
                // LeaveState again.
                LeaveState();
            }
        }

        #region IDisposable implementation
        /// <summary>
        /// Cleans up managed and unmanaged resources if needed.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }
        #endregion
    }
}
