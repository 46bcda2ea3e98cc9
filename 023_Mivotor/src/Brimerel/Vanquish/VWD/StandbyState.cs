namespace Brimerel.Vanquish.VWD
{
    #region Public
    /// <summary>
    /// The C# enum representation of the StandbyState chromeleon definition
    /// </summary>
    public enum StandbyState
    {
        /// <summary>
        /// The device is not in standby.
        /// </summary>
        NoStandby = 0,
        /// <summary>
        /// The device is in standby.
        /// </summary>
        Standby,
        /// <summary>
        /// The device is in extended standby.
        /// </summary>
        StandbyExtended,
        /// <summary>
        /// The device is waiting up to go out of standby.
        /// </summary>
        WakingUp,
        /// <summary>
        /// The device is waiting up to enter to standby.
        /// </summary>
        EnteringStandby,
    }
    #endregion
}
