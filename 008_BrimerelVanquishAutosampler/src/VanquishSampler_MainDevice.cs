/*
 * Builds and runs the main device of a two-sided-capable autosampler driver on the Chromeleon DDK.
 * Create registers the device, its properties and commands, then builds the sub-modules for trays,
 * charger, cabin, injection units, service, relays, inputs and debug channels into one shared
 * list. Connect, Disconnect, OnRevoked and DistributeDeviceResponse walk that list, and each
 * response package from the instrument also reaches every queued property and the local door,
 * alarm, model and configuration handlers. Readiness, firmware version checks and mapping a
 * message source to a device are answered from this shared state. Create must run before any other
 * member, because later helpers and Connect read the fields it fills.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using static CmHelpers.UnitConversion;

using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Modules;
using Brimerel.Vanquish.Autosampler;
using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Autosampler.Helper_Classes;

namespace Brimerel.Vanquish.Autosampler
{
  /// <summary>
  /// Owns the DDK main device of the sampler and every module created under it; the driver passed
  /// in supplies configuration, the DDK and the send queue to the instrument.
  /// </summary>
  internal class VanquishSampler_MainDevice
  {
    #region Member Variables
    private readonly VanquishSampler_Driver m_driver;
    /// <summary>
    /// Set only in Create; every later call that raises audit messages or creates properties on the
    /// main device depends on it.
    /// </summary>
    private IDevice m_DDKMainDevice = null;
    private IDDK m_DDK = null;

    /// <summary>
    /// Every module created in Create, child modules added before their parent. Connect,
    /// Disconnect, OnRevoked and DistributeDeviceResponse iterate it in insertion order.
    /// </summary>
    private readonly List<IVanquish_Module> m_subModules;

    /// <summary>
    /// Properties that receive UpdateParameter for every response package in
    /// DistributeDeviceResponse; the queue is only enumerated, never dequeued.
    /// </summary>
    private readonly Queue<IVanquish_Property> m_propertyQueue;

    /// <summary>
    /// Created only when exactly one injection unit is configured, so it stays null on a two-unit
    /// sampler.
    /// </summary>
    private Vanquish_ModuleUserDefinedPrograms m_UserDefinedProgramsModule;

    /// <summary>
    /// One entry per configured injection unit, indexed by unit number minus one.
    /// </summary>
    private IVanquishSampler_InjectionUnit[] m_samplerDevices;

    private Vanquish_ModuleServiceMainDevice m_serviceModuleMainDevice;
    private Vanquish_ModuleMainDeviceWellness m_wellnessModuleMainDevice;
    private IVanquish_Module m_diagnosticsModuleMainDevice;
    /// <summary>
    /// Always two slots; a slot stays null when that injection unit is not configured.
    /// </summary>
    private Vanquish_ModuleSamplerService[] m_samplerServiceDevices;

    /// <summary>
    /// Two slots each for relays and inputs; a slot is filled only when that relay or input is
    /// enabled in the configuration.
    /// </summary>
    private VanquishModule_Relay[] m_rel;
    private VanquishModule_Input[] m_inp;
    /// <summary>
    /// Filled from index 0 without gaps, so the first null entry marks the end of the used part.
    /// </summary>
    private VanquishSampler_ChannelDebug[] m_debugChl;

    /// <summary>
    /// Null when the charger is disabled in the configuration; callers check for null before use.
    /// </summary>
    private Vanquish_ModuleChargerControl m_chargerControl;
    private Vanquish_ModuleTrays m_trayConfiguration;
    private Vanquish_ModuleSamplerConfiguration m_samplerConfig;
    private Vanquish_ModuleRackTransfers m_RackTransfers;
    private Vanquish_ModuleExternalRackTransfer m_ExternalRackTransferModule;

    private VanquishModule_LockingSupport m_LockingSupportShared;
    /// <summary>
    /// Shared by the main device locking support and the locking support of each injection unit, so
    /// a lock on any of them is seen by Connect.
    /// </summary>
    private LockingManager m_LockingManager;

    /// <summary>
    /// Last alarm value seen in a response, used to detect the change from alarm on to 0; null
    /// until the first alarm status arrives.
    /// </summary>
    private int? m_latestAlarmState = null;

    /// <summary>
    /// Bit 0x0001 marks installed temperature control, bit 0x0002 an installed barcode reader, as
    /// read by Connect and CheckConfigurationMismatch. Null until a Sampler.Config status arrives;
    /// Create and Disconnect reset it.
    /// </summary>
    private int? m_samplerConfigFlags = null;

    /// <summary>
    /// Set while a change-rack carousel move sent from this class is pending; cleared by
    /// MoveCarouselCallback on Ok or Error.
    /// </summary>
    private bool m_CarouselInRotation = false;
    /// <summary>
    /// Set while a table scan sent by TriggerBarcodeScan is pending, so CarouselIsRotating reports
    /// true before the device confirms anything.
    /// </summary>
    private bool m_BarcodeScanRunning = false;

    /// <summary>
    /// Set by the Reset command and cleared when the following barcode scan ends, on Connect and on
    /// Disconnect; batch preflight reports an error while it is set.
    /// </summary>
    private bool m_bInReset = false;
    private KeyMonitor m_keyMonitor;
    #endregion

    #region Devie Properties
    /// <summary>
    /// Points to the second firmware property created in Create; the first one stays in the
    /// property queue and keeps receiving updates.
    /// </summary>
    private Vanquish_PropertyString m_firmwareVersionProp;
    private Vanquish_PropertyInt m_prop_Hardware_Revision;
    private Vanquish_PropertyString m_serialNoProp;

    /// <summary>
    /// Door properties are not in the property queue; UpdateDoorStatus writes them from the
    /// DoorStatus bit field.
    /// </summary>
    private IIntProperty m_prop_DoorLeft;
    private IIntProperty m_prop_DoorRight;
    private Vanquish_PropertyInt m_prop_CabinLight;

    /// <summary>
    /// Filled with the configured subtype in Create and overwritten by the model the device
    /// reports, which Connect then compares against the configuration.
    /// </summary>
    private IStringProperty m_prop_ModelNo;

    private Vanquish_PropertyString m_prop_ModuleHardwareRevision;
    private Vanquish_PropertyInt m_prop_CpuBoardRevision;
    private Vanquish_PropertyString m_prop_FpLibVersion;

    private Vanquish_PropertyInt m_prop_Alarm;
    private ICommand m_cmd_InitiateChangeRack;
    private ICommand m_cmd_MuteAlarm;
    private ICommand m_cmd_Reset;
    private ICommand m_cmd_SetFactoryDefaults;

    private Vanquish_PropertyInt m_prop_LeakStatus;
    private Vanquish_PropertyInt m_prop_LeakSensorMode;
    private Vanquish_PropertyInt m_prop_LoopCoverStatus;
    private Vanquish_PropertyInt m_prop_LoopCoverFrameStatus;

    /// <summary>
    /// Reflects the charger setting of the configuration, not a value read from the device.
    /// </summary>
    private IIntProperty m_prop_ChargerInstalled;

    private Vanquish_PropertyDouble m_prop_InjectionResponseSignalTime;

    /// <summary>
    /// Range 0 to 4, filled once in Create from the tray configuration.
    /// </summary>
    private IIntProperty m_prop_ReservedRackCountForCharger;
    #endregion

    #region Consturctor
    /// <summary>
    /// Only stores the driver and empty collections; nothing else is usable until Create has run.
    /// </summary>
    internal VanquishSampler_MainDevice(VanquishSampler_Driver driver)
    {
      this.m_driver = driver;

      m_subModules = new List<IVanquish_Module>();
      m_propertyQueue = new Queue<IVanquish_Property>();
    }
    #endregion

    #region Public Properties
    internal IDevice DDKMainDevice
    {
      get { return m_DDKMainDevice; }
    }

    internal Vanquish_ModuleUserDefinedPrograms UserDefinedProgramsModule
    {
      get { return m_UserDefinedProgramsModule; }
    }

    internal Vanquish_ModuleSamplerConfiguration SamplerActualConfig
    {
      get { return m_samplerConfig; }
    }

    internal Vanquish_ModuleTrays TrayConfiguration
    {
      get { return m_trayConfiguration; }
    }

    internal IVanquishSampler_InjectionUnit[] Samplers
    {
      get { return m_samplerDevices; }
    }

    internal Vanquish_ModuleChargerControl Charger
    {
      get { return m_chargerControl; }
    }

    /// <summary>
    /// Accepts only unit numbers 1 and 2; any other number returns null, and a configured-out unit
    /// returns its null slot.
    /// </summary>
    internal Vanquish_ModuleSamplerService SamplerServiceDevice(int injectionUnitNumber)
    {
      if ((injectionUnitNumber == 1) || (injectionUnitNumber == 2))
        return m_samplerServiceDevices[injectionUnitNumber - 1];
      return null;
    }

    internal Vanquish_ModuleServiceMainDevice MainServiceDevice
    {
      get { return m_serviceModuleMainDevice; }
    }

    internal Vanquish_ModuleRackTransfers RackTransfers
    {
      get { return m_RackTransfers; }
    }

    /// <summary>
    /// True only if the left door is not open and every present gate (charger, external rack
    /// transfer, wellness, shared locking support) reports ready; absent modules do not block
    /// injection.
    /// </summary>
    internal bool ReadyForInject
    {
      get
      {
        bool b = !LeftDoorOpen;
        if (m_chargerControl != null)
        {
          b &= m_chargerControl.ReadyForInject();
        }
        if (m_ExternalRackTransferModule != null)
        {
          b &= m_ExternalRackTransferModule.ReadyForInject();
        }
        if (m_wellnessModuleMainDevice != null)
        {
          b &= m_wellnessModuleMainDevice.ReadyForInject();
        }
        if (null != m_LockingSupportShared)
        {
          b &= m_LockingSupportShared.ReadyForInject();
        }
        return b;
      }
    }

    /// <summary>
    /// Starts with "LeftDoorOpen" or an empty string and appends " | " plus a cause for each module
    /// that is not ready. With the door closed and only the charger not ready, the result is " | "
    /// followed by the charger cause, with a leading separator.
    /// </summary>
    internal string NotReadyCause
    {
      get
      {
        string strNotReady = (LeftDoorOpen ? "LeftDoorOpen" : "");
        if ((m_chargerControl != null) && (!m_chargerControl.ReadyForInject()))
        {
          strNotReady += " | " + m_chargerControl.NotReadyCause;
        }
        if ((m_ExternalRackTransferModule != null) && (!m_ExternalRackTransferModule.ReadyForInject()))
        {
          strNotReady += " | " + m_ExternalRackTransferModule.NotReadyCause;
        }
        if ((m_wellnessModuleMainDevice != null) && (!m_wellnessModuleMainDevice.ReadyForInject()))
        {
          strNotReady += " | " + m_wellnessModuleMainDevice.NotReadyCause;
        }
        if ((null != m_LockingSupportShared) && (!m_LockingSupportShared.ReadyForInject()))
        {
          // The locking support has no cause text of its own here, so a fixed resource string is
          // used.
          strNotReady += " | " + Properties.Resources.NotReadyCauseLocked;
        }
        return strNotReady;
      }
    }

    /// <summary>
    /// Returns "Unknown" while no firmware version has been received, which makes the version
    /// number parsers below return null.
    /// </summary>
    internal string FirmwareVersionModule
    {
      get
      {
        if ((null != m_firmwareVersionProp) && (null != m_firmwareVersionProp.Property) &&
          (!string.IsNullOrEmpty(m_firmwareVersionProp.Property.Value)))
        {
          return m_firmwareVersionProp.Property.Value;
        }
        return "Unknown";
      }
    }

    /// <summary>
    /// Takes the part before the first dot, so "1.12.3" gives 1. Text that is not a number, such as
    /// "Unknown", makes Convert throw, and the catch turns that into null.
    /// </summary>
    internal int? FirmwareMajorVersion
    {
      get
      {
        try
        {
          string[] versions = FirmwareVersionModule.Split('.');
          if ((versions != null) && (versions.Length > 0) && (!string.IsNullOrEmpty(versions[0])))
          {
            return Convert.ToInt32(versions[0]);
          }
        }
        catch
        {
        }
        return null;
      }
    }

    /// <summary>
    /// Second dot-separated part, so "1.12.3" gives 12 and "1" gives null because there is no
    /// second part.
    /// </summary>
    internal int? FirmwareMinorVersion
    {
      get
      {
        try
        {
          string[] versions = FirmwareVersionModule.Split('.');
          if ((versions != null) && (versions.Length > 1) && (!string.IsNullOrEmpty(versions[1])))
          {
            return Convert.ToInt32(versions[1]);
          }
        }
        catch
        {
        }
        return null;
      }
    }

    /// <summary>
    /// Third dot-separated part, so "1.12.3" gives 3; a two-part version such as "1.12" gives null.
    /// </summary>
    internal int? FirmwarePatchVersion
    {
      get
      {
        try
        {
          string[] versions = FirmwareVersionModule.Split('.');
          if ((versions != null) && (versions.Length > 2) && (!string.IsNullOrEmpty(versions[2])))
          {
            return Convert.ToInt32(versions[2]);
          }
        }
        catch
        {
        }
        return null;
      }
    }

    /// <summary>
    /// Needs both major and minor to parse; the patch part is not required.
    /// </summary>
    internal bool FirmwareInfoAvailable
    {
      get
      {
        try
        {
          return ((!string.IsNullOrEmpty(FirmwareVersionModule)) && FirmwareMajorVersion.HasValue && FirmwareMinorVersion.HasValue);
        }
        catch
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Compares major first and minor only when majors are equal. With firmware 2.5, (2,3) and
    /// (1,9) return true, (2,6) and (3,0) return false. Missing or unparsable firmware always
    /// returns false.
    /// </summary>
    internal bool IsFirmwareNewerOrEqual(int major, int minor)
    {
      try
      {
        if (!FirmwareInfoAvailable)
        {
          return false;
        }
        int actualMajor = FirmwareMajorVersion.Value;
        int actualMinor = FirmwareMinorVersion.Value;
        if (major < actualMajor)
        {
          return true;
        }
        if (major == actualMajor)
        {
          return minor <= actualMinor;
        }

        return false;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Same comparison extended by patch, where a firmware without a patch part counts as patch 0.
    /// With firmware 2.5, (2,5,0) returns true and (2,5,1) returns false.
    /// </summary>
    internal bool IsFirmwareNewerOrEqual(int major, int minor, int patch)
    {
      try
      {
        if (!FirmwareInfoAvailable)
        {
          return false;
        }
        int actualMajor = FirmwareMajorVersion.Value;
        int actualMinor = FirmwareMinorVersion.Value;
        int? actualPatch = FirmwarePatchVersion;
        if (!actualPatch.HasValue)
        {
          actualPatch = 0;
        }
        if (major < actualMajor)
        {
          return true;
        }
        else if (major == actualMajor)
        {
          if (minor < actualMinor)
          {
            return true;
          }
          else if ((minor == actualMinor) && (patch <= actualPatch))
          {
            return true;
          }
        }

        return false;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// A status property only counts when the hardware has it; an absent, unset or non-zero status
    /// is taken as installed, so this is false only when a present sensor reports 0.
    /// </summary>
    internal bool IsLoopCoverInstalled
    {
      get
      {
        return (!HasLoopCoverStatus || !IsLoopCoverStatusRemoved) && (!HasLoopCoverFrameStatus || !IsLoopCoverFrameStatusRemoved);
      }
    }

    /// <summary>
    /// Only the value 0 means removed; no property or no value yet yields false, that is, not
    /// removed.
    /// </summary>
    private bool IsLoopCoverStatusRemoved
    {
      get
      {
        if ((null != m_prop_LoopCoverStatus) && (null != m_prop_LoopCoverStatus.Property))
        {
          if (m_prop_LoopCoverStatus.Property.Value.HasValue)
          {
            return ((m_prop_LoopCoverStatus.Property.Value.Value == 0x00));
          }
        }
        return false;
      }
    }

    private bool IsLoopCoverFrameStatusRemoved
    {
      get
      {
        if ((null != m_prop_LoopCoverFrameStatus) && (null != m_prop_LoopCoverFrameStatus.Property))
        {
          if (m_prop_LoopCoverFrameStatus.Property.Value.HasValue)
          {
            return ((m_prop_LoopCoverFrameStatus.Property.Value.Value == 0x00));
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Casts the first injection unit to the concrete sampler module, so it may only be read after
    /// CreateInjectionUnits has run; Create checks it after that call for this reason.
    /// </summary>
    internal bool HasLoopCoverStatus
    {
      get { return ((m_driver.Cfg.NumberOfInjectionUnits > 1) || (((Vanquish_ModuleSamplerDevice)this.m_samplerDevices[0]).IsCore)); }
    }

    /// <summary>
    /// Only a two-unit sampler has the frame sensor.
    /// </summary>
    internal bool HasLoopCoverFrameStatus
    {
      get { return (m_driver.Cfg.NumberOfInjectionUnits > 1); }
    }

    internal string SerialNumberModule
    {
      get
      {
        if ((null != m_serialNoProp) && (null != m_serialNoProp.Property) &&
          (!string.IsNullOrEmpty(m_serialNoProp.Property.Value)))
        {
          return m_serialNoProp.Property.Value;
        }

        return "Unknown";
      }
    }

    /// <summary>
    /// Counts array slots, not created channels; slots beyond the created ones are null.
    /// </summary>
    internal int DebugChannels
    {
      get
      {
        if (m_debugChl == null)
        {
          return 0;
        }

        return m_debugChl.Length;
      }
    }

    /// <summary>
    /// Returns null for an index past the array; slots inside the array that were never filled also
    /// return null.
    /// </summary>
    internal VanquishModule_ChannelDebug DebugChannel(uint index)
    {
      if ((index >= 0) && (index < m_debugChl.Length))
      {
        return m_debugChl[index];
      }
      return null;
    }

    /// <summary>
    /// Unit numbers are 1-based; 0, negative or too large numbers return null.
    /// </summary>
    internal IVanquishSampler_InjectionUnit SamplerDevice(int injectionUnitNumber)
    {
      if ((injectionUnitNumber > 0) && (injectionUnitNumber <= m_samplerDevices.Length))
      {
        return m_samplerDevices[injectionUnitNumber - 1];
      }
      return null;
    }

    /// <summary>
    /// Unknown door state counts as closed, so it does not block ReadyForInject.
    /// </summary>
    internal bool LeftDoorOpen
    {
      get
      {
        if (null != m_prop_DoorLeft)
        {
          if (m_prop_DoorLeft.Value.HasValue)
          {
            return (m_prop_DoorLeft.Value.Value == (int)SamplerDoorStatus.Open);
          }
        }
        return false;
      }
    }

    /// <summary>
    /// True if any of five sources reports motion: a pending change-rack move, the charger, a tray
    /// or local barcode scan, or either injection unit's status.
    /// </summary>
    internal bool CarouselIsRotating
    {
      get
      {
        bool carouselRotatingViaSampler = m_CarouselInRotation;
        bool carouselRotatingViaCharger = false;
        if (null != m_chargerControl)
          carouselRotatingViaCharger |= m_chargerControl.CarouselIsRotating;
        bool carouselRotatingViaScanner = false;
        if (null != m_trayConfiguration)
          carouselRotatingViaScanner |= m_trayConfiguration.BarcodeScanRunning;
        if (m_BarcodeScanRunning)
          carouselRotatingViaScanner = true;
        bool carouselRotatingViaLeftSampler = false;
        // Reads index 0 without a length check, so at least one injection unit must exist.
        if (null != m_samplerDevices[0])
          carouselRotatingViaLeftSampler |= m_samplerDevices[0].SamplerStatus.CarouselIsRotating;
        bool carouselRotatingViaRightSampler = false;
        if (m_samplerDevices.Length > 1 && null != m_samplerDevices[1])
          carouselRotatingViaRightSampler = m_samplerDevices[1].SamplerStatus.CarouselIsRotating;

        return carouselRotatingViaSampler || carouselRotatingViaCharger ||
          carouselRotatingViaScanner || carouselRotatingViaLeftSampler || carouselRotatingViaRightSampler;
      }
    }

    /// <summary>
    /// True if either injection unit reports its valve switching; a missing right unit counts as
    /// not switching.
    /// </summary>
    internal bool ValveSwitching
    {
      get
      {
        bool valveSwitchingViaLeftSampler = (null != m_samplerDevices[0]) && m_samplerDevices[0].ValveSwitching;
        bool valveSwitchingViaRightSampler = (m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]) && m_samplerDevices[1].ValveSwitching;

        return valveSwitchingViaLeftSampler || valveSwitchingViaRightSampler;
      }
    }

    /// <summary>
    /// Scans bits 0 to 16 of the instrument map and returns true as soon as a second set bit is
    /// found. Map 0b101 returns true, 0b100 returns false, and a null map returns false.
    /// </summary>
    internal bool IsSharedBetweenInstruments
    {
      get
      {
        bool bIsShared = false;
        if (m_DDK.InstrumentMap != null)
        {
          bool bFirstFound = false;
          for (int i = 0; (i <= 16); i++)
          {
            long instrument = 1 << i;
            if ((m_DDK.InstrumentMap.Value & instrument) != 0)
            {
              if (!bFirstFound)
              {
                bFirstFound = true;
              }
              else
              {
                bIsShared = true;
                break;
              }
            }
          }
        }

        return bIsShared;
      }
    }
    #endregion

    #region Create/Connect/Disconnect
    /// <summary>
    /// Builds the whole device tree in a fixed order: later helpers read fields set by earlier
    /// ones, such as the charger for the cabin temperature module and rack transfers, or the
    /// injection units for LED bars, service modules and debug channels.
    /// </summary>
    public void Create(IDDK ddk, string deviceName)
    {
      this.m_samplerConfigFlags = null;
      m_DDK = ddk;

      // check to use new DDK call to create device
      if (m_driver.Cfg.DriverConfigurationVersion() > 1)
      {
        if (m_driver.DDK.InstrumentMap != null)
        {
          // Newer driver configurations with an instrument map bind the device to those
          // instruments; everything else uses the plain creation call.
          m_DDKMainDevice = m_DDK.CreateDeviceOnInstrument(deviceName, Properties.Resources.HID_Vanquish_Autosampler, (long)((long)m_driver.DDK.InstrumentMap));
        }
        else
        {
          m_DDKMainDevice = m_DDK.CreateDevice(deviceName, Properties.Resources.HID_Vanquish_Autosampler);
        }
      }
      else
      {
        m_DDKMainDevice = m_DDK.CreateDevice(deviceName, Properties.Resources.HID_Vanquish_Autosampler);
      }

      // Preflight and batch preflight ends are handled below to report firmware download, reset
      // and configuration conflicts.
      m_DDKMainDevice.OnPreflightEnd += new PreflightEventHandler(m_DDKMainDevice_OnPreflightEnd);
      m_DDKMainDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_DDKMainDevice_OnBatchPreflightEnd);

      ITypeString modelNoType;

      //Model No
      modelNoType = m_DDK.CreateString(11);
      // Seeded with the configured subtype (default "VAS") so the property has a value before the
      // device reports its model.
      m_prop_ModelNo = DDKMainDevice.CreateStandardProperty(StandardPropertyID.DeviceModelNumber, modelNoType);
      string subtype = m_driver.Cfg.DriverParameter("Subtype", "VAS");
      m_prop_ModelNo.Update(subtype);

      //Firmware Version
      m_firmwareVersionProp = new Vanquish_PropertyString(m_DDK, DDKMainDevice, "Firmware", "Firmware Version", AuditLevel.LogOnly, 9);

      // Both firmware properties use the symbol FWVersion, so one firmware response updates the
      // log-only one and the one shown to users.
      if (null != m_firmwareVersionProp)
      {
        m_firmwareVersionProp.InitSymbol(m_driver, "FWVersion", true);
        m_propertyQueue.Enqueue(m_firmwareVersionProp);
      }

      m_firmwareVersionProp = new Vanquish_PropertyString(m_DDK, DDKMainDevice, "FirmwareVersion", Properties.Resources.HID_FirmwareVersion, AuditLevel.Data, 9);
      if (null != m_firmwareVersionProp)
      {
        m_firmwareVersionProp.InitSymbol(m_driver, "FWVersion", true);
        m_propertyQueue.Enqueue(m_firmwareVersionProp);
      }

      //UDI hardware revision
      m_prop_Hardware_Revision = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "HardwareRevision", Properties.Resources.hidHardwareRevision, AuditLevel.LogOnly, 0, 0x07);
      m_prop_Hardware_Revision.InitSymbol(m_driver, "HardwareRevision", true);
      m_propertyQueue.Enqueue(m_prop_Hardware_Revision);

      //Serial No
      ITypeString serialNoType = m_DDK.CreateString(16);
      // Serial number uses the standard DDK property so it appears in the standard device
      // information.
      m_serialNoProp = new Vanquish_PropertyString(DDKMainDevice.CreateStandardProperty(Mivotor.Chromeleon.Symbols.StandardPropertyID.DeviceSerialNumber, serialNoType));
      if (null != m_serialNoProp)
      {
        m_serialNoProp.Property.AuditLevel = AuditLevel.Data;
        m_serialNoProp.InitSymbol(m_driver, "Serial", true);
        m_propertyQueue.Enqueue(m_serialNoProp);
      }

      //Module hardware revision
      m_prop_ModuleHardwareRevision = new Vanquish_PropertyString(m_DDK, DDKMainDevice, "ModuleHardwareRevision", Properties.Resources.HID_ModuleHardwareRevision, AuditLevel.Data, 12);
      if (null != m_prop_ModuleHardwareRevision)
      {
        m_prop_ModuleHardwareRevision.InitSymbol(m_driver, "ModuleRevision", true);
        m_propertyQueue.Enqueue(m_prop_ModuleHardwareRevision);
        m_prop_ModuleHardwareRevision.Property.Update("NotAvailable"); // update property now to avoid error on preflight OnIdle flow test
      }

      //CPU board revision
      m_prop_CpuBoardRevision = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "CpuBoardRevision", Properties.Resources.HID_CpuBoardRevision, AuditLevel.LogOnly, 0, 15);
      m_prop_CpuBoardRevision.InitSymbol(m_driver, "CpuBoardRevision", true);
      m_propertyQueue.Enqueue(m_prop_CpuBoardRevision);

      //FP-Lib version
      m_prop_FpLibVersion = new Vanquish_PropertyString(m_DDK, DDKMainDevice, "FpLibVersion", Properties.Resources.HID_FpLibVersion, AuditLevel.LogOnly, 12);
      m_prop_FpLibVersion.InitSymbol(m_driver, "FpLibVersion", true);
      m_propertyQueue.Enqueue(m_prop_FpLibVersion);
      m_prop_FpLibVersion.Property.Update("NotAvailable"); // update property now to avoid error on preflight OnIdle flow test

      // ChargerInstalled flag
      m_prop_ChargerInstalled = m_DDKMainDevice.CreateBooleanProperty("ChargerInstalled", Properties.Resources.HID_ChargerInstalled, "No", "Yes");
      m_prop_ChargerInstalled.AuditLevel = AuditLevel.Data;
      m_prop_ChargerInstalled.Update((m_driver.Cfg.ChargerEnabled) ? 1 : 0);

      // Door Status
      m_prop_DoorLeft = CmHelpers.PropertyHelpers.CreateIntProperty(m_DDK, m_DDKMainDevice, "DoorLeft", Properties.Resources.HID_SamplerDoor, AuditLevel.Monitor, typeof(SamplerDoorStatus), false); // get passive updates
      m_prop_DoorRight = CmHelpers.PropertyHelpers.CreateIntProperty(m_DDK, m_DDKMainDevice, "DoorRight", Properties.Resources.HID_SamplerDoor, AuditLevel.Monitor, typeof(SamplerDoorStatus), false); // get passive updates

      // Cabin light
      m_prop_CabinLight = new Vanquish_PropertyInt(m_DDK, m_DDKMainDevice, "Light", Properties.Resources.HID_CabinLight, AuditLevel.Monitor, typeof(CabinLight)); // get passive updates
      if (null != m_prop_CabinLight)
      {
        m_prop_CabinLight.InitSymbol(m_driver, "CabinLight", false);
        m_propertyQueue.Enqueue(m_prop_CabinLight);
      }

      //Alarm status
      m_prop_Alarm = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "Alarm", Properties.Resources.HID_Alarm, AuditLevel.MonitorAudit, typeof(AlarmValues)); // get passive updates
      if (null != m_prop_Alarm)
      {
        m_prop_Alarm.InitSymbol(m_driver, "Alarm", true);
        m_propertyQueue.Enqueue(m_prop_Alarm);
      }

      // The mute command itself only sends Alarm=0; the property is cleared in
      // OnAlarmOffCommandCallback once the device confirms.
      m_cmd_MuteAlarm = m_DDKMainDevice.CreateCommand("MuteAlarm", Properties.Resources.HID_MuteAlarm);
      if (null != m_cmd_MuteAlarm)
      {
        m_cmd_MuteAlarm.AuditLevel = AuditLevel.MonitorAudit;
        m_cmd_MuteAlarm.OnCommand += new CommandEventHandler(OnMuteAlarm);
      }

      // Injection response signal time (sampler)
      if (!m_driver.Cfg.RelayEnabled("sampler_relay_2"))
      {
        m_prop_InjectionResponseSignalTime = new Vanquish_PropertyDouble(m_DDK, DDKMainDevice, "InjectResponseSignalTime", Properties.Resources.HID_InjectResponseRelayTime, AuditLevel.Data, 0.0, 10.0, 1, CmHelpers.UnitConversionEx.PhysUnitName(PhysUnitEnum.PhysUnitSeconds), typeof(InjectResponseSignalTimes));
        if (null != m_prop_InjectionResponseSignalTime)
        {
          m_prop_InjectionResponseSignalTime.InitSymbol(m_driver, "Sampler.InjectRelayTime", false, 0.0, 10.0);
          // With two units, each new value is also forwarded to the second unit, whose resolution
          // differs.
          if (m_driver.Cfg.NumberOfInjectionUnits > 1)
            m_prop_InjectionResponseSignalTime.ValueUpdated += new ValueUpdatedEventHandler(m_prop_InjectionResponseSignalTime_ValueUpdated);
          m_propertyQueue.Enqueue(m_prop_InjectionResponseSignalTime);
        }
      }

      // Position takes 0 to 3, named by rack color; the command handler maps it to the device tray
      // number.
      m_cmd_InitiateChangeRack = m_DDKMainDevice.CreateCommand("InitiateChangeRack", Properties.Resources.HID_InitiateChangeRack);
      ITypeInt colorType = m_DDK.CreateInt(0, 3);
      colorType.AddNamedValue("Red", 0);
      colorType.AddNamedValue("Green", 1);
      colorType.AddNamedValue("Blue", 2);
      colorType.AddNamedValue("Yellow", 3);
      m_cmd_InitiateChangeRack.AddParameter("Position", Properties.Resources.HID_InitiateChangeRackPosition, colorType);
      m_cmd_InitiateChangeRack.OnCommand += new CommandEventHandler(m_cmd_InitiateChangeRack_OnCommand);
      m_cmd_InitiateChangeRack.OnPreflightCommand += new CommandEventHandler(m_cmd_InitiateChangeRack_OnPreflightCommand);

      //Leak status
      m_prop_LeakStatus = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "Leak", Properties.Resources.HID_LeakStatus, 
        AuditLevel.MonitorAudit, typeof(LeakStatus)); // get passive updates
      if (null != m_prop_LeakStatus)
      {
        m_prop_LeakStatus.InitSymbol(m_driver, "Leak", true);
        m_propertyQueue.Enqueue(m_prop_LeakStatus);
      }

      m_prop_LeakSensorMode = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "LeakSensorMode", Properties.Resources.HID_LeakSensorMode, 
        AuditLevel.MonitorAudit, typeof(LeakSensorMode)); // get passive updates
      if (null != m_prop_LeakSensorMode)
      {
        m_prop_LeakSensorMode.InitSymbol(m_driver, "LeakSensor.Mode", false);
        m_propertyQueue.Enqueue(m_prop_LeakSensorMode);
      }

      // Preflight warns when reset is used in an automatic run; the command resets units, charger
      // and trays and then rescans the carousel.
      m_cmd_Reset = DDKMainDevice.CreateStandardCommand(StandardCommandID.Reset);
      m_cmd_Reset.HelpText = Properties.Resources.HID_ResetSampler;
      if (null != m_cmd_Reset)
      {
        m_cmd_Reset.AuditLevel = AuditLevel.MonitorAudit;
        m_cmd_Reset.OnPreflightCommand += new CommandEventHandler(m_cmd_Reset_OnPreflightCommand);
        m_cmd_Reset.OnCommand += new CommandEventHandler(m_cmd_Reset_OnCommand);
      }

      m_cmd_SetFactoryDefaults = m_DDKMainDevice.CreateCommand("SetFactoryDefaults", Properties.Resources.HID_SetFactoryDefaults);
      if (null != m_cmd_SetFactoryDefaults)
      {
        m_cmd_SetFactoryDefaults.AuditLevel = AuditLevel.Data;
        m_cmd_SetFactoryDefaults.OnCommand += new CommandEventHandler(OnSetFactoryDefaults);
        m_cmd_SetFactoryDefaults.OnPreflightCommand += new CommandEventHandler(OnPreflightSetFactoryDefaults);
      }

      // The lock manager must exist before CreateInjectionUnits, which connects each unit's
      // locking support to it.
      m_LockingManager = new LockingManager();
      m_LockingSupportShared = new Brimerel.Vanquish.Utils.Modules.VanquishModule_LockingSupport("Shared", m_driver.Cfg.IsDemoMode);
      m_LockingSupportShared.Init(m_driver, m_driver, DDKMainDevice);
      m_subModules.Add(m_LockingSupportShared);
      m_LockingSupportShared.ConnectToLockManager(m_LockingManager);

      // Trays and charger come first because the cabin temperature module, the injection units and
      // the rack transfers need them.
      CreateTrayConfiguration();

      CreateCabinUnit();

      CreateMainWellnessDevice();

      CreateMainDiagnosticsDevice();

      CreateInjectionUnits();

      CreateRackTransfers();

      CreateReservedRackCountProperty();

      // Both loop cover properties are created after the injection units exist, as
      // HasLoopCoverStatus reads the first unit.
      if (HasLoopCoverFrameStatus)
      {
        m_prop_LoopCoverFrameStatus = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "LoopCoverFrameStatus", Properties.Resources.HID_LoopCoverFrameStatus, AuditLevel.Data, typeof(LoopCoverStatus)); // get passive updates
        if (null != m_prop_LoopCoverFrameStatus)
        {
          m_prop_LoopCoverFrameStatus.InitSymbol(m_driver, "LoopCoverFramePresent", true);
          m_propertyQueue.Enqueue(m_prop_LoopCoverFrameStatus);
        }
      }

      if (HasLoopCoverStatus)
      {
        m_prop_LoopCoverStatus = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "LoopCoverStatus", Properties.Resources.HID_LoopCoverStatus, AuditLevel.Data, typeof(LoopCoverStatus)); // get passive updates
        if (null != m_prop_LoopCoverStatus)
        {
          m_prop_LoopCoverStatus.InitSymbol(m_driver, "LoopCoverPresent", true);
          m_propertyQueue.Enqueue(m_prop_LoopCoverStatus);
        }
      }

      // With two units, each unit gets its own LED bar on its DDK device and the buzzer volume
      // lives on the main device; with one unit a single LED bar sits on the main device.
      if (m_driver.Cfg.NumberOfInjectionUnits > 1)
      {
        for (int i = 1; i <= 2; i++)
        {
          VanquishModule_LedBar tmp_ledBar = new VanquishModule_LedBar(string.Empty, i, false); // do not create Chromeleon properties for this module
          tmp_ledBar.Init(m_driver, m_driver, m_samplerDevices[i - 1].DDKDevice);
          m_subModules.Add(tmp_ledBar);
        }

        Vanquish_PropertyInt tmp_reqBuzzerVolume = new Vanquish_PropertyInt(m_driver.DDK, m_DDKMainDevice, "BuzzerVolume", Properties.Resources.HID_BuzzerVolume, AuditLevel.Data, typeof(BuzzerVolumeSteps)); // get passive updates
        tmp_reqBuzzerVolume.InitSymbol(m_driver, "Buzzer.Volume", false);
        m_propertyQueue.Enqueue(tmp_reqBuzzerVolume);
      }
      else
      {
        VanquishModule_LedBar ledBar = new VanquishModule_LedBar(string.Empty); // do not create properties for this module -> respective SAM provides properties
        ledBar.Init(m_driver, m_driver, m_DDKMainDevice);
        m_subModules.Add(ledBar);
      }

      // Service items need the injection units, and the sampler configuration module attaches to
      // the service device, so these calls must stay in this order.
      CreateServiceLevelItems();

      CreateSamplerConfigurationModule();

      CreateRelayItems();

      CreateInputItems();

      CreateChannelItems();
    }

    /// <summary>
    /// Refuses to connect while any connected locking support holds a lock, then resets transient
    /// flags and connects every sub-module and debug channel before checking subtype and
    /// configuration.
    /// </summary>
    public void Connect()
    {
      if (LockState.Yes == m_LockingManager.GetLockState())
        throw new Exception(Properties.AuditMessages.Error_ModuleIsLocked);

      // The value is passed to the DDK termination timeout property as is.
      m_DDKMainDevice.TerminationTimeout = 600;
      m_bInReset = false;
      m_CarouselInRotation = false;
      m_BarcodeScanRunning = false;

      foreach (IVanquish_Module module in m_subModules)
      {
        if (null != module)
          module.Connect();
      }

      foreach (VanquishModule_ChannelDebug dbgChl in m_debugChl)
      {
        // Channels are stored without gaps, so the first null ends the list.
        if (null == dbgChl)
          break;

        dbgChl.Connect();
      }

      // relay 2 exists means 1ms time resolution for response times, therfore no need to set response signal time property
      if ((null != m_rel) && (m_rel.Length > 1) && (null != m_rel[1]))
      {
        m_driver.TaskSend("Sampler.InjectRelayTime=0");
        if (m_driver.Cfg.NumberOfInjectionUnits > 1)
          m_driver.TaskSend("Sampler2.InjectRelayTime=0");
      }
      else if (null != m_prop_InjectionResponseSignalTime)
      {
        if (null != m_prop_InjectionResponseSignalTime.Property)
        {
          // Only an explicit 0.0 from the device triggers the default; unknown values are left
          // alone.
          if (m_prop_InjectionResponseSignalTime.Property.Value.HasValue)
          {
            // only for version with 100ms response time where the module returns 0.0
            if (m_prop_InjectionResponseSignalTime.Property.Value.Value == 0.0)
            {
              // 0.5 seconds equals 5 in the second unit's 100 ms steps, hence the value 5 sent to
              // Sampler2.
              m_prop_InjectionResponseSignalTime.Property.Update(0.5);
              m_prop_InjectionResponseSignalTime.SendNewValue(0.5);
              if (m_driver.Cfg.NumberOfInjectionUnits > 1)
                m_driver.TaskSend("Sampler2.InjectRelayTime=5");
            }
          }
        }
      }

      // The fallback differs from Create's default, so an unset subtype is compared as
      // "<Unknown>".
      string subTypeExpected = m_driver.Cfg.DriverParameter("Subtype", "<Unknown>");
      if (0 != string.Compare(subTypeExpected, m_prop_ModelNo.Value))
      {
        throw new Exception(string.Format(Properties.AuditMessages.Error_UnexpectedDeviceType_F, m_prop_ModelNo.Value, subTypeExpected));
      }

      // The flags may still be null here, in which case nothing is reported yet.
      CheckConfigurationMismatch();

      // switch the temperature control off if it is installed but not configured
      if (((null != m_samplerConfigFlags) && ((m_samplerConfigFlags.Value & 0x0001) != 0)) && (!m_driver.Cfg.HasTemperatureControl))
      {
        m_driver.TaskSend("Cabin.TempCtrl", "0");
      }

    }

    /// <summary>
    /// Debug channels disconnect before the sub-modules, the reverse of Connect; configuration
    /// flags are cleared so stale hardware data is not checked after reconnect.
    /// </summary>
    public void Disconnect()
    {
      foreach (VanquishModule_ChannelDebug dbgChl in m_debugChl)
      {
        if (null == dbgChl)
          break;

        dbgChl.Disconnect();
      }

      foreach (IVanquish_Module module in m_subModules)
      {
        if (null != module)
          module.Disconnect();
      }

      m_bInReset = false;

      this.m_samplerConfigFlags = null;
    }

    #endregion

    #region Module Items
    /// <summary>
    /// Attached to the service device rather than the main device, so CreateServiceLevelItems must
    /// have run first.
    /// </summary>
    internal void CreateSamplerConfigurationModule()
    {
      m_samplerConfig = new Vanquish_ModuleSamplerConfiguration();

      if (null != m_samplerConfig)
      {
        m_samplerConfig.Init(m_driver, m_driver, m_serviceModuleMainDevice.DDKDevice);
        m_subModules.AddRange(m_samplerConfig.ChildModules);
        m_subModules.Add(m_samplerConfig);
      }
    }

    /// <summary>
    /// The tray module is created before the charger, so its charger event links are set only after
    /// the charger exists, through RelinkToChargerModuleEvents.
    /// </summary>
    internal void CreateTrayConfiguration()
    {
      m_trayConfiguration = new Vanquish_ModuleTrays(this);

      if (null != m_trayConfiguration)
      {
        m_trayConfiguration.Init(m_driver, m_driver, DDKMainDevice);
        m_subModules.AddRange(m_trayConfiguration.ChildModules);
        m_subModules.Add(m_trayConfiguration);
      }

      if (m_driver.Cfg.ChargerEnabled)
      {
        m_chargerControl = new Vanquish_ModuleChargerControl(this);

        if (null != m_chargerControl)
        {
          m_chargerControl.Init(m_driver, m_driver, DDKMainDevice);
          m_subModules.AddRange(m_chargerControl.ChildModules);
          m_subModules.Add(m_chargerControl);

          // The charger gets the driver's charger link and reports door, scan and inventory events
          // back to this class.
          m_chargerControl.ChargerCommunicationLink = m_driver.ChargerCommunicationLink;
          m_chargerControl.OnChargerDoorOpened += new Brimerel.Vanquish.Autosampler.ChargerControl.OnInventoryChangingEventHandler(m_chargerControl_OnChargerDoorOpened);
          m_chargerControl.OnInventoryScanStarted += new Brimerel.Vanquish.Autosampler.ChargerControl.OnInventoryChangingEventHandler(m_chargerControl_OnInventoryScanStarted);
          m_chargerControl.OnInventoryChanged += new Brimerel.Vanquish.Autosampler.ChargerControl.OnInventoryChangedEventHandler(m_chargerControl_OnInventoryChanged);
        }

        m_trayConfiguration.RelinkToChargerModuleEvents();
      }
    }

    /// <summary>
    /// Temperature control gets the charger module and the shared-instrument flag, so the charger
    /// must already be created.
    /// </summary>
    internal void CreateCabinUnit()
    {

      Vanquish_ModuleCabin cabinModule = new Vanquish_ModuleCabin();

      if (null != cabinModule)
      {
        cabinModule.Init(m_driver, m_driver, DDKMainDevice);
        m_subModules.AddRange(cabinModule.ChildModules);
        m_subModules.Add(cabinModule);
      }

      if (m_driver.Cfg.HasTemperatureControl)
      {
        Vanquish_ModuleTemperature cabinTempModule = new Vanquish_ModuleTemperature("Temperature", Properties.Resources.HID_CabinTemperature,
                                                                                    "Cabin.TempCtrl", "Cabin.TempNominal", "Cabin.TempAir", m_chargerControl, IsSharedBetweenInstruments);
        if (null != cabinTempModule)
        {
          cabinTempModule.Init(m_driver, m_driver, DDKMainDevice);
          m_subModules.AddRange(cabinTempModule.ChildModules);
          m_subModules.Add(cabinTempModule);
        }
      }

      // The key monitor sees every response in DistributeDeviceResponse and names keys through
      // keyMon_OnGetKeyNameFromIndex.
      m_keyMonitor = new KeyMonitor(DDKMainDevice);
      m_keyMonitor.OnGetKeyNameFromIndex += new GetKeyNameFromIndex(keyMon_OnGetKeyNameFromIndex);
    }

    private void CreateMainWellnessDevice()
    {
      m_wellnessModuleMainDevice = new Vanquish_ModuleMainDeviceWellness();

      if (null != m_wellnessModuleMainDevice)
      {
        m_wellnessModuleMainDevice.Init(m_driver, m_driver, DDKMainDevice);
        m_subModules.AddRange(m_wellnessModuleMainDevice.ChildModules);
        m_subModules.Add(m_wellnessModuleMainDevice);
      }
    }

    private void CreateMainDiagnosticsDevice()
    {
      m_diagnosticsModuleMainDevice = new Vanquish_ModuleMainDeviceDiagnostics();

      if (null != m_diagnosticsModuleMainDevice)
      {
        m_diagnosticsModuleMainDevice.Init(m_driver, m_driver, DDKMainDevice);
        m_subModules.AddRange(m_diagnosticsModuleMainDevice.ChildModules);
        m_subModules.Add(m_diagnosticsModuleMainDevice);
      }
    }

    /// <summary>
    /// Creates unit numbers 1 to N, stores unit i at index i-1 and joins each unit's locking
    /// support to the shared lock manager.
    /// </summary>
    internal void CreateInjectionUnits()
    {
      m_samplerDevices = new IVanquishSampler_InjectionUnit[m_driver.Cfg.NumberOfInjectionUnits];
      for (int i = 1; i <= m_driver.Cfg.NumberOfInjectionUnits; i++)
      {
        Vanquish_ModuleSamplerDevice samplerDevice = new Vanquish_ModuleSamplerDevice(i, m_trayConfiguration);
        m_samplerDevices[i - 1] = samplerDevice;

        samplerDevice.Init(m_driver, m_driver, DDKMainDevice);

        m_subModules.AddRange(samplerDevice.ChildModules);
        m_subModules.Add(samplerDevice);

        if (null != samplerDevice.LockingSupport)
          samplerDevice.LockingSupport.ConnectToLockManager(m_LockingManager);

        // Only a single-unit sampler gets the user-defined programs module, on that unit's device.
        if (m_driver.Cfg.NumberOfInjectionUnits == 1)
        {
          m_UserDefinedProgramsModule = new Vanquish_ModuleUserDefinedPrograms(i, samplerDevice);
          m_UserDefinedProgramsModule.Init(m_driver, m_driver, samplerDevice.DDKDevice);
          m_subModules.Add(m_UserDefinedProgramsModule);
        }
      }

      // One development module per sampler on the main device, regardless of unit count.
      Vanquish_ModuleSamplerDevelopment samplerDevelopmentModule = new Vanquish_ModuleSamplerDevelopment();
      samplerDevelopmentModule.Init(m_driver, m_driver, m_DDKMainDevice);
      m_subModules.AddRange(samplerDevelopmentModule.ChildModules);
      m_subModules.Add(samplerDevelopmentModule);
    }

    /// <summary>
    /// With a charger, rack transfers are wired both ways: charger inventory and transfer events
    /// feed the pending movement calculator, and its transfer requests call the charger.
    /// </summary>
    internal void CreateRackTransfers()
    {
      if (m_driver.Cfg.ChargerEnabled)
      {
        m_RackTransfers = new Vanquish_ModuleRackTransfers();

        m_RackTransfers.Init(m_driver, m_driver, this.DDKMainDevice);
        m_subModules.Add(m_RackTransfers);

        m_chargerControl.OnInventoryChanged += new Brimerel.Vanquish.Autosampler.ChargerControl.OnInventoryChangedEventHandler(m_RackTransfers.PendingMovementCalculator.OnInventoryChanged);
        m_chargerControl.OnInventoryScanStarted += new Brimerel.Vanquish.Autosampler.ChargerControl.OnInventoryChangingEventHandler(m_RackTransfers.PendingMovementCalculator.OnInventoryChanging);

        m_chargerControl.OnRackTransferComplete += new Action<object, RackTransferResult>(m_RackTransfers.PendingMovementCalculator.OnRackTransferCompleted);
        m_chargerControl.OnRackTransferBackComplete += new Action<object, RackTransferResult>(m_RackTransfers.PendingMovementCalculator.OnRackTransferBackCompleted);

        m_RackTransfers.PendingMovementCalculator.TransferToSampler += new TransferRequest(m_chargerControl.TransferToSampler);
        m_RackTransfers.PendingMovementCalculator.TransferFromSampler += new TransferRequest(m_chargerControl.TransferFromSampler);
      }

      // Rack transfers exist only with a charger, so unit data is passed only then.
      if (null != m_RackTransfers)
      {
        m_RackTransfers.SamplerData(m_samplerDevices);
      }

      // External rack transfer is independent of the charger and depends only on its own
      // configuration switch.
      if (m_driver.Cfg.ExternalRackTransferSupport)
      {
        m_ExternalRackTransferModule = new Vanquish_ModuleExternalRackTransfer();

        if (null != m_ExternalRackTransferModule)
        {
          m_ExternalRackTransferModule.Init(m_driver, m_driver, m_DDKMainDevice);
          m_subModules.Add(m_ExternalRackTransferModule);
        }
      }
    }


    /// <summary>
    /// this property is responsible to tell the location that should not be used to move racks to or from charger
    /// property is used in MoveCarousel command and parameter is restricted to reserved racks for charger
    /// </summary>
    private void CreateReservedRackCountProperty()
    {
      m_prop_ReservedRackCountForCharger = CmHelpers.PropertyHelpers.CreateIntProperty(m_DDK, m_DDKMainDevice, "ReservedRackCountForCharger",
        Properties.Resources.HID_ReservedRackCountForCharger, Mivotor.Chromeleon.Symbols.AuditLevel.Data, 0, 4, false);

      // Without a tray configuration the property keeps its initial value.
      if (null != m_trayConfiguration)
        m_prop_ReservedRackCountForCharger.Update(m_trayConfiguration.NoOfReservedRacks);
    }

    internal void CreateServiceLevelItems()
    {
      this.m_serviceModuleMainDevice = new Vanquish_ModuleServiceMainDevice();
      if (null != m_serviceModuleMainDevice)
      {
        m_serviceModuleMainDevice.Init(m_driver, m_driver, DDKMainDevice);
        m_subModules.AddRange(m_serviceModuleMainDevice.ChildModules);
        m_subModules.Add(m_serviceModuleMainDevice);
      }

      // Always two slots to match SamplerServiceDevice, filled only for configured units.
      this.m_samplerServiceDevices = new Vanquish_ModuleSamplerService[2];
      for (int i = 1; i <= m_driver.Cfg.NumberOfInjectionUnits; i++)
      {
        if (null != SamplerDevice(i))
        {
          m_samplerServiceDevices[i - 1] = new Vanquish_ModuleSamplerService(i);
          if (null != m_samplerServiceDevices[i - 1])
          {
            m_samplerServiceDevices[i - 1].Init(m_driver, m_driver, SamplerDevice(i).DDKDevice);
            m_subModules.AddRange(m_samplerServiceDevices[i - 1].ChildModules);
            m_subModules.Add(m_samplerServiceDevices[i - 1]);
          }
        }
      }

    }

    /// <summary>
    /// A SERVICE channel with a unit number in isType gets one channel on that unit's instrument;
    /// any other enabled channel gets one per set bit of the instrument map. Map 0b011 with a
    /// common channel yields two entries, for instruments 1 and 2.
    /// </summary>
    internal void CreateChannelItems()
    {
      // A channel that is no service channel is created once for each instrument of the map
      // (bits 0..15), so the array has room for 16 of each.
      m_debugChl = new VanquishSampler_ChannelDebug[m_driver.Cfg.NumberOfDebugChannels * 16];
      int dbgChlCnt = 0;
      for (uint i = 0; i != m_driver.Cfg.NumberOfDebugChannels; i++)
      {
        string ic = "debug_" + (i + 1).ToString();
        if (m_driver.Cfg.ChannelEnabled(ic))
        {
          string strInst = m_driver.Cfg.ChannelAttribute(ic, "isType");
          // An empty isType attribute means no unit, which makes the channel common.
          int instVal = !string.IsNullOrEmpty(strInst) ? Convert.ToInt32(strInst) : 0;
          string strTyp = m_driver.Cfg.ChannelAttribute(ic, "supportedtype");
          bool isSvcTyp = (!string.IsNullOrEmpty(strTyp) ? 0 == strTyp.CompareTo("SERVICE") : false);
          if ((isSvcTyp) && (instVal != 0))
          {
            if (m_samplerDevices.Length >= instVal)
            {
              if (m_samplerDevices[instVal - 1] != null)
              {
                // channel on samplers with own instrument device (SmplExtended.dll require)
                SetupDebugChannel((long)m_samplerDevices[instVal - 1].Instrument, ic, m_samplerDevices[instVal - 1].DDKDevice.Name, ref dbgChlCnt);
              }
            }

            continue;
          }

          for (int j = 0; j < 16; j++)
          {
            long instrument = 1 << j;
            if ((m_DDK.InstrumentMap & instrument) != 0)
            {
              // common debug channel on all instruments 
              SetupDebugChannel(instrument, ic, "", ref dbgChlCnt);
            }
          }

        }
      }
    }

    /// <summary>
    /// Advances the shared counter only after a channel was created, so entries stay contiguous for
    /// Connect and Disconnect. Child modules are added to the sub-module list before the channel
    /// itself.
    /// </summary>
    private void SetupDebugChannel(long instrument, string debugChlInternalName, string devNamePrefix, ref int countDbgChl)
    {
      // the last entry for the device prefix
      m_debugChl[countDbgChl] = new VanquishSampler_ChannelDebug(m_driver.Cfg, debugChlInternalName, devNamePrefix, instrument);
      if (null != m_debugChl[countDbgChl])
      {
        // sub-modules attachment...
        if (null != m_debugChl[countDbgChl].ChildModules)
        {
          m_subModules.AddRange(m_debugChl[countDbgChl].ChildModules);
        }

        m_subModules.Add(m_debugChl[countDbgChl]);
        m_debugChl[countDbgChl].Init(m_driver, m_driver, m_DDKMainDevice);

        ++countDbgChl;
      }
    }

    /// <summary>
    /// Slot i uses configuration key sampler_input_{i+1}, driver input port i and symbol
    /// Sampler.DigIn{i+1}; disabled inputs leave their slot null.
    /// </summary>
    internal void CreateInputItems()
    {
      m_inp = new VanquishModule_Input[2];
      for (uint i = 0; i != m_inp.Length; i++)
      {
        string ic = "sampler_input_" + (i + 1).ToString();
        if (m_driver.Cfg.InputEnabled(ic))
        {
          IInputPort_Provider port = m_driver.GetInputPort(i);
          string naming = string.Format("Sampler.DigIn{0:d}", i + 1);
          m_inp[i] = new VanquishModule_Input(port, naming, m_driver.Cfg.InputName(ic));
          if (null != m_inp[i])
          {
            m_inp[i].Init(m_driver, m_driver, DDKMainDevice);
            m_subModules.Add(m_inp[i]);
          }
        }
      }
    }

    /// <summary>
    /// Slot i uses configuration key sampler_relay_{i+1} and symbol Sampler.Relay{i+1}; Connect
    /// checks slot 1 to decide how the injection response time is handled.
    /// </summary>
    internal void CreateRelayItems()
    {
      m_rel = new VanquishModule_Relay[2];
      for (uint i = 0; i != m_rel.Length; i++)
      {
        string ic = "sampler_relay_" + (i + 1).ToString();
        if (m_driver.Cfg.RelayEnabled(ic))
        {
          string naming = string.Format("Sampler.Relay{0:d}", i + 1);
          m_rel[i] = new VanquishModule_Relay(naming, m_driver.Cfg.RelayName(ic));
          if (null != m_rel[i])
          {
            m_rel[i].Init(m_driver, m_driver, DDKMainDevice);
            m_subModules.Add(m_rel[i]);
          }
        }
      }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Reports a firmware download during a manual ready check, then checks that the devices of
    /// this instrument are not needed elsewhere and lets the method property controller check every
    /// program step.
    /// </summary>
    void m_DDKMainDevice_OnPreflightEnd(PreflightEventArgs args)
    {
      if (args.RunContext.IsReadyCheck && args.RunContext.IsManual && m_driver.DownloadingFirmware)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_ExecuteCommand_DownloadFirmware);
      }

      // Main, service and wellness devices are always present after Create; charger and relay
      // devices are added only when created.
      List<Mivotor.Chromeleon.Symbols.IDevice> tmpDevs = new List<Mivotor.Chromeleon.Symbols.IDevice> { m_DDKMainDevice, m_serviceModuleMainDevice.DDKDevice, m_wellnessModuleMainDevice.DDKDevice };
      if (m_chargerControl != null)
      {
        tmpDevs.Add(m_chargerControl.DDKDevice);
      }

      for (int i = 0; i < m_rel.Length; i++)
      {
        if (m_rel[i] != null)
        {
          tmpDevs.Add(m_rel[i].DDKDevice);
        }
      }

      CommonPreflightChecks.OtherInstrumentNotIdleCheck(tmpDevs, args.RunContext, Samplers, m_DDK);

      // The controller is initialised first, then fed every program step, and only then asked to
      // check; this order is needed for the final check.
      MethodPropertyController MPC = new MethodPropertyController(m_driver.Cfg, this, args.RunContext);
      MPC.InitializePropertiesForPreflightEndMethodReadyCheck();

      foreach (IProgramStep ps in args.RunContext.ProgramSteps)
      {
        MPC.TrackOnPreflightEnd(ps);
      }   
      
      MPC.CheckOnPreflightEnd();
    }

    /// <summary>
    /// A reset pending outside a running sequence blocks a batch ready check, but not a
    /// pre-execution check; configuration mismatches are reported on each batch preflight end.
    /// </summary>
    void m_DDKMainDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
    {
      if (m_driver.DownloadingFirmware)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_ExecuteCommand_DownloadFirmware);
      }
            
      if (((null != args) && (null != args.BatchPreflight) && 
           (null != args.BatchPreflight.Entries) && (0 < args.BatchPreflight.Entries.Count) &&
           (null != args.BatchPreflight.Entries[0]) && (null != args.BatchPreflight.Entries[0].RunContext)) &&
          ((args.BatchPreflight.Entries[0].RunContext.IsReadyCheck) && (!args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck)) &&
          (!IsSequenceRunning && m_bInReset))
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_Cant_Start_Batch_ResetPending);
      }

      CheckConfigurationMismatch();
    }

    /// <summary>
    /// Does nothing until Sampler.Config has been received. A barcode reader mismatch is reported
    /// in either direction, temperature control only when configured but not installed; the
    /// opposite case is handled in Connect by switching control off.
    /// </summary>
    private void CheckConfigurationMismatch()
    {
      if (this.m_samplerConfigFlags != null)
      {
        bool barcodeReaderInstalled = ((this.m_samplerConfigFlags.Value & 0x0002) != 0);
        bool temperatureControlInstalled = ((this.m_samplerConfigFlags.Value & 0x0001) != 0);

        if ((m_driver.Cfg.HasBarcodeReader && !barcodeReaderInstalled) || (!m_driver.Cfg.HasBarcodeReader && barcodeReaderInstalled))
        {
          string iniFile = (m_driver.Cfg.HasBarcodeReader) ? Properties.AuditMessages.Message_Installed : Properties.AuditMessages.Message_NotInstalled;
          string deviceModule = (barcodeReaderInstalled) ? Properties.AuditMessages.Message_Installed : Properties.AuditMessages.Message_NotInstalled;
          string message = string.Format(Properties.AuditMessages.Error_ConfigMismatch_BarcodeReader, iniFile, deviceModule);
          m_DDKMainDevice.AuditMessage(AuditLevel.Error, message);
        }

        if ((m_driver.Cfg.HasTemperatureControl) && (!temperatureControlInstalled))
        {
          string message = Properties.AuditMessages.Error_ConfigMismatch_TemperatureControl;
          m_DDKMainDevice.AuditMessage(AuditLevel.Error, message);
        }
      }
    }

    /// <summary>
    /// Passes the charger inventory list to the tray configuration; null arguments are ignored.
    /// </summary>
    void m_chargerControl_OnInventoryChanged(object sender, InventoryChangedEventArgs e)
    {
      if (m_trayConfiguration != null && e != null && e.InventoryList != null)
      {
        m_trayConfiguration.UpdateChargerInventory(e.InventoryList);
      }
    }

    void m_chargerControl_OnInventoryScanStarted(object sender, EventArgs e)
    {
    }

    void m_chargerControl_OnChargerDoorOpened(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Computes the target from the source and calls each configured unit whose number equals the
    /// target's integer value; a main device target reaches every unit.
    /// </summary>
    internal void HandleAbortError(string source)
    {
      if (m_samplerDevices != null)
      {
        for (int i = 1; i <= m_driver.Cfg.NumberOfInjectionUnits; i++)
        {
          EServiceMessageTarget target = GetMessageTargetFromSource(source);
          if ((target == EServiceMessageTarget.MainDevice) || ((int)target == i))
          {
            if (SamplerDevice(i) != null)
            {
              SamplerDevice(i).HandleAbortError();
            }
          }
        }
      }
    }

    /// <summary>
    /// Sends Alarm=0 through the driver queue and handles the result asynchronously.
    /// </summary>
    void OnMuteAlarm(CommandEventArgs args)
    {
      m_driver.TaskSend(new VanquishCommPackage("Alarm", 0, OnAlarmOffCommandCallback));
    }

    void OnAlarmOffCommandCallback(VanquishCommPackage package)
    {
      if (package.Result != ECommunicationResults.Ok)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_AlarmOffCommandFailed);
        ParseErrorMessage.ParseAndWriteMessage(m_driver, package.Response);
        return;
      }

      // The property is set to 0 locally once the device confirms, without waiting for the next
      // status.
      m_prop_Alarm.Property.Update(0);
    }

    /// <summary>
    /// The first received alarm value only initialises the stored state, so muting is logged only
    /// on a real change from on to 0.
    /// </summary>
    private void CheckAlarmState(VanquishCommPackage package)
    {
      if (package.IsStatusFromProperty("Alarm"))
      {
        int? alarmStatus = VanquishUtilities.GetIntParameterFromResponse(package.Response);
        if (alarmStatus != null)
        {
          // Switch from alarm on to 0, a.k.a cancelling an alarm
          if ((alarmStatus == 0) && (m_latestAlarmState != null) && (m_latestAlarmState == (int)AlarmValues.On))
            m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.Message_AlarmMuted);
          m_latestAlarmState = alarmStatus;
        }
      }
    }

    /// <summary>
    /// Source names ending in 2 belong to the right unit, the plain names to the left unit, and
    /// every other name including unknown ones to the main device.
    /// </summary>
    internal EServiceMessageTarget GetMessageTargetFromSource(string source)
    {
      try
      {
        switch (source)
        {
          case "unknown":
          case "generic":
          case "Tempering":
          case "Table":
          case "BCR":
          case "CANcommand":
            return EServiceMessageTarget.MainDevice;
          case "Sampler":
          case "Horizontal":
          case "Needle":
          case "Valve":
          case "Metering":
          case "Compress":
            return EServiceMessageTarget.LeftInjectionUnit;
          case "Sampler2":
          case "Horizontal2":
          case "Needle2":
          case "Valve2":
          case "Metering2":
          case "Compress2":
            return EServiceMessageTarget.RightInjectionUnit;
          default:
            return EServiceMessageTarget.MainDevice;
        }
      }
      catch
      {
        return EServiceMessageTarget.MainDevice;
      }
    }

    /// <summary>
    /// Same mapping as GetMessageTargetFromSource but returns DDK devices; right-unit sources fall
    /// back to the main device on a single-unit sampler, and any exception leaves the main device.
    /// </summary>
    internal IDevice GetDeviceFromSource(string source)
    {
      IDevice dev = m_DDKMainDevice;
      try
      {
        switch (source)
        {
          case "unknown":
          case "generic":
          case "Tempering":
          case "Table":
          case "BCR":
          case "CANcommand":
            dev = m_DDKMainDevice;
            break;
          case "Sampler":
          case "Horizontal":
          case "Needle":
          case "Valve":
          case "Metering":
          case "Compress":
            dev = m_samplerDevices[0].DDKDevice;
            break;
          case "Sampler2":
          case "Horizontal2":
          case "Needle2":
          case "Valve2":
          case "Metering2":
          case "Compress2":
            dev = ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1])) ? m_samplerDevices[1].DDKDevice : m_DDKMainDevice;
            break;
        }
      }
      catch
      {
      }
      return dev;
    }

    internal string GetPrefixFromSource(string source)
    {
      return string.Empty;
    }

    /// <summary>
    /// Modules see the package first, then queued properties, then the local configuration, model,
    /// door and alarm handlers, and the key monitor last.
    /// </summary>
    internal void DistributeDeviceResponse(VanquishCommPackage package)
    {
      foreach (IVanquish_Module module in m_subModules)
      {
        if (null != module)
        {
          module.OnStatusChange(package);
        }
      }

      foreach (IVanquish_Property prop in m_propertyQueue)
      {
        prop.UpdateParameter(package);
      }

      UpdateSamplerConfig(package);
      UpdateModelNo(package);
      UpdateDoorStatus(package);
      CheckAlarmState(package);

      if (null != m_keyMonitor)
      {
        m_keyMonitor.OnStatusChange(package);
      }
    }

    private void UpdateSamplerConfig(VanquishCommPackage package)
    {
      if (package.IsStatusFromProperty("Sampler.Config"))
      {
        // A response without a readable integer sets the flags back to null.
        this.m_samplerConfigFlags = VanquishUtilities.GetIntParameterFromResponse(package.Response);
      }
    }

    private void UpdateModelNo(VanquishCommPackage package)
    {
      if (package.IsStatusFromProperty("Model"))
      {
        // An empty reported model is ignored, keeping the previous value.
        string strValue = VanquishUtilities.GetStringParameterFromResponse(package.Response);

        if (null != m_prop_ModelNo && !string.IsNullOrEmpty(strValue))
        {
          m_prop_ModelNo.Update(strValue);
        }
      }
    }

    /// <summary>
    /// Bit 0x0002 is the left door and bit 0x0001 the right one, so 3 means both open and 2 only
    /// the left. One opened message is logged if either door newly opened, otherwise one closed
    /// message if either door newly closed.
    /// </summary>
    private void UpdateDoorStatus(VanquishCommPackage package)
    {
      if (package.IsStatusFromProperty("DoorStatus"))
      {
        bool oldLeftDoorStatus = (null != m_prop_DoorLeft.Value ? (int)SamplerDoorStatus.Open == m_prop_DoorLeft.Value.Value : false);
        bool oldRightDoorStatus = (null != m_prop_DoorRight.Value ? (int)SamplerDoorStatus.Open == m_prop_DoorRight.Value.Value : false);

        int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response);
        if (value != null)
        {
          bool currLeftDoorStatus = (value.Value & 0x0002) > 0;
          bool currRightDoorStatus = (value.Value & 0x0001) > 0;

          m_prop_DoorLeft.Update(currLeftDoorStatus ? (int)SamplerDoorStatus.Open : (int)SamplerDoorStatus.Closed);
          m_prop_DoorRight.Update(currRightDoorStatus ? (int)SamplerDoorStatus.Open : (int)SamplerDoorStatus.Closed);

          if ((currLeftDoorStatus && !oldLeftDoorStatus) || (currRightDoorStatus && !oldRightDoorStatus))
          {
            m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.Message_DoorOpened);
          }
          else if ((!currLeftDoorStatus && oldLeftDoorStatus) || (!currRightDoorStatus && oldRightDoorStatus))
          {
            m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.Message_DoorClosed);
          }
        }
      }
    }

    /// <summary>
    /// True if either injection unit runs a sequence; indexes the first unit without a length
    /// check.
    /// </summary>
    internal bool IsSequenceRunning
    {
      get
      {
        bool sequenceRunning = false;
        if ((null != m_samplerDevices[0]) && (m_samplerDevices[0].SequenceRunning))
          sequenceRunning = true;

        if ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]) && (m_samplerDevices[1].SequenceRunning))
          sequenceRunning = true;

        return sequenceRunning;
      }
    }

    #endregion

    #region callbacks

    /// <summary>
    /// Reports an error in preflight if either injection unit is known to be busy; units without
    /// status are not counted as busy.
    /// </summary>
    private void m_cmd_InitiateChangeRack_OnPreflightCommand(CommandEventArgs args)
    {
      if (((null != m_samplerDevices[0]) && (null != m_samplerDevices[0].SamplerStatus) && (!m_samplerDevices[0].SamplerStatus.SamplerIsIdle)) ||
        ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]) && (null != m_samplerDevices[1].SamplerStatus) && (!m_samplerDevices[1].SamplerStatus.SamplerIsIdle))
        )
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.PF_Error_InitiateChangeRack_SamplerNotIdle);
      }
    }

    /// <summary>
    /// Maps the color index to the tray number sent to the device: Red 0 to 2, Green 1 to 3, Blue 2
    /// to 4, Yellow 3 to 1. The rotation flag is set before sending so CarouselIsRotating is true
    /// at once.
    /// </summary>
    void m_cmd_InitiateChangeRack_OnCommand(CommandEventArgs args)
    {
      int[] colorMapping = { 2, 3, 4, 1 };
      IIntParameterValue pv = args.ParameterValue(m_cmd_InitiateChangeRack.FindParameter("Position")) as IIntParameterValue;
      if (pv != null)
      {
        if (pv.Value != null)
        {
          VanquishCommPackage cmd = new VanquishCommPackage(string.Format("Sampler.TrayToCharger={0:d}", (int)colorMapping[(int)pv.Value]), MoveCarouselCallback);
          m_CarouselInRotation = true;
          m_driver.TaskSend(cmd);
        }
      }
    }

    /// <summary>
    /// Each present unit first handles the result as a busy carousel move, then the main device
    /// logs and updates the rotation flag.
    /// </summary>
    private void MoveCarouselCallback(VanquishCommPackage cmd)
    {
      if ((null != m_samplerDevices[0]) && (null != m_samplerDevices[0].SamplerStatus))
      {
        m_samplerDevices[0].HandleBusyCommands(cmd, "CarouselMove");
      }
      if ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]) && (null != m_samplerDevices[1].SamplerStatus))
      {
        m_samplerDevices[1].HandleBusyCommands(cmd, "CarouselMove");
      }

      // Ok and Error clear the rotation flag; a Busy result leaves it unchanged.
      if (cmd.Result == ECommunicationResults.Ok)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.InitiateChangeRackDone);
        m_CarouselInRotation = false;
      }
      else if (cmd.Result == ECommunicationResults.Busy)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.InitiateChangeRackBusy);
      }
      else if (cmd.Result == ECommunicationResults.Error)
      {
        m_CarouselInRotation = false;
        ParseErrorMessage.ParseAndWriteMessage(m_driver, cmd.Response);
      }
    }

    /// <summary>
    /// Only a warning, so a ready check in an automatic run still passes.
    /// </summary>
    private void m_cmd_Reset_OnPreflightCommand(CommandEventArgs args)
    {
      if ((null != args) && (null != args.RunContext) && (args.RunContext.IsReadyCheck) && (!args.RunContext.IsManual))
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_ResetOnlyManual);
      }
    }

    /// <summary>
    /// Resets every unit, then charger, trays and rack transfers when the charger is enabled, and
    /// the external rack transfer when supported; the rescan started last clears the reset flag
    /// when it ends.
    /// </summary>
    private void m_cmd_Reset_OnCommand(CommandEventArgs args)
    {
      m_bInReset = true; // Hold back oder starts etc

      if (null != m_samplerDevices)
      {
        foreach (IVanquishSampler_InjectionUnit samplerDeviceInstance in m_samplerDevices)
        {
          samplerDeviceInstance.Reset();
        }
      }

      if ((m_driver.Cfg.ChargerEnabled) && (null != m_chargerControl))
      {
        m_chargerControl.Reset();
      }

      if (m_driver.Cfg.ChargerEnabled)
      {
        m_trayConfiguration.Reset();

        m_RackTransfers.Reset();
      }

      if (m_driver.Cfg.ExternalRackTransferSupport)
      {
        m_ExternalRackTransferModule.Reset();
      }

      TriggerBarcodeScan(true);
    }

    internal void TriggerBarcodeScan()
    {
      TriggerBarcodeScan(false);
    }

    internal bool IsBarcodeScanRunning
    {
      get { return m_BarcodeScanRunning; }
    }

    /// <summary>
    /// The flag in CustomData tells the callback whether this scan ends a reset.
    /// </summary>
    private void TriggerBarcodeScan(bool handleResetFlag)
    {
      m_BarcodeScanRunning = true;
      VanquishCommPackage cmd = new VanquishCommPackage("Sampler.ScanTable", OnScanTableCallback);
      cmd.CustomData = handleResetFlag;
      m_driver.TaskSend(cmd);
    }

    /// <summary>
    /// Busy leaves both the scan flag and the reset flag set; Ok and every other result clear the
    /// scan flag and, for a reset scan, the reset flag.
    /// </summary>
    private void OnScanTableCallback(VanquishCommPackage cmd)
    {
      bool? handleResetFlag = cmd.CustomData as bool?;
      if (cmd.Result == ECommunicationResults.Busy)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.Message_ScanningCarousel_Busy);
      }
      else if (cmd.Result == ECommunicationResults.Ok)
      {
        m_BarcodeScanRunning = false;
        // Only a successful scan is reported to the tray configuration.
        m_trayConfiguration.BCRScanCompleted();
        m_DDKMainDevice.AuditMessage(AuditLevel.Information, Properties.AuditMessages.Message_ScanningCarousel_Ok);

        if (handleResetFlag.HasValue && handleResetFlag.Value)
          m_bInReset = false;
      }
      else
      {
        m_BarcodeScanRunning = false;
        if (cmd.Result == ECommunicationResults.Error)
        {
          ParseErrorMessage.ParseAndWriteMessage(m_driver, cmd.Response);
        }
        m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_ScanningCarousel);

        if (handleResetFlag.HasValue && handleResetFlag.Value)
          m_bInReset = false;
      }
    }

    /// <summary>
    /// Each unit is released on its own so an exception on the first unit is logged and does not
    /// stop the second.
    /// </summary>
    internal void ReleasePorts()
    {
      if (null != m_samplerDevices[0])
      {
        try
        {
          m_samplerDevices[0].FreePumpStrokeSyncPort();
        }
        catch (Exception ex)
        {
          m_driver.DumpWithSource("Driver", "Failed to release stroke sync port");
          m_driver.DumpException("Driver", ex);
        }
      }
      if ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]))
      {
        try
        {
          m_samplerDevices[1].FreePumpStrokeSyncPort();
        }
        catch (Exception ex)
        {
          m_driver.DumpWithSource("Driver", "Failed to release stroke sync port");
          m_driver.DumpException("Driver", ex);
        }
      }
    }

    /// <summary>
    /// Forwards the revoked port to every sub-module, which decides itself whether it used that
    /// port.
    /// </summary>
    public void OnRevoked(IPort_User port)
    {
      foreach (IVanquish_Module module in m_subModules)
      {
        if (null != module)
        {
          module.OnRevoked(port);
        }
      }
    }

    /// <summary>
    /// A sample ready check only warns and skips the idle checks; otherwise it warns if any unit
    /// runs a sequence or the first unit is not idle.
    /// </summary>
    private void OnPreflightSetFactoryDefaults(CommandEventArgs args)
    {
      if (args.RunContext.IsReadyCheck && args.RunContext.IsSample)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_SetFactoryDefaultsNotManual);
        return;
      }

      {
        bool sequenceRunning = m_samplerDevices[0].SequenceRunning;
        bool samplerIdle = m_samplerDevices[0].SamplerStatus.SamplerIsIdle;
        if ((m_samplerDevices.Length > 1) && (null != m_samplerDevices[1]))
        {
          sequenceRunning |= m_samplerDevices[1].SequenceRunning;
        }
        if (sequenceRunning || !samplerIdle)
        {
          m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_SetFactoryDefaultsSamplerIdle);
        }
      }
    }

    /// <summary>
    /// The result is handled in the callback; failures are only logged as warnings.
    /// </summary>
    private void OnSetFactoryDefaults(CommandEventArgs args)
    {
      m_driver.TaskSend(new VanquishCommPackage("Sampler.SetFactoryDefaults", OnSetFactoryDefaultsCallback));
    }

    private void OnSetFactoryDefaultsCallback(VanquishCommPackage package)
    {
      if (package.Result != ECommunicationResults.Ok)
      {
        m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Error_SetFactoryDefaultsFailed);
        ParseErrorMessage.ParseAndWriteMessage(m_driver, package.Response);
      }
    }

    internal KeyMonitor KeypadMonitor
    {
      get { return m_keyMonitor; }
    }

    /// <summary>
    /// Key indexes 1 to 6 have names, with 6 being the charger rotate key; any other index gives
    /// the unknown key name.
    /// </summary>
    private string keyMon_OnGetKeyNameFromIndex(int index)
    {
      switch (index)
      {
        case 1: return Properties.AuditMessages.KeyMuteAlarm;
        case 2: return Properties.AuditMessages.KeySelect;
        case 3: return Properties.AuditMessages.KeyService;
        case 4: return Properties.AuditMessages.KeyValve;
        case 5: return Properties.AuditMessages.KeyWash;
        case 6: return Properties.AuditMessages.KeyRotate; // charger
        default: return Properties.AuditMessages.KeyUnknown;
      }
    }

    /// <summary>
    /// Converts seconds to the second unit's 100 ms steps, so 0.5 s becomes 5 and 1.2 s becomes 12
    /// before it is sent to Sampler2.
    /// </summary>
    void m_prop_InjectionResponseSignalTime_ValueUpdated(object sender, ValueUpdatedEventArgs args)
    {
      ValueUpdatedEventArgsDouble tmp_args = args as ValueUpdatedEventArgsDouble;
      if (null != tmp_args)
      {
        // Sampler 2 resolution 100ms 
        int inp_sig_time = Convert.ToInt32(tmp_args.NewValue * 10);
        m_driver.TaskSend("Sampler2.InjectRelayTime", inp_sig_time);
      }
    }

    #endregion
  }
}
