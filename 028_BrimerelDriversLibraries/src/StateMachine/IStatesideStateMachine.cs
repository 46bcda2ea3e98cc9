namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// Interface that exposes methods accessible from the state classes
    /// </summary>
    /// <typeparam name="T">Type of the state classes that are used</typeparam>
    /// <remarks>This manage state change.</remarks>
    public interface IStatesideStateMachine<T>
    {
        /// <summary>
        /// Change current state (with a defined new state).
        /// </summary>
        /// <param name="newState">The new state to change for.</param>
        void ChangeState(T newState);
    }
}
