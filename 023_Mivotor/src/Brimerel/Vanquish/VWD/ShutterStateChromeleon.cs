namespace Brimerel.Vanquish.VWD
{
    #region Public

    /// <summary>
    /// The C# enum representation of the Shutter chromeleon definition
    /// </summary>
    public enum ShutterStateChromeleon
    {
        /// <summary>
        /// The shutter is open.
        /// </summary>
        Open = 0,
        /// <summary>
        /// The shutter is closed.
        /// </summary>
        Closed
    }

    #endregion
}
