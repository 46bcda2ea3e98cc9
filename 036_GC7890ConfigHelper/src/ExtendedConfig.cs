/*
 * Base for Extended sections; it keeps the device name, installed flag and instrument side, and
 * writes each to its Parameter whenever it is set. Create derives the name from the subclass's
 * BuildDeviceName and marks the device installed. InitializeFromXml reads all three values back.
 */
using System;
using System.Xml;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public abstract class ExtendedConfig : BaseConfig
    {
        private string m_sDeviceName;
        private bool m_bInstalled;
        TimebaseLocation m_InstalledOnInstrument;

        #region properties

        public string DeviceName
        {
            get { return m_sDeviceName; }
            set 
            { 
                m_sDeviceName = value;
                AssignParameterValue("DeviceName", m_sDeviceName);
            }
        }

        public bool Installed
        {
            get { return m_bInstalled; }
            set 
            { 
                m_bInstalled = value;
                AssignParameterValue("Installed", m_bInstalled.ToString());
            }
        }

        public TimebaseLocation InstalledOnInstrument
        {
            get { return m_InstalledOnInstrument; }
            set 
            { 
                m_InstalledOnInstrument = value;
                AssignParameterValue("InstalledOnInstrument", m_InstalledOnInstrument.ToString());
            }
        }
        #endregion

        public ExtendedConfig(XmlNode ExtendedNode)
            : base(ExtendedNode)
        {
        }

        internal override bool Create()
        {
            // BuildDeviceName is a virtual call, so any subclass fields it uses must be set before
            // this base Create runs.
            m_sDeviceName = BuildDeviceName();
            // Every newly created device is marked installed; InstalledOnInstrument is not written
            // at this step.
            m_bInstalled = true;

            bool bCreateSuccessful = true;

            bCreateSuccessful &= AssignParameterValue("DeviceName", m_sDeviceName);
            bCreateSuccessful &= AssignParameterValue("Installed", m_bInstalled.ToString());

            return bCreateSuccessful;
        }

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= GetParameterValueAsString("DeviceName", out m_sDeviceName);
            bCreateSuccessful &= GetParameterValueAsBool("Installed", out m_bInstalled);
            string sOnSide;
            bCreateSuccessful &= GetParameterValueAsString("InstalledOnInstrument", out sOnSide);
            // Enum.Parse here matches case exactly and throws on an unknown name. If the parameter
            // is missing, sOnSide is "" and parsing throws as well, so this step never reports
            // through the return value.
            m_InstalledOnInstrument = (TimebaseLocation)Enum.Parse(typeof(TimebaseLocation), sOnSide);

            return bCreateSuccessful;
        }

        /// <summary>
        /// Supplies the DeviceName that Create writes.
        /// </summary>
        protected abstract string BuildDeviceName();


    }    

}
