using System;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// The Vanquish sampler's configuration: the common parser's members plus what the sampler driver reads of its
    /// MainDevice (injection units, charger, barcode reader, temperature control, rack transfer) and its link.
    /// </summary>
    public class SamplerConfigurationParser : ConfigurationParser
    {
        public SamplerConfigurationParser(string configuration)
            : base(configuration)
        {
        }

        /// <summary>1 or 2 injection units (MainDevice InjectionUnits).</summary>
        public int NumberOfInjectionUnits
        {
            get { return Math.Max(1, Math.Min(2, IntDeviceParameter("MainDevice", "InjectionUnits", 1))); }
        }

        /// <summary>A rack charger is attached (MainDevice Charger).</summary>
        public bool ChargerEnabled
        {
            get { return DeviceFlag("Charger"); }
        }

        /// <summary>The charger's serial port; empty: the driver's virtual charger.</summary>
        public string ChargerCOMPort
        {
            get { return DeviceParameter("MainDevice", "ChargerCOMPort", string.Empty); }
        }

        public bool HasBarcodeReader
        {
            get { return DeviceFlag("BarcodeReader"); }
        }

        public bool HasTemperatureControl
        {
            get { return DeviceFlag("TemperatureControl"); }
        }

        public bool ExternalRackTransferSupport
        {
            get { return DeviceFlag("ExternalRackTransfer"); }
        }

        /// <summary>The USB product ID the real link opens (Communication PumpViewID).</summary>
        public int PumpViewID
        {
            get { return NumericCommunicationParameter("PumpViewID", 20487); }
        }

        /// <summary>The ID that tells the module apart on a shared link (Driver DeviceID).</summary>
        public string DeviceID
        {
            get { return DriverParameter("DeviceID", string.Empty); }
        }

        private bool DeviceFlag(string name)
        {
            bool value;
            return bool.TryParse(DeviceParameter("MainDevice", name, "false"), out value) && value;
        }
    }
}
