/*
 * Holds the main device's variable setting, the pressure unit as text. On the creation path, the
 * library's PressureUnitsEnum is converted to text in the constructor and written by Create(). On
 * the loading path, the text is read back by InitializeFromXml().
 */
using System.Xml;
using GC7890Client;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class MainDeviceVariableConfig : VariableConfig
    {

        protected string m_PressureUnit;

        public string PressureUnit
        {
            get { return m_PressureUnit; }
        }

        public MainDeviceVariableConfig(XmlNode VariableNode, PressureUnitsEnum VariableConfig) : base(VariableNode)
        {
            // Converted once here, so the getter and Create() both use the same text.
            m_PressureUnit = GC7890Converter.Get_PressureUnitsEnum_AsString(VariableConfig);
        }

        internal override bool Create()
        {
            bool bSuccess = true;
            bSuccess &= base.Create();
            // Runs after the base create, and the result is false if either step failed.
            bSuccess &= AssignParameterValue("PressureUnit", m_PressureUnit);
            return bSuccess;

        }

        public MainDeviceVariableConfig(XmlNode FixedNode) : base(FixedNode)
        { }

        // Initialize all fields from XML
        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();
            // Reads the unit back as plain text, with no conversion to the enum.
            bSuccess &= GetParameterValueAsString("PressureUnit", out m_PressureUnit);
            return bSuccess;

        }

    }
}
