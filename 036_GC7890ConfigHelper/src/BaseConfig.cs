/*
 * Wraps one XML section node and reads or writes its child "Parameter" elements, each found by its
 * "name" attribute through an XmlHelper built over that node. Subclasses implement Create to fill
 * a freshly cloned template and override InitializeFromXml to read values back from an existing
 * configuration. Each getter returns false when the named parameter is absent and leaves its out
 * value at a preset default. Present text that doesn't parse raises an exception instead of
 * returning false.
 */
using System;
using System.Xml;
using XmlTools;
using System.Xml.Schema;
using Agilent.Analytical.WS7890.Client;
using System.Globalization;

namespace GC7890ConfigHelper
{
    public abstract class BaseConfig
    {
        /// <summary>
        /// The section node whose Parameter children are read and written; set once by the
        /// constructor.
        /// </summary>
        protected XmlNode m_Node;
        protected XmlHelper m_NodeXmlHelper;
        /// <summary>
        /// Fills the section for a new configuration; implementations combine step results with
        /// &amp;=, so one failed assignment makes the result false without skipping later steps.
        /// </summary>
        internal abstract bool Create();

        #region class helpers

        /// <summary>
        /// The helper is built here so that Create can assign parameters without InitializeFromXml
        /// having run first.
        /// </summary>
        public BaseConfig(XmlNode Node)
        {
            m_Node = Node;
            m_NodeXmlHelper = new XmlHelper(m_Node);
        }

        public virtual bool InitializeFromXml()
        {
            // Rebuilt so that lookups run against m_Node as it stands when reloading.
            m_NodeXmlHelper = new XmlHelper(m_Node);
            return true;
        }

        /// <summary>
        /// Sets InnerXml, so the value is treated as markup rather than plain text; returns false
        /// and changes nothing when no Parameter carries that name.
        /// </summary>
        protected bool AssignParameterValue(string sParameterName, string sValue)
        {
            XmlNode ParameterNode = m_NodeXmlHelper.FindNodeWithNameAndAttribute("Parameter", "name", sParameterName);
            if (ParameterNode == null) { return false; }
            ParameterNode.InnerXml = sValue;
            return true;
        }

        protected bool GetParameterValueAsInt(string sParameterName, out int Value)
        {
            // -1 is left in Value when the parameter is missing; Int32.Parse uses the current
            // culture and throws on non-numeric text.
            Value = -1;
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            Value = Int32.Parse(ParameterNode.InnerText);
            return true;
        }

        protected bool GetParameterValueAsUint(string sParameterName, out uint Value)
        {
            // uint.MaxValue stands in for a missing parameter, since an unsigned value cannot hold
            // -1.
            Value = uint.MaxValue;
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            Value = UInt32.Parse(ParameterNode.InnerText);
            return true;
        }

        protected bool GetParameterValueAsDouble(string sParameterName, out double Value)
        {
            Value = -1.0;
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            // The invariant culture matches the double setters, so "0.25" reads back as 0.25
            // whatever the machine's decimal separator is.
            Value = Double.Parse(ParameterNode.InnerText, CultureInfo.InvariantCulture);
            return true;
        }

        protected bool GetParameterValueAsBool(string sParameterName, out bool bValue)
        {
            bValue = false;
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            // Boolean.Parse accepts "True" or "False" in any letter case, which covers the text
            // bool.ToString writes in the setters.
            bValue = Boolean.Parse(ParameterNode.InnerText);
            return true;
        }
        protected bool GetParameterValueAsString(string sParameterName, out string sValue)
        {
            sValue = "";
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            sValue = ParameterNode.InnerText;
            // Trimmed so whitespace or line breaks around the element text don't reach callers.
            sValue = sValue.Trim();
            return true;
        }

        protected bool GetParameterValueAsPressureUnitsEnum(string sParameterName, out PressureUnitsEnum pValue)
        {
            pValue = default(PressureUnitsEnum);
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            try
            {
                // The name match ignores case; text that names no member throws out of this method
                // rather than returning false.
                pValue = (PressureUnitsEnum)Enum.Parse(typeof(PressureUnitsEnum), ParameterNode.InnerText, true);
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        protected bool GetParameterValueAsDeviceTypeID(string sParameterName, out DeviceTypeID dValue)
        {
            dValue = default(DeviceTypeID);
            XmlNode ParameterNode = LocateParameterNode(sParameterName);
            if (ParameterNode == null) { return false; }
            try
            {
                // The name match ignores case; unknown text throws, as in the pressure-unit
                // getter.
                dValue = (DeviceTypeID)Enum.Parse(typeof(DeviceTypeID), ParameterNode.InnerText, true);
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }
        
        #endregion

        /// <summary>
        /// Uses the same lookup as AssignParameterValue, so reads and writes address the same
        /// element.
        /// </summary>
        private XmlNode LocateParameterNode(string sParameterName)
        {
            return m_NodeXmlHelper.FindNodeWithNameAndAttribute("Parameter", "name", sParameterName);
        }
    }
}
