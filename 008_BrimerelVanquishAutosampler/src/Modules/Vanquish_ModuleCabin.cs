/*
 * Exposes the cabin's temperature, fan and drain pump settings as DDK properties on the owning
 * device, and feeds incoming status packages into them. Init builds each DDK property and hands it
 * to the driver's AttachVanquishProperty, together with m_PropertyQueue and a symbol name.
 * OnStatusChange later walks that same queue to route each package to the property whose symbol it
 * matches, so Init has to run before any status package arrives. Connect, Disconnect and
 * ReadyForInject do no work and always report success.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

using CmHelpers;
using static CmHelpers.UnitConversion;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    #region ModuleCabin

    /// <summary>
    /// This driver module handles all cabin related device functionality and states. 
    /// Also it is the receiver of all command and state packages which should go to the cabin.
    /// It is also the aggregator of multiple sub-device modules which are associated to the device driver.
    /// </summary>
    ///
    internal class Vanquish_ModuleCabin : IVanquish_Module
    {

        #region Attributes
        //

        // Driver
        //
        private IVanquishSampler_DriverInfo m_DriverInfo = null;

        // DDK Device
        //
        private IDevice m_DDKDevice = null;

        // Vanquish Properties handled by this module
        //
        private Queue<IVanquish_Property> m_PropertyQueue;

        // Sub modules
        //
        private List<IVanquish_Module> m_subModules = null;

        // Properties
        //
        private Vanquish_PropertyDouble m_prop_AmbientTemp = null;
        /// <summary>
        /// Fan speed wrappers returned by AttachVanquishProperty; unlike the ambient temperature
        /// field above, they are set on every Init, whatever the configuration.
        /// </summary>
        private Vanquish_PropertyInt m_prop_UpperFanRpm = null;
        private Vanquish_PropertyInt m_prop_LowerFanRpm = null;
        //

        #endregion


        #region Constructor
        public Vanquish_ModuleCabin()
        {
            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_subModules = new List<IVanquish_Module>();
        }
        #endregion


        #region IVanquish_Module

        /// <summary>
        /// Requires driver to be a VanquishSampler_Driver that also implements
        /// IVanquishSampler_DriverInfo: otherwise both as-casts yield null, and the first use of
        /// m_DriverInfo.Cfg or vanquishDriver throws.
        /// </summary>
        public void   Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DDKDevice = owner;
            m_DriverInfo  = driver as IVanquishSampler_DriverInfo;

            VanquishSampler_Driver vanquishDriver = driver as VanquishSampler_Driver;

            // Init properties
            //
            if (m_DriverInfo.Cfg.HasTemperatureControl)
            {
                // The PWM and ambient temperature properties exist only when the configuration
                // reports temperature control; without it no temperature property is created and
                // m_prop_AmbientTemp stays null.
                IDoubleProperty ddkTempPWM = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKDevice, "TemperaturePWM", 
                    Resources.HID_TemperaturePWM, AuditLevel.Option, -100, 50, 1, UnitConversionEx.PhysUnitName(PhysUnitEnum.Percent), false);
                vanquishDriver.AttachVanquishProperty(m_PropertyQueue, ddkTempPWM, "Cabin.TempPwm", 10); // default, also for simulator

                IDoubleProperty ddkTempAmbient = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKDevice, "Temperature_Ambient",
                    Resources.HID_TemperatureAir, AuditLevel.State, -100, 1000, 1, UnitConversionEx.PhysUnitName(PhysUnitEnum.C), false);
                // Ambient temperature spans -100 to 1000 °C and is audited at State level, while
                // the settings in this module use Option level.
                m_prop_AmbientTemp = vanquishDriver.AttachVanquishProperty(m_PropertyQueue, ddkTempAmbient, "Cabin.TempAmbientAir", 1000); // default, also for simulator
            }

            string  fanRpm = UnitConversionEx.PhysUnitName(PhysUnitEnum.rpm);
            // Both fans accept 0 to 10000 rpm; the named value added next labels 0 as Off.
            IIntProperty ddkFanUpper = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "UpperFanSpeed", 
                    Resources.HID_UpperFanRpm, AuditLevel.Option, 0, 10000, fanRpm, false);

            ((ddkFanUpper as IProperty).ValueType as ITypeInt).AddNamedValue("Off", 00);
            m_prop_UpperFanRpm = vanquishDriver.AttachVanquishProperty(m_PropertyQueue, ddkFanUpper, "Cabin.UpperFanRpm");

            IIntProperty ddkFanLower = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "LowerFanSpeed",
                    Resources.HID_LowerFanRpm, AuditLevel.Option, 0, 10000, fanRpm, false);

            ((ddkFanLower as IProperty).ValueType as ITypeInt).AddNamedValue("Off", 00);
            m_prop_LowerFanRpm = vanquishDriver.AttachVanquishProperty(m_PropertyQueue, ddkFanLower, "Cabin.LowerFanRpm");


			// DrainPump accepts only 0 or 1, with its value names taken from the DrainPumpCtrl
			// type. Like the interval below, and unlike the temperature and fan properties, it
			// passes true as the last argument.
			IIntProperty cabinDrainPump = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "DrainPump", 
					Resources.HID_DrainPump, AuditLevel.Option, 0, 1, 
                    "", typeof(DrainPumpCtrl), true);
			vanquishDriver.AttachVanquishProperty(m_PropertyQueue, cabinDrainPump, "Cabin.DrainPump");

            // The interval runs from 0 to 120 minutes. The named values make 0 appear as Auto and
            // 30 as Default.
            IIntProperty cabinDrainPumpInterval = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "DrainPumpInterval",
                Resources.HID_DrainPumpInterval, AuditLevel.Option, 0, 120, UnitConversionEx.PhysUnitName(PhysUnitEnum.Min), true);
            ITypeInt cabinDrainPumpIntervalTypes = (cabinDrainPumpInterval as IProperty).ValueType as ITypeInt;
            cabinDrainPumpIntervalTypes.AddNamedValue("Auto", 0);
            cabinDrainPumpIntervalTypes.AddNamedValue("Default", 30);
            vanquishDriver.AttachVanquishProperty(m_PropertyQueue, cabinDrainPumpInterval, "DrainPumpPause");
		}


        public bool Connect()
        {
            return true; // nothing to do here
        }


        public bool Disconnect()
        {
            return true; // nothing to do here
        }


        /// <summary>
        /// Cabin state never holds back an injection: this module reports ready unconditionally.
        /// </summary>
        public bool ReadyForInject()
        {
            return true; // nothing to do here
        }


        public string ModuleName()
        {
            return AuditMessages.ModuleCabin;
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
            // Linear scan in queue order. The first property whose symbol name the package matches
            // takes the update and the loop stops, so a package updates at most one property and a
            // later entry with the same symbol is never reached. A package that matches no
            // property is ignored.
            foreach (var prop in m_PropertyQueue)
                if (package.IsStatusFromProperty(prop.InternalSymbolName))
                {
                    prop.UpdateParameter(package);
                    break;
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
    }
    #endregion
}
