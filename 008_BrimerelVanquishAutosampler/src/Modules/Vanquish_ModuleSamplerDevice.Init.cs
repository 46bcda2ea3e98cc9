/*
 * Init builds the Chromeleon DDK device for one sampler injection unit and everything hung on it,
 * in one pass driven by the driver configuration. It first reads configuration values (charger
 * racks, model subtype, instrument mask, "HPG Sync", "PumpLink") into fields, then creates the
 * sampler device, either bound to instruments or standalone. It then adds the inject handler, the
 * commands and the properties to that device. Many properties are passed to
 * driver2.AttachVanquishProperty together with m_PropertyQueue and a string key; the rest are
 * plain DDK properties wired to this class's set and preflight handlers. Last, it adds the status
 * module, the pressure timer, the charger hook, debug support, and the wellness and locking
 * submodules, which are collected in m_subModules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Modules;

using CmHelpers;
using static CmHelpers.UnitConversion;
using Brimerel.Vanquish.Autosampler.Interfaces;

/// @cond NoDocumentation

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>Manages the Vanquish sampler device.</summary>
    partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
    {

        #region Module management overrides

        // Init
        //
        // Initializes the module.
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, global::Mivotor.Chromeleon.Symbols.IDevice owner)
        {
            // Initialize member variables
            //
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;
            // Init needs driver to be both an IVanquishSampler_DriverInfo and a
            // VanquishSampler_Driver. Both as-casts yield null otherwise, and later lines use
            // m_DriverInfo and driver2 without a null check.
            VanquishSampler_Driver driver2 = driver as VanquishSampler_Driver;
            // The link and owner are stored before any device is created, so the handlers
            // registered below can rely on them.
            m_CommLink = commLink;
            m_DDKMainDevice = owner;

            // Determine which trays can be used for charger support.
            var numRacks =
              m_DriverInfo.Cfg.ChargerEnabled ?
              m_DriverInfo.Cfg.IntDeviceParameter("Charger", "CarouselRacksForCharger", 1) :
              0;
            // The rack count picks a prefix of the four-letter string. With 2 racks the result is
            // "YB"; with the charger disabled, numRacks is 0 and the result is the empty string. A
            // count above 4 or below 0 makes Substring throw ArgumentOutOfRangeException.
            m_TraysForChargerUsage = "YBGR".Substring(0, numRacks);

            // Config model
            string modelNo = m_DriverInfo.Cfg.DriverParameter("Subtype", "VAS");
            // Surrounding double quotes are stripped from the config value, so a quoted
            // "VAS-6030N" becomes VAS-6030N and then VAS_6030N on the next line.
            modelNo = modelNo.Trim(new[] { '"' });
            modelNo = modelNo.Replace('-', '_'); // The Config allows '-' in order to have a more natural model numbers like VAS-6030N. 
                                                 // However the enum can not have '-' in the definition, therefore we need to replace in within the enum case. 
            if (Enum.IsDefined(typeof(VAS_ModelIDs), modelNo))
            {
                // The model ID is set only when the cleaned text names a VAS_ModelIDs member;
                // otherwise m_cfgModelID keeps the value it already had.
                m_cfgModelID = (VAS_ModelIDs)Enum.Parse(typeof(VAS_ModelIDs), modelNo);
            }

            // Compatibliy based on models
            var isCore = IsCore; // using member variable can result in unevaluated state

            // This runs ahead of the HasPumpStrokeSyncPort checks further down, which choose
            // between the stroke-sync and the HPG variant of SyncWithPump.
            CreatePumpStrokeSyncPort();

            // Create device
            m_cfgDeviceName = string.Format("Sampler{0:d}", m_injectionUnitNumber);

            //Check if the multifunctional driver is an instrument driver and get the corresponding HID SamplerDevice - HID.

            long instrumentMask;
            // If the "Instruments" entry does not parse, TryParse leaves instrumentMask at 0 and
            // canConvert false. The default "0" also yields a mask of 0, so either way the
            // standalone branch is taken.
            bool canConvert = long.TryParse(driver2.Cfg.DeviceParameter(m_cfgDeviceName, "Instruments", "0"), out instrumentMask);
            // Bitwise overlap with the DDK's instrument map. For example, mask 3 (binary 011) and
            // map 2 share bit 1, so the result is true; mask 4 and map 2 share nothing, so it is
            // false.
            bool deviceSupportInstrument = (instrumentMask & m_DriverInfo.DDK.InstrumentMap.Value) != 0;

            //Create the HID Sampler device
            if (driver2.Cfg.DriverConfigurationVersion() > 1 &&
                canConvert && instrumentMask > 0 && deviceSupportInstrument == true)
            {
                // The instrument-bound creation needs all four conditions: config version above 1,
                // a parsed mask, a positive mask, and at least one bit shared with the DDK map.
                m_DDKSamplerDevice = driver.DDK.CreateDeviceOnInstrument(m_DriverInfo.Cfg.GetDeviceName(m_cfgDeviceName), Brimerel.Vanquish.Autosampler.Properties.Resources.HID_SamplerDevice, instrumentMask);
            }
            else
            {
                // This is the fallback for old configurations and for missing, zero, negative or
                // non-overlapping masks.
                m_DDKSamplerDevice = driver.DDK.CreateDevice(m_DriverInfo.Cfg.GetDeviceName(m_cfgDeviceName), Brimerel.Vanquish.Autosampler.Properties.Resources.HID_SamplerDevice);
            }
            // The new device is tied to the owner passed into Init, which is also stored in
            // m_DDKMainDevice.
            m_DDKSamplerDevice.SetOwner(owner);

            // Register handlers
            m_DDKSamplerDevice.OnBroadcast += new BroadcastEventHandler(m_DDKSamplerDevice_OnBroadcast);
            // The sequence, batch-preflight and preflight events all route into handler methods of
            // this class. They are subscribed once here, so calling Init twice on the same device
            // would add each handler twice.
            m_DDKSamplerDevice.OnSequenceChange += new SequenceChangeEventHandler(m_DDKSamplerDevice_OnSequenceChange);
            m_DDKSamplerDevice.OnSequenceStart += new SequencePreflightEventHandler(m_DDKSamplerDevice_OnSequenceStart);
            m_DDKSamplerDevice.OnSequenceEnd += new SequencePreflightEventHandler(m_DDKSamplerDevice_OnSequenceEnd);
            m_DDKSamplerDevice.OnBatchPreflightBegin += new BatchPreflightEventHandler(m_DDKSamplerDevice_OnBatchPreflightBegin);
            m_DDKSamplerDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_DDKSamplerDevice_OnBatchPreflightEnd);
            m_DDKSamplerDevice.OnTransferPreflightToRun += new PreflightEventHandler(m_DDKSamplerDevice_OnTransferPreflightToRun);
            m_DDKSamplerDevice.OnPreflightEnd += new PreflightEventHandler(m_DDKSamplerDevice_OnPreflightEnd);

            // tray description
            ITypeString trayDescType = driver.DDK.CreateString(8192);
            // The tray description is a standard property holding a string of up to 8192
            // characters.
            m_prop_TrayDescription = m_DDKSamplerDevice.CreateStandardProperty(StandardPropertyID.TrayDescription, trayDescType);
            // The bitwise complement enables every audit flag except Configuration.
            m_prop_TrayDescription.AuditLevel = ~AuditLevel.Configuration;
            // The initial tray configuration is set before SetTrayEnumeration fills the position
            // type further down.
            m_trayCfg.SetInitialTrayConfiguration();

            // InjectionHandler
            ITypeDouble injectVolumeType = driver.DDK.CreateDouble(0.01, 1000.0, 2);
            // Inject volumes range from 0.01 to 1000 with two decimals, shown in microliters.
            injectVolumeType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL);
            // Positions range from 1 to 10000, but the next two lines restrict accepted values to
            // the named tray positions.
            ITypeInt injectPositionType = driver.DDK.CreateInt(1, 10000);
            m_trayCfg.SetTrayEnumeration(injectPositionType);
            // NamedValuesOnly is switched on after the enumeration has been added, so only the
            // positions added by SetTrayEnumeration can be chosen.
            injectPositionType.NamedValuesOnly = true;
            // The inject handler owns the Position and Volume properties and the Inject command.
            // Each of them gets both a run-time and a preflight handler below.
            m_injectHandler = m_DDKSamplerDevice.CreateInjectHandler(injectVolumeType, injectPositionType);
            // Position and volume changes pass through this class's handlers at preflight time and
            // again at run time.
            m_injectHandler.PositionProperty.OnSetProperty += new SetPropertyEventHandler(PositionProperty_OnSetProperty);
            m_injectHandler.PositionProperty.OnPreflightSetProperty += new SetPropertyEventHandler(PositionProperty_OnPreflightSetProperty);
            m_injectHandler.VolumeProperty.OnSetProperty += new SetPropertyEventHandler(VolumeProperty_OnSetProperty);
            m_injectHandler.VolumeProperty.OnPreflightSetProperty += new SetPropertyEventHandler(VolumeProperty_OnPreflightSetProperty);
            m_injectHandler.InjectCommand.OnCommand += new CommandEventHandler(InjectCommand_OnCommand);
            m_injectHandler.InjectCommand.OnPreflightCommand += new CommandEventHandler(InjectCommand_OnPreflightCommand);

            // PrepareNextInjection Method
            m_cmd_PrepNextSample = m_DDKSamplerDevice.CreateCommand("PrepareNextInjection", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_PrepareNextSample);
            m_cmd_PrepNextSample.OnCommand += new CommandEventHandler(m_cmd_PrepNextSample_OnCommand);
            m_cmd_PrepNextSample.OnPreflightCommand += new CommandEventHandler(m_cmd_PrepNextSample_OnPreflightCommand);
            // ImmediateNotReady is set on the four sequence commands PrepareNextInjection,
            // PrepareThisInjection, Cleanup and AbortInject, but not on Wash or SwitchValve.
            m_cmd_PrepNextSample.ImmediateNotReady = true;

            // PrepareThisInjection Method
            m_cmd_PrepThisSample = m_DDKSamplerDevice.CreateCommand("PrepareThisInjection", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_PrepareThisSample);
            m_cmd_PrepThisSample.OnCommand += new CommandEventHandler(m_cmd_PrepThisSample_OnCommand);
            m_cmd_PrepThisSample.OnPreflightCommand += new CommandEventHandler(m_cmd_PrepThisSample_OnPreflightCommand);
            m_cmd_PrepThisSample.ImmediateNotReady = true;

            //Cleanup Method
            m_cmd_Cleanup = m_DDKSamplerDevice.CreateCommand("Cleanup", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Cleanup);
            m_cmd_Cleanup.OnPreflightCommand += new CommandEventHandler(m_cmd_Cleanup_OnPreflightCommand);
            m_cmd_Cleanup.OnCommand += new CommandEventHandler(m_cmd_Cleanup_OnCommand);
            m_cmd_Cleanup.ImmediateNotReady = true;

            // Abort
            m_cmd_AbortInject = m_DDKSamplerDevice.CreateCommand("AbortInject", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_AbortInject);
            m_cmd_AbortInject.OnPreflightCommand += new CommandEventHandler(m_cmd_AbortInject_OnPreflightCommand);
            m_cmd_AbortInject.OnCommand += new CommandEventHandler(m_cmd_AbortInject_OnCommand);
            m_cmd_AbortInject.ImmediateNotReady = true;

            // add properties
            // model number
            ITypeString modelNoType = m_DriverInfo.DDK.CreateString(11);
            // The model string type allows 11 characters, enough for a value such as VAS-6030N.
            m_prop_ModelNo = m_DDKSamplerDevice.CreateStandardProperty(StandardPropertyID.ModelInfo, modelNoType);
            // Underscores are turned back into dashes for display. The shown value comes from the
            // config text even when it matched no VAS_ModelIDs member.
            modelNo = modelNo.Replace("_", "-");
            m_prop_ModelNo.Update(modelNo);
            ITypeInt readyType = m_DriverInfo.DDK.CreateInt(0, 1);
            readyType.AddNamedValue("NotReady", 0);
            readyType.AddNamedValue("Ready", 1);
            m_prop_Ready = m_DDKSamplerDevice.CreateStandardProperty(StandardPropertyID.Ready, readyType);
            // The device starts as NotReady, with cause "Disconnected" and Busy at 0 (Idle). These
            // are the values in force before any instrument data arrives.
            m_prop_Ready.Update(0);
            ITypeString causesType = m_DriverInfo.DDK.CreateString(256);
            m_prop_NotReadyCauses = m_DDKSamplerDevice.CreateProperty("NotReadyCauses", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_NotReadyCauses, causesType);
            m_prop_NotReadyCauses.Update("Disconnected");
            m_prop_Busy = m_DDKSamplerDevice.CreateBooleanProperty("Busy", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Busy, "Idle", "Busy");
            m_prop_Busy.Update(0);

            // Wash command
            m_cmd_Wash = m_DDKSamplerDevice.CreateCommand("Wash", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Wash);
            // Wash has only a run-time handler; no preflight handler is registered for it.
            m_cmd_Wash.OnCommand += new CommandEventHandler(m_cmd_Wash_OnCommand);

            // InjectWashMode
            var IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "InjectWashMode",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectWashMode, AuditLevel.EmbeddedConfig | AuditLevel.EmbeddedState, typeof(InjectWashModeEN), true);
            // Attached properties are keyed by m_internalUSBId plus a suffix, here "InjectWash".
            // The returned wrapper, not the raw DDK property, is what this class keeps.
            m_prop_InjectWashMode = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalUSBId + "InjectWash");

            // InjectWashTime
            var ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "WashTime",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectWashTime, AuditLevel.EmbeddedState, 0.0, 300.0,
                1, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_Sec), true);
            // WashTime accepts 0 to 300 seconds with one decimal and is attached with an extra
            // argument of 1000.0.
            m_prop_InjectWashTime = driver2.AttachVanquishProperty(m_PropertyQueue,
                ddkDoubleProperty, m_internalUSBId + "InjectWashTime", 1000.0);

            // WashPump
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "WashPump",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_WashPump, AuditLevel.EmbeddedState, (int)OnOffType.Off, (int)OnOffType.On, "", typeof(OffOnEnum), true);
            // WashPump is limited to the Off and On values of OnOffType.
            m_prop_WashPump = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalUSBId + "WashPump");

            // WashSpeed
            m_prop_WashPumpSpeed = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "WashSpeed",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_WashSpeed, AuditLevel.EmbeddedState, 4.3, 140.0,
                1, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uLperSec), true);
            m_prop_WashPumpSpeed.OnSetProperty += new SetPropertyEventHandler(m_prop_WashPumpSpeed_OnSetProperty);
            m_prop_WashPumpSpeed.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_WashPumpSpeed_OnPreflightSetProperty);

            // WashPortPurgeSpeed
            m_prop_WashPortPurgeSpeed = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "WashPortPurgeSpeed",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_WashPortPurgeSpeed, AuditLevel.EmbeddedState, 4.3, 140.0,
                1, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uLperSec), true);
            m_prop_WashPortPurgeSpeed.OnSetProperty += new SetPropertyEventHandler(m_prop_WashPortPurgeSpeed_OnSetProperty);
            m_prop_WashPortPurgeSpeed.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_WashPortPurgeSpeed_OnPreflightSetProperty);

            // InjectWashUpSpeed
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "InjectWashUpSpeed", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectWashUpSpeed, AuditLevel.EmbeddedState,
                5, 25, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_mmPerSec), true);
            m_prop_InjectWashUpSpeed = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalUSBId + "InjectWashUpSpeed");
            // For attached properties, preflight checks hook the wrapper's PreflightValueToUpdate
            // event rather than the DDK property's OnPreflightSetProperty.
            m_prop_InjectWashUpSpeed.PreflightValueToUpdate += m_prop_InjectWashUpSpeed_OnPreflightSetProperty;

            // InjectWashUpMode
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "InjectWashUpMode", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectWashUpMode, AuditLevel.EmbeddedState, 0, 2, "", typeof(InjectWashUpMode), true);
            // InjectWashUpMode accepts 0 to 2 from InjectWashUpMode and uses the key suffix
            // "InjectWashUp".
            m_prop_InjectWashUpMode = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalUSBId + "InjectWashUp");
            m_prop_InjectWashUpMode.PreflightValueToUpdate += m_prop_InjectWashUpMode_OnPreflightSetProperty;

            // DrawSpeed
            ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "DrawSpeed",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_DrawSpeed, AuditLevel.EmbeddedConfig, 0.05, 20.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uLperSec), true);
            // DrawSpeed allows 0.05 to 20 microliters per second with three decimals.
            // DispenseSpeed below has the same lower bound but tops out at 15.
            m_prop_DrawSpeed = driver2.AttachVanquishProperty(m_PropertyQueue, ddkDoubleProperty, m_internalUSBId + "DrawSpeed", 1000);

            // DrawDelay
            ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "DrawDelay", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_DrawDelay, AuditLevel.EmbeddedState, 0.1, 120.0, 1, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_Sec), true);
            // DrawDelay accepts 0.1 to 120 seconds with one decimal.
            m_prop_DrawDelay = driver2.AttachVanquishProperty(m_PropertyQueue, ddkDoubleProperty, m_internalUSBId + "DrawDelay", 1000);

            // DispenseSpeed
            ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "DispenseSpeed",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_DispenseSpeed, AuditLevel.EmbeddedConfig, 0.05, 15.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uLperSec), true);
            m_prop_DispenseSpeed = driver2.AttachVanquishProperty(m_PropertyQueue, ddkDoubleProperty, m_internalUSBId + "DispenseSpeed", 1000);

            // PunctureOffset
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "PunctureOffset",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_PunctureOffset, AuditLevel.EmbeddedState, 0, 3000, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uSteps), true);
            // Unlike its neighbours, this key is the bare name "PunctureOffset", with no
            // m_internalUSBId prefix.
            m_prop_PunctureOffset = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, "PunctureOffset");

            // Tray ShakeCycles
            m_prop_TrayShakeCycles = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "AutoRackShakeCycles",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_RackShakeCycles, AuditLevel.EmbeddedState, 0, 100, "", typeof(TrayShakeCycles), true); //Large value to be enforced in driver
            // Cycles and amplitude share one preflight handler, OnPreflightSetRackShakeProperty,
            // but each has its own set handler.
            m_prop_TrayShakeCycles.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetRackShakeProperty);
            m_prop_TrayShakeCycles.OnSetProperty += new SetPropertyEventHandler(m_prop_TrayShakeCycles_OnSetProperty);
            // Shaking starts at 0 cycles; the amplitude below starts at 30 within its 10 to 100
            // range.
            m_prop_TrayShakeCycles.Update(0);

            // Tray ShakeAmplitude
            m_prop_TrayShakeAmplitude = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "AutoRackShakeAmplitude",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_RackShakeAmplitude, AuditLevel.EmbeddedState, 10, 100, "", typeof(TrayShakeAmplitudes), true);
            m_prop_TrayShakeAmplitude.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetRackShakeProperty);
            m_prop_TrayShakeAmplitude.OnSetProperty += new SetPropertyEventHandler(m_prop_TrayShakeAmplitude_OnSetProperty);
            m_prop_TrayShakeAmplitude.Update(30);

            // ValveDesign (or ValveSerialNumber)
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "ValveDesign",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ValveDesign, AuditLevel.Internal, 0, ((int)ValveDesigns.Last) - 1, "", typeof(ValveDesigns), false);
            // The valve design range ends at ValveDesigns.Last minus one, so Last itself is never
            // a valid value. The key uses m_internalValveUSBId rather than m_internalUSBId.
            m_prop_ValveDesign = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalValveUSBId + "Design");
            // The initial value is written through the wrapper's Property, the underlying DDK
            // property, and defaults to Mudra14.
            m_prop_ValveDesign.Property.Update((int)ValveDesigns.Mudra14);

            // sample loop fill volume
            ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "LoopVolume",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_LoopVolume, AuditLevel.EmbeddedState, 0.0, 1300.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL), true);
            // LoopVolume accepts 0 to 1300 microliters and is watched both at preflight and when
            // the value is updated.
            m_prop_LoopVolume = driver2.AttachVanquishProperty(m_PropertyQueue, ddkDoubleProperty, m_internalUSBId + "LoopVol", 1000);
            m_prop_LoopVolume.PreflightValueToUpdate += m_prop_LoopVolume_PreflightValueToUpdate;
            m_prop_LoopVolume.ValueUpdated += m_prop_LoopVolume_ValueUpdated;

            // NominalLoopVolume
            ddkDoubleProperty = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "NominalLoopVolume",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_NominalLoopVolume, AuditLevel.EmbeddedState, 0.0, 1000.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL), true);
            m_prop_NominalLoopVolume = driver2.AttachVanquishProperty(m_PropertyQueue, ddkDoubleProperty, m_internalUSBId + "NominalLoopVol", 1000);
            m_prop_NominalLoopVolume.PreflightValueToUpdate += m_prop_NominalLoopVolume_PreflightValueToUpdate;
            // -1.0 lies outside the 0 to 1000 range and is added as the named value NotAvailable.
            // The next line makes it the starting value.
            m_prop_NominalLoopVolume.Property.DataType.AddNamedValue("NotAvailable", -1.0);
            m_prop_NominalLoopVolume.Property.Update(-1.0);

            // idle volume
            m_prop_IdleVolume = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "IdleVolume",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_IdleVolume, AuditLevel.EmbeddedState, 0.0, isCore ? 230 : 100.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL), true);
            m_prop_IdleVolume.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_IdleVolume_OnPreflightSetProperty);
            m_prop_IdleVolume.OnSetProperty += new SetPropertyEventHandler(m_prop_IdleVolume_OnSetProperty);
            // The firmware and driver default idle volumes have Internal audit level and pass
            // false as the last argument, where IdleVolume passes true.
            m_prop_DefaultIdleVolumeFirmware = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "DefaultIdleVolumeFirmware",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_DefaultIdleVolume, AuditLevel.Internal, 0.0, isCore ? 230 : 100.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL), false);
            m_prop_DefaultIdleVolumeDriver = PropertyHelpers.CreateDoubleProperty(driver.DDK, m_DDKSamplerDevice, "DefaultIdleVolumeDriver",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_DefaultIdleVolume, AuditLevel.Internal, 0.0, isCore ? 230 : 100.0,
                3, UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_UL), false);

            // SyncWithPump property
            if (HasPumpStrokeSyncPort)
            {
                // The stroke-sync SyncWithPump property exists only when HasPumpStrokeSyncPort is
                // true, and it starts as On.
                m_prop_SyncWithPump = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKSamplerDevice, "SyncWithPump",
                    Brimerel.Vanquish.Autosampler.Properties.Resources.HID_SyncWithPump, AuditLevel.EmbeddedState, typeof(OnOffType), true);
                m_prop_SyncWithPump.OnSetProperty += new SetPropertyEventHandler(m_prop_SyncWithPump_OnSetProperty);
                m_prop_SyncWithPump.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_SyncWithPump_OnPreflightSetProperty);
                m_prop_SyncWithPump.Update((int)OnOffType.On);
            }

            // HPG SyncWithPump property
            m_bSupportHPGSync = bool.Parse(m_DriverInfo.Cfg.DeviceParameter(m_cfgDeviceName, "HPG Sync", "false"));
            // The "HPG Sync" value is read with bool.Parse, so it must be "true" or "false" in any
            // letter case; other text throws FormatException.
            if (m_bSupportHPGSync == true)
            {
                // Both variants use the name "SyncWithPump", so at most one of them is created on
                // the device.
                if (!HasPumpStrokeSyncPort)
                {
                    IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice,
                        "SyncWithPump", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_SyncWithPumpHPG, AuditLevel.EmbeddedState, typeof(OnOffType), true);
                    m_prop_HPGSyncWithPump = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, m_internalUSBId + "HPG_Sync");
                    m_prop_HPGSyncWithPump.ValueToUpdate += new ValueUpdatedEventHandler(m_prop_HPGSyncWithPump_ValueToUpdate);
                }
                else
                {
                    // When a stroke-sync port exists, the HPG flag is cleared even though the
                    // config asked for it, so later code sees HPG sync as unsupported.
                    m_bSupportHPGSync = false;
                }
            }

            // The pump link name holds up to 64 characters.
            m_prop_PumpName = PropertyHelpers.CreateStringProperty(m_DriverInfo.DDK, m_DDKSamplerDevice, "Pump",
                Brimerel.Vanquish.Autosampler.Properties.Resources.HID_PumpDevice, AuditLevel.EmbeddedConfig | AuditLevel.EmbeddedState, 64, true);
            m_prop_PumpName.OnSetProperty += new SetPropertyEventHandler(m_prop_PumpName_OnSetProperty);
            m_prop_PumpName.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_PumpName_OnPreflightSetProperty);
            // The initial pump name comes from the "PumpLink" entry, or "Pump" when the entry is
            // absent.
            m_prop_PumpName.Update(m_DriverInfo.Cfg.DeviceParameter(m_cfgDeviceName, "PumpLink", "Pump"));

            // PressurePropertyLink
            m_prop_InjectResponseLink = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKSamplerDevice,
                "InjectResponseLink", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectResponseLink,
                 AuditLevel.EmbeddedState, typeof(EInjectResponseLink), false);
            // Adds property that indicates whether the autosampler provides real time pressure readings of drawing the sample into the loop before it is injected.
            // Since some autosamplers will not provide the instantaneous values. However pressure can be read via the connected pump. For example the VF-P60.
            // Below is the view of the chromeleon server after finishing scanning all the devices connected to the file server.

            //--------------------------------------------
            //  |-VF-P60 Pump 2
            //  ----Sampler1
            //      --------------------------------------------
            //VF-P60 - Pump 2 is the view of pump property window. VF-P60 is connected to Sampler 1 authomatically.No setting is needed.

            //Create the ComboBox of EInjectionUnitLocation. The allowable values are EInjectionUnitLocation.Internal and.EInjectionUnitLocation.External.
            //This EInjectionUnitLocation box is visable/editable in the property window of instrument properties->IO Linkage tab. Since the autosampler driver creates and updates the
            //control of properties in the context of Sampler device, the AuditLevel will be AuditLevel.Internal. Since this is an internal implementation without any running effect, we are
            //not going to add the Audit for this property.

            m_prop_InjectionUnitLocation = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKSamplerDevice,
                "Location", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectionUnitLocation,
                 AuditLevel.Internal, typeof(EInjectionUnitLocation), false);

            //Since this property is the attribute of the device Sampler, it is not visible in the Method Editor.
            if (m_prop_InjectionUnitLocation != null)
            {
                //For the Vanquish autosampler, the injecton unit numbering starts with 1.
                var useExternStack = m_injectionUnitNumber == 1 ?
                    EInjectionUnitLocation.Internal :
                    EInjectionUnitLocation.External;
                // For example, injection unit 2 stores External here.
                m_prop_InjectionUnitLocation.Update((int)useExternStack);
            }

            // ValveSerialNo
            IStringProperty strProp = PropertyHelpers.CreateStringProperty(driver.DDK, m_DDKSamplerDevice,
                "ValveSerialNo", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ValveSerialNo, AuditLevel.EmbeddedState, 16, false);
            // Valve keys are built from the unit number, so unit 2 uses "Valve2.Serial" and,
            // below, "Valve2.Position".
            m_prop_ValveSerialNo = driver2.AttachVanquishProperty(m_PropertyQueue, strProp, "Valve" + m_injectionUnitNumber.ToString() + ".Serial");

            // ValvePosition
            IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice,
                "ValvePosition", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ValvePosition, AuditLevel.EmbeddedState,
                typeof(SamplerValvePositions), false);
            m_prop_ValvePosition = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty, "Valve" + m_injectionUnitNumber.ToString() + ".Position");

            //SwitchValve
            m_cmd_SwitchValve = m_DDKSamplerDevice.CreateCommand("SwitchValve", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_SwitchValve);
            // SwitchValve is audited at EmbeddedState and takes one Position parameter.
            m_cmd_SwitchValve.AuditLevel = AuditLevel.EmbeddedState;
            ITypeInt positionType = driver.DDK.CreateInt(1, 2);
            // The parameter's display name "Bypass" maps to SamplerValvePositions.Load, and
            // "Inject" maps to SamplerValvePositions.Inject.
            positionType.AddNamedValue("Bypass", (int)SamplerValvePositions.Load);
            positionType.AddNamedValue("Inject", (int)SamplerValvePositions.Inject);
            m_cmd_SwitchValve.AddParameter("Position", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ValvePositionParameter, positionType);
            m_cmd_SwitchValve.OnPreflightCommand += new CommandEventHandler(m_cmd_SwitchValve_OnPreflightCommand);
            m_cmd_SwitchValve.OnCommand += new CommandEventHandler(m_cmd_SwitchValve_OnCommand);

            // SampleHeight property
            if (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1)
            {
                // NeedleHeight exists only with more than one injection unit, while InjectMode
                // below exists only with exactly one. The two are therefore never created
                // together.
                IProperty = PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKSamplerDevice, "NeedleHeight",
                    Brimerel.Vanquish.Autosampler.Properties.Resources.HID_NeedleHeight,
                    AuditLevel.EmbeddedState, 0, 30000,
                    UnitConversionEx.PhysUnitName(PhysUnitEnum.UNIT_uSteps), true);
                // The as-cast relies on CreateIntProperty producing an ITypeInt value type;
                // otherwise the AddNamedValue calls would dereference null.
                var intProperty = IProperty.ValueType as ITypeInt;
                // "Safe" names 2000 microsteps inside the 0 to 30000 range, while -1 lies outside
                // it and marks NotAvailable.
                intProperty.AddNamedValue("Safe", 2000);
                intProperty.AddNamedValue("NotAvailable", -1);
                // We will always initialize this at Not Available, because the height will be reset during preflight. 
                m_prop_SampleHeight = driver2.AttachVanquishProperty(m_PropertyQueue, IProperty,
                    m_internalUSBId + "SampleHeight");
                // The value is written through the wrapper's underlying DDK property.
                m_prop_SampleHeight.Property.Update(-1);
                // We will only use the preflight update of this value to control the needle depth. 
                m_prop_SampleHeight.PreflightValueToUpdate += m_prop_NeedleHeight_PreflightValueToUpdate;
            }

            // InjectMode property
            if (driver2.Cfg.NumberOfInjectionUnits == 1)
            {
                // With a single injection unit, InjectMode starts as Partial and is watched only
                // by its run-time set handler.
                m_prop_InjectMode = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKSamplerDevice,
                    "InjectMode", Brimerel.Vanquish.Autosampler.Properties.Resources.HID_InjectModeUDP,
                    AuditLevel.EmbeddedConfig | AuditLevel.EmbeddedState, typeof(InjectMode), true);
                m_prop_InjectMode.Update((int)InjectMode.Partial);
                m_prop_InjectMode.OnSetProperty += new SetPropertyEventHandler(OnSetPropertyInjectMode);
            }

            // create status module
            CreateSamplerStatusModule();

            // Symbol Updates
            if (Enum.IsDefined(typeof(Mivotor.Chromeleon.DDK.InstrumentID), Convert.ToInt32(m_DDKSamplerDevice.InstrumentMap)))
            {
                // The instrument name is looked up only when the device's instrument map, as an
                // int, is a defined InstrumentID; otherwise m_PressureUpdateInstrumentName keeps
                // its prior value.
                m_PressureUpdateInstrumentName = m_DriverInfo.DDK.GetInstrumentName((InstrumentID)Convert.ToInt32(m_DDKSamplerDevice.InstrumentMap));
            }
            // With AutoReset false, the System.Timers timer raises Elapsed once per Start, so each
            // further pressure poll must restart it.
            m_getPressureValueTimer.Elapsed += new ElapsedEventHandler(m_getPressureValueTimer_Elapsed);
            m_getPressureValueTimer.AutoReset = false;

            // Charger
            if (m_DriverInfo.Cfg.ChargerEnabled && m_DriverInfo.Main.Charger != null)
                m_DriverInfo.Main.Charger.OnRackTransferBack += new Brimerel.Vanquish.Autosampler.ChargerControl.OnRackTransferBackEventHandler(Charger_OnRackTransferBack);

            // Debug support is initialized after the device and all of its properties exist.
            InitDebug();

            // Wellness    
            {
                // The wellness module gets the unit number and this sampler instance.
                Vanquish_ModuleSamplerWellness wellness = new Vanquish_ModuleSamplerWellness(m_injectionUnitNumber, this);
                if (wellness != null)
                {
                    // Init is called before ChildModules is read on the next line.
                    wellness.Init(m_DriverInfo, m_DriverInfo as IVanquish_CommunicationLink, m_DDKSamplerDevice);
                    // The children are appended before the wellness module itself, so they come
                    // first in m_subModules.
                    m_subModules.AddRange(wellness.ChildModules);
                    m_subModules.Add(wellness);
                }
            }

            // Locking support uses the same USB id and the demo-mode flag from the configuration.
            LockingSupport = new VanquishModule_LockingSupport(m_internalUSBId, m_DriverInfo.Cfg.IsDemoMode);
            // Unlike the wellness module, locking support receives the commLink passed into this
            // Init.
            LockingSupport.Init(m_DriverInfo, commLink, m_DDKSamplerDevice);
            m_subModules.Add(LockingSupport);

            // The fluidic property is created last, after every other property and submodule of
            // this device.
            CreateFluidicProperty();
        }
        #endregion

    }
}
/// @endcond NoDocumentation
