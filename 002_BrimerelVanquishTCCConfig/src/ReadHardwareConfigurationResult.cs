/*
 * Carries hardware details read from a controller: model, firmware and serial identity, which
 * heaters are available, the valve type at each position and a per-column availability array.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Xml.Serialization;

    using Brimerel.Vanquish.Utils;

    [XmlRoot]
    public class ReadHardwareConfigurationResult
    {
        public string ModelNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public int FeatureCapabilities { get; set; }

        public string SerialNumber { get; set; }

        public bool PCCAvailable { get; set; }

        public bool PreHeatAAvailable { get; set; }

        public bool PreHeatBAvailable { get; set; }

        public Vanquish_ValveType UpperValve { get; set; }

        public Vanquish_ValveType LowerValve { get; set; }

        /// <summary>
        /// Holds one flag per column, and its length comes from the XML.
        /// </summary>
        public bool[] ColumnsAvailable { get; set; }
    }
}
