/*
 * Fills a Fixed section from an object of any type by reflection. Create reads its public instance
 * properties named ManufacturingID, Address, TypeID, FWRevCode and ConfiguredForGC, writes each to
 * the matching Parameter, and ignores any other properties. InitializeFromXml reads the same five
 * back, converting the TypeID text through GC7890Converter. ConfiguredForGC is the only value that
 * can be changed afterwards, through its setter.
 */
using System;
using System.Xml;
using XmlTools;

using System.Reflection;
using Agilent.Analytical.WS7890.Client;


using System.Diagnostics;
using GC7890Client;


namespace GC7890ConfigHelper
{
    public class Standard2FixedConfig : FixedConfig
    {
        /// <summary>
        /// Source object; only its property names and value types matter. It is null when built
        /// with the one-argument constructor.
        /// </summary>
        protected object m_StandardFixedConfig;

        #region members
        string m_sManufacturingID;
        int m_Address;
        DeviceTypeID m_TypeID;
        UInt32 m_FWRevCode;
        bool m_bConfiguredForGC;
        #endregion

        #region properties

        public string ManufacturingID { get{return m_sManufacturingID; } }
        public int Address { get { return m_Address; } }
        public DeviceTypeID TypeID { get { return m_TypeID; } }
        public UInt32 FWRevCode { get { return m_FWRevCode; } }
        public bool ConfiguredForGC
        {
            get { return m_bConfiguredForGC; }
            set 
            {
                m_bConfiguredForGC = value;
                AssignParameterValue("ConfiguredForGC",m_bConfiguredForGC.ToString());
            }
        }
        #endregion

        public Standard2FixedConfig(XmlNode FixedNode, object StandardFixedConfig)
            : base(FixedNode)
        {
            m_StandardFixedConfig = StandardFixedConfig;
        }

        internal override bool Create()
        {
            bool bCreateSuccessful = true;

            // Properties the object lacks are skipped without notice, leaving their fields at
            // defaults and their parameters as the template holds them.
            PropertyInfo[] pis = m_StandardFixedConfig.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo pi in pis)
            {
                try
                {
                    switch (pi.Name)
                    {
                        case "ManufacturingID":
                            m_sManufacturingID = pi.GetValue(m_StandardFixedConfig, null) as string;
                            bCreateSuccessful &= AssignParameterValue("ManufacturingID", m_sManufacturingID);
                            break;
                        case "Address":
                            // An unboxing cast needs the exact type; an Address held as long
                            // throws InvalidCastException, which is logged below. That parameter
                            // is then left unwritten while the result stays true.
                            m_Address = (int)pi.GetValue(m_StandardFixedConfig, null);
                            bCreateSuccessful &= AssignParameterValue("Address", m_Address.ToString());
                            break;
                        case "TypeID":
                            m_TypeID = (DeviceTypeID)pi.GetValue(m_StandardFixedConfig, null);
                            // Stored as the enum member's name, which InitializeFromXml converts
                            // back from text.
                            bCreateSuccessful &= AssignParameterValue("TypeID", m_TypeID.ToString());
                            break;
                        case "FWRevCode":
                            m_FWRevCode = (UInt32)pi.GetValue(m_StandardFixedConfig, null);
                            bCreateSuccessful &= AssignParameterValue("FWRevCode", m_FWRevCode.ToString());
                            break;
                        case "ConfiguredForGC":
                            m_bConfiguredForGC = (bool)pi.GetValue(m_StandardFixedConfig, null);
                            bCreateSuccessful &= AssignParameterValue("ConfiguredForGC", m_bConfiguredForGC.ToString());
                            break;
                    }

                }
                catch (Exception E)
                {
                    // An exception for one property is logged to Trace, and the loop goes on with
                    // the next property.
                    Trace.WriteLine("Exception in Standard2FixedConfig.Create()\n" + E.Message);
                }
            }

            return bCreateSuccessful;

        }

        /// <summary>
        /// Reload form: InitializeFromXml is the method meant for instances made this way.
        /// </summary>
        public Standard2FixedConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;
            bCreateSuccessful &= base.InitializeFromXml();

            bCreateSuccessful &= GetParameterValueAsString("ManufacturingID", out m_sManufacturingID);
            bCreateSuccessful &= GetParameterValueAsInt("Address", out m_Address);
            string Type;
            // Read as text and converted by GC7890Converter; a missing parameter passes "" to the
            // converter while the result becomes false.
            bCreateSuccessful &= GetParameterValueAsString("TypeID", out Type);
            m_TypeID = GC7890Converter.Get_DeviceTypeID_FromString(Type);
            bCreateSuccessful &= GetParameterValueAsUint("FWRevCode", out m_FWRevCode);
            bCreateSuccessful &= GetParameterValueAsBool("ConfiguredForGC", out m_bConfiguredForGC);

            return bCreateSuccessful;
        }


    }
}
