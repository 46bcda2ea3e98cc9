namespace Brimerel.TriPlus300HS.Configuration
{
    /// <summary>
    /// The layout of the sampler's round tray: its diameter, the vials per level and slice, where
    /// each slice starts and how each level is turned and spaced.
    /// </summary>
    public class TrayDescriptionProperties
    {
        public double Diameter { get; set; }
        public double RadiusIncrement { get; set; }
        public int NumberOfVialsPerSlice { get; set; }
        public int[] NumberOfVialsPerLevel { get; set; }
        public int[] StartingVialNumberPerSlice { get; set; }
        public double[] AngelOffsetPerLevel { get; set; }
    }
}
