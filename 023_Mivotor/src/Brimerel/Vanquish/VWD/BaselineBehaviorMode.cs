namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Baseline Behavior Mode Enumeration
    /// </summary>
    public enum BaselineBehaviorMode
    {
        /// <summary>Option list value is Free</summary>
        Free,
        /// <summary>Option list value is Append</summary>
        Append,
        /// <summary>Option list value is Zero</summary>
        Zero,
    }
}
