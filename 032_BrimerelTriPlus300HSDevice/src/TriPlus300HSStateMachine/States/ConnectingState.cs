using Brimerel.Drivers.Libraries;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine.States
{
    /// <summary>
    /// Transient state. Entering it builds and initializes the device, then moves straight to Idle
    /// or to Offline.
    /// </summary>
    internal class ConnectingState : BaseTriPlusState
    {
        /// <summary>
        /// The IP Address
        /// </summary>
        protected string mIpAddress;
         /// <summary>
        /// Initializes a new instance of the <see cref="ConnectingState"/> class.
        /// </summary>
        /// <param name="owner">State Machine.</param>
        /// <param name="ipAddress">The IP Address.</param>
        public ConnectingState(ITriPlus300HSStateSideStateMachine owner, string ipAddress) : base(owner) 
        {
            mIpAddress = ipAddress;
        }

        /// <summary>
        /// Entered this instance.
        /// </summary>
        public override void EnterState()
        {
            try
            {
                Owner.CreateTriPlus300HS();

                Owner.TriPlus300HS.Initialize(mIpAddress);
                // Idle keeps the address, so a later Connect to the same address is ignored.
                ChangeState(new IdleState(Owner, mIpAddress));
            }
            catch (DriverException)
            {
                // Only DriverException is caught; other exceptions propagate out of the
                // transition. Entering Offline disposes the device that was partly built.
                ChangeState(new OfflineState(Owner));
            }
        }

        /// <summary>
        /// Gets the state type.
        /// </summary>
        /// <value>The state type.</value>
        public override TriPlusStateType StateType
        {
            get { return TriPlusStateType.Connecting; }
        }
    }
}
