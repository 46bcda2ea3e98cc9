/*
 * Keeps a valve's fixed configuration section, which is a single ConfiguredForGC flag. Create
 * copies it from a GC_ConfigurationFixedValve and writes it to the XML; InitializeFromXml reads it
 * back when the one-argument constructor is used.
 */
using System;
using System.Xml;
using Agilent.Analytical.WS7890.Client;


namespace GC7890ConfigHelper
{
    public class ValveFixedConfig : FixedConfig
    {
        #region Private Data Members ************************************************

        ////////////////////////////////////////////////////////////////////////////
        private GC_ConfigurationFixedValve  m_FixedConfig;
        /// <summary>
        /// ValveConfig copies this flag into the extended section's Installed value.
        /// </summary>
        private Boolean					    m_ConfiguredForGC;
        #endregion Private Data Members **********************************************

        #region Public Properties ***************************************************

        //**************************************************************
        public Boolean	ConfiguredForGC
        {
            get
            {
                return m_ConfiguredForGC;
            }
        }

        #endregion Public Properties ***************************************************

        #region Construction ********************************************************
        public ValveFixedConfig(XmlNode FixedNode, GC_ConfigurationFixedValve FixedConfig)
            : base( FixedNode )
        {
            // This source object is kept for Create, which dereferences it.
            m_FixedConfig = FixedConfig;
        }

        //**************************************************************
        internal override bool Create()
        {
            Boolean retVal = true;

            // The base section is created first, and its failure is kept in retVal.
            retVal &= base.Create();

            // Create needs the two-argument constructor; after the one-argument one, m_FixedConfig
            // is null and this dereference throws.
            m_ConfiguredForGC = m_FixedConfig.ConfiguredForGC;
            // Boolean.ToString writes "True" or "False".
            retVal &= AssignParameterValue("ConfiguredForGC", m_ConfiguredForGC.ToString());

            return retVal;
        }

        #endregion Construction ********************************************************

        #region Initialization From Xml ********************************************************

        public ValveFixedConfig(XmlNode FixedNode)
            : base( FixedNode )
        {
        }

        //**************************************************************
        public override bool InitializeFromXml()
        {
            bool retVal = true;

            retVal &= base.InitializeFromXml();
            // This fills the field directly from the "ConfiguredForGC" parameter; the result is
            // false if either this read or the base read failed.
            retVal &= GetParameterValueAsBool("ConfiguredForGC", out m_ConfiguredForGC);
            return retVal;
        }

        #endregion Initialization From Xml ********************************************************
    }
}
