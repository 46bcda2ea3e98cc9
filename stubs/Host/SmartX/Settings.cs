// Stand-in for the host program's SmartX settings of one method kind: makes the nodes and types, and registers the devices.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    public class Settings : ISmartXSettings
    {
        private readonly SmartXHost m_Host;
        private readonly List<DeviceNode> m_Devices = new List<DeviceNode>();
        private readonly List<SettingsNode> m_Nodes = new List<SettingsNode>();

        public Settings(SmartXHost host)
        {
            m_Host = host;
        }

        /// <summary>The registered devices' nodes, in order of registration.</summary>
        public IEnumerable<DeviceNode> Devices { get { return m_Devices; } }

        /// <summary>Every node made here, whether or not it stands in a tree.</summary>
        public IEnumerable<SettingsNode> Nodes { get { return m_Nodes; } }

        private T Add<T>(T node) where T : SettingsNode
        {
            m_Nodes.Add(node);
            return node;
        }

        public ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
        {
            return new NumericType(range.Minimum, range.Maximum, digits, unit, discreteValues);
        }

        public ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit)
        {
            return CreateNumericType(range, digits, unit, null);
        }

        /// <summary>A rack position is a number from 1 up; this host keeps no rack layout.</summary>
        public ITypeNumeric CreateRackPositionType(IDevice samplerDevice)
        {
            return new NumericType(1, int.MaxValue, 0, null);
        }

        public ITypeString CreateStringType()
        {
            return StringType.Instance;
        }

        public ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues)
        {
            return StringType.Instance;
        }

        public IRange<double> CreateRange(double minimum, double maximum)
        {
            return new NumericType(minimum, maximum, 0, null);
        }

        public ISmartXDeviceNode RegisterDevice(DeviceCategory category, ISymbol deviceSymbol)
        {
            var node = Add(new DeviceNode(category, deviceSymbol, m_Host.DriverID, m_Host.BaseMethod));
            node.SetSelectable(true);
            m_Devices.Add(node);
            return node;
        }

        public ISmartXCategoryNode CreateCategoryNode(SettingsID id, string displayName)
        {
            return Add(new SettingsNode(id.UniquePath, displayName, m_Host.BaseMethod));
        }

        public ISmartXCategoryNode CreateCategoryNode(ISymbol deviceSymbol, string userId, string displayName, string helpText)
        {
            var node = CreateCategoryNode(new SettingsID(deviceSymbol, userId), displayName);
            node.HelpText = helpText;
            return node;
        }

        public ISmartXParameterNode CreateParameterNode(SettingsID id, string displayName, IType type, object defaultValue)
        {
            return Add(new ValueNode(id.UniquePath, displayName, type, null, defaultValue, m_Host.BaseMethod));
        }

        public ISmartXPropertyNode CreatePropertyNode(IProperty property, string displayName, object defaultValue)
        {
            return CreatePropertyNode(new SettingsID(property), property, displayName, defaultValue);
        }

        public ISmartXPropertyNode CreatePropertyNode(IProperty property, string displayName)
        {
            return CreatePropertyNode(property, displayName, null);
        }

        public ISmartXPropertyNode CreatePropertyNode(SettingsID id, IProperty property, string displayName, object defaultValue)
        {
            return Add(new ValueNode(id.UniquePath, displayName, property.ValueType, property, defaultValue, m_Host.BaseMethod));
        }

        /// <summary>ArgumentException when the symbol table has no property at that path.</summary>
        public ISmartXPropertyNode CreatePropertyNode(string propertyPath, string displayName, object defaultValue)
        {
            var property = m_Host.SymbolTable.Child(propertyPath) as IProperty;
            if (property == null)
                throw new ArgumentException("No property " + propertyPath + ".", "propertyPath");
            return CreatePropertyNode(property, displayName, defaultValue);
        }

        public ISmartXCustomGradientNode CreateCustomGradientNode(SettingsID id, ISymbol flowDevice, string displayName)
        {
            return Add(new CustomGradientNode(id.UniquePath, flowDevice, displayName, m_Host.BaseMethod));
        }

        public ISmartXCustomDialogNode CreateCustomDialogNode(SettingsID id, string displayName)
        {
            return Add(new SettingsNode(id.UniquePath, displayName, m_Host.BaseMethod));
        }

        public IEnumerable<ISymbol> GetRegisteredDevices(DeviceCategory category)
        {
            return GetRegisteredDeviceNodes(category).Select(n => n.DeviceSymbol);
        }

        public IEnumerable<ISmartXDeviceNode> GetRegisteredDeviceNodes(DeviceCategory category)
        {
            return m_Devices.Where(n => n.DeviceCategory == category).Cast<ISmartXDeviceNode>();
        }

        /// <summary>Of the nodes, only the one selected stays selected: selecting one deselects the others.</summary>
        public void CreateSingleSelectionGroup(IEnumerable<ISmartXSettingsNode> controlledNodes, ISmartXSettingsNode initalSelectedNode)
        {
            var nodes = controlledNodes.Cast<SettingsNode>().ToList();
            foreach (var node in nodes)
            {
                node.SetSelectable(node == initalSelectedNode);
                var selected = node;
                node.SelectedChanged += (s, e) =>
                {
                    if (selected.Selected)
                        foreach (var other in nodes.Where(n => n != selected && n.Selected))
                            other.Select(false);
                };
            }
        }
    }
}
