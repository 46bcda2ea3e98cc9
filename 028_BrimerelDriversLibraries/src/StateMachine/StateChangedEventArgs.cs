namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// This class provides information about the state changed event, raised
    /// by a state machine.
    /// </summary>
    /// <typeparam name="T">The type of the state managed by the state machine.</typeparam>
    public class StateChangedEventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="StateChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="previousState">Previous state.</param>
        /// <param name="newState">New state.</param>
        public StateChangedEventArgs( T previousState, T newState )
        {
            // PreviousState is null for the event raised by Initialize, since there is no earlier
            // state.
            PreviousState = previousState;
            NewState = newState;
        }

        /// <summary>
        /// Gets the previous state.
        /// </summary>
        /// <value>The previous state.</value>
        public T PreviousState { get; private set; }

        /// <summary>
        /// Gets the new state.
        /// </summary>
        /// <value>The new state.</value>
        public T NewState { get; private set; }
    }
}
