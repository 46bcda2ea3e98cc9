/*
 * Event data for a state transition, holding the previous and the new TriPlusStateType; both are
 * fixed when the object is created.
 */
using System;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(TriPlusStateType oldState, TriPlusStateType newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public TriPlusStateType OldState { get; private set; }
        public TriPlusStateType NewState { get; private set; }
    }
}
