/*
 * Keeps a valve's variable configuration section, which is its ValveType. Create takes the type
 * from a VariableConfigurationValve and writes its name to the XML. InitializeFromXml parses the
 * stored name back when the one-argument constructor is used.
 */
using System;
using System.Xml;
using Agilent.Analytical.WS7890.Client;

using GC7890BaseSchemaHelper;
using GC7890Toolbox;

namespace GC7890ConfigHelper
{
    public class ValveVariableConfig : VariableConfig
    {
        #region Private Data Members ************************************************

        ////////////////////////////////////////////////////////////////////////////
        protected VariableConfigurationValve	m_VariableConfig;
        /// <summary>
        /// ValveConfig copies this value into the extended section's Type.
        /// </summary>
        protected ValveType					    m_Type;

        #endregion Private Data Members **********************************************
        #region Public Properties ***************************************************

        //**************************************************************
        public ValveType Type
        {
            get
            {
                return m_Type;
            }
        }


        #endregion Public Properties ***************************************************

        #region Construction ********************************************************
        //**************************************************************
        public ValveVariableConfig(XmlNode VariableNode, VariableConfigurationValve VariableConfig)
            : base( VariableNode )
        {
            // This source object is kept for Create, which reads its Type.
            m_VariableConfig = VariableConfig;
        }

        //**************************************************************
        internal override bool Create()
        {
            Boolean retVal = true;

            retVal &= base.Create();

            // Create needs the two-argument constructor; after the one-argument one,
            // m_VariableConfig is null and this line throws.
            m_Type = m_VariableConfig.Type;
            // The type is written by member name, which matches the Enum.Parse call in
            // InitializeFromXml.
            retVal &= AssignParameterValue("Type", m_Type.ToString() );


            return retVal;
        }

        #endregion Construction ********************************************************

        #region Initialization From Xml ********************************************************
        /// <summary>
        /// ValveConfig passes the variable section node from GetVariableNode here.
        /// </summary>
        public ValveVariableConfig(XmlNode FixedNode)
            : base( FixedNode )
        {
        }

        //**************************************************************
        public override bool InitializeFromXml()
        {
            bool retVal = true;
            string sType;

            retVal &= base.InitializeFromXml();

            retVal &= GetParameterValueAsString("Type", out sType );
            // This parse runs even if the read failed; a null string or an unknown name makes
            // Enum.Parse throw rather than return false.
            m_Type = (ValveType) Enum.Parse( typeof(ValveType), sType);

            return retVal;
        }

        #endregion Initialization From Xml ********************************************************
    }

}
