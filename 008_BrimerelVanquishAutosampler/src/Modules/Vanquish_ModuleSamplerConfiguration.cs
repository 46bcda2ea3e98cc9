/*
 * Tracks the sampler's configuration word reported by the instrument, and keeps a separate record
 * of the hardware's actual configuration. Init creates the SamplerConfig DDK property, binds it to
 * the Sampler.Config symbol and subscribes to its value updates; the handler writes one service
 * audit line per configuration flag. OnStatusChange gives packages with a matching symbol to the
 * property and hands every package to the actual-configuration record. Disconnect resets the
 * record and clears the property value. Init must run before the other members, because they use
 * the objects it creates.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

using CmHelpers;
using static CmHelpers.UnitConversion;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal class Vanquish_ModuleSamplerConfiguration : IVanquish_Module
    {
        #region Attributes

        // Driver
        //
        private IVanquishSampler_DriverInfo m_DriverInfo = null;

        // DDK Device
        //
        private IDevice m_DDKDevice = null;

        // Vanquish driver module
        //
        private IVanquish_CommunicationLink m_CommLink = null;

        // Sub modules
        //
        private Queue<IVanquish_Module> m_subModules = null;

        // Properties
        //
        private Vanquish_PropertyInt m_prop_samplerConfiguration = null;
        //

        // Actual configuration info (real state of the HW)
        //
        private SamplerActualCfgInfo m_actualCfg = null;

        #endregion


        #region Constructor

        public Vanquish_ModuleSamplerConfiguration()
        {
            m_subModules = new Queue<IVanquish_Module>();
        }

        #endregion


        #region IVanquish_Module

        public void   Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;
            m_CommLink   = commLink;
            m_DDKDevice  = owner;

            // Init properties
            //

            // Sampler Configuration status
            //
            IIntProperty ddkProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "SamplerConfig",
                Resources.HID_SamplerConfiguration, AuditLevel.Option, 0, Int32.MaxValue - 2, false);

            m_prop_samplerConfiguration = new Vanquish_PropertyInt(ddkProperty);
            m_prop_samplerConfiguration.InitSymbol(commLink, "Sampler.Config", true);
            // With this subscription, each value update raised by the wrapper produces the
            // flag-by-flag audit in m_prop_SamplerConfig_ValueUpdated.
            m_prop_samplerConfiguration.ValueUpdated += new ValueUpdatedEventHandler(m_prop_SamplerConfig_ValueUpdated);

            // Actual config info
            //
            m_actualCfg = new SamplerActualCfgInfo();
        }


        // VanquishModuleForSampler.Connect()
        //
        public bool Connect()
        {
            return true; // nothing to do here
        }


        // VanquishModuleForSampler.Disconnect()
        //
        public bool Disconnect()
        {
            // a sampler system is only physically present while connected, so reset the actual config on
            // disconnect. A real config is only available after Sampler.Init.
            //
            m_actualCfg.Reset();
            // Updating with null drops the last received configuration, so nothing from before the
            // disconnect is reported as current.
            m_prop_samplerConfiguration.Property.Update(null);

            return true;
        }


        public bool ReadyForInject()
        {
            // nothing to do here
            return true;
        }


        public string ModuleName()
        {
            return "Configuration";
        }


        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }


        /// <summary>
        /// One of the currently (!) subscribed RTP has just send a status update package for this module
        /// </summary>
        /// <param name="package"></param>
        ///
        public void OnStatusChange(VanquishCommPackage package)
        {
            // The config property only takes packages for its own symbol, whereas m_actualCfg
            // below is handed every package regardless of symbol.
            if (package.IsStatusFromProperty(m_prop_samplerConfiguration.InternalSymbolName))
            {
                m_prop_samplerConfiguration.UpdateParameter(package);
            }

            if (m_actualCfg != null)
            {
                m_actualCfg.UpdateConfig(package);
            }

        }


        public void OnRevoked(IPort_User port)
        {
        }

        #endregion


        #region IVanquish_ModuleParent

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_subModules; }
        }

        #endregion


        #region Access

        /// <summary>
        /// Null until Init creates the record. After that the same instance is returned, and
        /// Disconnect resets it in place rather than replacing it.
        /// </summary>
        internal SamplerActualCfgInfo ActualDeviceConfiguration
        {
            get { return m_actualCfg; }
        }

        #endregion


        #region Event Handling

        private void m_prop_SamplerConfig_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // The cast assumes the int variant of the event args; any other args type would give
            // null and fail on this line.
            int newConfiguration = (args as ValueUpdatedEventArgsInt).NewValue;

            // Writes one service audit line per member of SamplerConfigurationFlags, whether set
            // or not. For example, with a configuration of 5, a flag valued 4 gives 5 & 4 = 4 > 0
            // and is reported Enabled, while a flag valued 2 gives 0 and is reported Disabled.
            foreach (var flag in Enum.GetValues(typeof(SamplerConfigurationFlags)))
            {
                int    flagValue = Convert.ToInt32(flag);
                // Underscores in the enum member name become spaces in the audit text, so A_B is
                // written as A B.
                string flagName  = Enum.GetName(typeof(SamplerConfigurationFlags), flag).Replace('_', ' ');

                m_DDKDevice.AuditMessage(AuditLevel.Service, 
                    string.Format("{0}: {1}", flagName, (newConfiguration & flagValue) > 0 ? "Enabled" : "Disabled"));
            }
        }
        #endregion
    }
}
