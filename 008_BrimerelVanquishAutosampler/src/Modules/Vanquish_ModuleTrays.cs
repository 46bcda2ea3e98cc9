using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.Helper_Classes;


namespace Brimerel.Vanquish.Autosampler.Modules
{
  /// <summary>
  /// Class for an Autosampler module which handles the properties around the tray area (left half).
  /// </summary>
  internal class Vanquish_ModuleTrays : IVanquish_Module 
  {
    #region Constructor/Destructor

    /// <summary>
    /// Constructor - prepares the property containers
    /// </summary>
    public Vanquish_ModuleTrays(VanquishSampler_MainDevice mainDev)
    {
      m_mainDevice = mainDev;
      m_PropertyQueue = new Queue<IVanquish_Property>();
      m_subModules = new List<IVanquish_Module>();

      // prepare arrays
      m_prop_HotelPosType = new IIntProperty[NO_OF_CHARGERPOS];
      m_prop_HotelPosHasBarcodeValidation = new IIntProperty[NO_OF_CHARGERPOS];
      m_prop_HotelPosBarcode = new IStringProperty[NO_OF_CHARGERPOS];
      m_prop_HotelPosOccupied = new IIntProperty[NO_OF_CHARGERPOS];
      m_prop_HotelPosInSampler = new IIntProperty[NO_OF_CHARGERPOS];
      m_prop_HotelOrientation = new IIntProperty[NO_OF_CHARGERPOS];
    }
    
    #endregion

    #region IVanquish_Module Members

    /// <summary>
    /// Initialisation time.
    /// </summary>
    /// <param name="driver"> the driver info (cast for vanquish)</param>
    /// <param name="commLink">and the communication link to talk to ( USB )</param>
    /// <param name="owner">IDevice this driver talks to</param>
    public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      // Must be set first: ChargerInUse and the segment flags read it.
      m_DriverInfo = driver as IVanquishSampler_DriverInfo;
      // The reserved count is read only with a charger, and is 0 otherwise. With a charger Yellow
      // is never usable, 2 also reserves Blue, 3 also Green, and 4 all four.
      m_noOfReservedRacks = (true == ChargerInUse)
                              ? m_DriverInfo.Cfg.IntDeviceParameter("Charger", "CarouselRacksForCharger", 1)
                              : 0;

      // Must be the concrete driver, since AttachVanquishProperty is called on it below.
      VanquishSampler_Driver pDriver = driver as VanquishSampler_Driver; // we need an instance here .. for AttachVanquishProperty
      m_CommLink = commLink;
      m_DDKDevice = owner;

      // register for preflight events to raise appropriate properties
      m_DDKDevice.OnBatchPreflightBegin += new BatchPreflightEventHandler(m_DDKDevice_OnBatchPreflightBegin);
      m_DDKDevice.OnBatchPreflightSample += new SamplePreflightEventHandler(m_DDKDevice_OnBatchPreflightSample);
      m_DDKDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_DDKDevice_OnBatchPreflightEnd);      
      m_DDKDevice.OnSequenceStart += new SequencePreflightEventHandler(m_DDKDevice_OnSequenceStart);
      m_DDKDevice.OnSequenceEnd += new SequencePreflightEventHandler(m_DDKDevice_OnSequenceEnd);
      m_DDKDevice.OnPreflightEnd += new PreflightEventHandler(m_DDKDevice_OnPreflightEnd);


