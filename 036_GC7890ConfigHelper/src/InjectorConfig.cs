/*
 * Builds the injector part of a configuration from fixed and variable autosampler data, or reads
 * it back from an existing device node. Create makes the fixed, variable and extended subsections
 * in that order, then copies model, turret capacity and syringe volume into the extended one.
 * CreateFromDeviceNode reads all three subsections from XML instead and does not copy.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class InjectorConfig : DeviceConfig
    {
        #region Data
        ALSInjectorInfo m_FixedConfig;
        ALSInjectorVariableInfo m_VariableConfig;
        string m_sLocation;


        // saved data 
        InjectorFixedConfig m_InjectorFixedConfig;
        /// <summary>
        /// These subsections are null until Create or CreateFromDeviceNode assigns them.
        /// </summary>
        InjectorVariableConfig m_InjectorVariableConfig;
        InjectorExtendedConfig m_InjectorExtendedConfig;
        #endregion

        #region Constructor 
        public InjectorConfig(XmlNode InjectorListNode, XmlNode InjectorTemplateNode, ALSInjectorInfo FixedConfig, ALSInjectorVariableInfo VariableConfig, string sLocation)
            : base(InjectorListNode, InjectorTemplateNode)
        {
            m_FixedConfig = FixedConfig;
            m_VariableConfig = VariableConfig;
            m_sLocation = sLocation;
            
        }
        internal override bool Create()
        {
            // Unlike DetectorConfig.Create, there is no early return, so all three subsections are
            // always attempted.
            bool bSuccess = true;

            m_InjectorFixedConfig = new InjectorFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig);
            bSuccess &= m_InjectorFixedConfig.Create();

            m_InjectorVariableConfig = new InjectorVariableConfig(GetVariableNode(m_DeviceNode), m_VariableConfig);
            bSuccess &= m_InjectorVariableConfig.Create();

            m_InjectorExtendedConfig = new InjectorExtendedConfig(GetExtendedNode(m_DeviceNode), m_sLocation);
            bSuccess &= m_InjectorExtendedConfig.Create();

            // base.Create runs only when all three subsections succeeded, but the copy below runs
            // in every case.
            if (bSuccess) base.Create();

            UpdateExtendedFromFixedAndVariableConfig();

            return bSuccess;
        }
        

        #endregion

        #region Constructor for non-firmware create
        public InjectorConfig()
            : base()
        {
        }
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;
            // The base call runs before the subsection lookups that use m_DeviceNode; each
            // subsection result still counts even if an earlier one failed.
            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            m_InjectorFixedConfig = new InjectorFixedConfig(GetFixedNode(m_DeviceNode));
            bSuccess &= m_InjectorFixedConfig.InitializeFromXml();

            m_InjectorVariableConfig = new InjectorVariableConfig(GetVariableNode(m_DeviceNode));
            bSuccess &= m_InjectorVariableConfig.InitializeFromXml();

            m_InjectorExtendedConfig = new InjectorExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_InjectorExtendedConfig.InitializeFromXml();

            return bSuccess;
        }
        
        #endregion

        #region Sections
        public InjectorFixedConfig FixedConfiguration
        {
            get
            {
                return m_InjectorFixedConfig;
            }
        }

        public InjectorVariableConfig VariableConfiguration
        {
            get
            {
                return m_InjectorVariableConfig;
            }
        }

        public InjectorExtendedConfig ExtendedConfiguration
        {
            get
            {
                return m_InjectorExtendedConfig;
            }
        }

        #endregion
        
        /// <summary>
        /// Needs all three subsections, so it works only after Create or CreateFromDeviceNode has
        /// run; values flow from the fixed and variable subsections into the extended one, never
        /// back.
        /// </summary>
        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            m_InjectorExtendedConfig.Model = m_InjectorFixedConfig.Model;
            m_InjectorExtendedConfig.TurretMaxSamples = m_InjectorFixedConfig.TurretMaxSamples;
            m_InjectorExtendedConfig.SyringeVolume = m_InjectorVariableConfig.SyringeVolume;
        }
    }
}
