namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// There are 3 different settings. Off, By Peak and By Time.
    /// </summary>

    public enum FractionCollectionMode
    {
        /// <summary>
        /// No Fractionation. No peaks are detected on raw data <see cref="FractionCollectionMode"/>
        /// </summary>
        Off = 0,
        /// <summary>
        /// Fractionation is done by Peak detection. Peaks are detected on raw data <see cref="FractionCollectionMode"/>
        /// </summary>
        ByPeak = 1,
        /// <summary>
        /// Fractionation is done by Time. No Peaks are detected on raw data. <see cref="FractionCollectionMode"/>
        /// </summary>
        ByTime = 2
    }
}
