namespace Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn {
    /// <summary>
    /// The detector's detection modes, as the DetectionMode property numbers them: both lamps, the
    /// UV lamp only, the visible lamp only.
    /// </summary>
    public enum SDetectionMode {
        Normal = 0,
        UV_only = 1,
        VIS_only = 2,
    }
}
