/*
 * Manages a device's XML element. It is either a clone of a template, which Create appends to a
 * device list, or an existing node adopted by CreateFromDeviceNode. Subclasses find the Fixed,
 * Variable and Extended sections inside m_DeviceNode and hand each one to a section object.
 */
using System.Xml;
using XmlTools;

namespace GC7890ConfigHelper
{
    public class DeviceConfig
    {
        /// <summary>
        /// Parent that receives the clone; null unless the two-argument constructor ran.
        /// </summary>
        protected XmlNode m_DeviceListNode;
        protected XmlNode m_DeviceTemplateNode;
        /// <summary>
        /// The element that all section lookups search: a detached clone until Create attaches it,
        /// or the node passed to CreateFromDeviceNode.
        /// </summary>
        protected XmlNode m_DeviceNode;


        internal XmlNode DeviceNode { get { return m_DeviceNode; } }

        public DeviceConfig(XmlNode DeviceSubNode)
        {
            m_DeviceTemplateNode = DeviceSubNode;
        }

        public DeviceConfig(XmlNode DeviceListNode, XmlNode DeviceTemplateNode)
            : this(DeviceTemplateNode)
        {
            m_DeviceListNode = DeviceListNode;
            // The clone is deep, so the template stays unchanged and each device gets its own copy
            // of the sections.
            m_DeviceNode = DeviceTemplateNode.Clone();
        }

        /// <summary>
        /// Returns false and attaches nothing when no list node was given.
        /// </summary>
        internal virtual bool Create()
        {
            if (m_DeviceListNode == null) { return false; }

            m_DeviceListNode.AppendChild(m_DeviceNode);

            return true;
        }

        public DeviceConfig()
        {
        }

        /// <summary>
        /// Succeeds only for a non-null node; the node is kept by reference, and nothing is copied
        /// or appended.
        /// </summary>
        public virtual bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            m_DeviceNode = WorkingConfigurationDeviceNode;

            return (WorkingConfigurationDeviceNode != null);
        }


#region Methods Shared by derrived classes

        protected XmlNode GetFixedNode(XmlNode DeviceNode)
        {
            return LocateElementInNode("Fixed", DeviceNode);
        }
        protected XmlNode GetVariableNode(XmlNode DeviceNode)
        {
            return LocateElementInNode("Variable", DeviceNode);
        }
        protected XmlNode GetExtendedNode(XmlNode DeviceNode)
        {
            return LocateElementInNode("Extended", DeviceNode);
        }
        /// <summary>
        /// A fresh helper is built for each call, so the search sees the node as it is now.
        /// </summary>
        protected XmlNode LocateElementInNode(string sElementName, XmlNode DeviceNode)
        {
            XmlHelper DeviceXmlHelper = new XmlHelper(DeviceNode);
            return DeviceXmlHelper.FindNodeWithName(sElementName);
        }

        /// <summary>
        /// Searches m_DeviceNode for a Device element whose name attribute equals sKindOfTemplate.
        /// </summary>
        protected XmlNode GetConfigSubNode(string sKindOfTemplate)
        {
            XmlHelper BuilderXmlHelper = new XmlHelper();
            return BuilderXmlHelper.FindNodeWithNameAndAttribute(m_DeviceNode, "Device", "name", sKindOfTemplate);
        }

#endregion


    }
}
