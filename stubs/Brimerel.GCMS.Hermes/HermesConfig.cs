// Stand-in for the maker's Brimerel.GCMS.Hermes.HermesConfig (with Brimerel.GCMS.GC's enums): the GC's configuration, its XML form and its report lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace Brimerel.GCMS.GC
{
    public enum InletType { None, SSL, PTV, OnColumn, PKD }

    public enum DetectorType { None, FID, ECD, NPD, FPD, TCD, MS }
}

namespace Brimerel.GCMS.Hermes
{
    public class InletConfig
    {
        public GC.InletType InletType { get; set; }
        public string Name { get; set; }
    }

    public class DetectorConfig
    {
        public GC.DetectorType DetectorType { get; set; }
        public string ChannelName { get; set; }
    }

    /// <summary>The GC's configuration: device, address, the two inlets and detectors, handshake, valve oven, aux heater and aux carrier.</summary>
    public class HermesConfig
    {
        public string DeviceName { get; set; } = "GC";

        [XmlIgnore]
        public IPAddress IPAddress { get; set; } = IPAddress.Loopback;

        /// <summary>The address as the XML holds it.</summary>
        [XmlElement("IPAddress")]
        public string IPAddressText
        {
            get { return IPAddress.ToString(); }
            set { IPAddress = IPAddress.Parse(value); }
        }

        public InletConfig[] Inlet { get; set; } = { new InletConfig(), new InletConfig() };
        public DetectorConfig[] Detector { get; set; } = { new DetectorConfig(), new DetectorConfig() };
        public bool StartInEnabled { get; set; } = true;
        public bool ReadyOutEnabled { get; set; } = true;
        public bool ValveOvenInstalled { get; set; }
        public double ValveOvenTemperature { get; set; }
        public double AuxTemperature { get; set; }
        public string AuxCarrierGas { get; set; } = "He";

        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(HermesConfig));

        /// <summary>The configuration in <paramref name="xml"/>, with two inlets and two detectors; null where it can't be read.</summary>
        public static HermesConfig ReadAdjustXML(string xml)
        {
            try
            {
                var config = (HermesConfig)s_Serializer.Deserialize(new StringReader(xml));
                config.Inlet = Adjust(config.Inlet);
                config.Detector = Adjust(config.Detector);
                return config;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static T[] Adjust<T>(T[] items) where T : new()
        {
            var list = new List<T>(items ?? new T[0]);
            while (list.Count < 2)
                list.Add(new T());
            return list.GetRange(0, 2).ToArray();
        }

        public bool WriteXML(out string xml)
        {
            var writer = new StringWriter();
            s_Serializer.Serialize(writer, this);
            xml = writer.ToString();
            return true;
        }

        /// <summary>Adds the report lines of the configuration.</summary>
        public void AppendConfigText(List<string> lines)
        {
            lines.Add("Device name: " + DeviceName);
            lines.Add("IP address: " + IPAddress);
            for (int i = 0; i < 2; i++)
                lines.Add((i == 0 ? "Front" : "Back") + " inlet: " + Inlet[i].InletType + (Inlet[i].InletType == GC.InletType.None ? "" : " (" + Inlet[i].Name + ")"));
            for (int i = 0; i < 2; i++)
                lines.Add("Detector " + (i + 1) + ": " + Detector[i].DetectorType + (Detector[i].DetectorType == GC.DetectorType.None ? "" : " (" + Detector[i].ChannelName + ")"));
            lines.Add("Start in: " + (StartInEnabled ? "on" : "off") + ", ready out: " + (ReadyOutEnabled ? "on" : "off"));
            lines.Add("Valve oven: " + (ValveOvenInstalled ? ValveOvenTemperature + " °C" : "not installed"));
            lines.Add("Aux temperature: " + AuxTemperature + " °C");
            lines.Add("Aux carrier gas: " + AuxCarrierGas);
        }
    }
}
