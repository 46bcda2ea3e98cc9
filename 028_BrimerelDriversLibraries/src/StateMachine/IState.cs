namespace Brimerel.Drivers.Libraries.StateMachine
{
    /// <summary>
    /// Interface that has to be implemented by every state classes
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Enters state
        /// </summary>
        void EnterState();

        /// <summary>
        /// Leaves state
        /// </summary>
        void LeaveState();
    }
}
