namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// This interface contains the methods that can be used by the State Machine
    /// Context or State instances.
    /// </summary>
    /// <typeparam name="T">State type.</typeparam>
    public interface IStateMachine<T>
        where T : class
    {
        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The current state.</value>
        T CurrentState { get; }

        /// <summary>
        /// This event is raised as soon as the state machine changes to a
        /// different state.<para />
        /// The event argument is a <see cref="StateChangedEventArgs{T}"/>
        /// instance.
        /// </summary>
        event System.EventHandler<StateChangedEventArgs<T>> StateChanged;
    }
}
