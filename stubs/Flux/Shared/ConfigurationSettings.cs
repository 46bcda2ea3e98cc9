// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.ConfigurationSettings: the pump's settings as its configuration holds them.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Flux.Rheos.Driver;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public class ConfigurationSettings
    {
        public string PumpModuleDeviceName { get; set; }
        public string PumpDeviceName { get; set; }
        public string SolventAName { get; set; }
        public string SolventBName { get; set; }
        public string SolventCName { get; set; }
        public string SolventDName { get; set; }
        public string PressureUnits { get; set; }
        public List<Channel> Channels { get; set; } = new List<Channel>();
        public List<InputPort> InputPorts { get; set; } = new List<InputPort>();

        [XmlIgnore]
        public TimeSpan HomeTriggerSignalDuration { get; set; }

        /// <summary>The duration as the XML holds it (XmlSerializer writes no TimeSpan).</summary>
        [XmlElement("HomeTriggerSignalDuration")]
        public string HomeTriggerSignalDurationText
        {
            get { return XmlConvert.ToString(HomeTriggerSignalDuration); }
            set { HomeTriggerSignalDuration = XmlConvert.ToTimeSpan(value); }
        }

        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        /// <summary>True until a pump has been confirmed with OK.</summary>
        public bool DefaultSettings { get; set; }
    }

    /// <summary>A signal the pump records.</summary>
    public class Channel
    {
        public string Id { get; set; }
        public bool Enabled { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A digital input of the pump.</summary>
    public class InputPort
    {
        public int Index { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
    }
}
