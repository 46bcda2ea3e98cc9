// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.ConfigurationSettingsHelper: the settings read from and written into the driver's configuration XML.
using System.Collections.Generic;
using System.Xml;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    /// <summary>The settings live in the element ConfigurationSettings under Configuration/Driver; the rest of the XML is kept.</summary>
    public static class ConfigurationSettingsHelper
    {
        public static string DefaultConfigurationXml
        {
            get { return SaveConfigurationSettings("<Configuration><Driver /></Configuration>", GetDefaultConfigurationSettings()); }
        }

        public static ConfigurationSettings GetDefaultConfigurationSettings()
        {
            return new ConfigurationSettings
            {
                PumpModuleDeviceName = "PumpModule",
                PumpDeviceName = "Pump",
                SolventAName = "A",
                SolventBName = "B",
                SolventCName = "C",
                SolventDName = "D",
                PressureUnits = "bar",
                Channels = new List<Channel>
                {
                    new Channel { Id = "Pressure", Type = "Pressure", Name = "Pressure", Enabled = true },
                    new Channel { Id = "Flow", Type = "Flow", Name = "Flow", Enabled = false },
                },
                HomeTriggerSignalDuration = System.TimeSpan.FromMilliseconds(100),
                DefaultSettings = true,
            };
        }

        /// <summary>The settings in <paramref name="xml"/>; the defaults where it holds none.</summary>
        public static ConfigurationSettings LoadConfigurationSettings(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode node = document.SelectSingleNode("/Configuration/Driver/ConfigurationSettings");
            return node == null ? GetDefaultConfigurationSettings() : ObjectSerializer.Deserialize<ConfigurationSettings>(node.OuterXml);
        }

        /// <summary><paramref name="xml"/> with its settings replaced by <paramref name="settings"/>.</summary>
        public static string SaveConfigurationSettings(string xml, ConfigurationSettings settings)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode driver = document.SelectSingleNode("/Configuration/Driver");
            XmlNode old = driver.SelectSingleNode("ConfigurationSettings");
            var fragment = new XmlDocument();
            fragment.LoadXml(ObjectSerializer.Serialize(settings));
            XmlNode node = document.ImportNode(fragment.DocumentElement, true);
            if (old == null)
                driver.AppendChild(node);
            else
                driver.ReplaceChild(node, old);
            return document.OuterXml;
        }
    }
}
