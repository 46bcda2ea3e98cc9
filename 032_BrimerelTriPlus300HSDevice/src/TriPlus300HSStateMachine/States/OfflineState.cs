using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States
{
    /// <summary>
    /// The initial state. Connect is the only way out of it.
    /// </summary>
    internal class OfflineState : BaseTriPlusState
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineState"/> class.
        /// </summary>
        /// <param name="owner"></param>
        public OfflineState(ITriPlus300HSStateSideStateMachine owner) : base(owner) 
        {
        }

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public override TriPlusStateType StateType
        {
            get { return TriPlusStateType.Offline; }
        }

        public override void EnterState()
        {
            // The device is released on every entry. base.EnterState is not needed, because the
            // flag on a new state object is already false.
            Owner.DestroyTriPlus300HS();
        }

        public override void Connect(string ipAdress)
        {
            // The address is not compared: any Connect starts a fresh connection.
            ChangeState(new ConnectingState(Owner, ipAdress));
        }

    }
}
