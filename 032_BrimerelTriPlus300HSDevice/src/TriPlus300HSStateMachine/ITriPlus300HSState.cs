using Brimerel.Drivers.Libraries.StateMachine;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    /// <summary>
    /// A state of the TriPlus 300 HS state machine: the user-side calls it answers, and the
    /// enter/leave pair the machine calls on it.
    /// </summary>
    public interface ITriPlus300HSState : ITriPlusUserSideState, IState
    {
    }
}
