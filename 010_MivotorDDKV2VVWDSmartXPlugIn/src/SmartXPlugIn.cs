/*
 * Holds the driver identifier and the symbol-name strings that the plug-in's tasks look up under a
 * device symbol. The calibration and verification tasks read Ready from here, and the shutter task
 * reads Delay. VVWDDetectorDeviceComponent declares its own nested SymbolName class, which hides
 * this one inside that class.
 */
namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    internal static class DriverID
    {
        public const string VVWD = "Brimerel.Vanquish.VWD";
    }

    internal static class SymbolName
    {
        // VVWD method commands
        public const string Delay = "Delay";
        public const string Wavelength = "Wavelength";
        public const string DataCollectionRate = "Data_Collection_Rate";
        public const string ResponseTime = "ResponseTime";
        public const string PeakWidth = "PeakWidth";

        public const string Autozero = "Autozero";
        public const string Ready = "Ready";

        // Property symbols
        public const string UV_Lamp = "UV_Lamp";
        public const string Visible_Lamp = "Visible_Lamp";
        /// <summary>
        /// These two names contain a dot, unlike the other entries.
        /// </summary>
        public const string Noise_UpperLimit = "Noise.UpperLimit";
        public const string Drift_UpperLimit = "Drift.UpperLimit";

        public const string UVLampIntensity = "UVRelIntensity";
        public const string VisibleLampIntensity = "VISRelIntensity";

        // Hardware wellness symbol
        public const string _Wellness = "_Wellness";

        // Property for checking lamp on hours
        public const string VISLampOnTime = "VISLampOnTime";
        public const string UVLampOnTime = "UVLampOnTime";
    }
}
