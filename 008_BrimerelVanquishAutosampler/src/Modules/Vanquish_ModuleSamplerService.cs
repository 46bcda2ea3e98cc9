/*
 * Exposes service-level sampler and valve settings as properties on a separate "_Service" device
 * owned by the main device, one module per injection unit. Init creates each DDK property. Most of
 * them it attaches through the driver to a queue, using an internal symbol name prefixed with the
 * unit's sampler or valve id. OnStatusChange then routes each incoming status package to the first
 * queued property whose symbol matches. The four drive home deviation properties are not queued;
 * only ParseForFOQMessages updates them, from comma-separated informational messages. Connect,
 * Disconnect and ReadyForInject do no work and always return true.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    // ReSharper disable once InconsistentNaming
    internal class Vanquish_ModuleSamplerService : IVanquish_Module
    {
        /// <summary>
        /// These four fields are filled only by ParseForFOQMessages; status packages never reach
        /// them.
        /// </summary>
        private IIntProperty m_prop_NeedleDriveHomeDeviation;
        private IIntProperty m_prop_HorizontalDriveHomeDeviation;
        private IIntProperty m_prop_CompressionDriveHomeDeviation;
        private IIntProperty m_prop_MeteringDriveHomeDeviation;

        private IDriverInfo m_DriverInfo;
        private IDevice m_DDKMainDevice;
        private IDevice m_DDKServiceDevice;
        private IVanquish_CommunicationLink m_CommLink;
        /// <summary>
        /// Queue order decides the match in OnStatusChange, because the search stops at the first
        /// property whose symbol fits.
        /// </summary>
        private readonly Queue<IVanquish_Property> m_PropertyQueue;
        private readonly List<IVanquish_Module> m_subModules;

        /// <summary>
        /// Returns null until Init has set the driver.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_DriverInfo == null) return null;
                return m_DriverInfo.DDK;
            }
        }

        private IDevice DDKMainDevice => m_DDKMainDevice;

        internal Vanquish_ModuleSamplerService(int injectionUnitNumber)
        {
            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_subModules = new List<IVanquish_Module>();
            // Unit 1 gets "Sampler." and any other number gets "Sampler2.". For example, unit 2
            // produces the internal symbol "Sampler2.InjectWashDepth".
            m_internalUSBId = injectionUnitNumber == 1 ? "Sampler." : "Sampler2.";
            m_internalValveUSBId = injectionUnitNumber == 1 ? "Valve1." : "Valve2.";
        }

        /// <summary>
        /// The ecosystem unique internal USB id parameter value that can change between instruments (should not be assumed an ecosystem constant)
        /// </summary>
        private readonly string m_internalUSBId;   // which internal USB id will be used

        /// <summary>
        /// The ecosystem unique internal USB id parameter value that can change between instruments (should not be assumed an ecosystem constant)
        /// </summary>
        private readonly string m_internalValveUSBId;   // which internal USB id will be used


        private Vanquish_PropertyInt m_prop_InjectWashAirgap;
        private Vanquish_PropertyDouble m_prop_InjectWashDepth;
        private Vanquish_PropertyInt m_prop_InjectOptimizationMode;
        private Vanquish_PropertyInt m_prop_MeteringPos;
        private Vanquish_PropertyInt m_prop_NeedleDepthInSeat;
        private Vanquish_PropertyInt m_prop_BacklashCompensation;

        private Vanquish_PropertyInt m_prop_ValveCompPos;
        private Vanquish_PropertyInt m_prop_ValveInjPos;
        private Vanquish_PropertyInt m_prop_ValveBypassPos;
        private Vanquish_PropertyInt m_prop_ValvePrecision;
        private Vanquish_PropertyInt m_prop_ValveTravelTime;
        private Vanquish_PropertyInt m_prop_ValveSwitch;

        public void Init(IDriverInfo driver, IVanquish_CommunicationLink link, IDevice owner)
        {
            this.m_DriverInfo = driver;
            this.m_CommLink = link;
            this.m_DDKMainDevice = owner;

            // Init needs the driver to be a VanquishSampler_Driver. With any other type, drv is
            // null and the first attach call throws NullReferenceException.
            var drv = driver as VanquishSampler_Driver;

            //Service submodule
            this.m_DDKServiceDevice = m_DriverInfo.DDK.CreateDeviceOnInstrument(owner.Name + "_Service", "", owner.InstrumentMap);
            // Ties the new service device to the owner device.
            this.m_DDKServiceDevice.SetOwner(owner);
            // Sets the audit level of the service device to InstrumentMaintenance.
            m_DDKServiceDevice.AuditLevel = AuditLevel.InstrumentMaintenance;

            IDoubleProperty ddkParameter;

            //Properties for Injection
            ddkParameter = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKServiceDevice, "WashDepth", Resources.HID_InjectWashDepth, AuditLevel.InstrumentMaintenance, 0, 42, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.mm), true);
            // Of all the attach calls, only this one passes an extra factor, 1000.0.
            m_prop_InjectWashDepth = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameter, m_internalUSBId + "InjectWashDepth", 1000.0);

            var ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "WashAirGap", Resources.HID_InjectWashAirGap, AuditLevel.InstrumentMaintenance, 0, 450, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.us), true);
            m_prop_InjectWashAirgap = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "InjectWashAirgap");

            // The allowed values come from the InjectOptimizationModes enum instead of a numeric
            // range.
            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "InjectOptimizationMode", Resources.HID_InjectOptimizationMode, AuditLevel.InstrumentMaintenance, typeof(InjectOptimizationModes), true);
            m_prop_InjectOptimizationMode = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "InjectOptimization");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "NeedleDepthInSeat", Resources.HID_NeedleDepthInSeat, AuditLevel.InstrumentMaintenance, 0, 1000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.idx), true);
            m_prop_NeedleDepthInSeat = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "NeedleDepthInSeat");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "MeteringPos", Resources.HID_MeteringPosition, AuditLevel.InstrumentMaintenance, 0, 100000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.us), false);
            m_prop_MeteringPos = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "MeteringPos");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "BacklashCompensation", Resources.HID_BacklashCompensation, AuditLevel.InstrumentMaintenance, -10000000, 10000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.us), true);
            m_prop_BacklashCompensation = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "BacklashCompensation");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "SwitchValveAtInject", "", AuditLevel.InstrumentMaintenance, typeof(NoYesEnum), true);
            // The DDK name SwitchValveAtInject maps to the internal symbol FinalInjValveSwitch, so
            // the two names differ.
            m_prop_ValveSwitch = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalUSBId + "FinalInjValveSwitch");

            //Properties for valve
            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "ValveInjectPosition", "Sets the valve's persistent inject position. ", AuditLevel.InstrumentMaintenance, 1, 10000, true);
            m_prop_ValveInjPos = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalValveUSBId + "InjPos");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "ValveBypassPosition", "Sets the valve's persistent bypass position. ", AuditLevel.InstrumentMaintenance, 1, 10000, true);
            m_prop_ValveBypassPos = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalValveUSBId + "BypassPos");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "ValvePosition3", "Sets the persistent position 3. ", AuditLevel.InstrumentMaintenance, 1, 10000, true);
            // The DDK name ValvePosition3 maps to the internal symbol CompPos.
            m_prop_ValveCompPos = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalValveUSBId + "CompPos");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "ValvePrecision", "Displays distance to target at 25 ms after travel time", AuditLevel.InstrumentMaintenance, 1, 0x7FFD, false);
            // The upper bound 0x7FFD equals 32765.
            m_prop_ValvePrecision = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalValveUSBId + "Precision");

            ddkParameterInt = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "ValveTravelTime", "Displays time until movement ends with the passive brake at 5 idx from target", AuditLevel.InstrumentMaintenance, 1, 100000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.ms), false);
            m_prop_ValveTravelTime = drv.AttachVanquishProperty(m_PropertyQueue, ddkParameterInt, m_internalValveUSBId + "TravelTime");

            // These four properties are created without a unit and are not attached to the queue,
            // so no status package updates them.
            m_prop_NeedleDriveHomeDeviation = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "NeedleDrvHomeDeviation", Resources.HID_NeedleDriveHomeDeviation, AuditLevel.InstrumentMaintenance, -100000, 100000, "", false);
            m_prop_HorizontalDriveHomeDeviation = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "HorizontalDrvHomeDeviation", Resources.HID_HorizontalDriveHomeDeviation, AuditLevel.InstrumentMaintenance, -100000, 100000, "", false);
            m_prop_CompressionDriveHomeDeviation = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "CompressionDrvHomeDeviation", Resources.HID_CompressionDriveHomeDeviation, AuditLevel.InstrumentMaintenance, -100000, 100000, "", false);
            m_prop_MeteringDriveHomeDeviation = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKServiceDevice, "MeteringDrvHomeDeviation", Resources.HID_MeteringDriveHomeDeviation, AuditLevel.InstrumentMaintenance, -100000, 100000, "", false);
        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            // This module reports an empty name.
            return "";
        }

        public IDevice DDKDevice => m_DDKServiceDevice;

        public void OnStatusChange(VanquishCommPackage package)
        {
            // The scan is linear over the queue and breaks after the first match, so a duplicate
            // symbol name would update only the earlier property.
            foreach (var prop in m_PropertyQueue)
            {
                if (package.IsStatusFromProperty(prop.InternalSymbolName))
                {
                    prop.UpdateParameter(package);
                    break;
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules => m_subModules;

        /// <summary>
        /// Reads drive home deviation values from an informational error message and updates the matching properties
        /// </summary>
        internal void ParseForFOQMessages(string errorMsg)
        {
            // Null or empty messages are ignored.
            if (string.IsNullOrEmpty(errorMsg))
                return;
            // A message must split into exactly ten fields: field 6 must be "S", field 8 must be
            // "I", field 7 must be non-empty text, and field 9 must be an integer. For example,
            // fields 6 to 9 of "S", "Needle home deviation", "I", "-42" set the needle property to
            // -42.
            var data = errorMsg.Split(',');
            if (data == null || data.Length != 10 || string.IsNullOrEmpty(data[7]) || data[6].CompareTo("S") != 0 || data[8].CompareTo("I") != 0)
                return;

            // A value that does not parse as an integer is ignored without any update.
            if (!int.TryParse(data[9], out int errorValue))
                return;

            // The text is matched by case-sensitive substring and the first match wins. Text that
            // matches none of the four phrases changes nothing.
            if (data[7].Contains("Needle home deviation"))
                m_prop_NeedleDriveHomeDeviation.Update(errorValue);
            else if (data[7].Contains("Horiz home deviation"))
                m_prop_HorizontalDriveHomeDeviation.Update(errorValue);
            else if (data[7].Contains("Comp home deviation"))
                m_prop_CompressionDriveHomeDeviation.Update(errorValue);
            else if (data[7].Contains("Metering home deviation"))
                m_prop_MeteringDriveHomeDeviation.Update(errorValue);
        }
    }
}
