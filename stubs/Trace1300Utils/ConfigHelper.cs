// Stand-in for the maker's Trace1300Utils.ConfigHelper and its driver requests: the configuration in the driver's configuration XML, and the requests to the driver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using GcUtils.ConfigurationHelper;

namespace Trace1300Utils
{
    /// <summary>The configuration lives in the element Trace1300Config under Configuration/Driver; the rest of the XML is kept.</summary>
    public class ConfigHelper
    {
        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(Trace1300Config),
            new[] { typeof(Trace1300DetectorConfig), typeof(TraceInletConfig), typeof(Trace1300ValveConfig), typeof(GDIConfig) });

        internal static string ToXml(Trace1300Config config)
        {
            var writer = new StringWriter();
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            using (var xml = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                s_Serializer.Serialize(xml, config, namespaces);
            return writer.ToString();
        }

        internal static Trace1300Config FromXml(string xml)
        {
            return (Trace1300Config)s_Serializer.Deserialize(new StringReader(xml));
        }

        /// <summary>The configuration held in the driver's configuration <paramref name="xml"/>.</summary>
        public Trace1300Config ExtractConfiguration(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode node = document.SelectSingleNode("/Configuration/Driver/Trace1300Config");
            if (node == null)
                throw new InvalidOperationException("The configuration holds no Trace1300Config.");
            return FromXml(node.OuterXml);
        }

        /// <summary><paramref name="xml"/> with its configuration replaced by <paramref name="config"/>.</summary>
        public string SetConfiguration(string xml, Trace1300Config config)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode driver = document.SelectSingleNode("/Configuration/Driver");
            var fragment = new XmlDocument();
            fragment.LoadXml(ToXml(config));
            XmlNode node = document.ImportNode(fragment.DocumentElement, true);
            XmlNode old = driver.SelectSingleNode("Trace1300Config");
            if (old == null)
                driver.AppendChild(node);
            else
                driver.ReplaceChild(node, old);
            return document.OuterXml;
        }

        /// <summary>The configuration's modules (oven, inlets, columns, detectors, heaters, relays, aux modules with their carriers and columns, valve oven); only those in use if asked.</summary>
        public List<ModuleConfig> GetModulesFromConfiguration(Trace1300Config config, bool isUsedOnly)
        {
            var modules = new List<ModuleConfig>();
            modules.Add(config.OvenConfig);
            modules.AddRange(config.InstalledInletConfigs);
            modules.AddRange(config.InstalledColumnConfigs);
            modules.AddRange(config.InstalledDetectorConfigs);
            modules.AddRange(config.InstalledAuxTempConfigs);
            modules.AddRange(config.InstalledRelayConfigs);
            modules.AddRange(config.InstalledAuxModuleConfigs);
            foreach (AuxModuleConfig aux in config.InstalledAuxModuleConfigs.Where(a => a != null))
                modules.AddRange(new ModuleConfig[] { aux.AuxPressure1, aux.AuxPressure2, aux.AuxPressure3, aux.AuxColumn1, aux.AuxColumn2, aux.AuxColumn3 });
            if (config.ValveOvenConfig != null)
            {
                modules.Add(config.ValveOvenConfig);
                modules.AddRange(config.ValveOvenConfig.InstalledAuxTempConfigs);
                modules.AddRange(config.ValveOvenConfig.InstalledRelayConfigs);
                modules.AddRange(config.ValveOvenConfig.InstalledValveConfigs);
            }
            return modules.Where(m => m != null && (!isUsedOnly || m.IsUsed)).ToList();
        }

        /// <summary>Whether the configuration knows valves (from version 2 on).</summary>
        public static bool IsValveConfigSupported(Trace1300Config config)
        {
            return config.ConfigVersion >= 2;
        }
    }

    public enum SendReceiveRequestType { RequestFileNames, GetConfiguration, SetConfiguration }

    /// <summary>A request to the driver, and its answer in the same object.</summary>
    public class SendReceiveRequest
    {
        public SendReceiveRequestType RequestType { get; set; }
        public Trace1300Config Config { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public List<string> DemoFileNames { get; set; }
    }

    /// <summary>A request as the XML text that goes to the driver, and back.</summary>
    public class SendReceiveHelper
    {
        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(SendReceiveRequest),
            new[] { typeof(Trace1300DetectorConfig), typeof(TraceInletConfig), typeof(Trace1300ValveConfig), typeof(GDIConfig) });

        public string Serialize(SendReceiveRequest request)
        {
            var writer = new StringWriter();
            s_Serializer.Serialize(writer, request);
            return writer.ToString();
        }

        public SendReceiveRequest Deserialize(string text)
        {
            return (SendReceiveRequest)s_Serializer.Deserialize(new StringReader(text));
        }
    }
}
