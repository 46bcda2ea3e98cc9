namespace Brimerel.Drivers.Libraries.StateMachine
{
    using System;

    /// <summary>
    /// Interface that exposes methods accessible by the users of the state machine
    /// </summary>
    /// <typeparam name="T">Type of the state classes that are used</typeparam>
    /// <remarks>This manages user requests, and then calls CurrentState methods.</remarks>
    public interface IUserSideStateMachine<T> : IDisposable
    {
        /// <summary>
        /// Initializes the state machine.
        /// </summary>
        /// <param name="initialState">The starting state.</param>
        void Initialize(T initialState);

        /// <summary>
        /// Gets the current state.
        /// </summary>
        T CurrentState { get; }

        /// <summary>
        /// Physically occurs when a State change takes place.
        /// </summary>
        event EventHandler<StateChangedEventArgs<T>> StateChanged;
    }
}
