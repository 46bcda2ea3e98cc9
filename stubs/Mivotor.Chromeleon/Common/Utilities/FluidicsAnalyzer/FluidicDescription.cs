// Stand-in for the host kit's fluidics analyzer: the instrument's fluidic description (which modules there are and
// how their capillaries connect), read from its XML, and whether liquid can flow from one place to another.
// XML (plain form): <Fluidics><FlowUnit|Valve|Oven|Detector id= devicePath= serialNumber= prefix= states="A,B"
// origin="Target|Source"/>... <Connection from= to=/>...</Fluidics>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
    /// <summary>
    /// Reads each XML into flow units, valves, ovens and detectors by element name and skips any
    /// other element. Connections are kept as from/to id pairs, and invalid XML throws
    /// FluidicsAnalyzerException around the XmlException. A component without a prefix gets no
    /// FirmwareToken. HasPathBetween reduces a port or component to its owner's id, so inlet and
    /// outlet of one component count alike. It then searches breadth-first along connections only
    /// in their stated direction. It gives false for any other object.
    /// </summary>
    public enum OriginClass
    {
        Target = 0,
        Source = 1,
    }

    public class FirmwareToken
    {
        public FirmwareToken(string prefix)
        {
            Prefix = prefix;
        }

        public string Prefix { get; private set; }
    }

    /// <summary>A port of a component (its inlet or outlet).</summary>
    public class Port
    {
        public Port(Component owner)
        {
            Owner = owner;
        }

        public Component Owner { get; private set; }
    }

    public class Component
    {
        internal Component(XmlElement element)
        {
            Id = element.GetAttribute("id");
            DevicePath = element.GetAttribute("devicePath");
            SerialNumber = element.GetAttribute("serialNumber");
            string prefix = element.GetAttribute("prefix");
            FirmwareToken = prefix.Length == 0 ? null : new FirmwareToken(prefix);
            Origin = element.GetAttribute("origin") == "Source" ? OriginClass.Source : OriginClass.Target;
            InPort = new Port(this);
            OutPort = new Port(this);
        }

        public string Id { get; private set; }
        public string DevicePath { get; private set; }
        public string SerialNumber { get; private set; }
        public FirmwareToken FirmwareToken { get; private set; }
        public OriginClass Origin { get; private set; }
        public Port InPort { get; private set; }
        public Port OutPort { get; private set; }
    }

    public interface IValve
    {
        string SerialNumber { get; }
        FirmwareToken FirmwareToken { get; }
        IEnumerable<string> States { get; }
    }

    public class Valve : Component, IValve
    {
        internal Valve(XmlElement element)
            : base(element)
        {
            States = element.GetAttribute("states").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        public IEnumerable<string> States { get; private set; }
    }

    public class FluidicsAnalyzerException : Exception
    {
        public FluidicsAnalyzerException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class FluidicDescription
    {
        private readonly List<KeyValuePair<string, string>> m_Connections = new List<KeyValuePair<string, string>>();

        public FluidicDescription(IEnumerable<string> xmls)
        {
            List<Component> flowUnits = new List<Component>(), ovens = new List<Component>(), detectors = new List<Component>();
            List<IValve> valves = new List<IValve>();
            foreach (string xml in xmls)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(xml);
                }
                catch (XmlException ex)
                {
                    throw new FluidicsAnalyzerException("The fluidic description is no valid XML.", ex);
                }
                foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    switch (e.Name)
                    {
                        case "FlowUnit": flowUnits.Add(new Component(e)); break;
                        case "Valve": valves.Add(new Valve(e)); break;
                        case "Oven": ovens.Add(new Component(e)); break;
                        case "Detector": detectors.Add(new Component(e)); break;
                        case "Connection": m_Connections.Add(new KeyValuePair<string, string>(e.GetAttribute("from"), e.GetAttribute("to"))); break;
                    }
                }
            }
            FlowUnits = flowUnits;
            Valves = valves;
            Ovens = ovens;
            Detectors = detectors;
        }

        public IEnumerable<Component> FlowUnits { get; private set; }
        public IEnumerable<IValve> Valves { get; private set; }
        public IEnumerable<Component> Ovens { get; private set; }
        public IEnumerable<Component> Detectors { get; private set; }
        internal IEnumerable<KeyValuePair<string, string>> Connections { get { return m_Connections; } }
    }

    /// <summary>Follows the connections of a description.</summary>
    public class FluidicsAnalyzer
    {
        private readonly FluidicDescription m_Description;

        public FluidicsAnalyzer(FluidicDescription description)
        {
            m_Description = description;
        }

        public bool HasPathBetween(object from, object to)
        {
            string start = IdOf(from), end = IdOf(to);
            if (start == null || end == null)
                return false;
            HashSet<string> seen = new HashSet<string> { start };
            Queue<string> queue = new Queue<string>(seen);
            while (queue.Count > 0)
            {
                string id = queue.Dequeue();
                if (id == end)
                    return true;
                foreach (KeyValuePair<string, string> c in m_Description.Connections)
                    if (c.Key == id && seen.Add(c.Value))
                        queue.Enqueue(c.Value);
            }
            return false;
        }

        private static string IdOf(object item)
        {
            Port port = item as Port;
            if (port != null)
                return port.Owner.Id;
            Component component = item as Component;
            return component == null ? null : component.Id;
        }
    }
}
