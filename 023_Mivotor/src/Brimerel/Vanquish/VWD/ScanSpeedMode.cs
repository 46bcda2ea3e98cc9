namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Enum of the scan state
    /// </summary>
    public enum ScanSpeedMode
    {
        /// <summary>
        /// Option list value is User
        /// </summary>       
        User = 0,
        /// <summary>
        /// Option list value is High resolution
        /// </summary>       
        HighResolution,
        /// <summary>
        /// Option list value is Slow
        /// </summary>       
        Slow,
        /// <summary>
        /// Option list value is Standard
        /// </summary>       
        Standard,
        /// <summary>
        /// Option list value is Fast
        /// </summary>       
        Fast,
        /// <summary>
        /// Option list value is Maximum
        /// </summary>       
        Maximum
    }
}