      // The segment properties are created in every configuration. Reserved segments differ only
      // in the Service audit level and in the segment flag passed last.
      m_prop_BlueTrayType = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "RackType_Blue",
                                                            Resources.HID_TrayType,
                                                            BlueSegmentUsable
                                                              ? AuditLevel.Normal
                                                              : AuditLevel.Service,
                                                            typeof (VanquishRackTypes), BlueSegmentUsable);
      m_prop_BlueTrayType.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_BlueTrayType_OnPreflightSetProperty);
      m_prop_BlueTrayType.OnSetProperty += new SetPropertyEventHandler(m_prop_BlueTrayType_OnSetProperty);
      m_prop_BlueTrayHasBarcodeValidation = (IIntProperty)m_DDKDevice.CreateBooleanProperty
        ("BarcodeValidated_Blue", Resources.HID_TrayValidBarcode, "No", "Yes");
      m_prop_BlueTrayHasBarcodeValidation.AuditLevel = BlueSegmentUsable
                                                         ? AuditLevel.Advanced
                                                         : AuditLevel.Service;
      m_prop_BlueTrayPosOccupied = (IIntProperty)m_DDKDevice.CreateBooleanProperty("Occupied_Blue", Resources.HID_TrayPositionOccupied,
                                                        "Empty", "Occupied");
      m_prop_BlueTrayPosOccupied.AuditLevel = BlueSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      m_prop_BlueOrientation = (IIntProperty)m_DDKDevice.CreateBooleanProperty("OrientationAlert_Blue", Resources.HID_TrayOrientation,
                                                        "Off", "On");
      m_prop_BlueOrientation.AuditLevel = BlueSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      IStringProperty prop = CmHelpers.PropertyHelpers.CreateStringProperty(driver.DDK, m_DDKDevice, "UserBarcode_Blue", Resources.HID_TrayBarcode,
                                               BlueSegmentUsable ? AuditLevel.Advanced : AuditLevel.Service, MAX_CHARS_ID_STRING_READ, false);
      // Attaching queues the property in m_PropertyQueue, so OnStatusChange routes "BCR.TextBlue"
      // reports to it. The boolean properties above are not queued and are updated by this class.
      m_prop_BlueBarcode = pDriver.AttachVanquishProperty(m_PropertyQueue, prop, "BCR.TextBlue");

      m_prop_GreenTrayType = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "RackType_Green",
                                                             Resources.HID_TrayType,
                                                             GreenSegmentUsable
                                                               ? AuditLevel.Normal
                                                               : AuditLevel.Service,
                                                             typeof (VanquishRackTypes), GreenSegmentUsable);
      m_prop_GreenTrayType.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_GreenTrayType_OnPreflightSetProperty);
      m_prop_GreenTrayType.OnSetProperty += new SetPropertyEventHandler(m_prop_GreenTrayType_OnSetProperty);
      m_prop_GreenTrayHasBarcodeValidation = (IIntProperty)m_DDKDevice.CreateBooleanProperty
        ("BarcodeValidated_Green", Resources.HID_TrayValidBarcode, "No", "Yes");
      m_prop_GreenTrayHasBarcodeValidation.AuditLevel = GreenSegmentUsable
                                                          ? AuditLevel.Advanced
                                                          : AuditLevel.Service;
      m_prop_GreenTrayPosOccupied = (IIntProperty)m_DDKDevice.CreateBooleanProperty("Occupied_Green",
                                                         Resources.HID_TrayPositionOccupied, "Empty", "Occupied");
      m_prop_GreenTrayPosOccupied.AuditLevel = GreenSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      m_prop_GreenOrientation = (IIntProperty)m_DDKDevice.CreateBooleanProperty("OrientationAlert_Green", Resources.HID_TrayOrientation,
                                                         "Off", "On");
      m_prop_GreenOrientation.AuditLevel = GreenSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      prop = CmHelpers.PropertyHelpers.CreateStringProperty(driver.DDK, m_DDKDevice, "UserBarcode_Green", Resources.HID_TrayBarcode,
                                                GreenSegmentUsable ? AuditLevel.Advanced : AuditLevel.Service, MAX_CHARS_ID_STRING_READ, false);
      m_prop_GreenBarcode = pDriver.AttachVanquishProperty(m_PropertyQueue, prop, "BCR.TextGreen");

      m_prop_RedTrayType = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "RackType_Red",
                                                           Resources.HID_TrayType,
                                                           RedSegmentUsable
                                                             ? AuditLevel.Normal
                                                             : AuditLevel.Service,
                                                           typeof (VanquishRackTypes), RedSegmentUsable);
      m_prop_RedTrayType.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_RedTrayType_OnPreflightSetProperty);
      m_prop_RedTrayType.OnSetProperty += new SetPropertyEventHandler(m_prop_RedTrayType_OnSetProperty);
      m_prop_RedTrayHasBarcodeValidation = (IIntProperty)m_DDKDevice.CreateBooleanProperty
        ("BarcodeValidated_Red", Resources.HID_TrayValidBarcode, "No", "Yes");
      m_prop_RedTrayHasBarcodeValidation.AuditLevel = RedSegmentUsable
                                                        ? AuditLevel.Advanced
                                                        : AuditLevel.Service;
      m_prop_RedTrayPosOccupied = (IIntProperty)m_DDKDevice.CreateBooleanProperty("Occupied_Red", Resources.HID_TrayPositionOccupied,
                                                     "Empty", "Occupied");
      m_prop_RedTrayPosOccupied.AuditLevel = RedSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      m_prop_RedOrientation = (IIntProperty)m_DDKDevice.CreateBooleanProperty("OrientationAlert_Red", Resources.HID_TrayOrientation,
                                                     "Off", "On");
      m_prop_RedOrientation.AuditLevel = RedSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      prop = CmHelpers.PropertyHelpers.CreateStringProperty(driver.DDK, m_DDKDevice, "UserBarcode_Red", Resources.HID_TrayBarcode,
                                                RedSegmentUsable ? AuditLevel.Advanced : AuditLevel.Service, MAX_CHARS_ID_STRING_READ, false);
      m_prop_RedBarcode = pDriver.AttachVanquishProperty(m_PropertyQueue, prop, "BCR.TextRed");

      m_prop_YellowTrayType = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "RackType_Yellow",
                                                              Resources.HID_TrayType,
                                                              YellowSegmentUsable
                                                                ? AuditLevel.Normal
                                                                : AuditLevel.Service,
                                                              typeof (VanquishRackTypes), YellowSegmentUsable);
      m_prop_YellowTrayType.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_YellowTrayType_OnPreflightSetProperty);
      m_prop_YellowTrayType.OnSetProperty += new SetPropertyEventHandler(m_prop_YellowTrayType_OnSetProperty);
      m_prop_YellowTrayHasBarcodeValidation = (IIntProperty)m_DDKDevice.CreateBooleanProperty
        ("BarcodeValidated_Yellow", Resources.HID_TrayValidBarcode, "No", "Yes");
      m_prop_YellowTrayHasBarcodeValidation.AuditLevel = YellowSegmentUsable
                                                           ? AuditLevel.Advanced
                                                           : AuditLevel.Service;
      m_prop_YellowTrayPosOccupied = (IIntProperty)m_DDKDevice.CreateBooleanProperty("Occupied_Yellow",
                                                         Resources.HID_TrayPositionOccupied, "Empty", "Occupied");
      m_prop_YellowTrayPosOccupied.AuditLevel = YellowSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      m_prop_YellowOrientation = (IIntProperty)m_DDKDevice.CreateBooleanProperty("OrientationAlert_Yellow", Resources.HID_TrayOrientation,
                                                         "Off", "On");
      m_prop_YellowOrientation.AuditLevel = YellowSegmentUsable ? AuditLevel.Normal : AuditLevel.Service;
      prop = CmHelpers.PropertyHelpers.CreateStringProperty(driver.DDK, m_DDKDevice, "UserBarcode_Yellow", Resources.HID_TrayBarcode,
                                                YellowSegmentUsable ? AuditLevel.Advanced : AuditLevel.Service, MAX_CHARS_ID_STRING_READ, false);
      m_prop_YellowBarcode = pDriver.AttachVanquishProperty(m_PropertyQueue, prop, "BCR.TextYellow");

      // create hotel properties
      if (ChargerInUse)
      {
        // Shelves are numbered 1..20 in names ("_CH01".."_CH20") and 0..19 in the arrays. Without
        // a charger the arrays hold only nulls.
        for (int i = 1; i <= NO_OF_CHARGERPOS; i++)
        {
          string hotelNameFragment = string.Format("_CH{0:d2}", i);
          m_prop_HotelPosOccupied[i - 1] = m_DDKDevice.CreateBooleanProperty("Occupied" + hotelNameFragment,
                                                                             Resources.
                                                                               HID_TrayPositionOccupied, "Empty",
                                                                             "Occupied");
          m_prop_HotelPosType[i - 1] = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice,
                                                                       "RackType" + hotelNameFragment,
                                                                       Resources.HID_TrayType,
                                                                       AuditLevel.Normal,
                                                                       typeof (VanquishRackTypes), true);
          // All shelf type properties share one handler pair, which finds the shelf by property
          // reference.
          m_prop_HotelPosType[i - 1].OnPreflightSetProperty += new SetPropertyEventHandler(Vanquish_ModuleTrays_OnPreflightSetProperty);
          m_prop_HotelPosType[i - 1].OnSetProperty += new SetPropertyEventHandler(Vanquish_ModuleTrays_OnSetProperty);

          m_prop_HotelPosInSampler[i - 1] = m_DDKDevice.CreateBooleanProperty("RackInSampler" + hotelNameFragment,
                                                                              Resources.
                                                                                HID_TrayPositionInSampler, "No",
                                                                              "Yes");
          m_prop_HotelPosHasBarcodeValidation[i - 1] = m_DDKDevice.CreateBooleanProperty
            ("BarcodeValidated" + hotelNameFragment, Resources.HID_TrayValidBarcode,"No","Yes");
          m_prop_HotelPosHasBarcodeValidation[i-1].AuditLevel = AuditLevel.Advanced;
          // Shelf barcodes are plain properties, filled only by UpdateChargerInventory.
          m_prop_HotelPosBarcode[i-1] = m_DDKDevice.CreateProperty
            ("UserBarcode"+ hotelNameFragment, Resources.HID_TrayBarcode, m_DriverInfo.DDK.CreateString
            (MAX_CHARS_HOTEL_BARCODE));
          m_prop_HotelOrientation[i - 1] = m_DDKDevice.CreateBooleanProperty
            ("OrientationAlert" + hotelNameFragment, Resources.HID_TrayOrientation,
                                                         "Off", "On");
        }
      }

      // Range 0..30000 in the unit given. Expert level with one injection unit, Service level with
      // more.
      IIntProperty iProp = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "NeedleHeight",
                                                       Resources.HID_NeedleHeight,
                                                       m_DriverInfo.Cfg.NumberOfInjectionUnits > 1
                                                         ? AuditLevel.Service
                                                         : AuditLevel.Expert, 0,
                                                       30000,
                                                       UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.mm),
                                                       true);
      ((iProp.ValueType as ITypeInt)).AddNamedValue("Safe", 2000);
      m_prop_SampleHeight = pDriver.AttachVanquishProperty(m_PropertyQueue, (IIntProperty)iProp, "SampleHeight");

      // Exists only with more than one injection unit. Connect checks the same condition before
      // using it.
      if (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1)
      {
        iProp = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "Enable2NeedleHeights",
                                                Resources.HID_NeedleHeight, AuditLevel.Service,typeof(OnOffType),false);
        m_prop_Enable2NeedleHeights = pDriver.AttachVanquishProperty(m_PropertyQueue,
                                                         (IIntProperty)iProp, "Enable2NeedleHeights");
      }

      iProp = CmHelpers.PropertyHelpers.CreateIntProperty(driver.DDK, m_DDKDevice, "CarouselLocked",
                                                Resources.HID_CarouselLocked, AuditLevel.Expert,typeof(OnOffType),false);
      m_prop_TableLock = pDriver.AttachVanquishProperty(m_PropertyQueue, (IIntProperty)iProp, "TableLock");

      m_prop_OrientationAlert =
        (IIntProperty)m_DDKDevice.CreateBooleanProperty("OrientationAlert",
                                                        Resources.HID_OrientationAlert, "Off", "On");
      m_prop_OrientationAlert.AuditLevel = AuditLevel.Advanced;

      // create the configuration wich simulates the tray settings
      m_samplerTrayCfg = new Helper_Classes.TrayConfiguration();
    }

    #region Checks for UDP and BatchPreflight
    void m_DDKDevice_OnPreflightEnd(PreflightEventArgs args)
    {
      List<string> errors;
      List<string> warnings;
      IDevice msgUDPDev;
      // null is passed for the inject-vial flag, where the per-sample check passes the sample's
      // own value. Messages go to the device named by the check, or to this device when none is
      // named.
      Helper_Classes.UDPConsistencyChecks.UDPStepsConsistency(null, args.RunContext.ProgramSteps, out errors, out warnings, out msgUDPDev);
      if (null == msgUDPDev)
      {
        msgUDPDev = m_DDKDevice;
      }
      foreach (string sError in errors)
      {
        msgUDPDev.AuditMessage(AuditLevel.Error, sError);
      }
      foreach (string sWarning in warnings)
      {
        msgUDPDev.AuditMessage(AuditLevel.Warning, sWarning);
      }
    }

    #endregion
    
    /// <summary>
    /// special hook to describe behavior after the VanquishSampler_MainDervice was created 
    /// </summary>
    internal void RelinkToChargerModuleEvents()
    {
      // Call once after the main device has its Charger. Subscribing twice calls each handler
      // twice.
      m_mainDevice.Charger.OnRackTransfer += Charger_OnRackTransfer;
      m_mainDevice.Charger.OnRackTransferBack += Charger_OnRackTransferBack;
    }
    

    /// <summary>
    /// Action called after physical successfull connection to the device. Here some one-time checks are done, because now the device 
    /// configuration is finally determined and used later.
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
      // A scan that was pending or running before this connect is forgotten, so
      // IsBusyWithBarcodeScan starts false.
      m_bBarcodeScanRunning = false;
      m_bBarcodeScanPending = false;
      if (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1)
      {
        // Sends 1 only for firmware at or above the version checked here.
        if (m_DriverInfo.Main.IsFirmwareNewerOrEqual(1,22,2))
        {
            // idle needle heights implemented
            m_prop_Enable2NeedleHeights.SendNewValue(1);
        }
      }

      // When HasBarcode is unknown, nothing is rebuilt here.
      if (m_mainDevice.SamplerActualConfig.ActualDeviceConfiguration.HasBarcode.HasValue)
      {
          if (!m_mainDevice.SamplerActualConfig.ActualDeviceConfiguration.HasBarcode.Value)
          {
              UpdateTrayConfiguration();
          }
      }

      m_shelfPosInReservedRackPosition.Initialize();

      // With a charger, all "in sampler" flags are cleared first, and an occupied reserved segment
      // makes Connect return false.
      if (ChargerInUse)
      {
        ResetChargerOccupyArray();
        return CheckIfReservedRacksAreOccupied();
      }

      return true;
    }

    /// <summary>
    /// Remove all known values after loss of connection to device
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
      m_shelfPosInReservedRackPosition.Initialize();
      m_rackPositionOccupiedBCRScan.Initialize();
      m_rackPositionOccupied.Initialize();

      return true;
    }

    /// <summary>
    /// Always ready from the tray module's point of view
    /// </summary>
    public bool ReadyForInject()
    {
      return true;
    }

    /// <summary>
    /// returns the module name, handy for debugging output
    /// </summary>
    public string ModuleName()
    {
      return "Trays";
    }

    /// <summary>
    /// Get the DDK device instance
    /// </summary>
    public IDevice DDKDevice
    {
      get { return m_DDKDevice; }
    }

    /// <summary>
    /// Will be called if Vanquish_AutosamplerDevice received an asynchronous message which indicates a status change.
    /// </summary>
    /// <param name="package">the package holding all info</param>
    public void OnStatusChange(VanquishCommPackage package)
    {
      // check if the package ID has been registered to one of out properties (valid values: Tray,ShelfType?,PositionX) 
      foreach (IVanquish_Property vProp in m_PropertyQueue)
      {
        // The queue holds the properties attached in Init. The first one whose symbol matches
        // takes the package, so one package updates at most one queued property. The checks below
        // still see every package.
        if (package.IsStatusFromProperty(vProp.InternalSymbolName))
        {
          vProp.UpdateParameter(package);
          // yes it is - leave the loop
          break;
        }
      }

      if (package.IsStatusFromProperty("DoorStatus"))
      {
        // Kept until the end of the sequence, where it triggers a barcode scan. It is cleared at
        // sequence start.
        m_bDoorChangeInSequence = true;
      }

      // With a charger, BCR type reports also fill the occupancy arrays. Their index order 0..3 is
      // Red, Green, Blue, Yellow, the same order the reserved rack checks use.
      if (ChargerInUse && package.Response.StartsWith("~BCR"))
      {
        int? chargerPosIdx = null;
        
        if (package.IsStatusFromProperty("BCR.TypeRed"))
        {
          chargerPosIdx = 0;
        }
        else if (package.IsStatusFromProperty("BCR.TypeGreen"))
        {
          chargerPosIdx = 1;
        }
        else if (package.IsStatusFromProperty("BCR.TypeBlue"))
        {
          chargerPosIdx = 2;
        }
        else if (package.IsStatusFromProperty("BCR.TypeYellow"))
        {
          chargerPosIdx = 3;
        }
        if (null != chargerPosIdx)
        {
          int? rackBcrTypeVal = VanquishUtilities.GetIntParameterFromResponse(package.Response);
          // A missing value or 0 counts as free. Any other value, including a negative (wrongly
          // oriented) one, counts as occupied.
          m_rackPositionOccupiedBCRScan[chargerPosIdx.Value] = (null != rackBcrTypeVal && rackBcrTypeVal.Value != 0);
          // The actual occupancy follows the report at once. BCRScanCompleted later copies the
          // whole scan snapshot over it again.
          m_rackPositionOccupied[chargerPosIdx.Value] = m_rackPositionOccupiedBCRScan[chargerPosIdx.Value];
        }
      }

      // Reserved segments are skipped, so their type, occupancy and validation properties are not
      // touched by these reports.
      if (RedSegmentUsable)
      {
        CheckForVASTrayUpdate(m_prop_RedTrayType, package, "RedTray");
        CheckForBCRTrayUpdate(m_prop_RedTrayType, m_prop_RedTrayPosOccupied, m_prop_RedTrayHasBarcodeValidation,
                              m_prop_RedOrientation,
                              package, "BCR.TypeRed", AuditMessages.ColorRed);
      }
      if (GreenSegmentUsable)
      {
        CheckForVASTrayUpdate(m_prop_GreenTrayType, package, "GreenTray");
        CheckForBCRTrayUpdate(m_prop_GreenTrayType, m_prop_GreenTrayPosOccupied, m_prop_GreenTrayHasBarcodeValidation,
                              m_prop_GreenOrientation,
                              package, "BCR.TypeGreen", AuditMessages.ColorGreen);
      }
      if (BlueSegmentUsable)
      {
        CheckForVASTrayUpdate(m_prop_BlueTrayType, package, "BlueTray");
        CheckForBCRTrayUpdate(m_prop_BlueTrayType, m_prop_BlueTrayPosOccupied, m_prop_BlueTrayHasBarcodeValidation,
                              m_prop_BlueOrientation,
                              package, "BCR.TypeBlue", AuditMessages.ColorBlue);
      }
      if (YellowSegmentUsable)
      {
        CheckForVASTrayUpdate(m_prop_YellowTrayType, package, "YellowTray");
        CheckForBCRTrayUpdate(m_prop_YellowTrayType, m_prop_YellowTrayPosOccupied, m_prop_YellowTrayHasBarcodeValidation,
                              m_prop_YellowOrientation,
                              package, "BCR.TypeYellow", AuditMessages.ColorYellow);
      }

      // The summary alert is on when any usable segment reports On. An unset orientation counts as
      // off. Charger shelf orientation is not included.
      bool bWrongOrientation = false;
      bWrongOrientation |= (RedSegmentUsable && m_prop_RedOrientation.Value.HasValue)
                             ? (m_prop_RedOrientation.Value == (int) OnOffType.On)
                             : false;
      bWrongOrientation |= GreenSegmentUsable && m_prop_GreenOrientation.Value.HasValue
                             ? (m_prop_GreenOrientation.Value == (int) OnOffType.On)
                             : false;
      bWrongOrientation |= BlueSegmentUsable && m_prop_BlueOrientation.Value.HasValue
                             ? (m_prop_BlueOrientation.Value == (int) OnOffType.On)
                             : false;
      bWrongOrientation |= YellowSegmentUsable && m_prop_YellowOrientation.Value.HasValue
                             ? (m_prop_YellowOrientation.Value == (int) OnOffType.On)
                             : false;

      // Recomputed for every package, not only for orientation reports.
      m_prop_OrientationAlert.Update(bWrongOrientation ? (int) OnOffType.On : (int) OnOffType.Off);
    }

    /// <summary>
    /// Will be called, if the device in question was removed (for some reason)
    /// </summary>
    /// <param name="port"></param>
    public void OnRevoked(IPort_User port)
    {
    }


    /// <summary>
    /// Return all child modules in order to feed PreTest and selfcheck
		/// of autosampler runs the whole chain
    /// </summary>
    public IEnumerable<IVanquish_Module> ChildModules
    {
      get { return m_subModules; }
    }

    /// <summary>
    /// Access the SampleHeight property for later use (from MainDevice InjectPumpModule)
    /// </summary>
    internal Vanquish_PropertyInt SampleHeightProperty
    {
      get { return m_prop_SampleHeight; }
    }

    /// <summary>
    /// Provide the Tray Block Description string for flow variable marker tasks, as requested by the column
    /// select task.
    /// </summary>
    internal string TrayDescription
    {
      get
      {
        return m_samplerTrayCfg.TrayDescription;
      }
    }

    /// <summary>
    /// Indicates a busy state of the driver due to barcode scan
    /// </summary>
    internal bool BarcodeScanRunning
    {
      get { return m_bBarcodeScanRunning; }
    }

    /// <summary>
    /// Indicates a busy state of the driver due to waiting for barcode scan
    /// </summary>
    internal bool IsBusyWithBarcodeScan
    {
      get { return m_bBarcodeScanRunning || m_bBarcodeScanPending; }
    }

    /// <summary>
    /// Event for notification about changed tray description
    /// </summary>
    public event OnUpdateTrayDescription TrayDescriptionUpdateAvailable;

    /// <summary>
    /// Get the actual tray type definitions for the positions in the charger
    /// </summary>
    internal List<RackTypeDefinition> CurrentChargerRackTypes
    {
      get
      {
        List<RackTypeDefinition> retval = new List<RackTypeDefinition>();
        // Shelves whose type is not a key of trayDefinitionDict are skipped, so list positions
        // need not match shelf numbers. Null entries (no charger) read as 0.
        foreach (IIntProperty iProp in m_prop_HotelPosType)
        {
          int rackTypeRaw = (null != iProp && null != iProp.Value) ? iProp.Value.Value : 0;
          VanquishRackTypes actRackType = (VanquishRackTypes)rackTypeRaw;
          if (trayDefinitionDict.ContainsKey(actRackType))
          {
            retval.Add(trayDefinitionDict[actRackType]);
          }
        }
        return retval;
      }
    }

    #endregion

    #region Original VAS tray types handling

    /// <summary>
    /// Callback when the blue tray type property has changed.
    /// </summary>
    /// <param name="args"></param>
    void m_prop_BlueTrayType_OnSetProperty(SetPropertyEventArgs args)
    {
      // A reserved segment rejects writes with an abort message, although the property exists.
      if (!BlueSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }


      if (CheckValidWritableTrayType(args))
      {
        SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
        // Non-positive values are sent as 0, and the callback stores a confirmed 0 as -1.
        VanquishCommPackage cmdPackage = new VanquishCommPackage("BlueTray",
                                                                 pIntArgs.NewValue.Value > 0
                                                                   ? pIntArgs.NewValue.Value
                                                                   : 0, OnSetTrayTypeCallbackExplicit);
        m_CommLink.TaskSend(cmdPackage);
      }
    }

    /// <summary>
    /// Preflight check if the user is allowed to set the BlueTray property. Don't allow it, if a barcode validation is available.
    /// </summary>
    /// <param name="args"></param>
    void m_prop_BlueTrayType_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      if (!BlueSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      // Reports why a type set by hand is refused. The next check rejects types that can never be
      // written.
      CheckIfExplicitTrayTypeSetIsAllowed(AuditMessages.ColorBlue, args, m_prop_BlueTrayHasBarcodeValidation);
      CheckValidWritableTrayType(args); // Not possible, if not validated
    }

    /// <summary>
    /// Same flow as the blue handler, with the "GreenTray" command.
    /// </summary>
    void m_prop_GreenTrayType_OnSetProperty(SetPropertyEventArgs args)
    {
      if (!GreenSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      if (CheckValidWritableTrayType(args))
      {
        SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
        VanquishCommPackage cmdPackage = new VanquishCommPackage("GreenTray",
                                                                 pIntArgs.NewValue.Value > 0
                                                                   ? pIntArgs.NewValue.Value
                                                                   : 0, OnSetTrayTypeCallbackExplicit);
        m_CommLink.TaskSend(cmdPackage);
      }
    }

    /// <summary>
    /// Same checks as the blue preflight, using the green validation flag.
    /// </summary>
    void m_prop_GreenTrayType_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      if (!GreenSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      CheckIfExplicitTrayTypeSetIsAllowed(AuditMessages.ColorGreen, args, m_prop_GreenTrayHasBarcodeValidation);
      CheckValidWritableTrayType(args); // Not possible, if not validated
    }

    /// <summary>
    /// Same flow as the blue handler, with the "RedTray" command.
    /// </summary>
    void m_prop_RedTrayType_OnSetProperty(SetPropertyEventArgs args)
    {
      if (!RedSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      if (CheckValidWritableTrayType(args))
      {
        SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
        VanquishCommPackage cmdPackage = new VanquishCommPackage("RedTray",
                                                                 pIntArgs.NewValue.Value > 0
                                                                   ? pIntArgs.NewValue.Value
                                                                   : 0, OnSetTrayTypeCallbackExplicit);
        m_CommLink.TaskSend(cmdPackage);
      }
    }


    /// <summary>
    /// Same checks as the blue preflight, using the red validation flag.
    /// </summary>
    void m_prop_RedTrayType_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      if (!RedSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      CheckIfExplicitTrayTypeSetIsAllowed(AuditMessages.ColorRed, args, m_prop_RedTrayHasBarcodeValidation);
      CheckValidWritableTrayType(args); // Not possible, if not validated
    }

    /// <summary>
    /// Same flow as the blue handler, with the "YellowTray" command.
    /// </summary>
    void m_prop_YellowTrayType_OnSetProperty(SetPropertyEventArgs args)
    {
      if (!YellowSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      if (CheckValidWritableTrayType(args))
      {
        SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
        VanquishCommPackage cmdPackage = new VanquishCommPackage("YellowTray",
                                                                 pIntArgs.NewValue.Value > 0
                                                                   ? pIntArgs.NewValue.Value
                                                                   : 0, OnSetTrayTypeCallbackExplicit);
        m_CommLink.TaskSend(cmdPackage);
      }
    }


    /// <summary>
    /// Same checks as the blue preflight, using the yellow validation flag.
    /// </summary>
    void m_prop_YellowTrayType_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      if (!YellowSegmentUsable)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_RackType_ReadOnly);
        return;
      }

      CheckIfExplicitTrayTypeSetIsAllowed(AuditMessages.ColorYellow, args, m_prop_YellowTrayHasBarcodeValidation);
      CheckValidWritableTrayType(args); // Not possible, if not validated
    }


    internal void SetReservedTrayType(int shelfIdx, Helper_Classes.TrayColorIndex color)
    {
      // Nothing is sent for a shelf outside the array, an unset shelf, or an empty (-1) or unknown
      // (0) type. The command ID is the colour name + "Tray", which the callback dispatches on.
      if ((null == m_prop_HotelPosType)
          || (m_prop_HotelPosType.Length <= shelfIdx)
          || (null == m_prop_HotelPosType[shelfIdx])
          || (null == m_prop_HotelPosType[shelfIdx].Value)
          || (m_prop_HotelPosType[shelfIdx].Value.Value <= 0))
      {
        return;
      }

      VanquishCommPackage cmdPackage = new VanquishCommPackage(color.ToString() + "Tray",
                                                               m_prop_HotelPosType[shelfIdx].Value.Value, OnSetTrayTypeCallbackInternal);
      m_CommLink.TaskSend(cmdPackage);
    }

    /// <summary>
    /// color must be "Red", "Green", "Blue" or "Yellow" for the callback to store the type. These
    /// internal calls keep the orientation and validation flags.
    /// </summary>
    internal void InternalSetVASTrayType(string color, int newVal)
    {
      VanquishCommPackage cmdPackage = new VanquishCommPackage(color + "Tray",
                                                               newVal, OnSetTrayTypeCallbackInternal);
      m_CommLink.TaskSend(cmdPackage);
    }
    

    /// <summary>
    /// Remark: this method is used for the old and for the new charger
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="setByUser"></param>
    private void OnSetTrayTypeCallback(VanquishCommPackage cmd, bool setByUser)
    {
      if (cmd.Result == ECommunicationResults.SUCCESS)
      {
        // Maps the firmware answer to the property convention used throughout this class: -1
        // empty, 0 unknown, positive a rack type. 0 becomes -1 and 999 becomes 0; any other value
        // is stored as sent.
        int intVal = Convert.ToInt32(cmd.Value);
        if (intVal == 0) // tray removed
        {
          intVal = -1;
        }
        else if (intVal == 999)
        {
          intVal = 0;
        }
        // Dispatch relies on the command ID starting with the colour name, since IDs are built as
        // colour + "Tray". An ID with any other prefix updates no property, but the tray
        // description is still rebuilt.
        if (cmd.ID.StartsWith("Blue"))
        {
          m_prop_BlueTrayType.Update(intVal);
          // Only types set by the user clear the orientation alert and the barcode validation.
          // Internal updates from scans keep the flags that CheckForBCRTrayUpdate has just set.
          if (true == setByUser)
          {
            m_prop_BlueOrientation.Update(0);
            m_prop_BlueTrayHasBarcodeValidation.Update(0);
            // Without a barcode reader, occupancy follows the type: -1 means empty, and anything
            // else, including unknown (0), means occupied.
            if (false == m_DriverInfo.Cfg.HasBarcodeReader)
            {
              m_prop_BlueTrayPosOccupied.Update(intVal < 0 ? 0 : 1);
            }
          }

        }
        else if (cmd.ID.StartsWith("Red"))
        {
          m_prop_RedTrayType.Update(intVal);
          if (true == setByUser)
          {
            m_prop_RedOrientation.Update(0);
            m_prop_RedTrayHasBarcodeValidation.Update(0);
            if (false == m_DriverInfo.Cfg.HasBarcodeReader)
            {
              m_prop_RedTrayPosOccupied.Update(intVal < 0 ? 0 : 1);
            }
          }
        }
        else if (cmd.ID.StartsWith("Green"))
        {
          m_prop_GreenTrayType.Update(intVal);
          if (true == setByUser)
          {
            m_prop_GreenOrientation.Update(0);
            m_prop_GreenTrayHasBarcodeValidation.Update(0);
            if (false == m_DriverInfo.Cfg.HasBarcodeReader)
            {
              m_prop_GreenTrayPosOccupied.Update(intVal < 0 ? 0 : 1);
            }
          }
        }
        else if (cmd.ID.StartsWith("Yellow"))
        {
          m_prop_YellowTrayType.Update(intVal);
          if (true == setByUser)
          {
            m_prop_YellowOrientation.Update(0);
            m_prop_YellowTrayHasBarcodeValidation.Update(0);
            if (false == m_DriverInfo.Cfg.HasBarcodeReader)
            {
              m_prop_YellowTrayPosOccupied.Update(intVal < 0 ? 0 : 1);
            }
          }
        }
        UpdateTrayConfiguration();
      }
      else
      {
        // ERROR_CATCHED carries a device error text. It is parsed and written before the generic
        // abort message.
        if (cmd.Result == ECommunicationResults.ERROR_CATCHED)
        {
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }
        m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_CantSetTrayType);
      }
    }

    private void OnSetTrayTypeCallbackInternal(VanquishCommPackage cmd)
    {
      OnSetTrayTypeCallback(cmd, false);
    }

    private void OnSetTrayTypeCallbackExplicit(VanquishCommPackage cmd)
    {
      OnSetTrayTypeCallback(cmd, true);
    }
    
    /// <summary>
    /// Helper method for explicit setting of tray type
    /// </summary>
    /// <param name="color">string representation of the color name</param>
    /// <param name="args">the input event argument</param>
    /// <param name="verifiedProp">the property, which stores, if the tray is verified</param>
    private void CheckIfExplicitTrayTypeSetIsAllowed(string color, SetPropertyEventArgs args,
                                                     IIntProperty verifiedProp)
    {
      SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
      IIntProperty pEventProp = args.Property as IIntProperty;
      // Checks run only with a barcode reader. Without one, any writable type may be set by hand.
      if (null != pIntArgs && null != pEventProp && null != verifiedProp)
      {
        //When not used with BCR TypeProp must be set
        if (m_DriverInfo.Cfg.HasBarcodeReader)
          {
          if (pEventProp.Value.HasValue)
          {
              // An empty position (-1) cannot get a type by hand while a barcode reader is
              // present.
              if (pEventProp.Value.Value < 0)
              {
              //Set new Type when empty
              string outputMsg = string.Format(AuditMessages.Error_NoRackSetPossible_Empty_F, color);
              m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
              return;
            }
					}
          
          if (pIntArgs.NewValue.HasValue)
                {
              // Refused when the position already holds a type that the scan validated. Unknown
              // (0) positions stay writable.
              if (pEventProp.Value.HasValue && pEventProp.Value.Value != 0)
              {          
                if (verifiedProp.Value.HasValue)
                {
                  if (verifiedProp.Value.Value == (int)TrueFalseType.True)
                  {
                    string outputMsg = string.Format(AuditMessages.Error_NoRackSetPossible_ValidBarcode_F, color);
                    m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
                  }
                }
              }
            }
          }
        }

      //do nothing - base class method sets property value, if not prohibited here...
    }

    /// <summary>
    /// Check, if the desired rack type is allowed to set for a specific rack position
    /// </summary>
    /// <param name="newRackType">number represetation of the desired rack type</param>
    /// <param name="color">string representation of the position color</param>
    /// <returns>true, if the desired rack type is allowed</returns>
    internal bool CheckIfExplicitTrayTypeSetIsAllowed(int newRackType,  string color)
    {
      bool bAllowed = true;
      IIntProperty typeProp = null, validProp = null, occupProps = null;
      // Matched against the full colour names only. Anything else, such as a charger shelf, is
      // refused.
      switch (color)
      {
        case "Red":
          {
            typeProp = m_prop_RedTrayType;
            validProp = m_prop_RedTrayHasBarcodeValidation;
            occupProps = m_prop_RedTrayPosOccupied;
            break;
          }
        case "Green":
          {
            typeProp = m_prop_GreenTrayType;
            validProp = m_prop_GreenTrayHasBarcodeValidation;
            occupProps = m_prop_GreenTrayPosOccupied;
            break;
          }
        case "Blue":
          {
            typeProp = m_prop_BlueTrayType;
            validProp = m_prop_BlueTrayHasBarcodeValidation;
            occupProps = m_prop_BlueTrayPosOccupied;
            break;
          }
        case "Yellow":
          {
            typeProp = m_prop_YellowTrayType;
            validProp = m_prop_YellowTrayHasBarcodeValidation;
            occupProps = m_prop_YellowTrayPosOccupied;
            break;
          }
        default:
          {
            bAllowed = false;
            break;
          }
      }

      if ((null != typeProp) && (null != validProp))
      {
        // A position known to be empty refuses every type. An unknown occupancy (null) does not.
        if (null != occupProps && occupProps.Value.HasValue && occupProps.Value.Value == 0)
        {
          bAllowed = false;
        }
        // A validated position is always refused, even when newRackType equals its current type.
        // The error is written only when they differ.
        if (validProp.Value.HasValue && validProp.Value.Value == (int)TrueFalseType.True)
        {
          // disallow, if this is a barcode validated position and the new value does not equal the validated value
          bAllowed = false;
          if ((null != typeProp) && typeProp.Value.HasValue && (typeProp.Value.Value != newRackType))
          {
            m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_RackTransfer_WrongRackTypeValidated);
          }
        }
      }
      return bAllowed;
    }


    /// <summary>
    /// helper check method - if the new rack type is sent by using a property set method, we have to exclude some special types
    /// </summary>
    /// <param name="args">the property set arguments - only integers are allowed</param>
    /// <returns>true it is currently allowed to set the property with this new value - false otherwise</returns>
    private bool CheckValidWritableTrayType(SetPropertyEventArgs args)
    {
      bool retVal = true;
      // explicitly disallow setting of states "Empty/Unknown" ==> this will be handled by VAS automatically
      SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
      if (null != pIntArgs)
      {
        if (pIntArgs.NewValue.HasValue)
        {
          VanquishRackTypes newRackType = (VanquishRackTypes) (pIntArgs.NewValue.Value);
          switch (newRackType)
          {
            case VanquishRackTypes.Empty:
            {
              // Empty is refused only with a barcode reader. Without one, a position may be marked
              // empty by hand.
              if (m_DriverInfo.Cfg.HasBarcodeReader)
              {
                string outputMsg = string.Format(AuditMessages.Error_EmptyNoValidRackType_F, Enum.GetName(typeof(VanquishRackTypes), newRackType));
                m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
                retVal = false;
                break;
              }
              break;
            }
            // These types are always refused for writing, although trayDefinitionDict still lists
            // them.
            case VanquishRackTypes.Unknown:
            case VanquishRackTypes.BrimerelVial54:
            case VanquishRackTypes.BrimerelVial96_6mm:
            case VanquishRackTypes.BrimerelVial16:
            {
              string outputMsg = string.Format(AuditMessages.Error_NoValidRackType_F, Enum.GetName(typeof(VanquishRackTypes), newRackType));
              m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
              retVal = false;
              break;
            }
            default:
            {
              // Only values that are members of the enum pass.
              if (false == Enum.IsDefined(typeof (VanquishRackTypes), pIntArgs.NewValue.Value))
              {
                string outputMsg = string.Format(AuditMessages.Error_NotARackType_F, pIntArgs.NewValue.Value);
                m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
                retVal = false;
              }
              break;
            }
          }
        }
        else
        {
          // A null value is refused, and so are non-int arguments below.
          retVal = false;
        }
      }
      else
      {
        retVal = false;
      }
      return retVal;
    }

    /// <summary>
    /// Callback when a charger position rack type property has changed.
    /// </summary>
    /// <param name="args"></param>
    void Vanquish_ModuleTrays_OnSetProperty(SetPropertyEventArgs args)
    {
      // convert it to an int property
      SetIntPropertyEventArgs pIntArgs = args as SetIntPropertyEventArgs;
      IIntProperty pEventProp = args.Property as IIntProperty;
      if (null != pIntArgs && null != pEventProp)
      {
        if (pIntArgs.NewValue.HasValue)
        {
          // The shelf property is updated here. No command is sent to the autosampler.
          pEventProp.Update(pIntArgs.NewValue);
        }
      }
      // Only positive types are passed to the charger's persistent type, found by property
      // reference. -1 and 0 are not passed on.
      if (pIntArgs.NewValue.HasValue && pIntArgs.NewValue.Value > 0)
      {
        for (ushort index = 0; index < m_prop_HotelPosType.Length; index++)
        {
					// update the PersistenRackType in the tranfermanager
					if (null != m_prop_HotelPosType[index] && m_prop_HotelPosType[index] == pEventProp)
          {
						m_mainDevice.Charger.UpdatePersistenRackType(index, pIntArgs.NewValue.HasValue
							? (uint?)pIntArgs.NewValue.Value : null);
            break;
          }
        }
      }
      UpdateTrayConfiguration();
    }

    void Vanquish_ModuleTrays_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      // "RackType_CH05".Substring(9) gives "CH05". The 9 matches the "RackType" + "_CHnn" name
      // built in Init.
      string colorStr = args.Property.Name.Substring(9);
      IIntProperty pEventProp = args.Property as IIntProperty;

      int iPropIdx = 0;
      // Finds the shelf by property reference to pick its validation property.
      for (; (iPropIdx < m_prop_HotelPosType.Length) && (pEventProp != m_prop_HotelPosType[iPropIdx]); iPropIdx++) { }

      CheckIfExplicitTrayTypeSetIsAllowed(colorStr, args, m_prop_HotelPosHasBarcodeValidation[iPropIdx]);
      CheckValidWritableTrayType(args); // Not possible, if not validated
    }  

    #endregion

    #region Position handling

    // charger helpers

    internal bool IsChargerPosition(string cmPositionStr)
    {
      int? chargerIndex;
      bool bValid = PositionStringToCmIndex(cmPositionStr, out chargerIndex) && chargerIndex != null;
      return bValid && IsChargerPosition(chargerIndex.Value);
    }

    internal bool IsChargerPosition(int cmPos)
    {
      int? intCarouselTrayIndex = ChargerHotelPosition(cmPos);
      return intCarouselTrayIndex != null;
    }

    internal int? ChargerHotelPosition(int cmPos)
    {
      // Transfer acts for the charger rack types
      int? intCarouselTrayIndex = null;
      string posName = GetTrayString(cmPos);
      // Only charger keys have a prefix longer than two characters: "R" is carousel, "SR" is
      // static, "CH05" is charger.
      bool chargerPosition = (false == string.IsNullOrEmpty(posName)) && (posName.Length > 2); //C,H00 etc
      if (chargerPosition)
      {
        // "CH05" gives 5, the 1-based shelf number.
        intCarouselTrayIndex = Convert.ToInt32(posName.Substring(2));
      }
      return intCarouselTrayIndex;
    }

    /// <summary>
    /// Calculates the intern device parameter position
    /// from the position in CM UI position.
	  /// </summary>
    /// <param name="cmPos">The CM position.</param>
    /// <param name="trayColor">Aditionally an color instead of 'Y' for charger positions</param>
    /// <returns></returns>
    internal int CMPos2FirmwarePos(int cmPos, TrayColorIndex? trayColor = null)
    {
      int retVal = 0;
      // Returns 0 for an index not present in m_PositionList.
      if (true == m_PositionList.ContainsValue(cmPos))
      {
        int idx = m_PositionList.IndexOfValue(cmPos);
        int nOffset = 0;
        int nRow = 0;
        string key = m_PositionList.GetKey(idx).ToString();
        // The rack byte is the 1-based position of the key's colour letter in "RGBY". This is the
        // same order as trayChars, which FirmwarePos2CMPositionName uses to map it back.
        const string strRack = "RGBY";
        int nRack = 4;
        if ((':' == key[1]) && ('A' <= key[2]) && ('Z' >= key[2]))
        { // is it RGBY:A24 - G:A24
          nRack = strRack.IndexOf(key[0]) + 1;
          nOffset = key[2] - 'A' + 1;
          nRow = Convert.ToInt32(key.Substring(3));
        }
        else if (('S' == key[0]) && (':' == key[2]) && ('1' <= key[3]) && ('9' >= key[3]))
        {
          // is it SR:1
          nRack = strRack.IndexOf(key[1]) + 1;
          // Only one digit is read. The static keys built in SetTrayEnumeration run from 1 to 3.
          nRow = Convert.ToInt32(key.Substring(3,1));
        }
        else if ('C' == key[0] && 'H' == key[1] && ':' == key[4] && ('A' <= key[5]) && ('Z' >= key[5]))
        {
          // CH05:A21
          nRack = (int)trayColor.GetValueOrDefault(TrayColorIndex.Yellow); // yellow device
          // Charger shelves have no rack letter of their own. The rack byte comes from trayColor,
          // or Yellow when none is given, and the shelf number is not encoded. So "CH05:A21" and
          // "CH07:A21" give the same firmware value.
          nOffset = key[5] - 'A' + 1;
          nRow = Convert.ToInt32(key.Substring(6));
        }
        // Packs three bytes into one int: rack in bits 16-23, nOffset (from the row letter) in
        // bits 8-15, nRow (the number after the letter) in bits 0-7. Example "G:B5": rack 2,
        // offset 2, number 5 gives ((2*256)+2)*256+5 = 131589 (0x020205). Static "SR:1" gives
        // 1*65536+1 = 65537, because its offset stays 0.
        retVal = (((nRack * 256) + nOffset) * 256) + nRow;
      }
      return retVal;
    }


    /// <summary>
    /// Calculates the CM UI position
    /// from the position in the internal device parameter position.
    /// </summary>
    /// <returns></returns>
    internal int FirmwarePos2CMPos
		  (int fwPos)
    {
      int retVal = 0;
      // Any exception while decoding, such as a rack byte outside 1..4, gives 0, and so does a
      // decoded key that is not in m_PositionList. 0 never names a position, since
      // SetTrayEnumeration numbers from 1.
      try
      {
        string key = FirmwarePos2CMPositionName((int)fwPos);
        if (true == m_PositionList.ContainsKey(key))
        {
          retVal = Convert.ToInt32(m_PositionList[key]);
        }
      }
      catch
      {
      }
      return retVal;
    }

    /// <summary>
    /// Convert firmware position value to cm internal position string
    /// </summary>
    /// <param name="fwPos">The firmware position.</param>
    /// <returns></returns>
    internal string FirmwarePos2CMPositionName(int fwPos)
    {
      // Inverse of CMPos2FirmwarePos. 0x020205 gives "G:B5", and an offset byte of 0 gives the
      // static form, e.g. "SG:5". A "CH" key is never produced: a shelf position comes back as a
      // colour key. A rack byte of 0 or above 4 indexes outside trayChars and throws.
      int nRack = (fwPos & 0x00FF0000) >> 16;
      int nOffset = (fwPos & 0x0000FF00) >> 8;
      // With offset 0 this is the character before 'A'. It is not used, because the static branch
      // does not print nRow.
      char nRow = Convert.ToChar('A' + nOffset - 1);
      int nIndex = (fwPos & 0x000000FF);
      //
      //We need to distinguish between charger and static vial positions.
      //Static vial position have no character as second token
      //
      return 0 == nOffset 
        ? string.Format("S{0}:{1:d}", trayChars[nRack - 1], nIndex) 
        : String.Format("{0}:{1}{2:d}", trayChars[nRack - 1], nRow.ToString(), nIndex);
    }


    internal bool PositionStringToCmIndex(string posStr, out int? cmIdx)
    {
      cmIdx = null;
      // Needs the exact key as built in SetTrayEnumeration, e.g. "R:A1" and not "R:A01".
      bool retVal = m_PositionList.ContainsKey(posStr);
      if(retVal)
      {
        cmIdx = Convert.ToInt32(m_PositionList[posStr]);
      }
      return retVal;
    }

    #endregion

    #region additional charger hotel property updates

    /// <summary>
    /// Receive updates of the charger inventory
    /// </summary>
    /// <param name="newList"></param>
    internal void UpdateChargerInventory(List<ChargerControl.InventoryPosition> newList)
    {
      if (ChargerInUse)
      {
        if (null != newList)
        {
          // Entry i of newList belongs to shelf i+1. The list may not hold more than
          // NO_OF_CHARGERPOS entries.
          int i = 0;
          foreach (ChargerControl.InventoryPosition pos in newList)
          {
            int actPosFormFactor = pos.FormFactor >= 0 ? pos.FormFactor : -pos.FormFactor; //use positive style values for switch statements
            m_prop_HotelPosBarcode[i].Update(pos.Barcode);

            // A free shelf becomes -1. An occupied shelf with a non-zero form factor takes its
            // magnitude as the type.
            if (false == pos.Occupied || actPosFormFactor != 0)
            {
              m_prop_HotelPosType[i].Update(pos.Occupied ? actPosFormFactor : -1);
            }
            else
            {
              // An occupied shelf without a form factor becomes unknown (0) when it was
              // barcode-validated, unset or empty. Otherwise the type already stored, e.g. one set
              // by hand, is kept.
              int? existingType = m_prop_HotelPosType[i].Value;
              int? existingBarcodeValidation = m_prop_HotelPosHasBarcodeValidation[i].Value;
              if ((existingBarcodeValidation.HasValue && existingBarcodeValidation.Value > 0) // keep valid barcode info as it is (could be unknown)
                  || null == existingType || existingType.Value < 0) // fix undefined type
              {
                m_prop_HotelPosType[i].Update(0);
              }
            }

            m_prop_HotelPosHasBarcodeValidation[i].Update(pos.ValidPosition ? 1 : 0);
            m_prop_HotelPosOccupied[i].Update(pos.Occupied ? 1 : 0);
            
            //Orientation Flag
            int? orientation = new int?(0);
            // A positive form factor means correct orientation and a negative one means wrong. 0
            // leaves the alert off.
            if (pos.FormFactor > 0)
            {
              orientation = 0;
            }
            else if (pos.FormFactor < 0)
            {
              orientation = 1;
            }
            m_prop_HotelOrientation[i].Update(orientation);

            i++;
          }
          // Shelves beyond the reported list are cleared to empty, with no barcode and no
          // validation.
          if (newList.Count < NO_OF_CHARGERPOS)
          {
            i = newList.Count;
            for (; i < NO_OF_CHARGERPOS; i++)
            {
              m_prop_HotelPosBarcode[i].Update(string.Empty);
              m_prop_HotelPosType[i].Update(-1);
              m_prop_HotelPosHasBarcodeValidation[i].Update(0);
              m_prop_HotelPosOccupied[i].Update(0);
            }
          }
          // Limits UpdateTrayConfiguration to the shelves reported here.
          m_shelfType = newList.Count;
          UpdateTrayConfiguration();
        }
        
      }
    }

    /// <summary>
    /// Because the rack types currently in use are defined in the charger control driver, we have to update this
    /// whenever the value changed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Charger_OnRackTransfer(object sender, ChargerControl.TransferRackEventArgs e)
    {
      if (null != e)
      {
        // IndexInHotel is 1-based.
        int? rackType = m_prop_HotelPosType[e.TransferInformation.IndexInHotel - 1].Value;
        if (null != m_prop_HotelPosInSampler && m_prop_HotelPosInSampler.Length >= e.TransferInformation.IndexInHotel)
        {
					// set the charger position to "in sampler" when the rack is transferred into the sampler
          m_prop_HotelPosInSampler[e.TransferInformation.IndexInHotel - 1].Update(1);
        }
        if (rackType != null)
        {
          // Pushes the shelf's type to the segment the rack went to. IndexInSampler.ToString()
          // must give a colour name for the callback to store it.
          InternalSetVASTrayType(e.TransferInformation.IndexInSampler.ToString(), rackType.Value);
        }
      }
    }

    /// <summary>
    /// Reacts to the rack transfer back from the sampler to the charger.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Charger_OnRackTransferBack(object sender, ChargerControl.TransferRackEventArgs e)
    {
      if (null != e && null != e.TransferInformation)
      {
				// set the charger position to "not in sampler" when the rack is transferred back
				IIntProperty pSamplerProp = m_prop_HotelPosInSampler[e.TransferInformation.IndexInHotel - 1];
				if (null != pSamplerProp && pSamplerProp.Value.HasValue && pSamplerProp.Value.Value != 0)
				{
					pSamplerProp.Update(0);
				}
      }
    }

    /// <summary>
    /// Reset the 'in sampler' flags of the charger positions
    /// </summary>
    private void ResetChargerOccupyArray()
    {
      // this method is not designed to update all values - just to reset flags of 'in use' rack positions
      foreach (IIntProperty inSamplerProp in m_prop_HotelPosInSampler)
      {
        // Null values are reset to 0 as well. Null array entries (no charger) are skipped.
        if (null != inSamplerProp && !(inSamplerProp.Value.HasValue && inSamplerProp.Value.Value == 0))
        {
          inSamplerProp.Update(0);
        }
      }
    }
    #endregion
    #region Methods for AutosamplerDevice
    internal void UpdateLockProperty(int? newVal)
    {
      if (null != newVal)
      {
        // An audit message is written only on a change. null is ignored entirely.
        if (newVal != m_prop_TableLock.Property.Value)
        {
          // disply a warining, if the sampler changes its lock state
          // (don't use this method for initial or default updates!)
          m_DDKDevice.AuditMessage(AuditLevel.Information,
                                   newVal.Value == (int) OnOffType.On
                                     ? ChargerAuditMessages.Message_CarouselLocked
                                     : ChargerAuditMessages.Message_CarouselUnLocked
            );
        }

        m_prop_TableLock.Property.Update(newVal);
      }
    }

    internal void CheckForVASTrayUpdate(IIntProperty prop, VanquishCommPackage package, string usbProperty)
    {
      // check if the package ID has been registered to one of our type properties
      if ((null != package) && package.IsStatusFromProperty(usbProperty))
      {
        // 0 becomes -1 (empty), defined enum values are kept, two external values are remapped,
        // and anything else becomes 0 (unknown).
        int? tempRack = VanquishUtilities.GetIntParameterFromResponse(package.Response);
        if (tempRack.HasValue)
        {
          if (tempRack.Value == 0) // "Unknown" tray
          {
            prop.Update(-1);
          }
          else if (Enum.IsDefined(typeof (VanquishRackTypes), tempRack.Value))
          {
            prop.Update(tempRack);
          }
          else // maybe it's an external one - ( >= 300 or it's new in BCR mode)
          {
            if (301 == tempRack.Value)
            {
              prop.Update(101); // BrimerelVial1
            }
            else if (302 == tempRack.Value)
            {
              prop.Update(102); // BrimerelVial9
            }
            else
            {
              prop.Update(0); // if it's something different, don't care!
            }
          }
        }
      }
    }

    /// <summary>
    /// Handle BCR updates for several things
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="occProp">Property for occupancy flag</param>
    /// <param name="validProp">Property for BCR validation flag</param>
    /// <param name="orientProp">Property for orientation flag</param>
    /// <param name="package"></param>
    /// <param name="usbProperty"></param>
    /// <param name="colorStr"></param>
    internal void CheckForBCRTrayUpdate(IIntProperty prop, IIntProperty occProp, IIntProperty validProp, IIntProperty orientProp, VanquishCommPackage package, string usbProperty, string colorStr)
    {
      // check if the package ID has been registered to one of our type properties
      if ((null != package) && package.IsStatusFromProperty(usbProperty))
      {
        // The type before this report. It is compared at the end to decide whether the tray
        // description needs a rebuild.
        int? curRackType = prop.Value;
        int? tempRack = VanquishUtilities.GetIntParameterFromResponse(package.Response);
        // "BCR.TypeRed" becomes "Red", which is used as the command ID prefix so the callback can
        // find the segment.
        string posStr = usbProperty.Replace("BCR.Type", "");        
        
        // A negative scanned value marks a rack in the wrong orientation. Its magnitude is the
        // rack type, so -X is handled as X after the error is reported.
        bool bWrongOrientation = (null != tempRack && (0 > tempRack.Value)); 
        if (bWrongOrientation)
        {
          tempRack = -tempRack;
          string outputMsg = string.Format(AuditMessages.Error_Rack_WrongOrientation_F, colorStr);
          m_DDKDevice.AuditMessage(AuditLevel.Error, outputMsg);
        }
        orientProp.Update(bWrongOrientation ? 1 : 0);

        if (null != tempRack)
        {
          if (tempRack.Value == 0) // tray removed
          {
            // Sending 0 makes the callback store -1. The empty slot counts as validated by the
            // scan.
            InternalSetVASTrayType(posStr, 0);
            //reset also the TrayPositionOccupied handling
            occProp.Update((int)TrueFalseType.False);
            validProp.Update((int)TrueFalseType.True);
          }
          else if (Enum.IsDefined(typeof (VanquishRackTypes), tempRack.Value))
          {
            InternalSetVASTrayType(posStr, tempRack.Value);
            occProp.Update((int)TrueFalseType.True);
            validProp.Update((int)TrueFalseType.True);
          }
          else
          {
            // For a value that is not a known rack type, 999 is sent only when the position was
            // empty, validated, unset or -1; the callback stores it as 0 (unknown). Otherwise a
            // type set by hand stays. In both cases the position is marked occupied and not
            // validated. A null occupancy or validation value does not match the comparisons here.
            if ((occProp.Value == (int)TrueFalseType.False) || (validProp.Value == (int)TrueFalseType.True) || !prop.Value.HasValue || (prop.Value.Value == -1))
            {
              InternalSetVASTrayType(posStr, 999);
            }
            occProp.Update((int)TrueFalseType.True);
            validProp.Update((int)TrueFalseType.False);
          }
        }

        //Check if the rack type was changed.
        if (prop.Value.HasValue && prop.Value != curRackType)
        {
          // Rebuilds only when this report changed the type. The type sent to the firmware is
          // stored, and the description rebuilt again, in the callback.
          UpdateTrayConfiguration();
        }
      }
    }

    /// <summary>
    /// Simple setter method to pass tray type enumeration to vendor attribute reader.
    /// </summary>
    /// <param name="positionType">all positions available on the carousel will be passed.</param>
    internal void SetTrayEnumeration(ITypeInt positionType)
    {
      // Indices start at 1 and follow the insertion order: carousel segments, then charger
      // shelves, then static vials. So a key's index depends on the charger configuration. Without
      // a charger: R:A1 = 1, G:A1 = 385, Y:P24 = 1536, SR:1 = 1537, SY:3 = 1548.
      int i = 1;
      m_PositionList = new SortedList();
      char[] charSegs = null;
      if (ChargerInUse)
      {
        // Reads the same parameter and default as Init, so the carousel keys match the segment
        // usable flags. With the default of 1, R, G and B take 1..1152, CH01:A1 starts at 1153,
        // CH20:P24 ends at 8832, and the statics take 8833..8844. A value of 4 or more creates no
        // carousel keys.
        int nYellowRacks = 4 - m_DriverInfo.Cfg.IntDeviceParameter("Charger", "CarouselRacksForCharger", 1);
        if (nYellowRacks > 0)
        {
          charSegs = new char[nYellowRacks]; // old style
          for (int j = 0; j < nYellowRacks; j++)
          {
            charSegs[j] = trayChars[j]; // nomen est omen
          }
        }
      }
      else
      {
        charSegs = trayChars; // no charger, just carousel
      }
      //
      //Use available carousel segments
      //
      if (null != charSegs)
      {
        foreach (char sSeg in charSegs)
        {
          // 16 rows (A..P) by 24 columns gives 384 keys per segment. The column has no leading
          // zero: "R:A1" .. "R:P24".
          for (char nRack = 'A'; nRack <= 'P'; nRack++)
          {
            for (int nIndex = 1; nIndex <= 24; nIndex++)
            {
              string strKey = string.Format("{0}:{1}{2:d}", sSeg, nRack, nIndex);
              positionType.AddNamedValue(strKey, i);
              // m_PositionList is replaced on every call. SortedList.Add throws on a duplicate
              // key, which the three distinct key formats avoid.
              m_PositionList.Add(strKey, i);
              i++;
            }
          }
        }
      }
      //
      //Now Hotel segments
      //
      if (ChargerInUse)
      {
        for (int nShelf = 1; nShelf <= NO_OF_CHARGERPOS; nShelf++)
        {
          for (char sSeg = 'A'; sSeg <= 'P'; sSeg++)
          {
            for (int nIndex = 1; nIndex <= 24; nIndex++)
            {
              // Shelf numbers are two digits, "CH01".."CH20". The Substring(2) parsing in
              // ChargerHotelPosition and InjectPossibleFromThisPosition reads the number from this
              // fixed prefix.
              string strKey = string.Format("CH{0:d2}:{1}{2:d}", nShelf, sSeg, nIndex);
              positionType.AddNamedValue(strKey, i);
              m_PositionList.Add(strKey, i);
              i++;
            }
          }
        }
      }
      //
      //And static segments
      //
      foreach (char sSeg in trayChars)
      {
        // Static vial keys are made for all four colours, also for segments reserved for the
        // charger.
        for (int nIndex = 1; nIndex <= 3; nIndex++)
        {
          string strKey = string.Format("S{0}:{1:d}", sSeg, nIndex);
          positionType.AddNamedValue(strKey, i);
          m_PositionList.Add(strKey, i);
          i++;
        }
      }
      // The last index handed out, e.g. 1548 without a charger or 8844 with one reserved segment.
      positionType.Maximum = i-1; //set default to the maximum value
    }
    
    #endregion
    private bool ValidTrayForInjection(IIntProperty typeProp, IIntProperty orientProp)
    {
      if (null == typeProp || null == orientProp)
      {
        return false;
      }
      // Needs a known rack type (not -1 empty, not 0 unknown) and a known orientation that is off.
      return typeProp.Value.HasValue && (typeProp.Value.Value != -1) && (typeProp.Value.Value != 0)
        && orientProp.Value.HasValue && (orientProp.Value.Value == 0);
    }


    /// <summary>
    /// Special method for updating the tray configuration at the beginning of a run
    /// </summary>
    internal void SetInitialTrayConfiguration() 
			{ 
				// prepare the tray cfg
				UpdateTrayConfiguration(true); 

			}

		/// <summary>
    /// Called after any change of the shelf positions to present the new tray description to the column driver
    /// </summary>
    private void UpdateTrayConfiguration() { UpdateTrayConfiguration(false); }

    /// <summary>
    /// Rebuilds the tray list and notifies about the new tray description
    /// </summary>
    /// <param name="bInitial"> True, if this method is only called once for the device configuration</param>
    private void UpdateTrayConfiguration(bool bInitial)
    {
      List<Helper_Classes.TrayDescriptionGenerator> trayList = new List<Helper_Classes.TrayDescriptionGenerator>();
      Helper_Classes.TrayDescriptionGenerator newListEntry;
      // Entries are numbered one after another by vial count, starting at 1. The order is Red,
      // Green, Blue, Yellow, shelves 1..m_shelfType, then the four static blocks. If the Red entry
      // reports 54 vials, the next entry starts at 55, so changing the order shifts every later
      // start.
      int nNextTrayPos = 1;
      // The initial call lists only the static blocks.
      if (false == bInitial)
      {
        if (RedSegmentUsable && ValidTrayForInjection(m_prop_RedTrayType, m_prop_RedOrientation))
        {
          // A stored type that is not an enum member is passed on as -1.
          VanquishRackTypes t = (VanquishRackTypes)((System.Enum.IsDefined(typeof (VanquishRackTypes), m_prop_RedTrayType.Value.Value))
                                  ? m_prop_RedTrayType.Value.Value
                                  : -1);
          newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Red,
                                                                     t, nNextTrayPos);
          trayList.Add(newListEntry);
          nNextTrayPos += newListEntry.Vials;
        }
        if (GreenSegmentUsable && ValidTrayForInjection(m_prop_GreenTrayType, m_prop_GreenOrientation))
        {
          VanquishRackTypes t = (VanquishRackTypes)((System.Enum.IsDefined(typeof (VanquishRackTypes), m_prop_GreenTrayType.Value.Value))
                                  ? m_prop_GreenTrayType.Value.Value
                                  : -1);
          newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Green,
                                                                     t, nNextTrayPos);
          trayList.Add(newListEntry);
          nNextTrayPos += newListEntry.Vials;
        }


        if (BlueSegmentUsable && ValidTrayForInjection(m_prop_BlueTrayType, m_prop_BlueOrientation))
        {
          VanquishRackTypes t = (VanquishRackTypes)((System.Enum.IsDefined(typeof (VanquishRackTypes), m_prop_BlueTrayType.Value.Value))
                                  ? m_prop_BlueTrayType.Value.Value
                                  : -1);
          newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Blue,
                                                                     t, nNextTrayPos);
          trayList.Add(newListEntry);
          nNextTrayPos += newListEntry.Vials;
        }

        if (YellowSegmentUsable && ValidTrayForInjection(m_prop_YellowTrayType, m_prop_YellowOrientation))
        {
          VanquishRackTypes t = (VanquishRackTypes)((System.Enum.IsDefined(typeof (VanquishRackTypes), m_prop_YellowTrayType.Value.Value))
                                  ? m_prop_YellowTrayType.Value.Value
                                  : -1);
          newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Yellow,
                                                                     t, nNextTrayPos);
          trayList.Add(newListEntry);
          nNextTrayPos += newListEntry.Vials;
        }

        if (ChargerInUse)
        {
          // Only shelves reported by the last inventory are listed, and only if their type and
          // orientation pass ValidTrayForInjection.
          for (int i = 1; i <= m_shelfType; i++)
          {
            if
              (
              null != m_prop_HotelPosType && null != m_prop_HotelPosType[i - 1] &&
              null != m_prop_HotelOrientation && null != m_prop_HotelOrientation[i - 1] &&
              ValidTrayForInjection(m_prop_HotelPosType[i - 1], m_prop_HotelOrientation[i - 1])
              )
            {
              VanquishRackTypes t = (VanquishRackTypes)((System.Enum.IsDefined(typeof (VanquishRackTypes),
                                                            m_prop_HotelPosType[i - 1].Value.Value))
                                      ? m_prop_HotelPosType[i - 1].Value.Value
                                      : -1);
              newListEntry = new Helper_Classes.TrayDescriptionGenerator(i, m_shelfType, t, nNextTrayPos);
              trayList.Add(newListEntry);
              nNextTrayPos += newListEntry.Vials;
            }
          }
        }
      }
      // add static vial positions
      newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Red, nNextTrayPos);
      // Static blocks are always added, also for reserved segments.
      trayList.Add(newListEntry);
      nNextTrayPos += newListEntry.Vials;
      newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Green, nNextTrayPos);
      trayList.Add(newListEntry);
      nNextTrayPos += newListEntry.Vials;
      newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Blue, nNextTrayPos);
      trayList.Add(newListEntry);
      nNextTrayPos += newListEntry.Vials;
      newListEntry = new Helper_Classes.TrayDescriptionGenerator(Helper_Classes.TrayColorIndex.Yellow, nNextTrayPos);
      trayList.Add(newListEntry);
      nNextTrayPos += newListEntry.Vials;

      // The event is raised on every rebuild, even when the description did not change.
      m_samplerTrayCfg.UpdateTrayList(trayList);

      Trace.WriteLine("New TrayDescription: " + m_samplerTrayCfg.TrayDescription);

      if (TrayDescriptionUpdateAvailable != null)
      {
        TrayDescriptionUpdateEventArgs args = new TrayDescriptionUpdateEventArgs(m_samplerTrayCfg.TrayDescription);
        TrayDescriptionUpdateAvailable(this, args); // and notify about new value
      }
    }

    #region Position string parsing for pretest preview contributions
    /// <summary>
    /// Check, if an inject from the current position is possible
    /// </summary>
    /// <param name="posIdx">the index of the position</param>
    /// <param name="errMsgDev">the channel to print errors to (aka DDK Audit messages)</param>
    /// <param name="forceError">Should this be checked as an error or only as an warning?</param>
    /// <returns></returns>
    internal bool InjectPossibleFromThisPosition(int posIdx, IDevice errMsgDev, bool forceError)
    {
      bool badInjectPosition = false;
      // Static vials are always accepted.
      if (IsStaticVial(posIdx))
      {
        return true;
      }
      string posIdentifier = GetTrayString(posIdx);
      // An index without a key gives an empty identifier, which is accepted without checks.
      if (false == string.IsNullOrEmpty(posIdentifier))
      {
        // if it's only one char, it's a tray
        if (1 == posIdentifier.Length)
        {
          switch (posIdentifier[0])
          {
            case 'R':
              // Both the type and the orientation check run and report, even when the first one
              // fails.
              badInjectPosition |= TrayTypeCheck(AuditMessages.Segment_ + AuditMessages.ColorRed, m_prop_RedTrayType, posIdx,
                               errMsgDev, forceError);
              badInjectPosition |= TrayOrientationCheck(AuditMessages.Segment_ + AuditMessages.ColorRed, m_prop_RedOrientation, posIdx,
                                  errMsgDev, forceError);
              break;
            case 'G':
              badInjectPosition |= TrayTypeCheck(AuditMessages.Segment_ + AuditMessages.ColorGreen, m_prop_GreenTrayType, posIdx,
                               errMsgDev, forceError);
              badInjectPosition |= TrayOrientationCheck(AuditMessages.Segment_ + AuditMessages.ColorGreen, m_prop_GreenOrientation,
                                  posIdx, errMsgDev, forceError);
              break;
            case 'B':
              badInjectPosition |= TrayTypeCheck(AuditMessages.Segment_ + AuditMessages.ColorBlue, m_prop_BlueTrayType, posIdx,
                               errMsgDev, forceError);
              badInjectPosition |= TrayOrientationCheck(AuditMessages.Segment_ + AuditMessages.ColorBlue, m_prop_BlueOrientation,
                                  posIdx, errMsgDev, forceError);
              break;
            case 'Y':
              badInjectPosition |= TrayTypeCheck(AuditMessages.Segment_ + AuditMessages.ColorYellow,
                               m_prop_YellowTrayType, posIdx, errMsgDev, forceError);
              badInjectPosition |= TrayOrientationCheck(AuditMessages.Segment_ + AuditMessages.ColorYellow, m_prop_YellowOrientation,
                                  posIdx, errMsgDev, forceError);
              break;
          }
        }
          // if it's 3..4 chars long, it's a shelf position
        else
        {
          // skip the "CH" prefix
          int iHotelIndex = Convert.ToInt32(posIdentifier.Substring(2)) - 1; // array prop index is 0 ... xx
          // For "CH05", iHotelIndex is 4.
          badInjectPosition |= TrayTypeCheck(AuditMessages.ShelfPosition_ + posIdentifier.Substring(2),
                           m_prop_HotelPosType[iHotelIndex], posIdx,
                           errMsgDev, forceError);
          badInjectPosition |= TrayOrientationCheck(AuditMessages.ShelfPosition_ + posIdentifier.Substring(2),
                              m_prop_HotelOrientation[iHotelIndex], posIdx,
                              errMsgDev, forceError);
        }
      }
      return !badInjectPosition;
    }

    private bool TrayTypeCheck
      (
      string trayPosID, IIntProperty typeProp, int posIdx, IDevice errMsgDev, bool
                                                                                forceError)
    {
      bool bError = false;
      AuditLevel auditLevel = forceError ? AuditLevel.Error : AuditLevel.Warning;
      // An unset type (null) passes without a message.
      if (null != typeProp && typeProp.Value.HasValue)
      {
        if (typeProp.Value < 0)
        {
          errMsgDev.AuditMessage(auditLevel,
                                 string.Format(AuditMessages.Error_TrayPositionEmpty_F,PositionStrFromIndex(posIdx),
                                               trayPosID));
          bError = true;
        }
        else if (typeProp.Value == 0)
        {
          errMsgDev.AuditMessage(auditLevel,
                                 string.Format(AuditMessages.Error_TrayTypeUnknown_F,
                                               PositionStrFromIndex(posIdx),
                                               trayPosID));
          bError = true;
        }
        else if (Enum.IsDefined(typeof (VanquishRackTypes), typeProp.Value.Value)) // well known tray type value?
        {
          VanquishRackTypes rackType = (VanquishRackTypes) typeProp.Value.Value;
          // Example: "R:C13" fails on a rack with fewer than 13 columns (column 13, row 3). For
          // static keys the column and row are null, and a comparison with null is false.
          if ((trayDefinitionDict[rackType].Columns < GetColumnIdx(posIdx)) ||
              (trayDefinitionDict[rackType].Rows < GetRowIdx(posIdx)))
          {
            errMsgDev.AuditMessage(auditLevel,
                                   string.Format(AuditMessages.Error_VialOutOfRange_F,PositionStrFromIndex(posIdx),rackType.ToString(),trayPosID));
            bError = true;
          }
        }
      }
      return bError;
    }

    private bool TrayOrientationCheck(string trayPosID, IIntProperty orientProp, int posIdx, IDevice errMsgDev,
                       bool forceError)
    {
      bool bError = false;
      AuditLevel auditLevel = forceError ? AuditLevel.Error : AuditLevel.Warning;
      if (null != orientProp)
      {
        if (orientProp.Value.HasValue && orientProp.Value.Value == (int) OnOffType.On)
        {
          errMsgDev.AuditMessage(auditLevel,
                                 string.Format(
                                   AuditMessages.Error_TrayWrongOrientation_F,
                                   PositionStrFromIndex(posIdx), trayPosID));
          bError = true;
        }
      }
      return bError;
    }

    private string PositionStrFromIndex(int posIdx)
    {
      if (m_PositionList.ContainsValue(posIdx))
      {
        int iFWIdx = m_PositionList.IndexOfValue(posIdx);
        return m_PositionList.GetKey(iFWIdx).ToString();
      }
      else
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Helper method to detect the static vial positions from charger rack positions
    /// </summary>
    /// <param name="posIdx"></param>
    /// <returns></returns>
    private bool IsStaticVial(int posIdx)
    {
      string posString = GetVialString(posIdx);
      // Static keys have a one-character vial part ("SR:1" gives "1"). Carousel and charger parts
      // such as "A1" or "P24" are longer.
      return (false == string.IsNullOrEmpty(posString)) && (1 == posString.Length);
    }

    /// <summary>
    /// Helper method to detect the static vial positions from charger rack positions
    /// </summary>
    /// <param name="posIdx"></param>
    /// <returns></returns>
    internal static bool IsStaticVial(string posIdx)
    {
      string posString = GetVialString(posIdx);
      return (false == string.IsNullOrEmpty(posString)) && (1 == posString.Length);
    }

    /// <summary>
    /// Calculate the column for a position index
    /// </summary>
    /// <param name="posIdx">the position index</param>
    /// <returns>(index of column - bas 1) or null, if this ain't possible</returns>
    private int? GetColumnIdx(int posIdx)
    {
      int? retVal = null;
      string posString = GetVialString(posIdx);
      if (false == string.IsNullOrEmpty(posString))
      {
       	// "B13" gives 13. A static vial part such as "1" gives null.
       	if (posString[0] >= 'A' && posString[0] <= 'P')
        {
          posString = posString.Substring(1);
          int temp;
          if (int.TryParse(posString, out temp))
          {
            retVal = temp;
          }
        }   
      }
      return retVal;
    }

    /// <summary>
    /// Calculate the row for a position index
    /// </summary>
    /// <param name="posIdx">the position index</param>
    /// <returns>(index of row - bas 1) or null, if this ain't possible</returns>
    private int? GetRowIdx(int posIdx)
    {
      int? retVal = null;
      string posString = GetVialString(posIdx);
      if (false == string.IsNullOrEmpty(posString))
      {
        if (posString[0] >= 'A' && posString[0] <= 'P')
        {
          // "B13" gives 2.
          retVal = posString[0] - 'A' + 1;
        }
      }
      return retVal;
    }

    /// <summary>
    /// a helper method to cut out the position identifer
		/// from a position string.
    /// </summary>
    /// <param name="posIdx">the index of the position (key value from autosampler position list)</param>
    /// <returns>A-Z or 1-3</returns>
    internal string GetVialString(int posIdx)
    {
      return GetPosIdentifier(posIdx, 1);
    }

    /// <summary>
    /// Determines the prefix of a position index, that means everything before
		/// a ':' character - like "CH01" or "SR"
    /// </summary>
    /// <param name="posIdx"></param>
    /// <returns></returns>
    internal string GetTrayString(int posIdx)
    {
      return GetPosIdentifier(posIdx, 0);
    }

    private string GetPosIdentifier(int posIdx, int subset)
    {
      string keyStr = PositionStrFromIndex(posIdx);
      // A key without exactly one ':', including the empty string for an unknown index, gives an
      // empty string. subset 0 is the prefix and 1 the vial part.
      String[] identifiers = keyStr.Split(':');
      return (null != identifiers && identifiers.Length == 2)
             ? identifiers[subset]
             : string.Empty;
    }

    internal static string GetVialString(string position)
    {
      return GetPosIdentifier(position, 1);
    }
      
    private static string GetPosIdentifier(string keyStr, int subset)
    {
      string[] identifiers = keyStr.Split(':');
      return (null != identifiers && identifiers.Length == 2)
             ? identifiers[subset]
             : string.Empty;
    }
    /// <summary>
    /// Detection of rack type for an autosampler position from automation methods 
    /// </summary>
    /// <param name="position">the autosampler position - valid for charger as well as for carousel</param>
    /// <returns></returns>
    internal RackTypeDefinition GetRackTypeFromPosition(string position)
    {
      int? posIdx;
      PositionStringToCmIndex(position, out posIdx);
      // Unknown position strings and static vials both get the static definition.
      if (null != posIdx && (null != posIdx) && (false == IsStaticVial(posIdx.Value)))
      {
        // The colour comes from the first character. Charger keys start with 'C' and take the
        // default 0.
        char posColor = position[0];
        int iRackType;

        switch (posColor)
        {
          case 'R':
            iRackType = m_prop_RedTrayType.Value.HasValue ? m_prop_RedTrayType.Value.Value : 0;
            break;
          case 'B':
            iRackType = m_prop_BlueTrayType.Value.HasValue? m_prop_BlueTrayType.Value.Value : 0;
            break;
          case 'G':
            iRackType = m_prop_GreenTrayType.Value.HasValue ? m_prop_GreenTrayType.Value.Value : 0;
            break;
          case 'Y':
            iRackType = m_prop_YellowTrayType.Value.HasValue ? m_prop_YellowTrayType.Value.Value : 0;
            break;
          default:
            iRackType = 0;
            break;
        }
        // The stored value is used as the dictionary key directly. A value not listed in
        // trayDefinitionDict throws KeyNotFoundException.
        return trayDefinitionDict[(VanquishRackTypes)iRackType];
      } 
      else
      {
        // return a static rack type definintion
        return trayDefinitionDict[VanquishRackTypes.StaticVials];
      }
    }

    /// <summary>
    /// for injecting positions with IUE - use the AS info properties instead of the actual set values. The rack types on the 
    /// UPS positions are bound to the carousel itself - no charger is required for UPS.
    /// Attention: no check about correct orientation of vials or racks
    /// </summary>
    /// <param name="position">the position to check</param>
    /// <returns>the rack type - static if the selected position is not a carousel position</returns>
    internal VanquishRackTypes GetVanquishRackTypeFromCarouselPosition(string position)
    {
      int? posIdx;
      PositionStringToCmIndex(position, out posIdx);
      // position must be a known key, or .Value throws InvalidOperationException.
      if (false == IsStaticVial(posIdx.Value))
      {
        char posColor = position[0];
        int iRackType;
        switch (posColor)
        {
          case 'R':
            iRackType = m_prop_RedTrayType.Value.HasValue ? m_prop_RedTrayType.Value.Value : 0;
            break;
          case 'B':
            iRackType = m_prop_BlueTrayType.Value.HasValue ? m_prop_BlueTrayType.Value.Value : 0;
            break;
          case 'G':
            iRackType = m_prop_GreenTrayType.Value.HasValue ? m_prop_GreenTrayType.Value.Value : 0;
            break;
          case 'Y':
            iRackType = m_prop_YellowTrayType.Value.HasValue ? m_prop_YellowTrayType.Value.Value : 0;
            break;
          default:
            iRackType = 0;
            break;
        }
        return (VanquishRackTypes) iRackType;
      }
      else
      {
        return VanquishRackTypes.StaticVials;
      }
    }

    /// <summary>
    /// Get the rack types currently in use on the carousel for UPS positions
    /// </summary>
    /// <returns> a dictionary indexed by rack color with the available rack definitions</returns>
    internal Dictionary<Helper_Classes.TrayColorIndex, RackTypeDefinition> CurrentRackTypeDefinitionsFromCarousel()
    {
      Dictionary<Helper_Classes.TrayColorIndex, RackTypeDefinition> retVal =
        new Dictionary<Helper_Classes.TrayColorIndex, RackTypeDefinition>();
      // All four segments are listed, reserved or not.
      int iRackType = m_prop_RedTrayType.Value.HasValue ? m_prop_RedTrayType.Value.Value : 0;
      retVal.Add(Helper_Classes.TrayColorIndex.Red, trayDefinitionDict[(VanquishRackTypes)iRackType]);
      iRackType = m_prop_BlueTrayType.Value.HasValue ? m_prop_BlueTrayType.Value.Value : 0;
      retVal.Add(Helper_Classes.TrayColorIndex.Blue, trayDefinitionDict[(VanquishRackTypes)iRackType]);
      iRackType = m_prop_GreenTrayType.Value.HasValue ? m_prop_GreenTrayType.Value.Value : 0;
      retVal.Add(Helper_Classes.TrayColorIndex.Green, trayDefinitionDict[(VanquishRackTypes)iRackType]);
      iRackType = m_prop_YellowTrayType.Value.HasValue ? m_prop_YellowTrayType.Value.Value : 0;
      retVal.Add(Helper_Classes.TrayColorIndex.Yellow, trayDefinitionDict[(VanquishRackTypes)iRackType]);
      return retVal;
    }

    #endregion

    internal bool IsRackInReservedPosition(int rackIdx)
    {
      // rackIdx is 0..3 in Red, Green, Blue, Yellow order. A null entry counts as not occupied.
      return ((null != m_rackPositionOccupied) 
        && m_rackPositionOccupied[rackIdx].HasValue && m_rackPositionOccupied[rackIdx].Value);
    }

    internal int? ShelfIndexInReservedPosition(int rackIdx)
    {
      return m_shelfPosInReservedRackPosition[rackIdx];
    }

    /// <summary>
    /// Method to reinit the charger and the rest of AS on Stop Processing
    /// </summary>
    internal void Reset()
    {
      m_shelfPosInReservedRackPosition.Initialize();
      ResetChargerOccupyArray(); 
    }

    #region Access to the charger by 1 or 2 injection units

    /// <summary>
    /// Checks if the reserved charger slot is occupied
    /// </summary>
    /// <returns>if its not occupied which is what we want</returns>
    /// 
    internal bool CheckIfReservedRacksAreOccupied()
    {
      bool retVal = true;
      // The reserved segments are the last n of the four. n = 1 checks index 3 (Yellow), n = 2
      // checks 2 and 3, and n = 0 checks nothing. Each occupied segment gets its own error on the
      // main device.
      for (int i = (4 - m_noOfReservedRacks); i < 4; i++)
      {
        if ((null != m_rackPositionOccupied) 
          && m_rackPositionOccupied[i].HasValue && m_rackPositionOccupied[i].Value)
        {
          string outputMsg = string.Format(AuditMessages.Error_Charger_ReservedRackIsOccupied, Helper_Classes.LocalizedTrayName.Get(i));
          m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, outputMsg);
          retVal = false;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Locks the charger for an unit
    /// </summary>
    /// <returns></returns>
    /// 
    internal bool LockForUnit(int unitIndex)
    {
      // Blocks until no other thread holds the lock. Monitor is reentrant, so the owning thread
      // can lock again and overwrite the unit. Each Enter needs its own Exit on the same thread.
      System.Threading.Monitor.Enter(m_chargerAccessReserve);
      m_reserverdForSamplingIndex = unitIndex;

      return true;
    }
    /// <summary>
    /// unlocks the charger for an unit
    /// </summary>
    /// <returns></returns>
    internal bool ReleaseLockForUnit(int unitIndex)
    {

      // Only the reserving unit releases. Another unit gets false while a reservation exists and
      // true when none does.
      if (unitIndex == m_reserverdForSamplingIndex)
      {
        try
        {
          m_reserverdForSamplingIndex = null;
          // Monitor.Exit throws SynchronizationLockException on a thread that does not own the
          // lock. It is swallowed and false is returned.
          System.Threading.Monitor.Exit(m_chargerAccessReserve);
          return true;
        }
        catch { }
      }
      else
      {
        if (m_reserverdForSamplingIndex != null)
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Unit requests access from lockable carouselpositions
    /// </summary>
    /// <param name="unitIndex"></param>
    /// <param name="positionIdx"></param>
    /// <returns>true if the charger is reserved for this unit</returns>
    internal bool RequestChargerRackPosition(int unitIndex, int positionIdx)
    {
      // Needs an active reservation: .Value throws InvalidOperationException when no unit holds
      // the lock.
      if (unitIndex == m_reserverdForSamplingIndex.Value)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Frees the charger rackspot
    /// </summary>
    /// <param name="unitIndex"></param>
    /// <returns></returns>
    /// 
    internal bool FreeYellow(int unitIndex)
    {
      if (unitIndex == m_reserverdForSamplingIndex)
      {
        ReleaseLockForUnit(unitIndex);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Notify the Trays module about changed content in a charger position (usually done in a transfer complete callback)
    /// </summary>
    /// <param name="rackIdx">absolute position (R,G,B or Y)</param>
    /// <param name="rackInVAS">the shelf position for the yellow position</param>
    internal void ChargerRackTranferUpdateCompleteCallback(int rackIdx, int? rackInVAS)
    {
      // A segment counts as occupied exactly when a shelf number is given.
      m_rackPositionOccupied[rackIdx] = rackInVAS.HasValue;
      m_shelfPosInReservedRackPosition[rackIdx] = rackInVAS;
    }

    internal void BCRScanCompleted()
    {
      // Replaces the actual occupancy of all four segments with the scan snapshot.
      for (int i = 0; i < 4; i++)
      {
        m_rackPositionOccupied[i] = m_rackPositionOccupiedBCRScan[i];
      }
    }
    #endregion

    #region Barcode Scan
    void m_DDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
    {
      m_bDoorChangeInSequence = false;
    }

    void m_DDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
    {
      // The flag is cleared before the thread starts, so one sequence starts at most one scan.
      if (m_bDoorChangeInSequence)
      {
        m_bDoorChangeInSequence = false;
        // Set before the thread starts, so IsBusyWithBarcodeScan is true at once.
        m_bBarcodeScanPending = true;
        System.Threading.Thread barcodeScanThd =
          new System.Threading.Thread(RunPendingBarcodeScanFunc);
        barcodeScanThd.Start();
      }
    }



    #region Trigger Barcode to run at end of sequence
    /// <summary>
    /// Think about Barcode scan: scanning when rack trasnfer start,
    /// if we scan a rack during rack transfering, then the vial positions would be wrong,
    /// we have to scan after rack transfering (at the end of seq).
    /// </summary>
    /// <param name="obj"></param>
    internal void RunPendingBarcodeScanFunc(object obj)
    {
      try
      {
        DateTime startTime = DateTime.UtcNow;
        double intervalInSec = 0;
        // Polls every 100 ms until the charger has no transfer, unit 1 is idle, and unit 2 is
        // absent or idle. It gives up after 180 s.
        do
        {
          System.Threading.Thread.Sleep(100);
          intervalInSec = (DateTime.UtcNow - startTime).TotalSeconds;
          if ((null == m_mainDevice.Charger || !m_mainDevice.Charger.TransferInProgress)
            && (m_mainDevice.SamplerDevice(1).SamplerStatus.SamplerIsIdle)
                    && (null == m_mainDevice.SamplerDevice(2) || m_mainDevice.SamplerDevice(2).SamplerStatus.SamplerIsIdle))
          {
            // yes, we are idle
            break;
          }
        } while (intervalInSec < 180); // leave the loop with an unspecific interpretation, if we are done or timed out

        // At 180 s or more no scan is sent, and a warning is written instead.
        if (intervalInSec < 180)
        {
            // Running is set before pending is cleared, so IsBusyWithBarcodeScan never reads false
            // in between.
            m_bBarcodeScanRunning = true;
            m_bBarcodeScanPending = false;
            VanquishCommPackage scanCmd = new VanquishCommPackage("Sampler.ScanTable", OnScanTableCallback);
            m_CommLink.TaskSend(scanCmd);
        }
          else
          {
            m_bBarcodeScanPending = false;
          m_DDKDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Warning_BarcodeScanOmitted);
        }
      }
      catch (Exception ex)
      {
        // Errors go to the Service level with their stack trace. Pending is only cleared when the
        // device exists.
        if ((null != ex) && (null != m_DDKDevice))
        {
          m_bBarcodeScanPending = false;
          m_DDKDevice.AuditMessage(AuditLevel.Service, ex.Message);
          m_DDKDevice.AuditMessage(AuditLevel.Service, ex.StackTrace);
        }
      }
    }
    #endregion


    internal void OnScanTableCallback(VanquishCommPackage cmd)
    {
      // BUSY leaves m_bBarcodeScanRunning unchanged, so IsBusyWithBarcodeScan stays true.
      if (cmd.Result == ECommunicationResults.BUSY)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Information,
                                 AuditMessages.Message_ScanningCarousel_Busy);
        return;
      }
      // Only a successful scan copies its occupancy snapshot into the actual occupancy.
      if (cmd.Result == ECommunicationResults.SUCCESS)
      {
          m_bBarcodeScanRunning = false;
          BCRScanCompleted();
        m_DDKDevice.AuditMessage(AuditLevel.Information,
                                 AuditMessages.Message_ScanningCarousel_Ok);
        return;
      }

      m_bBarcodeScanRunning = false;
      if (cmd.Result == ECommunicationResults.ERROR_CATCHED)
      {
        ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
      }
      m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_ScanningCarousel);
    }	// OnScanTableCallback

    #endregion

    void m_DDKDevice_OnBatchPreflightBegin(BatchPreflightEventArgs args)
    {
      if (null != args && null != args.BatchPreflight)
      { 
        // Fresh counters for each batch. A sample whose batch has no such object skips all checks
        // below.
        args.BatchPreflight.CustomData = new BatchPreflightTrayCustomInfo();
      }
    }

    void m_DDKDevice_OnBatchPreflightSample(SamplePreflightEventArgs args)
    {
      BatchPreflightTrayCustomInfo customData = args.BatchPreflight.CustomData as BatchPreflightTrayCustomInfo;
      if (null == customData)
      {
        return; // can't do the checks..
      }
      #region position check
      string rackPosStr = args.SamplePreflight.Position;
      List<string> errorList;
      RackTypeDefinition currentRack = GetRackTypeFromPosition(rackPosStr); 
      // Errors from the carousel offset check and from the charger position check are merged and
      // reported at Abort level.
      Helper_Classes.UDPConsistencyChecks.UDPCarouselPosOffsetConsistency(rackPosStr, args.SamplePreflight.SampleType == SampleType.InjectVial, args.BatchEntryPreflight.RunContext.ProgramSteps, currentRack, out errorList);

      List<string> errorListCh;
      Helper_Classes.UDPConsistencyChecks.UDPChargerPositionConsistency(rackPosStr, args.SamplePreflight.SampleType == SampleType.InjectVial, args.BatchEntryPreflight.RunContext.ProgramSteps, CurrentChargerRackTypes, out errorListCh);
      errorList.AddRange(errorListCh);


      List<string> warningListAbsAvail;
      // A rack that is not available gives only warnings.
      Helper_Classes.UDPConsistencyChecks.UDPAbsPositionRackAvailableConsistency(args.SamplePreflight.SampleType == SampleType.InjectVial, args.BatchEntryPreflight.RunContext.ProgramSteps,
        CurrentRackTypeDefinitionsFromCarousel(), CurrentChargerRackTypes, out warningListAbsAvail);

      foreach (string sError in errorList)
      {
        string errorMsg = string.Format(AuditMessages.Error_SampleInfoWithError_F, args.SamplePreflight.Name, sError);
        // At most 20 messages per kind and batch. The 21st adds one summary message, and later
        // ones are only counted: 25 errors give 20 messages plus 1.
        if (customData.nNoUDPPositionErrors < MAX_POSITION_ERRORS_INFO)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Abort, errorMsg);
        }
        else if (MAX_POSITION_ERRORS_INFO == customData.nNoUDPPositionErrors)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Abort, AuditMessages.Error_UDP_MorePosErrors);
        }
        customData.nNoUDPPositionErrors++;
      }
      // add warning, if rack is unavailable
      foreach (string sWarning in warningListAbsAvail)
      {
        string warnMsg = string.Format(AuditMessages.Error_SampleInfoWithError_F, args.SamplePreflight.Name, sWarning);
        if (customData.nNoUDPPositionWarnings < MAX_POSITION_ERRORS_INFO)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Warning, warnMsg);
        }
        else if (MAX_POSITION_ERRORS_INFO == customData.nNoUDPPositionWarnings)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Error_UDP_MorePosErrors);
        }
        customData.nNoUDPPositionWarnings++;
      }
      #endregion
      #region steps
      List<string> stepErrors;
      List<string> stepWarnings;
      IDevice msgStepDev;
      bool bInjVial = args.SamplePreflight.SampleType == SampleType.InjectVial;
      Helper_Classes.UDPConsistencyChecks.UDPStepsConsistency(bInjVial, args.BatchEntryPreflight.RunContext.ProgramSteps, 
        out stepErrors, out stepWarnings, out msgStepDev);
      // Step messages go to the device named by the check, or to this device when none is named.
      // They use Error, not Abort.
      if (null == msgStepDev)
      {
        msgStepDev = m_DDKDevice;
      }
      foreach (string sError in stepErrors)
      {
        string errorMsg = string.Format(AuditMessages.Error_SampleInfoWithError_F, args.SamplePreflight.Name, sError);
        if (customData.nNoUDPSematicErrors < MAX_POSITION_ERRORS_INFO)
        {
          msgStepDev.AuditMessage(AuditLevel.Error, errorMsg);
        }
        else if (MAX_POSITION_ERRORS_INFO == customData.nNoUDPSematicErrors)
        {
          msgStepDev.AuditMessage(AuditLevel.Error, AuditMessages.Error_UDP_MoreSemanticErrors);
        }
        customData.nNoUDPSematicErrors++;
      }
      foreach (string sWarning in stepWarnings)
      {
        string warnMsg = string.Format(AuditMessages.Error_SampleInfoWithError_F, args.SamplePreflight.Name, sWarning);
        if (customData.nNoUDPSemanticWarnings < MAX_POSITION_ERRORS_INFO)
        {
          msgStepDev.AuditMessage(AuditLevel.Warning, warnMsg);
        }
        else if (MAX_POSITION_ERRORS_INFO == customData.nNoUDPSemanticWarnings)
        {
          msgStepDev.AuditMessage(AuditLevel.Warning, AuditMessages.Error_UDP_MoreSemanticWarnings);
        }
        customData.nNoUDPSemanticWarnings++;
      }


      #endregion

    }

    void m_DDKDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
    {
      // the reserved rack and table lock checks are only done for ready checks outside of a running sequence
      if (true == ChargerInUse
        && null != args && null != args.BatchPreflight && null != args.BatchPreflight.Entries && args.BatchPreflight.Entries.Count > 0)
      {

        // Only the first entry's run context decides. Both checks run only for ready checks that
        // are not pre-exec checks and while no sequence runs. The reserved rack check is also
        // skipped during the transfer-back delay.
        if (null != args.BatchPreflight.Entries[0] && null != args.BatchPreflight.Entries[0].RunContext
                && args.BatchPreflight.Entries[0].RunContext.IsReadyCheck && !args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck
                && !m_mainDevice.IsSequenceRunning && !m_mainDevice.RackTransfers.PendingMovementCalculator.InRackTransferBackDelay)
        {
          CheckIfReservedRacksAreOccupied();
        }

        if (null != args.BatchPreflight.Entries[0] && null != args.BatchPreflight.Entries[0].RunContext
            && args.BatchPreflight.Entries[0].RunContext.IsReadyCheck && !args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck
            && !m_mainDevice.IsSequenceRunning && null != m_prop_TableLock)
        {
          // Any positive lock value is reported as an error on the main device.
          if (m_prop_TableLock.Property.Value.HasValue && m_prop_TableLock.Property.Value.Value > 0)
          {
            m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_TableLocked_ResetRequired);
          }

        }
      }
    }


    #region rackdefintion
    /// <summary>
    /// The order sets the firmware rack byte (index + 1) and the index order of the occupancy
    /// arrays.
    /// </summary>
    private char[] trayChars = new char[] { 'R', 'G', 'B', 'Y' };

    private Dictionary<VanquishRackTypes, RackTypeDefinition> trayDefinitionDict = 
      new Dictionary<VanquishRackTypes, RackTypeDefinition>
      {
        {VanquishRackTypes.Empty, new RackTypeDefinition(VanquishRackTypes.Empty)},
        {VanquishRackTypes.Unknown, new RackTypeDefinition(VanquishRackTypes.Unknown)},
        {VanquishRackTypes.BrimerelVial54, new RackTypeDefinition(VanquishRackTypes.BrimerelVial54)},
        {VanquishRackTypes.BrimerelVial96_6mm, new RackTypeDefinition(VanquishRackTypes.BrimerelVial96_6mm)},
        {VanquishRackTypes.BrimerelVial16, new RackTypeDefinition(VanquishRackTypes.BrimerelVial16)},
        {VanquishRackTypes.BrimerelVial9, new RackTypeDefinition(VanquishRackTypes.BrimerelVial9)},
        {VanquishRackTypes.BrimerelVial96_7mm, new RackTypeDefinition(VanquishRackTypes.BrimerelVial96_7mm)},
        {VanquishRackTypes.BrimerelVial96_8mm, new RackTypeDefinition(VanquishRackTypes.BrimerelVial96_8mm)},
        {VanquishRackTypes.Eppendorf40, new RackTypeDefinition(VanquishRackTypes.Eppendorf40)},
        {VanquishRackTypes.WellPlate96, new RackTypeDefinition(VanquishRackTypes.WellPlate96)},
        {VanquishRackTypes.WellPlate384, new RackTypeDefinition(VanquishRackTypes.WellPlate384)},
        {VanquishRackTypes.BrimerelVial48, new RackTypeDefinition(VanquishRackTypes.BrimerelVial48)},
        {VanquishRackTypes.WatersVial48, new RackTypeDefinition(VanquishRackTypes.WatersVial48)},
        {VanquishRackTypes.WellPlate24, new RackTypeDefinition(VanquishRackTypes.WellPlate24)},
				{VanquishRackTypes.StaticVials, new RackTypeDefinition(VanquishRackTypes.StaticVials)},
		};


    #endregion

    #region private members

    /// <summary>
    /// Sets the shelf names CH01..CH20, the array sizes and the charger position keys.
    /// </summary>
    private const int NO_OF_CHARGERPOS = 20;
    private const int MAX_CHARS_ID_STRING_READ = 128;
    private const int MAX_CHARS_HOTEL_BARCODE = 64;
    /// <summary>
    /// Limit per message kind and batch.
    /// </summary>
    private const int MAX_POSITION_ERRORS_INFO = 20;

    private IVanquishSampler_DriverInfo m_DriverInfo;
    private IDevice m_DDKDevice;

    private IVanquish_CommunicationLink m_CommLink;

    private readonly Queue<IVanquish_Property> m_PropertyQueue;
    private List<IVanquish_Module> m_subModules;
    /// <summary>
    /// Maps a key string to its 1-based index. Built by SetTrayEnumeration.
    /// </summary>
    private SortedList m_PositionList;
    /// <summary>
    /// Number of shelves in the last inventory.
    /// </summary>
    private int m_shelfType;

    private readonly VanquishSampler_MainDevice m_mainDevice;

    // Avoid barcode-only-scan without sampler work if door was close&open&close in completed sequence
    bool m_bBarcodeScanRunning;
    bool m_bBarcodeScanPending;

    #region Carousel/Hotel Properties and access methods
    private IIntProperty m_prop_BlueTrayType;
    private IIntProperty m_prop_BlueTrayHasBarcodeValidation;
    private IIntProperty m_prop_BlueTrayPosOccupied;
    private IIntProperty m_prop_BlueOrientation;
    private Vanquish_PropertyString m_prop_BlueBarcode;
    
    private IIntProperty m_prop_GreenTrayType;
    private IIntProperty m_prop_GreenTrayHasBarcodeValidation;
    private IIntProperty m_prop_GreenTrayPosOccupied;
    private IIntProperty m_prop_GreenOrientation;
    private Vanquish_PropertyString m_prop_GreenBarcode;

    private IIntProperty m_prop_RedTrayType;
    private IIntProperty m_prop_RedTrayHasBarcodeValidation;
    private IIntProperty m_prop_RedTrayPosOccupied;
    private IIntProperty m_prop_RedOrientation;
    private Vanquish_PropertyString m_prop_RedBarcode;

    private IIntProperty m_prop_YellowTrayType;
    private IIntProperty m_prop_YellowTrayHasBarcodeValidation;
    private IIntProperty m_prop_YellowTrayPosOccupied;
    private IIntProperty m_prop_YellowOrientation;
    private Vanquish_PropertyString m_prop_YellowBarcode;

    private readonly IIntProperty[] m_prop_HotelPosType;
    private readonly IIntProperty[] m_prop_HotelPosHasBarcodeValidation;
    private readonly IIntProperty[] m_prop_HotelPosOccupied;
    private readonly IIntProperty[] m_prop_HotelPosInSampler;
    private readonly IIntProperty[] m_prop_HotelOrientation;
    private readonly IStringProperty[] m_prop_HotelPosBarcode;

    // general properties for all vials
    private Vanquish_PropertyInt m_prop_SampleHeight;
    private Vanquish_PropertyInt m_prop_Enable2NeedleHeights;
    private Vanquish_PropertyInt m_prop_TableLock;
    private IIntProperty m_prop_OrientationAlert;

    // internal Vanquish based tray configuration handling
    private Helper_Classes.TrayConfiguration m_samplerTrayCfg;

    private int m_noOfReservedRacks;

    /// <summary>
    /// The occupation of the vial racks on the carousel in a barcode scan
    /// </summary>
    private readonly bool?[] m_rackPositionOccupiedBCRScan = new bool?[4];
    /// <summary>
    /// The the actual occupation if the vial racks on the carousel
    /// </summary>
    private readonly bool?[] m_rackPositionOccupied = new bool?[4];

    /// <summary>
    /// If the charger slot has racks then the vial slot number is stored.
    /// </summary>
    private readonly int?[] m_shelfPosInReservedRackPosition = new int?[4];

    private readonly object m_chargerAccessReserve = new object();
    
    /// <summary>
    /// null while no unit holds the charger lock.
    /// </summary>
    private int? m_reserverdForSamplingIndex;
    private bool m_bDoorChangeInSequence;
    
    #endregion

    /// <summary>
    /// True, if a charger is configured
    /// </summary>
    private bool ChargerInUse
    {
      get { return m_DriverInfo.Cfg.ChargerEnabled; }
    }

    /// <summary>
    /// The red segment is usable unless all carousel segments are reserved for the charger
    /// </summary>
    private bool RedSegmentUsable
    {
      // Reserved only when all four segments go to the charger.
      get { return !ChargerInUse || m_noOfReservedRacks < 4; }
    }

    private bool GreenSegmentUsable
    {
      // Reserved from three reserved segments.
      get { return !ChargerInUse || m_noOfReservedRacks < 3; }
    }

    private bool BlueSegmentUsable
    {
      // Reserved from two reserved segments.
      get { return !ChargerInUse || m_noOfReservedRacks < 2; }
    }

    /// <summary>
    /// The yellow segment is always reserved for the charger
    /// </summary>
    private bool YellowSegmentUsable
    {
      get { return !ChargerInUse; }
    }

    /// <summary>
    /// Number of carousel segments reserved for the charger
    /// </summary>
    internal int NoOfReservedRacks
    {
      get { return m_noOfReservedRacks; }
    }
    #endregion

    #region Main device access methods

    /// <summary>
    /// Method for keeping maximum compatibility in parsing position
    /// strings from automation methods or UDP values
    /// </summary>
    internal static TrayColorIndex? GetCarouselSegmentNameByPosition(string position)
    {
      // "CH05:A1" and "SR:1" give null, as does any other first letter. position must not be
      // empty.
      if (!IsChargerRack(position) && !IsStaticVial(position))
      {
        switch (position[0])
        {
          case 'R':
            return TrayColorIndex.Red;
          case 'B':
            return TrayColorIndex.Blue; 
          case 'G':
            return TrayColorIndex.Green;
          case 'Y':
            return TrayColorIndex.Yellow;
        }                          
      }
      return null;
    }


    /// <summary>
    /// Definition of a charger rack based on the position string
    /// </summary>
    /// <param name="posString">maybe a carousl/UPS or a charger rack</param>
    /// <returns></returns>
    private static bool IsChargerRack(string posString)
    {
      return posString.StartsWith("CH");
    }

    /// <summary>
    /// Checks, if a rack with the given user barcode is available and reports an audit message otherwise
    /// </summary>
    internal bool CheckRackWithGuidAvailability(string rackGuid, IDevice smpDevice, bool bForceError)
    {
      //call it for NULL GUID and position => allowed
      if (string.IsNullOrEmpty(rackGuid))
      {
        return true;
      }

      if (!IsRackWithGuidAvailable(rackGuid))
      {
        //error => where is vial with such Guid
        string outputMsg = string.Format(AuditMessages.Error_RackGuid_NoRackFoundWithGuid_F, rackGuid);
        smpDevice.AuditMessage(
          bForceError ? AuditLevel.Abort : AuditLevel.Warning,
          outputMsg);
        return false;
      }
      return true;
    }

    internal int RetrieveVialPositionFromGuidAndRelativePosition(string rackGuid, string relativePosition)
    {
      TrayColorIndex colorIndex;
      IsRackWithGuidAvailable(rackGuid, out colorIndex);
      // Uses whatever segment the lookup left, Blue when nothing matched. A rack found on Green
      // with "A5" gives "G:A5". An unknown key gives 0.
      string posIndexAsStr = trayChars[(int)colorIndex - 1] + ":" + relativePosition;
      int? idx;
      PositionStringToCmIndex(posIndexAsStr, out idx);
      return idx.GetValueOrDefault();
    }

    /// <summary>
    /// Checks, if exactly one carousel rack carries the given user barcode
    /// </summary>
    /// <param name="rackGuid"></param>
    /// <returns></returns>
    internal bool IsRackWithGuidAvailable(string rackGuid)
    {
      TrayColorIndex segment;
      return IsRackWithGuidAvailable(rackGuid, out segment);
    }

    /// <summary>
    /// ATTENTION: following string parameters has to be used in UserBarcode_xx property names:
    /// UserBarcode_Blue, UserBarcode_Green, UserBarcode_Red, UserBarcode_Yellow !!!
    /// </summary>
    /// <param name="rackGuid"></param>
    /// <param name="segment"></param>
    /// <returns></returns>
    internal bool IsRackWithGuidAvailable(string rackGuid, out TrayColorIndex segment)
    {
      segment = TrayColorIndex.Blue;
      if (string.IsNullOrEmpty(rackGuid))
      {
        return false;
      }
      // Checked in the order Blue, Red, Green, Yellow. Any second match sets dupFound, which stays
      // true, and segment holds the last match. With no match, segment stays Blue. Charger shelf
      // barcodes are not searched.
      bool rackGuidMatch = false;
      bool dupFound = false;
      //if we call the method with or without out parameter, 
      //then we return false for multiple same UserBarcodes
      if (UserBarcodeIdentical(rackGuid, m_prop_BlueBarcode)) 
      {
        segment = TrayColorIndex.Blue;
        rackGuidMatch = true;
      }
      if (UserBarcodeIdentical(rackGuid, m_prop_RedBarcode))
      {
        segment = TrayColorIndex.Red;
        dupFound = rackGuidMatch;
        rackGuidMatch = true;
      }
      if (UserBarcodeIdentical(rackGuid, m_prop_GreenBarcode))
      {
        segment = TrayColorIndex.Green;
        dupFound = rackGuidMatch;
        rackGuidMatch = true;
      }
      if (UserBarcodeIdentical(rackGuid, m_prop_YellowBarcode))
      {
        segment = TrayColorIndex.Yellow;
        dupFound = rackGuidMatch;
        rackGuidMatch = true;
      }

      return rackGuidMatch && !dupFound;
    }

    private bool UserBarcodeIdentical(string rackGuid, Vanquish_PropertyString userBarcodeProp)
    {
      if (string.IsNullOrEmpty(rackGuid) || null == userBarcodeProp || null == userBarcodeProp.Property
        || string.IsNullOrEmpty(userBarcodeProp.Property.Value))
      {
        return false;
      }
      // string.Compare is case-sensitive and culture-sensitive. Empty barcodes never match.
      return string.Compare(rackGuid, userBarcodeProp.Property.Value) == 0;
    }
    #endregion

    /// <summary>
    /// Counters for the preflight messages of one batch
    /// </summary>
    internal class BatchPreflightTrayCustomInfo
    {
      /// <summary>
      /// Compared against MAX_POSITION_ERRORS_INFO and incremented for every message, including
      /// suppressed ones.
      /// </summary>
      internal int nNoUDPPositionErrors;
      internal int nNoUDPPositionWarnings;
      internal int nNoUDPSematicErrors;
      internal int nNoUDPSemanticWarnings;
    }
  }
}
