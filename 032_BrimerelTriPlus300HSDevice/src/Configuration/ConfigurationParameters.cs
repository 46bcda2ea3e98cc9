/*
 * Holds the driver's settings as the public read-write properties of one class, and moves them
 * between objects, XML text and a comparison with the settings read from the instrument.
 * Settings() is the one list that the copy constructor, SerializeToXml and DeserializeFromXml all
 * walk, so a new public read-write property is copied, written and read back with no further code.
 * Each setting is stored as a child element named after its property. The value is written with
 * the invariant culture and read back through the property type's TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Brimerel.TriPlus300HS.Configuration
{
    /// <summary>
    /// The driver's configuration: the instrument's address and demo flag, the settings read from the
    /// instrument, and the actions a run takes. Kept in the configuration XML as one element per setting.
    /// </summary>
    public class ConfigurationParameters
    {
        /// <summary>
        /// The root name is used only when writing. DeserializeFromXml accepts any root element and
        /// reads only the child elements it finds by property name.
        /// </summary>
        private const string RootName = "TriPlus300HSConfiguration";

        /// <summary>
        /// Properties not set here keep their type defaults: false for the flags and 0 for the
        /// enums.
        /// </summary>
        public ConfigurationParameters()
        {
            DeviceName = "TriPlus300HS";
            IPAddress = "127.0.0.1";
            SHSFirmwareVersion = string.Empty;
            SHSSerialNumber = string.Empty;
        }

        /// <summary>
        /// Values are assigned as they are, so the two objects share any reference-typed value.
        /// </summary>
        public ConfigurationParameters(ConfigurationParameters configuration)
        {
            foreach (PropertyInfo property in Settings())
                property.SetValue(this, property.GetValue(configuration, null), null);
        }

        public string DeviceName { get; set; }
        public string IPAddress { get; set; }
        public bool IsDemoModeActive { get; set; }
        public bool EnableDebugMode { get; set; }
        public string SHSFirmwareVersion { get; set; }
        public string SHSSerialNumber { get; set; }
        public PressureUnitType PressureUnit { get; set; }
        public ASSamplerType SamplerType { get; set; }
        public TrayCapacityType TrayCapacity { get; set; }
        public bool Barcode { get; set; }
        public RelayStateType ReadyIn { get; set; }
        public RelayStateType StartOut { get; set; }
        public LeakTestInRun LeakTest { get; set; }
        public MissingVialInRun MissingVial { get; set; }
        public WrongVialSizeInRun WrongVialSize { get; set; }
        public CarrierGasControlType CarrierGasControl { get; set; }

        private static IEnumerable<PropertyInfo> Settings()
        {
            // Without the CanRead/CanWrite filter a get-only property would reach SetValue and
            // throw. Reflection does not promise any property order, so the element order in the
            // XML can vary. Reading is unaffected because it looks elements up by name.
            return typeof(ConfigurationParameters).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
        }

        public string SerializeToXml()
        {
            var root = new XElement(RootName);
            foreach (PropertyInfo property in Settings())
                root.Add(new XElement(property.Name, Convert.ToString(property.GetValue(this, null), CultureInfo.InvariantCulture)));
            return root.ToString();
        }

        /// <summary>Reads the settings the XML holds into this object; a setting it lacks keeps its value.</summary>
        public void DeserializeFromXml(string xml)
        {
            // Malformed XML throws here, before any property changes. A value that its converter
            // rejects throws later, after the earlier properties in the loop have already been
            // set.
            XElement root = XElement.Parse(xml);
            foreach (PropertyInfo property in Settings())
            {
                XElement element = root.Element(property.Name);
                if (element != null)
                    property.SetValue(this, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Value), null);
            }
        }

        /// <summary>
        /// The settings of this configuration that the instrument's (read from it) contradicts. Firmware
        /// and serial number are checked only where this configuration names them.
        /// </summary>
        public IEnumerable<FeatureToCheck> CheckConfigurationIsCompatible(ConfigurationParameters instrument)
        {
            var mismatches = new List<FeatureToCheck>();
            // The serial number is compared only when this configuration has one, and the string
            // comparison is ordinal and case-sensitive.
            if (!string.IsNullOrEmpty(SHSSerialNumber) && SHSSerialNumber != instrument.SHSSerialNumber)
                mismatches.Add(FeatureToCheck.SerialNumber);
            // ValidFirmware and Firmware are never both reported. For example, a configuration
            // with "1.2" against an instrument reporting "" gives ValidFirmware only.
            if (string.IsNullOrEmpty(instrument.SHSFirmwareVersion))
                mismatches.Add(FeatureToCheck.ValidFirmware);
            else if (!string.IsNullOrEmpty(SHSFirmwareVersion) && SHSFirmwareVersion != instrument.SHSFirmwareVersion)
                mismatches.Add(FeatureToCheck.Firmware);
            if (PressureUnit != instrument.PressureUnit)
                mismatches.Add(FeatureToCheck.PressureUnit);
            if (SamplerType != instrument.SamplerType)
                mismatches.Add(FeatureToCheck.SamplerType);
            if (Barcode != instrument.Barcode)
                mismatches.Add(FeatureToCheck.Barcode);
            if (TrayCapacity != instrument.TrayCapacity)
                mismatches.Add(FeatureToCheck.TrayCapacity);
            if (CarrierGasControl != instrument.CarrierGasControl)
                mismatches.Add(FeatureToCheck.CarrierGasControl);
            // The run actions and relay states are not compared with the instrument. They only
            // have to be defined members of their enums.
            if (!Enum.IsDefined(typeof(MissingVialInRun), MissingVial))
                mismatches.Add(FeatureToCheck.MissingVial_ActionIsValid);
            if (!Enum.IsDefined(typeof(LeakTestInRun), LeakTest))
                mismatches.Add(FeatureToCheck.LeakTest_ActionIsValid);
            if (!Enum.IsDefined(typeof(WrongVialSizeInRun), WrongVialSize))
                mismatches.Add(FeatureToCheck.WrongVialSize_ActionIsValid);
            if (!Enum.IsDefined(typeof(RelayStateType), ReadyIn))
                mismatches.Add(FeatureToCheck.ReadyIn_ActionIsValid);
            if (!Enum.IsDefined(typeof(RelayStateType), StartOut))
                mismatches.Add(FeatureToCheck.StartOut_ActionIsValid);
            // An empty list means no mismatch was found. Entries appear in the order of the checks
            // above.
            return mismatches;
        }
    }
}
