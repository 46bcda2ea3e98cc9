/*
 * Fills a Fixed section from an object of any type by reflection, matching the public instance
 * properties ManufacturingID, Model, FirmwareRev and Present. Create writes each value it finds to
 * the matching Parameter and ignores any other properties. InitializeFromXml reads the same four
 * back. Model is the only value that can be changed afterwards, through its setter.
 */
using System;
using System.Xml;
using XmlTools;

using System.Reflection;


using System.Diagnostics;

namespace GC7890ConfigHelper
{
    public class StandardFixedConfig : FixedConfig
    {
        /// <summary>
        /// Source object; only its property names and value types matter. It is null when built
        /// with the one-argument constructor.
        /// </summary>
        protected object m_StandardFixedConfig;

        #region members
        string m_sManufacturingID;
        string m_sModel;
        string m_sFirmwareRev;
        bool m_bPresent;
        #endregion

        #region properties

        public string ManufacturingID { get { return m_sManufacturingID; } }
        public string Model 
        { 
            get { return m_sModel ; }
            set
            {
                m_sModel = value;
                AssignParameterValue("Model", m_sModel);
            }
        }
        public string FirmwareRev { get { return m_sFirmwareRev; } }
        public bool Present { get { return m_bPresent; } }
        #endregion

        public StandardFixedConfig(XmlNode FixedNode, object StandardFixedConfig)
            : base(FixedNode)
        {
            m_StandardFixedConfig = StandardFixedConfig;
        }

        internal override bool Create()
        {
            bool bCreateSuccessful = true;

            // Properties the object lacks are skipped, leaving their fields at defaults and their
            // template parameters unchanged.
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
                        case "Model":
                            // The "as string" cast yields null for a value of another type instead
                            // of throwing, and that null is passed on to AssignParameterValue.
                            m_sModel = pi.GetValue(m_StandardFixedConfig, null) as string;
                            bCreateSuccessful &= AssignParameterValue("Model", m_sModel);
                            break;
                        case "FirmwareRev":
                            m_sFirmwareRev = pi.GetValue(m_StandardFixedConfig, null) as string;
                            bCreateSuccessful &= AssignParameterValue("FirmwareRev", m_sFirmwareRev);
                            break;
                        case "Present":
                            // Unlike the string casts, this unboxing throws when Present isn't a
                            // bool, and the catch below handles it.
                            m_bPresent = (bool)pi.GetValue(m_StandardFixedConfig, null);
                            bCreateSuccessful &= AssignParameterValue("Present", m_bPresent.ToString());
                            break;
                    }

                }
                catch (Exception E)
                {
                    // The exception is logged to Trace and the loop goes on, so one bad property
                    // doesn't stop the others.
                    Trace.WriteLine("Exception in Standard2FixedConfig.Create()\n" + E.Message);
                }
            }

            return bCreateSuccessful;

        }


        /// <summary>
        /// Reload form: InitializeFromXml is the method meant for instances made this way.
        /// </summary>
        public StandardFixedConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;
            bCreateSuccessful &= base.InitializeFromXml();

            bCreateSuccessful &= GetParameterValueAsString("ManufacturingID", out m_sManufacturingID);
            bCreateSuccessful &= GetParameterValueAsString("Model", out m_sModel);
            bCreateSuccessful &= GetParameterValueAsString("FirmwareRev", out m_sFirmwareRev);
            // A missing parameter leaves "" or false in its field and makes the result false,
            // without stopping the other reads.
            bCreateSuccessful &= GetParameterValueAsBool("Present", out m_bPresent);

            return bCreateSuccessful;
        }


    }
}
