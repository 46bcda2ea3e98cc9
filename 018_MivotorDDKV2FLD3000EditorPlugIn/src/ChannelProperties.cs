namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    /// <summary>
    /// The names of the properties the channel page writes, on the detector or on its channels.
    /// ChannelPage.GetPageSteps reads the public static fields by reflection: their values are the
    /// names of the steps taken out of the method when 2D acquisition is switched off.
    /// </summary>
    internal static class ChannelProperties
    {
        public static readonly string ExWavelength = "ExWavelength";
        public static readonly string EmWavelength = "EmWavelength";
        public static readonly string Sensitivity = "Sensitivity";
        public static readonly string Pmt = "PMT";
        public static readonly string FilterWheel = "FilterWheel";
        public static readonly string ResponseTime = "ResponseTime";
        public static readonly string MultiChannelPerformance = "MultiChannelPerformance";
    }
}
