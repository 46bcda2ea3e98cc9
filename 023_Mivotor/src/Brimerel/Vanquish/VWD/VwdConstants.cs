/*
 * Holds the fixed detector values the DCR calculation reads: channel counts, default grating
 * constants, rate and wavelength limits per model, and the rate tables. The Legal tables are
 * ascending, which GetProposedDCRFromCalculatedDCR relies on. They add 2.5, 4.0 and 25.0 to the
 * steps of the matching Proposed tables.
 */
namespace Brimerel.Vanquish.VWD
{
    public class VwdConstants
    {
        public const string CMappedToFirmwareChannel = "MappedToFirmwareChannel=";

        public const int CNumberOfUvChannelsMulti = 4;
        public const int CNumberOfUvChannelsDual = 2;

        internal const double CGratingConstant_TransmissionRatio = 4.2;
        internal const double CGratingConstant_Grid = 1800;
        internal const double CDcrMaxDualChannelDetector = 125;
        internal const double CDcrMaxMultiChannelDetector = 250;

        /// <summary>
        /// CalculateMaxDCR accepts wavelengths from CWavelengthMin up to one of these maxima,
        /// chosen by detector model.
        /// </summary>
        internal const double CWavelengthMax_DualChannelDetector = 750;
        internal const double CWavelengthMax_MultiChannelDetector = 900;
        internal const double CWavelengthMin = 190;

        internal static double[] DcrsProposed250 = new[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 50.0, 100.0, 200.0, 250.0 };
        internal static double[] DcrsLegal250 = new[] { 0.2, 0.5,
                                                     1.0,
                                                     2.0, 2.5, 4.0, 5.0,
                                                     10.0, 20.0, 25.0, 50.0,
                                                     100.0, 200.0, 250.0 };

        public static double[] DcrsProposed125 = new[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 50.0, 100.0, 125.0 };
        public static double[] DcrsLegal125 = new[] { 0.2, 0.5,
                                                       1.0,
                                                       2.0, 2.5, 4.0, 5.0,
                                                       10.0, 20.0, 25.0, 50.0,
                                                       100.0, 125.0, };

    }
}
