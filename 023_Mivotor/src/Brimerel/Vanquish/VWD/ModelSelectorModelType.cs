namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Model Type Identifiers for Multi Channel Detector.
    /// </summary>  
    public enum ModelSelectorModelType
    {
        /// <summary>Option list value is Dual Channel Detector</summary>
        DualChannelDetector,
        /// <summary>Option list value is Multi Channel Detector</summary>
        MultiChannelDetector
    }
}
