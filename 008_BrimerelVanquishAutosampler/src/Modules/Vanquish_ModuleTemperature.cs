/*
 * Publishes one temperature zone as DDK symbols: an Off/On control, a struct whose writable set
 * point uses a 4.0 to 40.0 °C type, and optionally a read-only actual value. Init must run first;
 * it attaches each symbol to its instrument ID through the driver, passing m_PropertyQueue, which
 * OnStatusChange scans to route incoming status packages. Writing a non-zero set point while
 * control is off also switches control on, and both values are forwarded to the charger unit when
 * one is given. During ready checks, the preflight handlers audit attempts to activate temperature
 * without an installed loop cover.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Utils = Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.Symbols;
using Utilities = Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using CmHelpers;
using Brimerel.Vanquish.Autosampler.Interfaces;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal class Vanquish_ModuleTemperature : Utils.IVanquish_Module
    {
        private IVanquishSampler_DriverInfo m_DriverInfo;
        private IDevice m_DDKDevice;
        private Utils.IVanquish_CommunicationLink m_CommLink;
        private Queue<Utils.IVanquish_Property> m_PropertyQueue;
        /// <summary>
        /// Nothing in this class adds to this queue, so ChildModules yields an empty sequence.
        /// </summary>
        private Queue<Utils.IVanquish_Module> m_ModuleQueue;
        private string m_TemperatureName;
        private string m_HelpText;
        private string m_CtrlID;
        private string m_NominalID;
        private string m_ValueID;

        private Vanquish_ModuleChargerControl m_chargerUnit;

        /// <summary>
        /// Null unless the device is shared; Init checks for null before using it.
        /// </summary>
        private readonly SharedTemperatureChecker m_TemperatureChecker;

        private Utils.Vanquish_PropertyInt  m_prop_TempCtrl;
        private Utils.Vanquish_PropertyDouble m_prop_NominalTemp;
        private Utils.Vanquish_PropertyDouble m_prop_ActualTemp;

        /// <summary>
        /// Only stores names and IDs; no DDK symbols exist until Init runs.
        /// </summary>
        public Vanquish_ModuleTemperature(string tempName, string help, string ctrlID, string nomID, string valID, Vanquish_ModuleChargerControl chargerUnit, bool isDeviceShared)
        {
            m_PropertyQueue = new Queue<Utils.IVanquish_Property>();
            m_ModuleQueue = new Queue<Utils.IVanquish_Module>();
            m_HelpText = help;
            m_TemperatureName = tempName;
            m_CtrlID = ctrlID;
            m_NominalID = nomID;
            m_ValueID = valID;

            m_chargerUnit = chargerUnit;

            if (isDeviceShared)
            {
                m_TemperatureChecker = new SharedTemperatureChecker();
            }
        }

        #region IVanquish_Module Members

        /// <summary>
        /// Expects driver to be both a VanquishSampler_Driver and an IVanquishSampler_DriverInfo;
        /// the cast results are used directly.
        /// </summary>
        public void Init(IDriverInfo driver, Brimerel.Vanquish.Utils.IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DDKDevice = owner;
            m_CommLink = commLink;
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;

            VanquishSampler_Driver drv = driver as VanquishSampler_Driver;
            string tempEnableSymName = m_TemperatureName + "Ctrl";
            // The control symbol is the zone name plus "Ctrl", with every "Temperature" shortened
            // to "Temp" when the name ends in it, e.g. "SamplerTemperature" gives
            // "SamplerTempCtrl".
            if (m_TemperatureName.EndsWith("Temperature"))
            {
                tempEnableSymName = tempEnableSymName.Replace("Temperature", "Temp");
            }
            IIntProperty propTempEnable = owner.CreateBooleanProperty(tempEnableSymName, Resources.HID_TempCtrl, "Off", "On");
            propTempEnable.Writeable = true;

            IStruct tmp = owner.CreateStruct(m_TemperatureName, m_HelpText);

            // One Celsius type built from (4.0, 40.0, 1) is shared by the set point and the actual
            // value.
            ITypeDouble tempRange = m_DriverInfo.DDK.CreateDouble(4.0, 40.0, 1);
            tempRange.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.CELSIUS);

            // Despite its name, tempActual is the writable set point: it carries the nominal help
            // text and becomes the struct's default set property.
            IDoubleProperty tempActual = tmp.CreateStandardProperty(StandardPropertyID.Temperature, tempRange);
            tempActual.Writeable = true;
            tempActual.HelpText = Resources.HID_TemperatureNominal;

            m_prop_TempCtrl = drv.AttachVanquishProperty(m_PropertyQueue, propTempEnable, m_CtrlID);
            m_prop_TempCtrl.ValueToUpdate += new ValueUpdatedEventHandler(m_prop_TempCtrl_ValueToUpdate);

            m_prop_NominalTemp = drv.AttachVanquishProperty(m_PropertyQueue, tempActual, m_NominalID, 1000.0); // Needs to append 1 decimal.
            m_prop_NominalTemp.ValueToUpdate += new ValueUpdatedEventHandler(m_prop_NominalTemp_ValueToUpdate);

            // Preflight events go to the loop cover checks below, not to the charger forwarding.
            m_prop_TempCtrl.PreflightValueToUpdate += new ValueUpdatedEventHandler(m_prop_TempCtrl_PreflightValueToUpdate);
            m_prop_NominalTemp.PreflightValueToUpdate += new ValueUpdatedEventHandler(m_prop_NominalTemp_PreflightValueToUpdate);

            // Without a value ID there is no actual-temperature symbol, and reading the struct
            // returns the set point instead.
            if (!String.IsNullOrEmpty(m_ValueID))
            {
                IDoubleProperty tempNominal = tmp.CreateStandardProperty(StandardPropertyID.TemperatureEx, tempRange);
                tempNominal.Writeable = false;
                tempNominal.HelpText = Resources.HID_SamplerTemperatureActual;
                m_prop_ActualTemp = drv.AttachVanquishProperty(m_PropertyQueue, tempNominal, m_ValueID, 1000.0); // Needs to append 1 decimal.
                tmp.DefaultGetProperty = tempNominal;
            }
            else
            {
                tmp.DefaultGetProperty = tempActual;
            }

            tmp.DefaultSetProperty = tempActual;

            if (m_TemperatureChecker != null)
            {
                // The shared checker watches the control property together with the set point.
                m_TemperatureChecker.Init(m_DriverInfo, m_DDKDevice, m_prop_TempCtrl.Property, new IProperty[] { m_prop_NominalTemp.Property });
            }
        }

        /// <summary>
        /// Connect, Disconnect and ReadyForInject do nothing and report success, so this module
        /// never blocks an inject.
        /// </summary>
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

        /// <summary>
        /// The same cabin name is returned whatever m_TemperatureName holds.
        /// </summary>
        public String ModuleName()
        {
            return AuditMessages.ModuleCabin;
        }

        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        public void OnStatusChange(Brimerel.Vanquish.Utils.VanquishCommPackage package)
        {
            // Only the first property whose symbol matches the package is updated, then the method
            // returns; a package matching none is ignored.
            foreach (Brimerel.Vanquish.Utils.IVanquish_Property m in m_PropertyQueue)
            {
                if (package.IsStatusFromProperty(m.InternalSymbolName))
                {
                    m.UpdateParameter(package);
                    return;
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        #endregion

        #region IVanquish_Module Extended Members

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                return m_ModuleQueue;
            }
        }

        #endregion

        /// <summary>
        /// A non-zero set point sent while control reads OFF also sends ON, e.g. setting 10 with
        /// control off turns it on, while setting 0 does not; the set point then goes to the
        /// charger unit if any.
        /// </summary>
        void m_prop_NominalTemp_ValueToUpdate(object sender, Utils.ValueUpdatedEventArgs args)
        {
            Utils.ValueUpdatedEventArgsDouble m = args as Utils.ValueUpdatedEventArgsDouble;

            // DCMS-500: changing the value of the nominal temp whereas temp is OFF shall be activating the cooling
            if (m != null && m.NewValue != 0)
            {
                // A control property with no value does not compare equal to OFF, so no ON is sent
                // in that case.
                if (m_prop_TempCtrl != null && m_prop_TempCtrl.Property != null && m_prop_TempCtrl.Property.Value == (int)Vanquish_Temperature_Enable.OFF)
                {
                    m_prop_TempCtrl.SendNewValue((int)Vanquish_Temperature_Enable.ON);
                }
            }

            if (m_chargerUnit != null && m != null)
            {
                m_chargerUnit.OnSetNominalTemperatureProperty(m.NewValue);
            }
        }

        /// <summary>
        /// Forwards the new control value to the charger unit; nothing else reacts here.
        /// </summary>
        void m_prop_TempCtrl_ValueToUpdate(object sender, Utils.ValueUpdatedEventArgs args)
        {
            Utils.ValueUpdatedEventArgsInt m = args as Utils.ValueUpdatedEventArgsInt;
            if (m_chargerUnit != null && m != null)
            {
                m_chargerUnit.OnSetTempCtrlProperty(m.NewValue);
            }
        }

        void m_prop_TempCtrl_PreflightValueToUpdate(object sender, Utils.ValueUpdatedEventArgs args)
        {
            // DCMS-4434 - Activation of Loop Cover Temperature without any Loop Cover 
            // not allowed.

            if (!m_DriverInfo.Main.HasLoopCoverStatus)
            {
                // Devices that report no loop cover status skip the check entirely.
                return;
            }


            Utils.ValueUpdatedEventArgsInt m = args as Utils.ValueUpdatedEventArgsInt;
            // Acts only during a ready check, and logs an error that fails the check; the value
            // itself is not changed here.
            if (m != null && m.RunContext.IsReadyCheck)
            {
                if (!m_DriverInfo.Main.IsLoopCoverInstalled && m.NewValue > 0 && m_DriverInfo.Main.HasLoopCoverStatus)
                {
                    // The message names the loop cover frame too when the device reports frame
                    // status.
                    m_DDKDevice.AuditMessage(AuditLevel.Error, m_DriverInfo.Main.HasLoopCoverFrameStatus
                    ? AuditMessages.Error_CantActivateTemperature_LoopCoverOrLoopCoverFrameMissing
                    : AuditMessages.Error_CantActivateTemperature_LoopCoverMissing);
                }
            }
        }

        /// <summary>
        /// Same check as for the control property, but a missing loop cover is logged as a warning
        /// instead of an error.
        /// </summary>
        void m_prop_NominalTemp_PreflightValueToUpdate(object sender, Utils.ValueUpdatedEventArgs args)
        {
            // DCMS-4434 - Activation of Loop Cover Temperature without any Loop Cover 
            // not allowed.

            if (!m_DriverInfo.Main.HasLoopCoverStatus)
            {
                return;
            }

            Utils.ValueUpdatedEventArgsDouble m = args as Utils.ValueUpdatedEventArgsDouble;
            if (m != null && m.RunContext.IsReadyCheck)
            {
                if (!m_DriverInfo.Main.IsLoopCoverInstalled && m.NewValue > 0 && m_DriverInfo.Main.HasLoopCoverStatus)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Warning, m_DriverInfo.Main.HasLoopCoverFrameStatus
                    ? AuditMessages.Error_CantActivateTemperature_LoopCoverOrLoopCoverFrameMissing
                    : AuditMessages.Error_CantActivateTemperature_LoopCoverMissing);
                }
            }
        }
    }
}
