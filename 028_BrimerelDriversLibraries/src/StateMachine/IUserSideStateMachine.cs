namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// User side interface for the state machine.
    /// </summary>
    /// <typeparam name="T">State type.</typeparam>
    public interface IUserSideStateMachine<T> : IStateMachine<T>
        where T : class
    {
        /// <summary>
        /// Initializes the state machine with the provided context and
        /// initial state.
        /// <para />
        /// Must be called before using the <see cref="IStateMachine{T}"/>
        /// features.
        /// </summary>
        /// <param name="initialState">Initial state.</param>
        void Initialize( T initialState );
    }

    /// <summary>
    /// State-side interface for the state machine.
    /// </summary>
    /// <typeparam name="T">State type.</typeparam>
    public interface IStatesideStateMachine<T> : IStateMachine<T>
        where T : class
    {
        /// <summary>
        /// Changes the active state to the provided one.<para />
        /// Typical usage :
        /// <example>
        /// <code>
        /// stateMachine.ChangeState(state);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="newState">The new active state.</param>
        void ChangeState( T newState );
    }
}
