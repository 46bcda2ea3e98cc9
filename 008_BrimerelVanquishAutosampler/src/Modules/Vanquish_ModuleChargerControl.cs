/*
 * Runs a rack charger that moves racks between its numbered shelves and the sampler carousel, and
 * exposes the charger's state, temperature control and commands as DDK symbols. Init builds the
 * symbols. Connect starts a 250 ms status poll and a 100 ms action-queue timer, and Disconnect
 * stops the poll and stores the rack list in the charger's EEPROM. Transfers are queued, not run
 * directly: TransferToSampler and TransferFromSampler enqueue ChargerAction steps, the action
 * timer runs the head step once its wait flags allow, and a background thread waits for
 * m_bTransferInProgress to clear before it raises the completion event. The status poll maps
 * charger state to a UI status, detects door and inventory changes, and calls TaskReadInventory,
 * which merges the scan with racks recorded as in the sampler and with per-shelf rack types kept
 * in charger user data. Most controller calls run inside lock on the link's ControllerSyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Timers;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;
using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using CmHelpers;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;



namespace Brimerel.Vanquish.Autosampler.Modules
{



  //---------------------------------------------------------------------------------------------------------------------------
  /// <summary>
  /// Rack charger control module.
  /// </summary>

  internal class Vanquish_ModuleChargerControl : IVanquish_ModReadyCause, IVanquish_Module
  {
    #region Events

    /// <summary>
    /// Raised by TaskUpdateStatus only on the poll where the status first turns DoorOpen, not on
    /// every poll while the door stays open.
    /// </summary>
    public event OnInventoryChangingEventHandler OnChargerDoorOpened;
    /// <summary>
    /// Raised once per pending-inventory episode, on the second consecutive poll that reports
    /// PendingInventory, together with the start-of-scan audit message.
    /// </summary>
    public event OnInventoryChangingEventHandler OnInventoryScanStarted;
    /// <summary>
    /// Raised at the end of TaskReadInventory only when the scan finished without an exception; it
    /// carries the newly built m_inventory list.
    /// </summary>
    public event OnInventoryChangedEventHandler OnInventoryChanged;

    /// <summary>
    /// Raised from the action timer thread when a SendTransferInfo or TransferBackCompleted step
    /// runs and the mover is not in error; exceptions thrown by handlers are caught and dropped in
    /// TaskSendTransferInfo and TaskSendTransferBackInfo.
    /// </summary>
    public event OnRackTransferEventHandler OnRackTransfer;
    public event OnRackTransferBackEventHandler OnRackTransferBack;

    /// <summary>
    /// Raised from a background thread after WaitForTransferCompleted returns, or directly by the
    /// transfer method when it refuses to start because of an error state or throws while queueing.
    /// </summary>
    public event Action<object, RackTransferResult> OnRackTransferComplete;
    public event Action<object, RackTransferResult> OnRackTransferBackComplete;

    #endregion

    #region internal and private fields

    private const string cstrModuleName = "Charger";
    /// <summary>
    /// Upper bound, in seconds, for how long RunPendingInventoryScanFunc waits for running
    /// transfers before it gives up without triggering a scan; 300 s at 100 ms polling is about
    /// 3000 checks.
    /// </summary>
    private const double C_MAX_IDLE_SEC = 300.0;

    private IVanquishSampler_DriverInfo m_DriverInfo = null;
    private IDevice m_DDKDevice = null;
    private IVanquish_CommunicationLink m_CommLink = null;
    private IChargerCommunication m_chargerCommLink = null;
    /// <summary>
    /// Cached controller state that both timers read; Update and UpdateErrorState refresh it, and
    /// TaskUpdateStatus and the status timer translate it into symbol values.
    /// </summary>
    private readonly ChargerStatus m_chargerStatus;

    /// <summary>
    /// One entry per shelf in scan order, so shelf n sits at index n - 1. It is null while
    /// disconnected, an empty list right after Connect, and replaced as a whole by each
    /// TaskReadInventory.
    /// </summary>
    private List<InventoryPosition> m_inventory = null;
    private readonly object m_inventoryLock = new object();

    /// <summary>
    /// FIFO of workflow steps. Commands and transfer threads enqueue, the action timer thread peeks
    /// and dequeues, so every access goes through the helpers below under
    /// m_chargerActionsQueueSyncObj.
    /// </summary>
    private readonly Queue<ChargerAction> m_chargerActions;
    private readonly object m_chargerActionsQueueSyncObj = new object();
    /// <summary>
    /// Both timers use AutoReset = false and their handlers enable them again at the end, so a slow
    /// tick can never overlap the next one.
    /// </summary>
    private readonly System.Timers.Timer m_statusTimer, m_chargerActionsTimer;
    private bool m_bIsConnected = false;
    /// <summary>
    /// Set by the Stop command and cleared only by Reset; while it is set the action timer runs
    /// nothing, though the queue itself is kept.
    /// </summary>
    private bool m_bIsEmergencyStopTriggered = false;
    /// <summary>
    /// True from the moment a carousel move to the charger is requested until the carousel or lock
    /// callback reports back; while it is true the action timer holds back the queue head.
    /// </summary>
    private bool m_bVanquishSamplerActionPending = false;
    private readonly VanquishSampler_MainDevice m_mainDev;

    private bool m_bCarouselInRotation = false;

    /// <summary>
    /// Set by TaskReadInventory when a shelf whose rack is recorded as in the sampler reads as
    /// occupied; a CheckShelfCollisionThreat step aborts the transfer-back workflow when it is set.
    /// </summary>
    private bool m_bShelfCollisionErrorThreat = false;
    /// <summary>
    /// First half of a two-poll confirmation: set by the first PendingInventory poll and consumed
    /// by the second, so a single transient reading does not start an inventory scan.
    /// </summary>
    private bool m_bConfirmInventoryScan = false;
    /// <summary>
    /// Set once a pending inventory is confirmed; cleared after TaskReadInventory has run on a poll
    /// where the status is no longer PendingInventory and the charger is available.
    /// </summary>
    private bool m_bInventoryUpdatePending = false;
    /// <summary>
    /// Set when the door opens, cleared at sequence start; if still set at sequence end a deferred
    /// inventory scan is started.
    /// </summary>
    private bool m_bDoorChangeInSequence = false;

    /// <summary>is carousel currently in rotation? Required to avoid that I am changing carousel locking while rotating</summary>
    internal bool CarouselIsRotating { get { return m_bCarouselInRotation; } }

    // Symbols

    private IStringProperty m_prop_ModelNo;

    private IIntProperty
        m_prop_Homed,
        m_prop_IsPowered,
        m_prop_AtSafePosition,
        m_prop_PlateOnShovel,
        m_prop_Error,
        m_prop_Busy,
        m_prop_Available,
        m_prop_ChargerStatus,
        m_prop_ErrorCode;

    private IStringProperty
        m_prop_Location,
        m_prop_ErrorContext;

    private IStringProperty
        m_prop_SerialNumber,
        m_prop_FirmwareVersion;

    private IIntProperty
        m_prop_ShelfType,
        m_prop_MotorPower,
        m_prop_LightMode,
        m_prop_OrientationAlert,
        m_prop_RackInTransfer,
        m_prop_EmptyLevels;

    // Temperature controls

    // sub struct
    private IStruct m_struct_Temperature;

    // child properties
    private IDoubleProperty
      m_prop_NominalTemp,
      m_prop_ActualTemp,
      m_prop_MinTemp,
      m_prop_MaxTemp,
      m_prop_TempDelta;

    private IIntProperty
      m_prop_TempCtrl,
      m_prop_TempReady,
      m_prop_tempError,
      m_prop_tempStatus;

    private IIntProperty
      m_prop_DoorOpen;

    // temperature commands

    private ICommand
      m_cmd_ResetTempHist;

    /// <summary>
    /// Four properties named Axis0Position to Axis3Position, rewritten on every status poll from
    /// m_chargerStatus.Position(i).
    /// </summary>
    private IDoubleProperty[] m_axisPosition = new IDoubleProperty[4];

    // Commands

    private ICommand
        m_cmd_Home,
        m_cmd_ClearError,
        m_cmd_Retract,
        m_cmd_Stop,
        m_cmd_ReadLogFile;

    /// <summary>
    /// m_bTransferInProgress is set when a transfer is queued and cleared by the
    /// SignalizeTransferCompleted step or an error path. m_bTransferWorkflowError is set when a
    /// collision check aborts the queue, which makes WaitForTransferCompleted stop and return
    /// false.
    /// </summary>
    private bool m_bTransferInProgress = false;
    private bool m_bTransferWorkflowError = false;
    private readonly object m_transferSyncObject = new object();

    /// <summary>
    /// Returns the firmware property value read on Connect, or "Unknown" when the property does not
    /// exist yet or is empty.
    /// </summary>
    internal string FirmwareVersionModule
    {
      get
      {
        if ((m_prop_FirmwareVersion != null) && !string.IsNullOrEmpty(m_prop_FirmwareVersion.Value))
          return m_prop_FirmwareVersion.Value;
        else
          return "Unknown";
      }
    }
    // Properties of components

    private readonly List<RackTransferInformation> m_rackInSamplerInformation = new List<RackTransferInformation>();

    // Persistent Rack mapping
    private readonly uint?[] m_PersistentRackTypeList = new uint?[20];

    // Error log thread check
    private bool m_bReadErrorLogRunning = false;

    /// <summary>
    /// Two slots holding the active sequence preflight, indexed by GetBpfIndexFromInstrumentID;
    /// written at sequence start and cleared at sequence end under m_bfpSyncObj.
    /// </summary>
    private readonly ISequencePreflight[] m_currentBPf = new ISequencePreflight[2];
    private readonly object m_bfpSyncObj = new object();

    #endregion

    #region class Vanquish_ModuleChargerControl: constructor

    /// <summary>
    /// Only builds the timers and queue; both timers start disabled, and Connect enables them after
    /// the charger link is up.
    /// </summary>
    public Vanquish_ModuleChargerControl(VanquishSampler_MainDevice mainDev)
    {
      m_mainDev = mainDev;
      m_statusTimer = new System.Timers.Timer(250);
      m_statusTimer.AutoReset = false;
      m_statusTimer.Enabled = false;
      m_statusTimer.Elapsed += new ElapsedEventHandler(m_statusTimer_Elapsed);

      m_chargerStatus = new ChargerStatus();

      m_chargerActions = new Queue<ChargerAction>();
      m_chargerActionsTimer = new System.Timers.Timer(100);
      m_chargerActionsTimer.AutoReset = false;
      m_chargerActionsTimer.Enabled = false;
      m_chargerActionsTimer.Elapsed += new ElapsedEventHandler(m_chargerActionsTimer_Elapsed);

      m_bIsConnected = false;
    }

    #endregion

    #region "interface members"

    internal IChargerCommunication ChargerCommunicationLink { set { m_chargerCommLink = value; } }


    #endregion

    #region "public methods"

    /// <summary>
    /// initialize the device, has to be called before device can connect to firmware device.
    /// </summary>
    /// <param name="driver"></param>
    /// <param name="commLink"></param>
    /// <param name="owner"></param>
    public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      // Precondition: driver must implement IVanquishSampler_DriverInfo, otherwise m_DriverInfo is
      // null and the configuration lookup below throws. Init must run before Connect, which uses
      // the symbols created here.
      m_DriverInfo = driver as IVanquishSampler_DriverInfo;

      m_chargerStatus.Init(driver);

      m_CommLink = commLink;

      string deviceName = m_DriverInfo.Cfg.GetDeviceName("Charger");
      m_DDKDevice = driver.DDK.CreateDevice(deviceName, "");
      m_DDKDevice.SetOwner(owner);

      ITypeString typeStr = m_DriverInfo.DDK.CreateString(11);
      m_prop_ModelNo = (IStringProperty)m_DDKDevice.CreateStandardProperty(StandardPropertyID.DeviceModel,
          typeStr);
      // The model string comes from the "Charger" section's "Subtype" parameter, with "VCHARGER"
      // when the configuration has none.
      string cfgModelName = m_DriverInfo.Cfg.DeviceParameter("Charger", "Subtype", "VCHARGER");
      m_prop_ModelNo.Update(cfgModelName);

      m_prop_Homed = m_DDKDevice.CreateBooleanProperty("Homed",
           Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Homed,
           "NotHomed", "Homed");
      m_prop_Homed.AuditLevel = AuditLevel.Debug;

      m_prop_IsPowered = m_DDKDevice.CreateBooleanProperty("IsPowered",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_MotorPowered,
          "No", "Yes");
      m_prop_IsPowered.AuditLevel = AuditLevel.Production;

      m_prop_AtSafePosition = m_DDKDevice.CreateBooleanProperty("AtSafePosition",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Homed,
          "No", "Yes");
      m_prop_AtSafePosition.AuditLevel = AuditLevel.Verbose;

      m_prop_PlateOnShovel = m_DDKDevice.CreateBooleanProperty("PlateOnShovel",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_PlateOnShovel,
          "No", "Yes");
      m_prop_PlateOnShovel.AuditLevel = AuditLevel.Production;

      m_prop_Error = m_DDKDevice.CreateBooleanProperty("ErrorState",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ErrorState,
          "NoError", "Error");
      m_prop_Error.AuditLevel = AuditLevel.Normal;

      m_prop_Busy = m_DDKDevice.CreateBooleanProperty("Busy",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Busy,
          "Idle", "Busy");
      m_prop_Busy.AuditLevel = AuditLevel.Production;

      m_prop_Available = m_DDKDevice.CreateBooleanProperty("Available",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Available,
          "No", "Yes");
      m_prop_Available.AuditLevel = AuditLevel.Debug;

      // Properties

      // empty shelf position
      ITypeInt m_typeEmptyShelfInt = m_DriverInfo.DDK.CreateInt(0, 20);
      // Range 0 to 20 with 0 shown as "None"; TaskReadInventory writes the number of empty shelves
      // found by the last scan.
      m_typeEmptyShelfInt.AddNamedValue("None", 0);
      m_prop_EmptyLevels = m_DDKDevice.CreateProperty("EmptyShelfLevels",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_EmptyShelfLevels,
          m_typeEmptyShelfInt);
      m_prop_EmptyLevels.AuditLevel = AuditLevel.Production;

      // orientation alert
      m_prop_OrientationAlert = m_DDKDevice.CreateBooleanProperty("OrientationAlert",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_OrientationAlert,
          "Off", "On");
      m_prop_OrientationAlert.AuditLevel = AuditLevel.Production;

      // RackInTransfer
      m_prop_RackInTransfer = m_DDKDevice.CreateBooleanProperty("RackInTransfer",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_RackInTransfer,
          "No", "Yes");
      m_prop_RackInTransfer.AuditLevel = AuditLevel.Production;

      // The status poll writes 6000 plus the firmware error code into this property, so a firmware
      // code of 12 shows as 6012; the enum names label values inside the 6000 to 6127 range.
      ITypeInt m_typeErrorCodeInt = m_DriverInfo.DDK.CreateInt(6000, 6127);
      Type errorEnumType = typeof(ChargerModuleErrorCodes);
      string[] errorCodeNames = Enum.GetNames(errorEnumType);
      Array errorCodes = Enum.GetValues(errorEnumType);

      for (int i = 0; i < errorCodes.Length; i++)
      {
        // Enum.GetNames and Enum.GetValues return their entries in the same order, so index i
        // pairs each name with its own value.
        string name = errorCodeNames != null ? errorCodeNames[i] : String.Empty;
        m_typeErrorCodeInt.AddNamedValue(name, (int)errorCodes.GetValue(i));
      }

      m_prop_ErrorCode = (IIntProperty)m_DDKDevice.CreateProperty("ErrorCode",
           Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ErrorCode,
           m_typeErrorCodeInt);
      m_prop_ErrorCode.AuditLevel = AuditLevel.Debug;

      m_prop_ErrorContext = (IStringProperty)m_DDKDevice.CreateProperty("ErrorContext",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ErrorContext,
          m_DriverInfo.DDK.CreateString(128));
      m_prop_ErrorContext.AuditLevel = AuditLevel.Debug;

      m_prop_Location = (IStringProperty)m_DDKDevice.CreateProperty("Location",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Location,
          driver.DDK.CreateString(64));
      m_prop_Location.AuditLevel = AuditLevel.Verbose;

      ITypeDouble typeDouble = driver.DDK.CreateDouble(-10000, 10000, 3);
      // Produces Axis0Position, Axis1Position, Axis2Position and Axis3Position, each in -10000 to
      // 10000 with three decimals.
      for (int i = 0; i <= 3; i++)
      {
        m_axisPosition[i] = (IDoubleProperty)m_DDKDevice.CreateProperty(
            string.Format("Axis{0:d}Position", i),
            "", typeDouble);
        m_axisPosition[i].AuditLevel = AuditLevel.Debug;
      }

      m_prop_SerialNumber = (IStringProperty)m_DDKDevice.CreateStandardProperty(StandardPropertyID.SerialNumber,
          m_DriverInfo.DDK.CreateString(16));
      m_prop_FirmwareVersion = (IStringProperty)m_DDKDevice.CreateProperty("FirmwareVersion",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_FirmwareVersion,
          m_DriverInfo.DDK.CreateString(32));
      // Besides the enum names, this property receives the shelf count after a successful
      // inventory scan.
      m_prop_ShelfType = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKDevice,
          "ShelfType",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ShelfType, AuditLevel.Production,
          typeof(ShelfTypeList), false);

      m_prop_ChargerStatus = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKDevice,
          "ChargerStatus",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ChargerStatus, AuditLevel.Normal,
          typeof(ChargerStatusEN), false);
      m_prop_MotorPower = m_DDKDevice.CreateBooleanProperty("Motor",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_MotorPower,
          "Off", "On");
      // Setting Motor does not call the controller; it enqueues a Power step with NoWait, and
      // TaskPower then only acts if the requested state differs from the current one.
      m_prop_MotorPower.OnSetProperty += new SetPropertyEventHandler(m_prop_Power_OnSetProperty);

      m_prop_LightMode = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKDevice,
          "LightMode",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_LightMode, AuditLevel.Production,
          typeof(LightweightController.LightingMode), true);
      // The light mode handler validates the value against LightingMode, writes it and reads the
      // actual mode back into this property.
      m_prop_LightMode.OnSetProperty += new SetPropertyEventHandler(m_prop_LightMode_OnSetProperty);

      // Methods

      m_cmd_Home = m_DDKDevice.CreateCommand("Home",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Home);
      m_cmd_Home.AuditLevel = AuditLevel.Debug;
      // The preflight handler only issues audit errors for an unpowered charger or a pending
      // emergency stop; the command itself just queues a Home step.
      m_cmd_Home.OnPreflightCommand += new CommandEventHandler(m_cmd_Home_OnPreflightCommand);
      m_cmd_Home.OnCommand += new CommandEventHandler(m_cmd_Home_OnCommand);

      m_cmd_ClearError = m_DDKDevice.CreateCommand("ClearError",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ClearError);
      m_cmd_ClearError.OnCommand += new CommandEventHandler(m_cmd_ClearError_OnCommand);

      m_cmd_Stop = m_DDKDevice.CreateCommand("Stop",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Stop);
      m_cmd_Stop.OnCommand += new CommandEventHandler(m_cmd_Stop_OnCommand);

      // The command is published under the name "Save" but queues a MoveSafe step, which retracts
      // the arm when it is not at its safe position.
      m_cmd_Retract = m_DDKDevice.CreateCommand("Save",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_Retract);
      m_cmd_Retract.OnPreflightCommand += new CommandEventHandler(m_cmd_Retract_OnPreflightCommand);
      m_cmd_Retract.OnCommand += new CommandEventHandler(m_cmd_Retract_OnCommand);

      m_cmd_ResetTempHist = m_DDKDevice.CreateCommand("ResetTemperatureHistory",
             Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ResetTemperatureHistory);
      m_cmd_ResetTempHist.AuditLevel = AuditLevel.Verbose;
      m_cmd_ResetTempHist.OnCommand += new CommandEventHandler(m_cmd_ResetTempHist_OnCommand);

      // Shelf types
      ITypeInt rackTypeInt = m_DriverInfo.DDK.CreateInt(0, 34);
      ITypeInt shelfPositionInt = m_DriverInfo.DDK.CreateInt(0, 20);
      ITypeInt transferIndexInt = m_DriverInfo.DDK.CreateInt(0, 40);
      for (int i = 1; i <= 20; i++)
      {
        string shelfString = string.Format("A{0:d2}", i);
        shelfPositionInt.AddNamedValue(shelfString, i);
        rackTypeInt.AddNamedValue(shelfString, i);
        transferIndexInt.AddNamedValue(shelfString + "_safe", i * 2 - 1);
        transferIndexInt.AddNamedValue(shelfString, i * 2);
      }

      transferIndexInt.AddNamedValue("V_safe", 41);
      transferIndexInt.AddNamedValue("V", 42);

      // colors
      rackTypeInt.AddNamedValue("Red", 31);
      rackTypeInt.AddNamedValue("Green", 32);
      rackTypeInt.AddNamedValue("Blue", 33);
      rackTypeInt.AddNamedValue("Yellow", 34);
      rackTypeInt.NamedValuesOnly = true;

      m_cmd_ReadLogFile = m_DDKDevice.CreateCommand("ReadChargerEventLog",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ReadChargerLog);
      // Both ReadChargerEventLog parameters are optional; when omitted,
      // OnTriggeredReadDeviceErrorLog uses all time and errors/warnings only.
      ITypeInt typeIntTimeScope = m_DriverInfo.DDK.CreateInt(0, 1);
      typeIntTimeScope.AddNamedValue("All", 0);
      typeIntTimeScope.AddNamedValue("SincePowerUp", 1);
      IParameter param = m_cmd_ReadLogFile.AddParameter("TimeScope",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ReadChargerLog_TimeScope,
          typeIntTimeScope);
      param.Required = false;
      ITypeInt typeIntFilter = m_DriverInfo.DDK.CreateInt(0, 1);
      typeIntFilter.AddNamedValue("All", 0);
      typeIntFilter.AddNamedValue("ErrorsAndWarnings", 1);
      param = m_cmd_ReadLogFile.AddParameter("Filter",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_ReadChargerLog_Filter,
          typeIntFilter);
      param.Required = false;

      m_cmd_ReadLogFile.OnCommand += new CommandEventHandler(m_cmd_ReadLogFile_OnCommand);
      m_cmd_ReadLogFile.AuditLevel = AuditLevel.Debug;

      // Temperature symbols are created last but before the sequence hooks, so the status poll and
      // Connect can rely on them existing.
      CreateTemperatureControls();

      // Commands

      // TriggerScan
      m_DDKDevice.CreateCommand("TriggerInventoryScan",
          "Triggers an inventory scan, even if not necessary").OnCommand += triggerScan_OnCommand;

      // sequence force-to-check of positions
      m_DDKDevice.OnSequenceStart += m_DDKDevice_OnSequenceStart;
      // Sequence start and end track door changes and the active preflight; batch preflight end
      // reports error and power problems.
      m_DDKDevice.OnSequenceEnd += m_DDKDevice_OnSequenceEnd;
      m_DDKDevice.OnBatchPreflightEnd += m_DDKDevice_OnBatchPreflightEnd;
    }


    /// <summary>
    /// Order matters: start the status poll, clear stale actions, mark connected, read persistent
    /// rack types, then refresh status once so the inventory decision below sees the current door
    /// and inventory state.
    /// </summary>
    public bool Connect()
    {
      bool connected = false;

      m_bCarouselInRotation = false;


      lock (m_chargerCommLink.ControllerSyncObject)
      { // needs to be done in sync with main devices port
        if ((m_chargerStatus != null) && (m_chargerCommLink != null) && (m_chargerCommLink.Controller != null))
        {
          m_chargerStatus.Connect(m_chargerCommLink);
          m_statusTimer.Enabled = true;
        }
      }

      // Ensure tray operations are cleared on connect
      if (m_chargerActions != null)
      {
        // Steps left over from an earlier session must not run against a freshly connected
        // charger.
        ClearChargerActionQueue();
      }

      m_bIsConnected = true;

      // Dump the charger's LOC DB for SAFE and TRAY entries
      lock (m_chargerCommLink.ControllerSyncObject)
      {
        string name = null;

        if (m_chargerCommLink.Controller != null)
        {
          LightweightController.LocationFlags flags;
          float ix, iy, cx, cy;

          // Walks the charger's location database until an empty name is returned and dumps every
          // entry to the driver log for diagnosis.
          m_chargerCommLink.Controller.LocDBRewind();
          do
          {
            m_chargerCommLink.Controller.LocDBGetNext(out name);
            if (!string.IsNullOrEmpty(name))
            {
              m_chargerCommLink.Controller.LocationGet(name, out flags, out ix, out iy, out cx, out cy);
              m_DriverInfo.DumpWithSource(cstrModuleName, "Charger LOC {0}\t{1:d}\t{2:f3}\t{3:f3}\t{4:f3}\t{5:f3}",
                name, flags, ix, iy, cx, cy);
            }
          }
          while (!string.IsNullOrEmpty(name));
        }
      }

      // read persistent rack list from charger device
      TaskReadPersistentRackList();

      // update inventory
      m_inventory = new List<InventoryPosition>();

      // m_inventory was just reset to an empty list, so the first scan has no earlier entries to
      // fall back on for racks recorded as in the sampler.
      TaskUpdateStatus();

      // No scan while the charger itself still wants an inventory or the door is open; the status
      // poll picks up the scan later once the pending state is confirmed and cleared.
      if (m_prop_ChargerStatus.Value == (int)ChargerStatusEN.PendingInventory)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Warning,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Warn_Charger_CantReadyInventory_Connect);
      }
      else if (m_prop_ChargerStatus.Value == (int)ChargerStatusEN.DoorOpen)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Warning,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Warn_Charger_CantReadyInventory_Connect2);
      }
      else
      {
        TaskReadInventory();
      }

      lock (m_chargerCommLink.ControllerSyncObject)
      {
        if (m_chargerCommLink.Controller != null)
        {
          // Reads the current setpoint and allowed delta from the charger so the properties show
          // the device values rather than defaults.
          TaskGetMethodParameter(m_prop_NominalTemp,
              m_chargerCommLink.Controller.TCSetpointGet);
          TaskGetMethodParameter(m_prop_TempDelta,
              m_chargerCommLink.Controller.TCAllowableDeltaGet);
        }
      }
      TaskReadSerialNumber();
      TaskReadFirmwareVersion();
      TaskUpdateLightMode();

      // Runs synchronously on this thread and dumps all log types; its finally block resets
      // m_bReadErrorLogRunning.
      TaskReadDeviceErrorLogEntriesOnConnect();

      // Ensure tray operations are triggered on connect
      m_chargerActionsTimer.Enabled = true;
      // Restarts the two-poll confirmation so a PendingInventory seen during connect is not
      // counted as the first poll.
      m_bConfirmInventoryScan = false;

      m_prop_RackInTransfer.Update(0);

      return connected;
    }



    /// <summary>
    /// Saves the user data area (persistent rack types) before stopping the poll, since the
    /// controller is still reachable at this point.
    /// </summary>
    public bool Disconnect()
    {
      // Save inventory for next startup
      TaskSaveRackListToEEPROM();

      m_statusTimer.Enabled = false;
      m_bIsConnected = false;

      if (m_chargerStatus != null)
      {
        m_chargerStatus.Disconnect();
      }
      // The inventory is dropped under its lock so a scan running concurrently does not interleave
      // with the reset; InventoryUpdatePending then depends on IsReadyForOperation alone.
      lock (m_inventoryLock)
      {
        m_inventory = null;
      }
      m_bInventoryUpdatePending = false;

      return true;
    }

    /// <summary>
    /// returns indication if rack handling device is ready for the next injection. this 
    /// method implements the interface for peripheraldevice to indicate values for readyForInject
    /// </summary>
    /// <returns></returns>
    public bool ReadyForInject()
    {
      // Ready only when the firmware reports no error and the status cache says ready for
      // operation; a null status object means not ready.
      return ((m_chargerStatus != null)
          && (m_chargerStatus.ErrorCode == (short)LightweightController.ModuleErrorCodes.NoError)
          && m_chargerStatus.IsReadyForOperation);
    }


    /// <summary>
    /// Cause precedence: error code first, then unpowered with door closed, then door open,
    /// otherwise an inventory scan is assumed. For example, an unpowered charger with an open door
    /// reports "DoorOpen".
    /// </summary>
    public string NotReadyCause
    {
      get
      {
        if (!ReadyForInject())
        {
          if (m_chargerStatus != null)
          {
            if (m_chargerStatus.ErrorCode != (short)LightweightController.ModuleErrorCodes.NoError)
              return "(Charger) InErrorState";
            else if (!m_chargerStatus.IsReadyForOperation)
            {
              if (!m_chargerStatus.IsPowered && (m_chargerStatus.DoorStatus == ChargerDoorStatus.Closed))
                return "(Charger) Unpowered";
              else if (m_chargerStatus.DoorStatus != ChargerDoorStatus.Closed)
                return "(Charger) DoorOpen";
              else
                return "(Charger) InventoryScan";
            }
            else
              return "";
          }
        }
        return "";
      }
    }

    #endregion

    public string ModuleName()
    {
      return "Charger";
    }

    public IDevice DDKDevice { get { return m_DDKDevice; } }

   

    public void OnStatusChange(VanquishCommPackage package)
    {
    }

    public void OnRevoked(IPort_User port)
    {
    }



    public IEnumerable<IVanquish_Module> ChildModules { get { return Enumerable.Empty<IVanquish_Module>(); } }

    #region internal and private methods

    /// <summary>
    /// Runs on a pool thread every 250 ms. It re-arms itself only while the charger status reports
    /// connected. An exception is logged and the timer is still re-armed while connected.
    /// </summary>
    void m_statusTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      try
      {
        if (m_chargerStatus != null)
        {
          TaskUpdateStatus();


          // When control status is lost while the module still counts as connected and the link
          // reports connected, the device is force-disconnected. The return skips the re-arm at
          // the end of the try, so polling stays stopped until Connect enables the timer again.
          if (m_chargerStatus.ControlStatus != ChargerControlErrors.Connected)
          {
            if (m_bIsConnected && (m_chargerCommLink != null) && m_chargerCommLink.Connected)
            {
              //  if not connecting or disconnecting, we have a problem due to connection lost!
              m_mainDev.DDKMainDevice.AuditMessage(AuditLevel.Abort,
                  Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Connection);

              VanquishSampler_Driver driver = m_DriverInfo as VanquishSampler_Driver;
              if (driver != null)
              {
                driver.TriggerForceDisconnect();
              }
            }
            return;
          }

          m_prop_Homed.Update(m_chargerStatus.IsHomed ? 1 : 0);
          m_prop_AtSafePosition.Update(m_chargerStatus.AtSafePosition ? 1 : 0);
          m_prop_IsPowered.Update(m_chargerStatus.IsPowered ? 1 : 0);
          m_prop_MotorPower.Update(m_chargerStatus.IsPowered ? 1 : 0);
          m_prop_PlateOnShovel.Update(m_chargerStatus.PlateInGripper ? 1 : 0);
          m_prop_Busy.Update(m_chargerStatus.Idle ? 0 : 1);
          m_prop_Available.Update(m_chargerStatus.IsAvailable ? 1 : 0);
          m_prop_Error.Update(m_chargerStatus.MoverInErrorState ? 1 : 0);

          // The previous code is kept so an error is audited once, on the poll where it appears,
          // and not on every later poll while it persists.
          short oldErrorCode = m_chargerStatus.ErrorCode;
          m_chargerStatus.UpdateErrorState();

          if ((oldErrorCode != m_chargerStatus.ErrorCode) &&
              (m_chargerStatus.ErrorCode != (short)LightweightController.ModuleErrorCodes.NoError))
          { // error report requested
            IssueAuditTrailError((LightweightController.ModuleErrorCodes)m_chargerStatus.ErrorCode);
          }

          m_prop_ErrorCode.Update(6000 + m_chargerStatus.ErrorCode);
          m_prop_ErrorContext.Update(m_chargerStatus.ErrorContext);
          for (int i = 0; i <= 3; i++)
          {
            m_axisPosition[i].Update(m_chargerStatus.Position(i));
          }
          m_prop_Location.Update(m_chargerStatus.Location);

          // Temperature controls
          m_prop_ActualTemp.Update(m_chargerStatus.ActTemperature);
          m_prop_MinTemp.Update(m_chargerStatus.MinTemperature);
          m_prop_MaxTemp.Update(m_chargerStatus.MaxTemperature);
          m_prop_TempCtrl.Update(m_chargerStatus.TempCtrl ? 1 : 0);

          // A null IsAtSetpoint writes a null value so the property shows unknown instead of a
          // stale ready state.
          if (m_chargerStatus.IsAtSetpoint.HasValue)
          {
            m_prop_TempReady.Update(m_chargerStatus.IsAtSetpoint.Value ? 1 : 0);
          }
          else
          {
            m_prop_TempReady.Update(null);
          }

          // Chargers without a door sensor report NotSupported, and the Door property is set to
          // null rather than Closed.
          if (m_chargerStatus.DoorStatus != ChargerDoorStatus.NotSupported)
          {
            m_prop_DoorOpen.Update((m_chargerStatus.DoorStatus == ChargerDoorStatus.Open) ? 1 : 0);
          }
          else
          {
            m_prop_DoorOpen.Update(null);
          }

          // Audits only on the transition into temperature error from a known non-error state, and
          // the matching clear message only on the transition out; the stored status is updated
          // afterwards so the next poll compares against this one.
          if ((m_prop_tempStatus.Value != null)
              && (m_prop_tempStatus.Value.Value != (int)ChargerTempStatus.Error)
              && (m_chargerStatus.TemperatureStatus == ChargerTempStatus.Error))
          {
            m_DDKDevice.AuditMessage(AuditLevel.Error,
                Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_TemperatureErrorOccurred);
            m_DDKDevice.AuditMessage(AuditLevel.Debug, m_chargerStatus.TemperatureErrorFlags);
          }
          m_prop_tempError.Update((m_chargerStatus.TemperatureStatus == ChargerTempStatus.Error) ? 1 : 0);
          if ((m_prop_tempStatus.Value != null)
              && (m_prop_tempStatus.Value.Value == (int)ChargerTempStatus.Error)
              && (m_chargerStatus.TemperatureStatus != ChargerTempStatus.Error))
          {
            m_DDKDevice.AuditMessage(AuditLevel.Message,
                Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_TemperatureErrorCleared);
          }
          m_prop_tempStatus.Update((int)m_chargerStatus.TemperatureStatus);
        }

        // Re-armed only while the status object reports connected, which ends polling after
        // Disconnect.
        if (m_chargerStatus.IsConnected)
          m_statusTimer.Enabled = true;
      }
      catch (Exception x)
      {
        m_DriverInfo.DumpWithSource(cstrModuleName, "Exception in charger status timer thread");
        m_DriverInfo.DumpException(cstrModuleName, x);
        if ((m_chargerStatus != null) && m_chargerStatus.IsConnected)
          m_statusTimer.Enabled = true;
      }

    }

    /// <summary>
    /// Called from the status timer, from the action timer before it evaluates waits, and once from
    /// Connect. It maps charger state to the ChargerStatus property and runs the pending inventory
    /// scan once the charger is ready for it.
    /// </summary>
    void TaskUpdateStatus()
    {
      if (!m_bIsConnected || !m_chargerCommLink.Connected)
      {
        m_prop_ChargerStatus.Update((int)ChargerStatusEN.NotConnected);
        return;
      }

      // get current property value
      bool bWasDoorOpen = false;
      // Both flags come from the value written by the previous call, which is what lets door and
      // inventory transitions be detected.
      if (m_prop_ChargerStatus.Value != null)
        bWasDoorOpen = m_prop_ChargerStatus.Value == (int)ChargerStatusEN.DoorOpen;

      bool bWasPendingInventory = false;
      if (m_prop_ChargerStatus.Value != null)
        bWasPendingInventory = m_prop_ChargerStatus.Value == (int)ChargerStatusEN.PendingInventory;

      // Refresh ChargerStatus context
      m_chargerStatus.Update();

      // Reports the door closing only when the previous status was DoorOpen and the sensor now
      // says closed.
      if (bWasDoorOpen && (m_chargerStatus.DoorStatus == ChargerDoorStatus.Closed))
      {
        m_DDKDevice.AuditMessage(AuditLevel.Message,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_Charger_DoorClosed);
      }

      // describe the available status for the UI
      if (m_chargerStatus.MoverInErrorState)
      {
        // Priority chain for the UI status: mover error, then door open, then unpowered, then idle
        // or busy when ready, otherwise pending inventory. Every branch except the last resets the
        // scan confirmation.
        m_bConfirmInventoryScan = false;
        m_prop_ChargerStatus.Update((int)ChargerStatusEN.Emergency);
      }
      else if (m_chargerStatus.DoorStatus == ChargerDoorStatus.Open)
      {
        m_bConfirmInventoryScan = false;
        m_prop_ChargerStatus.Update((int)ChargerStatusEN.DoorOpen);
        // Door-open side effects happen only on the poll where the status changes to DoorOpen.
        if (!bWasDoorOpen)
        {
          m_bDoorChangeInSequence = true;
          m_DDKDevice.AuditMessage(AuditLevel.Message,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_Charger_DoorOpen);

          if (OnChargerDoorOpened != null)
          {
            OnChargerDoorOpened(this, new EventArgs());
          }
        }
      }
      else if (!m_chargerStatus.IsPowered)
      {
        m_prop_ChargerStatus.Update((int)ChargerStatusEN.Unpowered);
        m_bConfirmInventoryScan = false;
      }
      else if (m_chargerStatus.IsReadyForOperation)
      {
        m_prop_ChargerStatus.Update(m_chargerStatus.Idle ? (int)ChargerStatusEN.Idle : (int)ChargerStatusEN.Busy);
      }
      else
      {
        // Trace: first pending poll after another status sets m_bConfirmInventoryScan; the second
        // pending poll clears it, sets m_bInventoryUpdatePending and announces the scan; later
        // pending polls change nothing.
        m_prop_ChargerStatus.Update((int)ChargerStatusEN.PendingInventory);

        if (!bWasPendingInventory && !m_bConfirmInventoryScan)
        {
          m_bConfirmInventoryScan = true;
        }
        else if (m_bConfirmInventoryScan)
        { // Yes, it has been confirmed by two consecetive status scan steps
          m_bConfirmInventoryScan = false;
          m_bInventoryUpdatePending = true;
          m_DDKDevice.AuditMessage(AuditLevel.Message,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_Charger_StartInventoryScan);

          if (OnInventoryScanStarted != null)
          {
            OnInventoryScanStarted(this, new EventArgs());
          }
        }
      }

      if (m_bInventoryUpdatePending)
      {
        // The inventory is read once the status has left PendingInventory and the charger is
        // available, which is when the charger has finished its own scan.
        if ((m_prop_ChargerStatus.Value != null)
            && (m_prop_ChargerStatus.Value.Value != (int)ChargerStatusEN.PendingInventory)
            && m_chargerStatus.IsAvailable)
        {
          TaskReadInventory();

          // Inventory has been read by update
          m_bInventoryUpdatePending = false;
        }
      }
    }

    /// <summary>
    /// A null new value is ignored; 1 means on, and TaskPower treats any other value as off.
    /// </summary>
    private void m_prop_Power_OnSetProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs specArg = args as SetIntPropertyEventArgs;
      if (specArg != null)
      {
        if (specArg.NewValue != null)
        {
          AddChargerAction(new ChargerAction(ChargerActionAtoms.Power,
              specArg.NewValue.Value,
              ChargerWaitFlags.NoWait));
        }
      }
    }

    private void m_cmd_Stop_OnCommand(CommandEventArgs args)
    {
      try
      {
        // Setting the flag first makes the action timer stop taking steps even if Halt throws;
        // only Reset clears it.
        m_bIsEmergencyStopTriggered = true;
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_chargerCommLink.Controller.Halt();
          }
        }
        // The queue is cleared after the halt so no remaining workflow step runs once the charger
        // is stopped.
        ClearChargerActionQueue();
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.AuditMessages.EmergencyStop);
      }
      catch (Exception x)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Halt);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }

    }

    private void m_cmd_ClearError_OnCommand(CommandEventArgs args)
    {
      TaskClearError();
    }

    private void m_cmd_Home_OnCommand(CommandEventArgs args)
    {
      AddChargerAction(new ChargerAction(ChargerActionAtoms.Home,
          ChargerWaitFlags.WaitChargerIdle));
    }

    private void m_cmd_Home_OnPreflightCommand(CommandEventArgs args)
    {
      PreflightCheckPowerOn(args);
      // The emergency check runs for every preflight, the power check only for manual ready
      // checks.
      PreflightCheckEmergencyTriggered();
    }
    private void m_cmd_Retract_OnCommand(CommandEventArgs args)
    {
      AddChargerAction(new ChargerAction(ChargerActionAtoms.MoveSafe,
          ChargerWaitFlags.WaitChargerIdle));
    }
    private void m_cmd_Retract_OnPreflightCommand(CommandEventArgs args)
    {
      PreflightCheckPowerOn(args);
      PreflightCheckHomed(args);
      // Retract needs power and a homed arm; all three checks only add audit errors and do not
      // block the command themselves.
      PreflightCheckEmergencyTriggered();
    }

    private void PreflightCheckEmergencyTriggered()
    {
      if (m_bIsEmergencyStopTriggered)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Needs_Reset);
      }
    }

    /// <summary>
    /// Only manual ready checks on a connected charger are checked, so automated runs and
    /// disconnected states produce no message.
    /// </summary>
    private void PreflightCheckPowerOn(CommandEventArgs args)
    {
      if (args.RunContext.IsReadyCheck
          && args.RunContext.IsManual
          && m_chargerStatus.IsConnected
          && !m_chargerStatus.IsPowered)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            @"Switch motor power on before performing this action.");
      }
    }

    private void PreflightCheckHomed(CommandEventArgs args)
    {
      if (args.RunContext.IsReadyCheck
          && args.RunContext.IsManual
          && m_chargerStatus.IsConnected
          && !m_chargerStatus.IsHomed)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            @"Home arm before performing this action.");
      }
    }

    /// <summary>
    /// Runs at most one queued step per tick: it peeks the head, evaluates its wait flags and
    /// dequeues it only when nothing blocks it. The timer is re-armed while connected, also after
    /// an exception.
    /// </summary>
    private void m_chargerActionsTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      try
      {
        // While the emergency stop flag is set nothing runs, but queued steps remain until Reset
        // clears the queue.
        if ((NumberOfPendingChargerActions > 0) && !m_bIsEmergencyStopTriggered)
        {
          ChargerAction nextChargerAction = PeekNextChargerAction();

          if (nextChargerAction == null)
          {
            if (m_bIsConnected)
              m_chargerActionsTimer.Enabled = true;
            return;
          }

          // Refreshes status so the wait conditions below see current idle, safe position and door
          // values.
          TaskUpdateStatus();

          bool performAction = false;

          // Immediate steps skip every wait condition.
          if (nextChargerAction.Immediate)
          {
            performAction = true;
          }
          else
          {
            // WaitChargerIdle waits while the charger is busy, not ready for operation or the door
            // is not closed.
            bool waitForIdle = nextChargerAction.WaitFor(ChargerWaitFlags.WaitChargerIdle)
                && (!m_chargerStatus.Idle || !m_chargerStatus.IsReadyForOperation || (m_chargerStatus.DoorStatus != ChargerDoorStatus.Closed));
            bool waitForMove = nextChargerAction.WaitFor(ChargerWaitFlags.WaitForMoveTaskFinished)
                && !m_chargerStatus.Idle;
            bool waitForSafePosition = nextChargerAction.WaitFor(ChargerWaitFlags.WaitSafePosition)
                && !m_chargerStatus.AtSafePosition;
            // WaitForVanquishSamplerIdle also waits while the main device's left door is open or
            // its valve is switching; the second sampler is checked only when it exists.
            bool waitForSamplerIdle = nextChargerAction.WaitFor(ChargerWaitFlags.WaitForVanquishSamplerIdle)
                && (m_mainDev.LeftDoorOpen
                    || m_mainDev.ValveSwitching
                    || !m_mainDev.SamplerDevice(1).SamplerStatus.SamplerIsIdle
                    || ((m_mainDev.SamplerDevice(2) != null) && !m_mainDev.SamplerDevice(2).SamplerStatus.SamplerIsIdle));
            // m_bVanquishSamplerActionPending also holds the head back here, so a tray transfer
            // waits until the carousel callback reports the carousel parked and locked.
            bool waitForSamplerIdleOrMove = nextChargerAction.WaitFor(ChargerWaitFlags.WaitForVanquishSamplerMove)
                && ((!m_mainDev.SamplerDevice(1).SamplerStatus.SamplerIsIdle
                    || ((m_mainDev.SamplerDevice(2) != null) && !m_mainDev.SamplerDevice(2).SamplerStatus.SamplerIsIdle)))
                || m_bVanquishSamplerActionPending;
            performAction = !waitForIdle && !waitForMove && !waitForSafePosition
                            && !waitForSamplerIdle && !waitForSamplerIdleOrMove && !m_bIsEmergencyStopTriggered;
          }

          if (performAction)
          {
            // Dequeued only now, so a blocked head stays first and keeps the workflow order.
            ChargerAction chargerAction = GetNextChargerAction();

            // Sampler commands are sent through the main communication link instead of the charger
            // controller.
            if (!chargerAction.IsSamplerCommand)
            { // execute a Charger command immediately


              switch (chargerAction.ActionAtom)
              {
                // Marks the sampler action pending before the move request, so later steps wait
                // for MoveCarouselCallback to clear it.
                case ChargerActionAtoms.PrepareVanquishSamplerForTray:
                  {
                    int trayID = Convert.ToInt32(chargerAction.ChargerActionParameter);
                    m_bVanquishSamplerActionPending = true;
                    TaskMoveCarouselToCharger(trayID);
                  }
                  break;
                case ChargerActionAtoms.Home:
                  TaskEnsureHome();
                  break;
                case ChargerActionAtoms.Park:
                  TaskPark();
                  break;
                case ChargerActionAtoms.MoveSafe:
                  TaskEnsureSafePosition();
                  break;
                case ChargerActionAtoms.MoveTo:
                  {
                    // The parameter is a location name such as "A[3].safe" or "V.safe";
                    // TaskMoveToPosition decides between a put and a plain move.
                    string moveTarget = chargerAction.ChargerActionParameter.ToString();
                    TaskMoveToPosition(moveTarget);
                  }
                  break;
                case ChargerActionAtoms.TransferTray:
                  {
                    // The parameter holds two names, source at index 0 and target at index 1, for
                    // example {"A[3]", "V"} when moving to the sampler.
                    string[] pickAndPlacePositions =
                        chargerAction.ChargerActionParameter as string[];
                    TaskTransferTray(pickAndPlacePositions[0],
                        pickAndPlacePositions[1]);
                  }
                  break;
                case ChargerActionAtoms.Power:
                  {
                    int bon = Convert.ToInt32(chargerAction.ChargerActionParameter);
                    TaskPower(bon);
                  }
                  break;
                case ChargerActionAtoms.CheckError:
                  {
                    string sendWhat = chargerAction.ChargerActionParameter.ToString();
                    // On error the rest of the workflow is dropped; the transfer thread then ends
                    // through the error property rather than m_bTransferWorkflowError.
                    if (TaskCheckIfDeviceIsInErrorState(sendWhat))
                    { // issue error and clear queue for emergency system halt
                      ClearChargerActionQueue();
                    }
                  }
                  break;
                case ChargerActionAtoms.CheckShelfCollisionThreat:
                  {
                    string sendWhat = chargerAction.ChargerActionParameter.ToString();
                    // The threat flag comes from the last inventory scan; the workflow error flag
                    // makes WaitForTransferCompleted stop waiting and report failure.
                    if (m_bShelfCollisionErrorThreat)
                    { // issue error and clear queue for emergency system halt
                      ClearChargerActionQueue();
                      m_bTransferWorkflowError = true;
                      m_DDKDevice.AuditMessage(AuditLevel.Abort, sendWhat);
                    }
                  }
                  break;
                case ChargerActionAtoms.CheckTrayCollisionThreat:
                  {
                    TrayCollisionThreatParam param = (TrayCollisionThreatParam)chargerAction.ChargerActionParameter;
                    // Aborts the transfer when the tray configuration reports the target rack
                    // index as a reserved position.
                    if (m_mainDev.TrayConfiguration.IsRackInReservedPosition(param.RackIdx))
                    { // issue error and clear queue for emergency system halt
                      ClearChargerActionQueue();
                      m_bTransferWorkflowError = true;
                      m_DDKDevice.AuditMessage(AuditLevel.Abort, param.ErrorMessage);
                    }
                  }
                  break;
                case ChargerActionAtoms.ReadBarcode:
                  {
                    TaskReadBarcode();
                  }
                  break;
                case ChargerActionAtoms.SendTransferInfo:
                  {
                    RackTransferInformation transferInfo =
                        chargerAction.ChargerActionParameter as RackTransferInformation;
                    // The record lists the rack as inside the sampler; TaskReadInventory uses it
                    // to keep the cached shelf entry, and RunPendingInventoryScanFunc waits while
                    // records remain.
                    m_rackInSamplerInformation.Add(transferInfo);
                    m_DriverInfo.DumpWithSource(cstrModuleName, "SendTransferInfo: rack index {0:d} in sampler ({1})",
                      transferInfo.IndexInHotel, transferInfo.IndexInSampler);
                    m_prop_RackInTransfer.Update(0);
                    if ((transferInfo != null) && !m_chargerStatus.MoverInErrorState)
                      TaskSendTransferInfo(transferInfo);
                  }
                  break;
                case ChargerActionAtoms.SignalizeTransferCompleted:
                  {
                    // Clearing this flag is what WaitForTransferCompleted waits for, so the
                    // completion event follows this step.
                    m_bTransferInProgress = false;

                    // The carousel is unlocked only without charger error; otherwise it stays
                    // locked and an error is audited.
                    if ((m_prop_Error.Value != null)
                        && (m_prop_Error.Value.Value == (int)ChargerStatus.ChargerErrorState.NoError))
                      TaskLockCarousel(0);
                    else
                      m_DDKDevice.AuditMessage(AuditLevel.Error,
                        Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_CantUnlockCarousel);
                  }
                  break;
                case ChargerActionAtoms.TransferBackCompleted:
                  {
                    if ((m_prop_Error.Value != null)
                        && (m_prop_Error.Value.Value == (int)ChargerStatus.ChargerErrorState.NoError))
                      TaskLockCarousel(0);

                    m_prop_RackInTransfer.Update(0);
                    RackTransferInformation transferInfo
                        = (RackTransferInformation)chargerAction.ChargerActionParameter;

                    // Remove shelf information
                    RackTransferInformation transferInfoSearch
                        = m_rackInSamplerInformation.FirstOrDefault(
                        b => b.IndexInHotel == transferInfo.IndexInHotel);
                    // Removes the record whose IndexInHotel matches; if none matches,
                    // FirstOrDefault yields null and the list stays unchanged.
                    m_rackInSamplerInformation.Remove(transferInfoSearch);
                    m_DriverInfo.DumpWithSource(cstrModuleName, "TransferBackCompleted: rack index {0:d}, still {1:d} rack(s) in sampler",
                      transferInfo.IndexInHotel, m_rackInSamplerInformation.Count);

                    if (!m_chargerStatus.MoverInErrorState)
                    {
                      TaskSendTransferBackInfo(transferInfo);
                    }
                  }
                  break;
              }
            }
            else
            { // ask sampler device to send a command packet
              // A sampler step with no command package is dropped after being dequeued.
              if (chargerAction.SamplerCommand != null)
                m_CommLink.TaskSend(chargerAction.SamplerCommand);
            }
          }
        }

        // Re-armed on every tick while connected, whether or not a step ran.
        if (m_bIsConnected)
          m_chargerActionsTimer.Enabled = true;
      }
      catch (Exception x)
      {
        m_DriverInfo.DumpWithSource(cstrModuleName, "Exeption in charger status update timer thread");
        m_DriverInfo.DumpException(cstrModuleName, x);
        if (m_bIsConnected)
          m_chargerActionsTimer.Enabled = true;
      }
    }

    /// <summary>
    /// Queues the steps to move the rack on shelfPosition into the sampler and returns; the result
    /// arrives through OnRackTransferComplete from a background thread. The monitor only serializes
    /// queueing against TransferFromSampler, not the transfer itself.
    /// </summary>
    internal void TransferToSampler(object sender, RackTransferArgs transfer)
    {
      Monitor.Enter(m_transferSyncObject);
      bool success = true;
      m_bTransferInProgress = true;
      m_bTransferWorkflowError = false;
      try
      {
        // A charger in error refuses the transfer at once and reports failure through the
        // completion event.
        if ((m_prop_Error.Value != null)
            && (m_prop_Error.Value.Value > (int)ChargerStatus.ChargerErrorState.NoError))
        {
          m_DDKDevice.AuditMessage(AuditLevel.Error,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_CantTransfer_ErrorState);
          m_bTransferInProgress = false;
          success = false;

          if (OnRackTransferComplete != null)
            OnRackTransferComplete(this, new RackTransferResult(success, transfer));

          return;
        }

        m_prop_RackInTransfer.Update(1);

        int shelfPosition = transfer.ShelfPosition;
        TrayColorIndex tcolor = transfer.TrayColor;

        string auditMsg = string.Format(
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_TransferToSamplerStarted_F,
            shelfPosition,
            tcolor.ToString());
        m_DDKDevice.AuditMessage(AuditLevel.Message, auditMsg);

        // For shelfPosition 3 the address is "A[3]" and the first approach target is "A[3].safe".
        string rackAddr = string.Format("A[{0:d}]", shelfPosition);
        int trayPosZeroBasedIdx = transfer.TrayZeroBasedIdx;
        string errorMessage =
          string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_AbortBatch_RackInReservedTray_F,
            shelfPosition, LocalizedTrayName.Get(trayPosZeroBasedIdx));
        // The collision check waits for both the sampler and the charger to be idle, so it sees
        // the tray configuration after any running sampler action.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckTrayCollisionThreat,
            new TrayCollisionThreatParam(trayPosZeroBasedIdx, errorMessage),
            ChargerWaitFlags.WaitForVanquishSamplerIdle | ChargerWaitFlags.WaitChargerIdle));

        // Home and MoveSafe run first so the arm starts every transfer from a known position; the
        // first CheckError catches failures of those moves.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.Home,
            ChargerWaitFlags.WaitChargerIdle));
        AddChargerAction(new ChargerAction(ChargerActionAtoms.MoveSafe,
            ChargerWaitFlags.WaitChargerIdle));
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckError, "",
            ChargerWaitFlags.WaitChargerIdle));

        // Move 'shelf(position)[r;B;M].safe'
        AddChargerAction(new ChargerAction(ChargerActionAtoms.MoveTo, rackAddr + ".safe",
            ChargerWaitFlags.WaitChargerIdle));

        // Park the Vanquish Sampler's Carousel in the Front door area.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.PrepareVanquishSamplerForTray,
            transfer.TrayOneBasedIdx,
            ChargerWaitFlags.WaitForVanquishSamplerIdle));

        // Ensure that the trayed wasn't deferred in error by the driver sampler device
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckError, "",
            ChargerWaitFlags.WaitChargerIdle));

        // Move "shelf(position)[r;B;M]" to V
        AddChargerAction(new ChargerAction(ChargerActionAtoms.TransferTray,
            new string[2] { rackAddr, "V" },
            ChargerWaitFlags.WaitForVanquishSamplerMove | ChargerWaitFlags.WaitChargerIdle));


        // Create inventory position
        if ((m_inventory != null) && (m_inventory.Count >= shelfPosition))
        {
          // Only added when the inventory has an entry for this shelf; shelf 3 uses m_inventory[2]
          // as the rack data sent to the sampler.
          RackTransferInformation transferInfo = new RackTransferInformation(m_inventory[shelfPosition - 1],
              shelfPosition, transfer.TrayColor);

          AddChargerAction(new ChargerAction(ChargerActionAtoms.SendTransferInfo,
              transferInfo,
              ChargerWaitFlags.WaitForMoveTaskFinished));
        }

        // Signalize transfer completion
        AddChargerAction(new ChargerAction(ChargerActionAtoms.SignalizeTransferCompleted,
            ChargerWaitFlags.WaitForMoveTaskFinished));

        // The wait runs on its own thread so this method can return while the action timer works
        // through the queue.
        Thread triggerEvent = new Thread(delegate(Object arg)
        {
          bool success1 = (bool)((object[])arg)[0];
          RackTransferArgs transfer1 = (RackTransferArgs)((object[])arg)[1];

          // Combines the queue result with the initial success flag, which is always true at this
          // point.
          success1 &= WaitForTransferCompleted();

          // A charger error after the wait overrides a successful queue result.
          if ((m_prop_Error.Value != null)
              && (m_prop_Error.Value.Value > (int)ChargerStatus.ChargerErrorState.NoError))
          {
            m_DDKDevice.AuditMessage(AuditLevel.Error,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_ErrorStateAfterTransfer);
            m_bTransferInProgress = false;
            success1 = false;
          }

          if (success1)
            m_DDKDevice.AuditMessage(AuditLevel.Message,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_TransferCompleted);

          if (OnRackTransferComplete != null)
            OnRackTransferComplete(this, new RackTransferResult(success1, transfer1));
        });
        // A background thread does not keep the process alive if the driver shuts down during a
        // wait.
        triggerEvent.IsBackground = true;
        triggerEvent.Start(new object[2] { success, transfer });
      }
      catch (Exception exc)
      {
        // Failures while queueing are reported through the same completion event, and errors while
        // auditing are swallowed so the monitor is still released.
        success = false;
        try
        {
          m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_UnexpectedErrorWhileTransfer);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.Message);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.StackTrace);

          if (OnRackTransferComplete != null)
            OnRackTransferComplete(this, new RackTransferResult(success, transfer));
        }
        catch { }
      }
      finally
      {
        Monitor.Exit(m_transferSyncObject);
      }
    }

    /// <summary>
    /// Mirror of TransferToSampler for bringing the rack back to shelfPosition. It checks for a
    /// shelf collision instead of a reserved tray, approaches "V.safe" after the carousel is parked
    /// and finishes with TransferBackCompleted, which drops the in-sampler record.
    /// </summary>
    internal void TransferFromSampler(object sender, RackTransferArgs transfer)
    {
      Monitor.Enter(m_transferSyncObject);
      bool success = true;
      m_bTransferInProgress = true;
      m_bTransferWorkflowError = false;
      try
      {
        if ((m_prop_Error.Value != null)
            && (m_prop_Error.Value.Value > (int)ChargerStatus.ChargerErrorState.NoError))
        {
          m_DDKDevice.AuditMessage(AuditLevel.Error,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_CantTransfer_ErrorState);
          m_bTransferInProgress = false;
          success = false;

          if (OnRackTransferBackComplete != null)
            OnRackTransferBackComplete(this, new RackTransferResult(success, transfer));

          return;
        }

        m_prop_RackInTransfer.Update(1);

        int shelfPosition = transfer.ShelfPosition;
        TrayColorIndex tcolor = transfer.TrayColor;

        string auditMsg = string.Format(
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_TransferFromSamplerStarted_F,
            shelfPosition,
            tcolor.ToString());
        m_DDKDevice.AuditMessage(AuditLevel.Message, auditMsg);

        string rackAddr = string.Format("A[{0:d}]", shelfPosition);

        // The message lists the reserved trays from the tray configuration and is audited only if
        // the last scan set the shelf collision flag.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckShelfCollisionThreat,
            string.Format(Brimerel.Vanquish.Autosampler.Properties.
            ChargerAuditMessages.Error_Charger_CantReturnRack,
            LocalizedTrayName.GetReservedList(m_mainDev.TrayConfiguration.NoOfReservedRacks)),
            ChargerWaitFlags.WaitChargerIdle));

        AddChargerAction(new ChargerAction(ChargerActionAtoms.Home,
            ChargerWaitFlags.WaitChargerIdle));
        AddChargerAction(new ChargerAction(ChargerActionAtoms.MoveSafe,
            ChargerWaitFlags.WaitChargerIdle));
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckError, "",
            ChargerWaitFlags.WaitChargerIdle));

        // Park the Vanquish Sampler's Carousel in the Front door area.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.PrepareVanquishSamplerForTray,
            transfer.TrayOneBasedIdx,
            ChargerWaitFlags.WaitForVanquishSamplerIdle));

        // Ensure that the trayed wasn't deferred in error by the driver sampler device
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckError, "",
            ChargerWaitFlags.WaitChargerIdle));

        // Move to 'V.safe'
        AddChargerAction(new ChargerAction(ChargerActionAtoms.MoveTo,
            "V.safe",
            ChargerWaitFlags.WaitChargerIdle));

        // Ensure that the tray was returned in error by the driver sampler device
        AddChargerAction(new ChargerAction(ChargerActionAtoms.CheckError, "",
            ChargerWaitFlags.WaitChargerIdle));

        // Move V to "shelf(position)[r;B;M]"
        AddChargerAction(new ChargerAction(ChargerActionAtoms.TransferTray,
            new string[2] { "V", rackAddr },
            ChargerWaitFlags.WaitChargerIdle));

        // Remove shelf information
        RackTransferInformation transferInfo = new RackTransferInformation(
          new InventoryPosition(), shelfPosition, transfer.TrayColor);
        // The rack record is built from an empty InventoryPosition; TransferBackCompleted matches
        // the in-sampler entry by IndexInHotel.
        AddChargerAction(new ChargerAction(ChargerActionAtoms.TransferBackCompleted,
            transferInfo,
            ChargerWaitFlags.WaitForMoveTaskFinished));

        // Signalize transfer completion
        AddChargerAction(new ChargerAction(ChargerActionAtoms.SignalizeTransferCompleted,
            ChargerWaitFlags.WaitForMoveTaskFinished));

        // Same wait-and-report thread as in TransferToSampler, raising OnRackTransferBackComplete
        // instead.
        Thread triggerEvent = new Thread(delegate(Object arg)
        {
          bool success1 = (bool)((object[])arg)[0];
          RackTransferArgs transfer1 = (RackTransferArgs)((object[])arg)[1];

          success1 &= WaitForTransferCompleted();

          if ((m_prop_Error.Value != null)
              && (m_prop_Error.Value.Value > (int)ChargerStatus.ChargerErrorState.NoError))
          {
            m_DDKDevice.AuditMessage(AuditLevel.Error,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_ErrorStateAfterTransfer);
            m_bTransferInProgress = false;
            success1 = false;
          }

          if (success1)
            m_DDKDevice.AuditMessage(AuditLevel.Message,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Message_TransferCompleted);

          if (OnRackTransferBackComplete != null)
            OnRackTransferBackComplete(this, new RackTransferResult(success1, transfer1));
        });
        triggerEvent.IsBackground = true;
        triggerEvent.Start(new object[2] { success, transfer });
      }
      catch (Exception exc)
      {
        success = false;
        try
        {
          m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_UnexpectedErrorWhileTransfer);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.Message);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.StackTrace);

          if (OnRackTransferBackComplete != null)
            OnRackTransferBackComplete(this, new RackTransferResult(success, transfer));
        }
        catch { }
      }
      finally
      {
        Monitor.Exit(m_transferSyncObject);
      }
    }

    internal bool TransferInProgress
    {
      get
      {
        return m_bTransferInProgress;
      }
    }

    /// <summary>
    /// Also true whenever the charger is not ready for operation, since it then needs an inventory
    /// scan too.
    /// </summary>
    internal bool InventoryUpdatePending
    {
      get
      {
        // if not ready for operation, this requires inventory scan, too
        return !m_chargerStatus.IsReadyForOperation || m_bInventoryUpdatePending;
      }
    }

    /// <summary>
    /// Polls every 10 ms for up to 600 s until the transfer flag clears, the module disconnects,
    /// the error property turns positive or a workflow error is flagged. It returns true only when
    /// the flag cleared with no error; a disconnect alone returns false.
    /// </summary>
    internal bool WaitForTransferCompleted()
    {
      DateTime start = System.DateTime.Now;
      TimeSpan timeElapsed;
      bool inErrorState;
      do
      {
        Thread.Sleep(10);
        timeElapsed = System.DateTime.Now - start;
        inErrorState = ((m_prop_Error.Value != null) && (m_prop_Error.Value.Value > 0));
      }
      while (m_bTransferInProgress && m_bIsConnected && !inErrorState && !m_bTransferWorkflowError && (timeElapsed.TotalSeconds < 600.0));

      // Only the timeout case is audited here; the other exits are reported by the callers.
      if (timeElapsed.TotalSeconds >= 600.0)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_CantTransfer_Timeout);
      }

      return !m_bTransferInProgress && !inErrorState && !m_bTransferWorkflowError;
    }

    private void TaskPower(int on)
    {
      // Only 1 switches power on; the controller is contacted only when the requested state
      // differs from the cached one.
      bool newState = (on == 1);
      if (newState != m_chargerStatus.IsPowered)
      {
        try
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.MotorPower(newState);
            }
          }
        }
        catch (Exception x)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Abort,
              newState ? Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_PowerSetOn :
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_PowerSetOff);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
        }
      }
    }

    private void TaskMoveToPosition(string location)
    {
      try
      {
        // With a plate in the gripper, a non-safe target is a put
        if (m_chargerStatus.PlateInGripper && !location.Contains(".safe"))
        {
          m_DriverInfo.DumpWithSource(cstrModuleName, "TaskPut '" + location + "'");
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.Put(location);
            }
          }
          return;
        }

        m_DriverInfo.DumpWithSource(cstrModuleName, "TaskMoveToPosition '" + location + "'");
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_chargerCommLink.Controller.MoveTo(1.0f, 1.0f, location);
          }
        }
      }
      catch (Exception x)
      {
        string commandDescription = string.Format(
          Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Command_Failed_F,
          "TransportTray");
        m_DDKDevice.AuditMessage(AuditLevel.Abort, commandDescription);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }
    }

    private void TaskEnsureSafePosition()
    {
      // Retract is sent only when the cached status says the arm is not at its safe position.
      if (!m_chargerStatus.AtSafePosition)
      {
        try
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.Retract();
            }
          }
        }
        catch (Exception x)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Abort,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_SafeHome);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
        }
      }
    }

    private void TaskEnsureHome()
    {
      try
      {
        m_DriverInfo.DumpWithSource(cstrModuleName, "CheckHomed");
        // Home is sent only when the cached status says not homed, so a queued Home costs nothing
        // on a homed charger.
        if (!m_chargerStatus.IsHomed)
        {
          m_DriverInfo.DumpWithSource(cstrModuleName, "DoHome");
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.Home();
            }
          }
        }
      }
      catch (Exception x)
      {
        string commandDescription
            = string.Format(
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Command_Failed_F,
              m_cmd_Home.Name);

        m_DDKDevice.AuditMessage(AuditLevel.Abort,
          commandDescription);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }
    }

    private void TaskPark()
    {
    }

    /// <summary>
    /// Errors are audited as Abort but the queue is not cleared here; the following CheckError step
    /// or the error property stops the workflow.
    /// </summary>
    private void TaskTransferTray(string source, string target)
    {
      try
      {
        m_DriverInfo.DumpWithSource(cstrModuleName, "TaskTransferTray from '" + source
            + "' to '" + target + "'");
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_chargerCommLink.Controller.Transfer(source, target);
          }
        }
      }
      catch (Exception x)
      {
        string commandDescription = string.Format(
          Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Command_Failed_F,
          "TransportTray");
        m_DDKDevice.AuditMessage(AuditLevel.Abort, commandDescription);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }
    }

    /// <summary>
    /// Returns false without any check when not connected; otherwise refreshes the error state and
    /// audits the given text when the mover is in error.
    /// </summary>
    private bool TaskCheckIfDeviceIsInErrorState(string sendErrorString)
    {
      bool bError = false;

      if (m_bIsConnected)
      {
        m_chargerStatus.UpdateErrorState();

        if (m_chargerStatus.MoverInErrorState)
        {
          bError = true;
          m_DDKDevice.AuditMessage(AuditLevel.Abort, sendErrorString);
        }
      }

      return bError;
    }

    private void TaskMoveCarouselToCharger(int posIdx)
    {
      // Blocks the action timer thread in 100 ms steps while the valve switches, so no other step
      // runs meanwhile.
      while (m_mainDev.ValveSwitching)
      {
        Thread.Sleep(100);
      }

      m_bCarouselInRotation = true;
      // For tray 2 the packet text is "Sampler.TrayToCharger=2"; MoveCarouselCallback handles the
      // interim and final responses.
      VanquishCommPackage cmdTransfer
          = new VanquishCommPackage(string.Format("Sampler.TrayToCharger={0:d}", posIdx),
              MoveCarouselCallback);
      m_CommLink.TaskSend(cmdTransfer);
    }

    private void MoveCarouselCallback(VanquishCommPackage cmd)
    {
      // Final response: lock the carousel, then release the pending and rotation flags so the tray
      // transfer can start.
      if (cmd.Result == ECommunicationResults.WaitForFinalResponse)
      {
        TaskLockCarousel(1);
        m_DDKDevice.AuditMessage(AuditLevel.Message,
            Brimerel.Vanquish.Autosampler.Properties.AuditMessages.SamplerReadyForTrayMovement);
        m_bVanquishSamplerActionPending = false;
        m_bCarouselInRotation = false;
      }
      else if (cmd.Result == ECommunicationResults.WaitForResponse)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Message,
            Brimerel.Vanquish.Autosampler.Properties.AuditMessages.PreparingSamplerForTrayMovement);
      }
      else if (cmd.Result == ECommunicationResults.ProtocolError)
      {
        // A protocol error aborts the whole workflow by clearing the queue and releasing both
        // flags.
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_PrepareSamplerForTrayMovement);
        ClearChargerActionQueue();
        m_bVanquishSamplerActionPending = false;
        m_bCarouselInRotation = false;
      }
      else
      {
        // Any other result only ends the rotation state; the pending flag is left as it was.
        m_bCarouselInRotation = false;
      }
    }



    // Applying carousel locking statefor Vanquish Sampler and resulting UI locking
    private void TaskLockCarousel(int lockMe)
    {
      // lockMe 1 sends "TableLock=1" and 0 sends "TableLock=0"; the callback passes the parsed
      // reply to the tray configuration.
      VanquishCommPackage cmdLock
          = new VanquishCommPackage(string.Format("TableLock={0:d}", lockMe), LockCarouselCallback);
      m_CommLink.TaskSend(cmdLock);
    }

    private void LockCarouselCallback(VanquishCommPackage cmd)
    {
      if (cmd.Result == ECommunicationResults.WaitForFinalResponse)
      {
        // The reply parameter may be null when it cannot be parsed; UpdateLockProperty receives it
        // as is.
        int? locked = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
        m_mainDev.TrayConfiguration.UpdateLockProperty(locked);
        m_bVanquishSamplerActionPending = false;
      }
      else if (cmd.Result == ECommunicationResults.ProtocolError)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_PrepareSamplerForTrayMovement);
        ClearChargerActionQueue();
        m_bVanquishSamplerActionPending = false;
      }
    }


    private void TaskSendTransferInfo(RackTransferInformation transInfo)
    {
      try
      {
        // Nothing is raised for a null record or when no handler is attached.
        if ((transInfo != null) && (OnRackTransfer != null))
        {
          TransferRackEventArgs argsTransfer = new TransferRackEventArgs(transInfo);
          OnRackTransfer(this, argsTransfer);
        }
      }
      catch { }
    }


    private void TaskSendTransferBackInfo(RackTransferInformation rackTransferInformation)
    {
      try
      {
        if (OnRackTransferBack != null)
        {
          TransferRackEventArgs argsTransfer = new TransferRackEventArgs(rackTransferInformation);
          OnRackTransferBack(this, argsTransfer);
        }
      }
      catch { }
    }


    /// <summary>
    /// triggers an inventory scan (even if sensors say its not necessary).
    /// </summary>
    /// <param name="args"></param>
    void triggerScan_OnCommand(CommandEventArgs args)
    {
      // Asks the charger to rescan regardless of its own sensors; failures are ignored, and the
      // result arrives through the normal pending-inventory path of the status poll.
      lock (m_chargerCommLink.ControllerSyncObject)
      {
        if (m_chargerCommLink.Controller != null)
        {
          try
          {
            m_chargerCommLink.Controller.InventoryTrigger();
          }
          catch { }
        }
      }
    }

    /// <summary>
    /// Loads the charger's user data area from EEPROM; false when there is no controller or the
    /// load throws.
    /// </summary>
    bool TaskRestoreRackListFromEEPROM()
    {
      bool success = true;

      lock (m_chargerCommLink.ControllerSyncObject)
      {
        if (m_chargerCommLink.Controller != null)
        {
          try
          {
            m_chargerCommLink.Controller.UserDataLoad();
          }
          catch
          {
            success = false;
          }
        }
        else
          success = false;
      }
      return success;
    }

    /// <summary>
    /// Stores the user data area to EEPROM; called on Disconnect and after a full rack list write.
    /// </summary>
    bool TaskSaveRackListToEEPROM()
    {
      bool success = true;

      lock (m_chargerCommLink.ControllerSyncObject)
      {
        if (m_chargerCommLink.Controller != null)
        {
          try
          {
            m_chargerCommLink.Controller.UserDataSave();
          }
          catch
          {
            success = false;
          }
        }
        else
          success = false;
      }
      return success;
    }

    /// <summary>
    /// Rebuilds the 20-slot m_PersistentRackTypeList, one slot per shelf with null meaning no
    /// stored rack type. Slots stay null after a failed load, and after the first failed read the
    /// remaining slots are not read.
    /// </summary>
    void TaskReadPersistentRackList()
    {
      bool success = TaskRestoreRackListFromEEPROM();
      if (!success)
        m_DDKDevice.AuditMessage(AuditLevel.Warning, ChargerAuditMessages.Error_CantRestoreRackTypes);

      for (ushort i = 0; i < m_PersistentRackTypeList.Length; i++)
      {
        m_PersistentRackTypeList[i] = null;
        if (success)
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              try
              {
                uint value;
                m_chargerCommLink.Controller.UserDataGet(i, out value);
                // A stored 0 means no rack type, so it stays null.
                if (value > 0)
                  m_PersistentRackTypeList[i] = value;
              }
              catch
              {
                m_DDKDevice.AuditMessage(AuditLevel.Warning, ChargerAuditMessages.Error_CantRestoreRackTypes);
                success = false;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes all 20 slots, null as 0, stopping at the first failure; the EEPROM save follows only
    /// when every write succeeded.
    /// </summary>
    void TaskSafePersistentRackList()
    {
      bool success = true;

      for (ushort i = 0; i < m_PersistentRackTypeList.Length; i++)
      {
        if (success)
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              try
              {
                uint value = m_PersistentRackTypeList[i].HasValue ? m_PersistentRackTypeList[i].Value : 0;
                m_chargerCommLink.Controller.UserDataSet(i, value);
              }
              catch
              {
                m_DDKDevice.AuditMessage(AuditLevel.Warning, ChargerAuditMessages.Error_CantRestoreRackTypes);
                success = false;
              }
            }
          }
        }
      }

      if (success)
        TaskSaveRackListToEEPROM();
    }

    /// <summary>
    /// Writes one slot to the controller's user data without saving to EEPROM; the save happens on
    /// Disconnect or at the next full list write. shelfIdx is zero-based, so shelf A05 is index 4.
    /// </summary>
    internal void UpdatePersistenRackType(ushort shelfIdx, uint? newValue)
    {
      m_PersistentRackTypeList[shelfIdx] = newValue;

      try
      {
        uint value = m_PersistentRackTypeList[shelfIdx].HasValue ? m_PersistentRackTypeList[shelfIdx].Value : 0;
        m_chargerCommLink.Controller.UserDataSet(shelfIdx, value);
      }
      catch
      {
        m_DDKDevice.AuditMessage(AuditLevel.Warning, ChargerAuditMessages.Error_CantRestoreRackTypes);
      }
    }


    /// <summary>
    /// Rebuilds the inventory from the charger's scan results, one call per shelf until an empty
    /// position name. Each entry is merged with racks recorded as in the sampler and with
    /// persistent rack types. Runs under m_inventoryLock, locking the controller per call.
    /// </summary>
    void TaskReadInventory()
    {
      lock (m_inventoryLock)
      {
        if (m_chargerCommLink.Controller != null)
        {
          bool localError = false;
          bool orientationError = false;
          bool persistentInventoryUpdate = false;
          int emptyShelfCount = 0;

          List<InventoryPosition> newInventory
              = new List<InventoryPosition>();
          try
          {
            bool sampleWasV = false;

            lock (m_chargerCommLink.ControllerSyncObject)
            {
              if (m_chargerCommLink.Controller != null)
              {
                m_chargerCommLink.Controller.InventoryRewind();
              }
            }

            // Shelf numbers are one-based and advance once per non-empty position, so the third
            // returned position is shelf 3.
            int shelfIdx = 1;
            string invPos;
            do
            {
              bool occupied = false;
              short rackType = 0;
              string rackUb = string.Empty;
              invPos = string.Empty;
              lock (m_chargerCommLink.ControllerSyncObject)
              {
                if (m_chargerCommLink.Controller != null)
                {
                  m_chargerCommLink.Controller.InventoryNext(
                      out invPos,
                      out occupied,
                      out rackType,
                      out rackUb);
                }
              }
              if (!string.IsNullOrEmpty(invPos))
              {
                InventoryPosition invP = new InventoryPosition(
                  invPos, occupied, rackType, rackUb);

                // See if a transfer is pending
                RackTransferInformation rackInTransfer
                    = m_rackInSamplerInformation.FirstOrDefault(b => b.IndexInHotel == shelfIdx);

                // Search for rack in transfer (either in or out, as we aren't transferring onto ourselves)
                if (rackInTransfer != null)
                {
                  m_DriverInfo.DumpWithSource(cstrModuleName, "TaskReadInventory: rack index {0:d} in sampler ({1})",
                    rackInTransfer.IndexInHotel, rackInTransfer.IndexInSampler);

                  // An occupied shelf whose rack is recorded in the sampler means a rack is where
                  // the returning one must go. The cached entry then replaces the scan result, so
                  // shelf 4 reading empty while its rack is in the sampler keeps its earlier data
                  // and is not counted empty.
                  if (invP.Occupied)
                  {
                    sampleWasV = true;
                    string errorMessage
                        = string.Format(Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.
                        Error_RackReservedInSampler, shelfIdx);
                    m_DDKDevice.AuditMessage(AuditLevel.Error, errorMessage);
                  }

                  // cache rack info
                  if ((m_inventory != null) && (m_inventory.Count >= rackInTransfer.IndexInHotel))
                    invP = m_inventory[rackInTransfer.IndexInHotel - 1];
                }

                // If the rack shows as empty, we still need to update the rack list
                if (!invP.Occupied)
                {
                  // An empty shelf forgets its stored rack type, and the list is written back
                  // after the scan.
                  emptyShelfCount++;
                  m_PersistentRackTypeList[shelfIdx - 1] = null;
                  persistentInventoryUpdate = true;

                }
                else if ((invP.BarcodeFormFactor == (short)RackformFactory.NoFormfactor) && (m_inventory != null) && (m_inventory.Count >= shelfIdx))
                {
                  // An occupied shelf without a barcode form factor, where the old entry had one,
                  // means the rack was swapped, so the stored type is dropped.
                  InventoryPosition oldInvP = m_inventory[shelfIdx - 1];
                  if (oldInvP.Occupied && (oldInvP.BarcodeFormFactor != (short)RackformFactory.NoFormfactor))
                  {
                    m_PersistentRackTypeList[shelfIdx - 1] = null;
                    persistentInventoryUpdate = true;
                  }
                }

                // A shelf without a scanned form factor takes its stored rack type; stored value
                // 12 sets FormFactor to 12.
                if ((invP.FormFactor == (short)RackformFactory.NoFormfactor) && m_PersistentRackTypeList[shelfIdx - 1].HasValue
                    && m_PersistentRackTypeList[shelfIdx-1]>0)
                {
                  invP.FormFactor = Convert.ToInt16(m_PersistentRackTypeList[shelfIdx - 1].Value);
                }

                newInventory.Add(invP);

                string invStr = string.Format("Inventory {0}\t {1} \t Type: {2:d} \t UB:'{3}'",
                    invPos, occupied ? "OCC" : "EMP", (int)rackType, rackUb);
                m_DriverInfo.DumpWithSource(cstrModuleName, invStr);
                m_DDKDevice.AuditMessage(AuditLevel.Debug,
                  invStr);
                shelfIdx++;
              }
              // A negative rack type whose absolute value is a known VanquishRackTypes means the
              // rack sits the wrong way round; position "A[7]" is reported as "CH07".
              if ((rackType < 0) && System.Enum.IsDefined(typeof(VanquishRackTypes), Convert.ToInt32(-rackType)))
              { // report improper orientation
                string pos = invPos.Replace("A[", "");
                pos = pos.Replace("]", "");
                pos = string.Format("CH{0:d2}", Convert.ToInt32(pos));
                string errorMessage = string.Format(Brimerel.Vanquish.Autosampler.Properties.
                    ChargerAuditMessages.Error_Charger_Wrong_Orientation_F,
                    GetKindStringFromTypeNumber(rackType), pos);
                m_DDKDevice.AuditMessage(AuditLevel.Error, errorMessage);
                orientationError = true;
              }
            }
            while (!string.IsNullOrEmpty(invPos));

            // Runs only after the loop completed, so an exception leaves the empty-shelf count and
            // collision flag from the previous scan.
            m_prop_EmptyLevels.Update(emptyShelfCount);
            m_bShelfCollisionErrorThreat = sampleWasV;
            m_DDKDevice.AuditMessage(AuditLevel.Message, Brimerel.Vanquish.Autosampler.Properties.
              ChargerAuditMessages.Message_Charger_EndInventoryScan);
          }
          catch (LightweightControllerException exx)
          {
            localError = true;
            m_DriverInfo.DumpWithSource(cstrModuleName,
              "Inventory Scan failed: {0}\n",
              exx.Message);
          }
          catch (Exception exx)
          {
            localError = true;
            m_DriverInfo.DumpWithSource(cstrModuleName,
              "Unexpected exception in Inventory Scan: {0}\n",
              exx.Message);
          }
          finally
          {
            try
            {
              m_prop_OrientationAlert.Update(orientationError ? 1 : 0);
              // The new list is stored even after an exception, but it is cleared below in that
              // case, so callers see either a full scan or an empty inventory.
              m_inventory = newInventory;

              if (!localError)
              {
                // Only the count is written, as an indicator of workbench size.
                m_prop_ShelfType.Update(m_inventory != null ? m_inventory.Count : 1); // only used to indicate workbench size
                if (OnInventoryChanged != null)
                {
                  OnInventoryChanged(this, new InventoryChangedEventArgs(m_inventory));
                }
              }
              else
              {
                if ((m_inventory != null) && (m_inventory.Count > 0))
                {
                  m_inventory.Clear();
                }

                string reason = Brimerel.Vanquish.Autosampler.Properties
                    .ChargerAuditMessages.
                  Error_Charger_CantReadInventory;
                // The audited reason prefers a plate in the gripper over an open door, falling
                // back to a generic message.
                if (m_chargerStatus.PlateInGripper)
                {
                  reason = Brimerel.Vanquish.Autosampler.Properties.
                      ChargerAuditMessages.Error_Charger_CantReadInventory_PlateInGridder;
                }
                else if (m_chargerStatus.DoorStatus == ChargerDoorStatus.Open)
                {
                  reason = Brimerel.Vanquish.Autosampler.Properties.
                      ChargerAuditMessages.Error_Charger_CantReadInventory_DoorOpen;
                }

                m_DDKDevice.AuditMessage(AuditLevel.Error, reason);
              }

              // Writes the changed rack types back to the charger, which also saves them to EEPROM
              // when all writes succeed.
              if (persistentInventoryUpdate)
              {
                TaskSafePersistentRackList();
              }

              StringBuilder sb = new StringBuilder();
              // Debug dump of the 20 slots joined by '-', stored values as three digits and empty
              // slots as "nn", e.g. "012-nn-nn-...".
              for (int i = 0; i < m_PersistentRackTypeList.Length; i++)
              {
                if (m_PersistentRackTypeList[i].HasValue)
                  sb.AppendFormat("{0:d3}", m_PersistentRackTypeList[i].Value);
                else
                  sb.Append("nn");
                if (i < (m_PersistentRackTypeList.Length - 1)) sb.Append('-');
              }

              m_DDKDevice.AuditMessage(AuditLevel.Debug, sb.ToString());
            }
            catch
            { }
          }
        }
      }
    }

    private void TaskReadBarcode()
    {
      if (m_bIsConnected)
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            // Starts a read, then polls the reader status every 50 ms until it reports idle;
            // without a controller the loop ends on the next pass.
            m_chargerCommLink.Controller.BCRTriggerRead();
          }
        }

        bool working = false;
        bool statusFlag;
        do
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              ushort paramReaderStatus;
              m_chargerCommLink.Controller.BCRStatus(out statusFlag, out working, out paramReaderStatus);
            }
            else
            {
              working = false;
            }
          }
          Thread.Sleep(50);
        }
        while (working);

        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            string paramReadBarcode;

            // Read barcode for plate in gripper
            m_chargerCommLink.Controller.BCRNextRead(out working, out paramReadBarcode);
            // The read result is only audited, not stored in the inventory.
            m_DDKDevice.AuditMessage(AuditLevel.Message, string.Format("Barcode read: \"{0}\"", paramReadBarcode));
          }
        }
      }
    }

    private void CreateTemperatureControls()
    {
      // Temperature limits come from the configuration, 0 to 100 °C when absent; setpoint, actual,
      // minimum and maximum all share this one type.
      double minTemp = m_DriverInfo.Cfg.DoubleLimitParameter("Charger", "Temperature", "Minimum", 0.0);
      double maxTemp = m_DriverInfo.Cfg.DoubleLimitParameter("Charger", "Temperature", "Maximum", 100.0);
      ITypeDouble typeTemp = m_DriverInfo.DDK.CreateDouble(minTemp, maxTemp, 1);
      typeTemp.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCelsius);

      m_struct_Temperature = m_DDKDevice.CreateStruct("Temperature",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ChargerTemperature);
      m_prop_NominalTemp = (IDoubleProperty)m_struct_Temperature.CreateStandardProperty(StandardPropertyID.TemperatureSetpoint,
          typeTemp);
      m_prop_NominalTemp.HelpText =
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_NominalTemperature;
      m_prop_ActualTemp = (IDoubleProperty)m_struct_Temperature.CreateStandardProperty(StandardPropertyID.TemperatureValue,
          typeTemp);
      m_prop_ActualTemp.HelpText =
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ChargerTemperatureValue;

      // Reading the Temperature struct itself returns the actual temperature.
      m_struct_Temperature.DefaultGetProperty = m_prop_ActualTemp;

      m_prop_TempCtrl = m_DDKDevice.CreateBooleanProperty("TempCtrl",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_TempCtrl,
          "Off", "On");

      m_prop_MinTemp = (IDoubleProperty)m_DDKDevice.CreateProperty("MinTemperature",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_MinTemperature,
          typeTemp);
      m_prop_MinTemp.AuditLevel = AuditLevel.Verbose;

      m_prop_MaxTemp = (IDoubleProperty)m_DDKDevice.CreateProperty("MaxTemperature",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_MaxTemperature,
          typeTemp);
      m_prop_MaxTemp.AuditLevel = AuditLevel.Verbose;

      // The ready delta is limited to 0 to 10 °C; its set handler writes it to the controller and
      // reads the stored value back.
      ITypeDouble typeTempDelta = m_DriverInfo.DDK.CreateDouble(0.0, 10.0, 1);
      typeTempDelta.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCelsius);
      m_prop_TempDelta = (IDoubleProperty)m_DDKDevice.CreateProperty("ReadyTempDelta",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_TempDeviation,
          typeTempDelta);
      m_prop_TempDelta.AuditLevel = AuditLevel.Normal;
      m_prop_TempDelta.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_TempDelta_OnPreflightSetProperty);
      m_prop_TempDelta.OnSetProperty += new SetPropertyEventHandler(m_prop_TempDelta_OnSetProperty);

      m_prop_tempError = m_DDKDevice.CreateBooleanProperty("TemperatureError",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_TempError,
          "Ok", "Error");

      m_prop_TempReady = m_DDKDevice.CreateBooleanProperty("TemperatureReady",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_TempReady,
          "NotReady", "Ready");

      m_prop_DoorOpen = m_DDKDevice.CreateBooleanProperty("Door",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Charger_DoorStatus,
          "Closed", "Open");

      m_prop_tempStatus = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKDevice,
          "TemperatureStatus",
          Brimerel.Vanquish.Autosampler.Properties.Resources.HID_Temp_Status, AuditLevel.Verbose,
          typeof(ChargerTempStatus), false);
      m_prop_tempStatus.AuditLevel = AuditLevel.Verbose;
    }

    /// <summary>
    /// Writes the setpoint and reads it back, then always enables temperature control; failure to
    /// enable is audited as Abort even when the setpoint write succeeded.
    /// </summary>
    internal void OnSetNominalTemperatureProperty(double newValue)
    {
      try
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            float newVal = Convert.ToSingle(newValue);
            TaskSetMethodParameter(newVal,
                m_prop_NominalTemp,
                m_chargerCommLink.Controller.TCSetpointSet,
                m_chargerCommLink.Controller.TCSetpointGet);
          }
        }
      }
      catch (Exception exc)
      {
        m_DriverInfo.DumpWithSource(cstrModuleName,
            "Failed to set {0}: Exception: {1}",
            m_prop_NominalTemp.Name,
            exc.Message);
      }
      if (!TaskEnableTemperatureControl(true))
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_SetTempCtrl);
      }
    }

    void m_prop_TempDelta_OnSetProperty(SetPropertyEventArgs args)
    {
      // Only double values are handled; a null new value leaves the device unchanged.
      SetDoublePropertyEventArgs specArg = args as SetDoublePropertyEventArgs;
      if (specArg != null)
      {
        if (specArg.NewValue != null)
        {
          try
          {
            lock (m_chargerCommLink.ControllerSyncObject)
            {
              if (m_chargerCommLink.Controller != null)
              {
                float newVal = Convert.ToSingle(specArg.NewValue.Value);
                TaskSetMethodParameter(newVal,
                    m_prop_TempDelta,
                    m_chargerCommLink.Controller.TCAllowableDeltaSet,
                    m_chargerCommLink.Controller.TCAllowableDeltaGet);
              }
            }
          }
          catch (Exception exc)
          {
            m_DriverInfo.DumpWithSource(cstrModuleName,
                "Failed to set {0}: Exception: {1}",
                m_prop_TempDelta.Name,
                exc.Message);
          }
        }
      }
    }

    void m_prop_TempDelta_OnPreflightSetProperty(SetPropertyEventArgs args) {}

    internal void OnSetTempCtrlProperty(int newValue)
    {
      // Ignored while disconnected; any positive value enables control, 0 disables it.
      if (m_bIsConnected && !TaskEnableTemperatureControl(newValue > 0))
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_SetTempCtrl);
      }
    }

    /// <summary>
    /// Resets the minimum and maximum temperature history kept by the controller; the next status
    /// poll shows the new values.
    /// </summary>
    void m_cmd_ResetTempHist_OnCommand(CommandEventArgs args)
    {
      try
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_chargerCommLink.Controller.TCMinMaxReset();
          }
        }
      }
      catch (Exception exc)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Error,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_ResetTemperatureHistory);
        m_DriverInfo.DumpWithSource(cstrModuleName,
            "Failed to set {0}: Exception: {1}",
            m_cmd_ResetTempHist.Name,
            exc.Message);
      }
    }

    /// <summary>
    /// False when disconnected, without a controller or when the call throws; the exception is only
    /// logged.
    /// </summary>
    private bool TaskEnableTemperatureControl(bool enable)
    {
      bool success = false;

      if (m_bIsConnected)
      {
        try
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.TCEnable(enable);
              success = true;
            }
          }
        }
        catch (Exception exc)
        {
          m_DriverInfo.DumpWithSource(cstrModuleName,
              "Failed to set {0}: Exception: {1}",
              m_prop_TempCtrl.Name,
              exc.Message);
        }
      }
      return success;
    }

    internal delegate void TemperatureParameterSet(float newVal);
    internal delegate void TemperatureParameterGet(out float newVal);

    /// <summary>
    /// Writes the value, then reads it back so the property shows what the device reports rather
    /// than what was requested. Does nothing while disconnected or with a null argument.
    /// </summary>
    void TaskSetMethodParameter(float newVal, IDoubleProperty prop,
        TemperatureParameterSet setFunc,
        TemperatureParameterGet getFunc)
    {
      if (m_bIsConnected && (prop != null) && (setFunc != null) && (getFunc != null))
      {
        try
        {
          setFunc(newVal);

          // Now read back what the device has set
          TaskGetMethodParameter(prop, getFunc);
        }
        catch (Exception exc)
        {
          m_DriverInfo.DumpWithSource(cstrModuleName,
              "Failed to set {0}: Exception: {1}",
              prop.Name,
              exc.Message);
        }
      }
    }

    void TaskGetMethodParameter(IDoubleProperty prop,
        TemperatureParameterGet getFunc)
    {
      if (m_bIsConnected && (prop != null) && (getFunc != null))
      {
        try
        {
          // NaN marks "no value": if the getter leaves it untouched, the property keeps its
          // previous value.
          float newVal = System.Single.NaN;
          getFunc(out newVal);
          if (!System.Single.IsNaN(newVal))
          {
            prop.Update(Convert.ToDouble(newVal));
          }
        }
        catch (Exception exc)
        {
          m_DriverInfo.DumpWithSource(cstrModuleName,
              "Failed to get '{0}': Exception: {1}",
              prop.Name,
              exc.Message);
        }
      }
    }

    private void TaskReadSerialNumber()
    {
      if (m_prop_SerialNumber != null)
      {
        // Falls back to "Unknown" when the controller is missing or the read fails, so the
        // property is always written.
        string serialNr = "Unknown";
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if ((m_chargerCommLink != null) && (m_chargerCommLink.Controller != null))
          {
            try
            {
              string sSerialNr = string.Empty;
              m_chargerCommLink.Controller.SerialNumberGet(out sSerialNr);
              serialNr = sSerialNr;
            }
            catch { }
          }
        }
        m_prop_SerialNumber.Update(serialNr);
      }
    }

    private void TaskReadFirmwareVersion()
    {
      if (m_prop_FirmwareVersion != null)
      {
        string version = "Unknown";
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if ((m_chargerCommLink != null) && (m_chargerCommLink.Controller != null))
          {
            try
            {
              ushort major, minor;
              string timeStamp;
              m_chargerCommLink.Controller.Version(out major, out minor, out  timeStamp);
              // format the timestamp if necessary
              if (!string.IsNullOrEmpty(timeStamp) && (timeStamp.Length == 8))
              {
                // An eight-character stamp gets separators after the fourth and sixth characters:
                // "12345678" becomes "1234-5678" and then "1234-56-78".
                timeStamp = timeStamp.Insert(4, "-");
                timeStamp = timeStamp.Insert(7, "-");
              }

              // Major 1 and minor 5 give "01.05" followed by the stamp in parentheses.
              version = string.Format("{0:d2}.{1:d2} ({2})", Convert.ToInt32(major), Convert.ToInt32(minor), timeStamp);
            }
            catch { }
          }
        }
        m_prop_FirmwareVersion.Update(version);
      }
    }

    void m_cmd_ReadLogFile_OnCommand(CommandEventArgs args)
    {
      // Only one log read at a time; a second request while one runs gets a warning instead of a
      // new thread.
      if (m_bReadErrorLogRunning == true)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Warning,
            ChargerAuditMessages.Warning_ReadEventLogRunning);
      }
      else
      {
        m_bReadErrorLogRunning = true;
        Thread readErrorLogThread = new Thread(new ParameterizedThreadStart(OnTriggeredReadDeviceErrorLog));

        if (readErrorLogThread != null)
          readErrorLogThread.Start(args);
      }
    }

    void TaskReadDeviceErrorLogEntriesOnConnect()
    {
      // The flag is set here as well so a manual read cannot start while the connect-time read
      // runs.
      m_bReadErrorLogRunning = true;
      TaskReadDeviceErrorLogEntries(LightweightController.LogPositionType.ALL, true);
    }

    void OnTriggeredReadDeviceErrorLog(object obj)
    {
      CommandEventArgs cmdArgs = obj as CommandEventArgs;

      // Filter 0 means every message; 1 or a missing value keeps only messages above INFO.
      IIntParameterValue filterParamVal
          = cmdArgs.ParameterValue(cmdArgs.Command.FindParameter("Filter")) as IIntParameterValue;
      bool readAll = false; // if we flag read all, we show warning logs, too
      if (filterParamVal != null)
      {
        if (filterParamVal.Value != null)
        {
          readAll = (filterParamVal.Value.Value == 0);
        }
      }

      // TimeScope 1 reads since power-up; 0 or a missing value reads the whole log.
      IIntParameterValue scopeParamVal
          = cmdArgs.ParameterValue(cmdArgs.Command.FindParameter("TimeScope")) as IIntParameterValue;
      LightweightController.LogPositionType timeScope = LightweightController.LogPositionType.ALL;
      if (scopeParamVal != null)
      {
        if (scopeParamVal.Value != null)
        {
          timeScope = (scopeParamVal.Value.Value == 1) ? LightweightController.LogPositionType.PowerUp : LightweightController.LogPositionType.ALL;
        }
      }

      TaskReadDeviceErrorLogEntries(timeScope, readAll);
    }

    /// <summary>
    /// Seeks to the chosen start and reads entries until an INVALID type marks the end. The
    /// controller stays locked for the whole read, and the running flag is cleared in finally
    /// whatever happens.
    /// </summary>
    void TaskReadDeviceErrorLogEntries(LightweightController.LogPositionType logType, bool bAllMessages)
    {
      try
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_DDKDevice.AuditMessage(AuditLevel.Debug,
                ChargerAuditMessages.MessageCharger_Read_ServiceLogs_Start);

            m_chargerCommLink.Controller.LogSeek(logType);

            LightweightController.LogMessageType dataType;

            do
            {
              uint timestamp;
              bool morePackets;
              string logText;

              m_chargerCommLink.Controller.LogMessageGet(out dataType, out timestamp, out morePackets, out logText);
              // Long texts come in continuation packets that are appended until morePackets is
              // false.
              while (morePackets)
              {
                string moreLogText = string.Empty;
                m_chargerCommLink.Controller.LogMessageGetMore(out morePackets, out moreLogText);
                logText = logText + moreLogText;
              }

              if (bAllMessages || (dataType > LightweightController.LogMessageType.INFO))
              {
                if (dataType != LightweightController.LogMessageType.INVALID)
                {
                  // The timestamp is divided by 10 and then by 60 to give minutes; 1234 is shown
                  // as "2.057 min".
                  string msTime = string.Format("{0:f3}", timestamp / 10.0 / 60.0);
                  m_DDKDevice.AuditMessage(AuditLevel.Debug, "[" + dataType.ToString() + "](" + msTime + " min) " + logText);
                }
              }
            }
            while (dataType != LightweightController.LogMessageType.INVALID);

            m_DDKDevice.AuditMessage(AuditLevel.Debug, ChargerAuditMessages.MessageCharger_Read_ServiceLogs_End);
          }
        }
      }
      catch (Exception exc)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Debug, ChargerAuditMessages.Error_Charger_Read_ServiceLogs);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.Message);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, exc.StackTrace);
      }
      finally
      {
        m_bReadErrorLogRunning = false;
      }
    }


    void m_prop_LightMode_OnSetProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs specArg = args as SetIntPropertyEventArgs;
      if (m_bIsConnected && (specArg != null))
      {
        // Unknown enum values are ignored without a message.
        if ((specArg.NewValue != null) && Enum.IsDefined(typeof(LightweightController.LightingMode),
            specArg.NewValue))
        {
          try
          {
            LightweightController.LightingMode lightMode
                = (LightweightController.LightingMode)specArg.NewValue.Value;

            lock (m_chargerCommLink.ControllerSyncObject)
            {
              if (m_chargerCommLink.Controller != null)
              {
                m_chargerCommLink.Controller.LightingModeSet(lightMode);
                // Reads the mode back so the property shows what the charger applied.
                TaskUpdateLightMode();
              }
            }
          }
          catch (Exception exc)
          {
            m_DriverInfo.DumpWithSource(cstrModuleName,
                "Failed to set {0}: Exception: {1}",
                m_prop_LightMode.Name,
                exc.Message);
          }
        }
      }
    }

    void TaskUpdateLightMode()
    {
      try
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            LightweightController.LightingMode lightMode;
            m_chargerCommLink.Controller.LightingModeGet(out lightMode);

            m_prop_LightMode.Update(Convert.ToInt32(lightMode));
          }
        }
      }
      catch (Exception exc)
      {
        m_DriverInfo.DumpWithSource(cstrModuleName,
            "Failed to set {0}: Exception: {1}",
            m_prop_LightMode.Name,
            exc.Message);
      }
    }

    /// <summary>
    /// Clears the mover error first, then the temperature controller error only when the cached
    /// status shows one; each failure is audited separately.
    /// </summary>
    private void TaskClearError()
    {
      try
      {
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_chargerCommLink.Controller != null)
          {
            m_chargerStatus.ClearError();
          }
        }
      }
      catch (Exception x)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_ClearError);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }

      if (m_chargerStatus.TemperatureStatus == ChargerTempStatus.Error)
      {
        try
        {
          lock (m_chargerCommLink.ControllerSyncObject)
          {
            if (m_chargerCommLink.Controller != null)
            {
              m_chargerCommLink.Controller.TCErrorClear();
            }
          }
        }
        catch (Exception x)
        {
          m_DDKDevice.AuditMessage(AuditLevel.Abort,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_ClearErrorTempControl);
          m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
        }
      }
    }

    /// <summary>
    /// Brings the module back from an emergency stop or failed transfer: drops queued steps, clears
    /// errors, unlocks the carousel, re-enables the queue and forgets racks recorded as in the
    /// sampler.
    /// </summary>
    internal void Reset()
    {
      try
      {
        ClearChargerActionQueue();            // Stop Charger trigger timer
        TaskClearError();                    // Emit send ClearError command
        TaskLockCarousel(0);                  // Unlock Vanquish Sampler carousel
        m_bIsEmergencyStopTriggered = false; // Rearm Charger queue
        m_bTransferInProgress = false;       // Clear transfer state
        m_rackInSamplerInformation.Clear();  // Clear rack in sampler list
        m_prop_RackInTransfer.Update(0); // Update UI
        m_bShelfCollisionErrorThreat = false; // Avoid Threat messages preconditions in sample track
      }
      catch (Exception x)
      {
        m_DDKDevice.AuditMessage(AuditLevel.Abort,
            Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Reset);
        m_DDKDevice.AuditMessage(AuditLevel.Debug, "Exception message: " + x.Message);
      }
    }
    /// <summary>
    /// Only the four limit switch codes get a text from the ChargerErrorMessages resources; every
    /// other non-zero code is reported as unexpected with an empty text. Both report the code plus
    /// 6000.
    /// </summary>
    private void IssueAuditTrailError(LightweightController.ModuleErrorCodes code)
    {
      string errorText = string.Empty;
      switch (code)
      {
        case LightweightController.ModuleErrorCodes.NoError:
          return;
        case LightweightController.ModuleErrorCodes.LIMSW_DECEL:
        case LightweightController.ModuleErrorCodes.LIMSW_IMDIATE:
        case LightweightController.ModuleErrorCodes.LIMSW_OPPOSITE:
        case LightweightController.ModuleErrorCodes.LIMSW_UNEXPECT:
          {
            try
            { // Check for defined error code
              // The resource key is the enum name of the cached error code; a missing resource or
              // lookup failure leaves the text empty, and the finally block still audits the
              // error.
              int? intCode = Convert.ToInt32(code);
              if (Enum.IsDefined(typeof(LightweightController.ModuleErrorCodes), intCode))
              {
                ResourceManager rmErrors =
                  new ResourceManager("Brimerel.Vanquish.Autosampler.Properties." +
                  "ChargerErrorMessages", this.GetType().Assembly);

                // Set defined name               
                string sCmdName = Enum.GetName(typeof(LightweightController.ModuleErrorCodes),
                                                 m_chargerStatus.ErrorCode);
                errorText = rmErrors.GetString(sCmdName);
              }
            }
            catch { }
            finally
            {
              string desc =
                  string.Format(Brimerel.Vanquish.Autosampler.Properties.
                    ChargerAuditMessages.Error_Charger_ReportsError_F,
                      Convert.ToInt32(m_chargerStatus.ErrorCode) + 6000,
                      errorText);
              m_DDKDevice.AuditMessage(AuditLevel.Abort, desc);
            }
            return;
          }
      }

      string descUnknown = string.Format(Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_UnexpectedError_F,
        Convert.ToInt32(m_chargerStatus.ErrorCode) + 6000,
        errorText);
      m_DDKDevice.AuditMessage(AuditLevel.Abort, descUnknown);
    }

    internal string GetKindStringFromTypeNumber(short number)
    {
      string kindString;

      // A negative number (wrong orientation) uses its absolute value, so -3 and 3 give the same
      // kind.
      short rackCode = number > 0 ? number : (short)(-number);

      if (Enum.IsDefined(typeof(VanquishRackTypes), Convert.ToInt32(rackCode)))
      {
        switch ((VanquishRackTypes)rackCode)
        {
          case VanquishRackTypes.Eppendorf40:
          case VanquishRackTypes.WellPlate96:
          case VanquishRackTypes.WellPlate384:
          case VanquishRackTypes.WellPlate24:
            {
              kindString = Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Plate; break;
            }
          case VanquishRackTypes.BrimerelVial54:
          case VanquishRackTypes.BrimerelVial96_6mm:
          case VanquishRackTypes.BrimerelVial96_7mm:
          case VanquishRackTypes.BrimerelVial96_8mm:
          case VanquishRackTypes.BrimerelVial16:
          case VanquishRackTypes.BrimerelVial9:
          case VanquishRackTypes.BrimerelVial48:
          case VanquishRackTypes.WatersVial48:
            { kindString = Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Rack; break; }
          default:
            { kindString = Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Rack;  break; }
        }
      }
      else
      {
        kindString = Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Rack;
      }

      return kindString;
    }

    void m_DDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
    {
      // A door change counts only if it happens after this sequence started.
      m_bDoorChangeInSequence = false; // start with clean flag

      Monitor.Enter(m_bfpSyncObj);
      try
      {
        // An exception here leaves the slot unchanged and is swallowed.
        m_currentBPf[GetBpfIndexFromInstrumentID(args.SequencePreflight.InstrumentID)] =
            args.SequencePreflight;
      }
      catch { /* BPF length will be zero in that case */ }
      finally
      {
        Monitor.Exit(m_bfpSyncObj);
      }
    }

    void m_DDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
    {
      Monitor.Enter(m_bfpSyncObj);
      try
      { // clear reference
        m_currentBPf[GetBpfIndexFromInstrumentID(args.SequencePreflight.InstrumentID)] = null;
      }
      catch { }
      finally
      {
        Monitor.Exit(m_bfpSyncObj);
      }

      // Check on oportunity to run inventory scan
      if (m_bDoorChangeInSequence)
      {
        // The scan runs on its own thread because it may wait up to C_MAX_IDLE_SEC for transfers
        // to finish.
        m_bDoorChangeInSequence = false;

        Thread objThreadForInventoryScan =
          new Thread(RunPendingInventoryScanFunc);
        objThreadForInventoryScan.Start();
      }
    }

    // Starts an inventory scan if a door change runs out of device transfer actions
    internal void RunPendingInventoryScanFunc(object obj)
    {
      // Wait up to five minutes for pending transfers
      DateTime sTime = System.DateTime.Now;
      // Waits while a transfer runs or racks are recorded as in the sampler, since a scan with
      // racks away would misreport their shelves.
      double idleSeconds = 0.0;
      do
      {
        Thread.Sleep(100);
        idleSeconds = (System.DateTime.Now - sTime).TotalSeconds;
      }
      while (idleSeconds < C_MAX_IDLE_SEC && ((TransferInProgress || m_rackInSamplerInformation.Count > 0)));

      // When the wait ran out, no scan is triggered at all.
      if (idleSeconds < C_MAX_IDLE_SEC)
      {
        //start inventory scan
        lock (m_chargerCommLink.ControllerSyncObject)
        {
          if (m_bIsConnected && (m_chargerCommLink.Controller != null))
          {
            try
            {
              m_chargerCommLink.Controller.InventoryTrigger();
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Reports a charger in error for every batch preflight, and an unpowered motor only for ready
    /// checks that are not pre-execution checks and only while no sequence is running.
    /// </summary>
    void m_DDKDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
    {
      if (m_prop_Error!=null)
      {
        if (m_prop_Error.Value!=null)
        {
          if (m_prop_Error.Value>0 )
          {
            m_DDKDevice.AuditMessage(AuditLevel.Abort,
              Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_InErrorCondition);
          }
        }
      }
      if ((args != null) && (args.BatchPreflight != null) && (args.BatchPreflight.Entries != null) && (args.BatchPreflight.Entries.Count > 0)
                && (args.BatchPreflight.Entries[0] != null) && (args.BatchPreflight.Entries[0].RunContext != null)
                && args.BatchPreflight.Entries[0].RunContext.IsReadyCheck
                && !args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck
                && !this.m_DriverInfo.Main.IsSequenceRunning)
      {
        if (m_prop_MotorPower != null)
        {
          if (m_prop_MotorPower.Value != null)
          {
            if (m_prop_MotorPower.Value == 0)
            {
              m_DDKDevice.AuditMessage(AuditLevel.Abort,
                Brimerel.Vanquish.Autosampler.Properties.ChargerAuditMessages.Error_Charger_Unpowered);
            }
          }
        }
      }
    }

    #endregion

    #region Helpers & Proxys

    /// <summary>
    /// Null actions are ignored; exceptions from the queue are swallowed, so a failed enqueue is
    /// silent.
    /// </summary>
    private void AddChargerAction(ChargerAction action)
    {
      try
      {
        lock (m_chargerActionsQueueSyncObj)
        {
          if ((m_chargerActions != null) && (action != null))
          {
            m_chargerActions.Enqueue(action);
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reads the count under the queue lock; returns 0 if the queue is null or throws.
    /// </summary>
    private int NumberOfPendingChargerActions
    {
      get
      {
        lock (m_chargerActionsQueueSyncObj)
        {
          try
          {
            return (m_chargerActions != null) ? m_chargerActions.Count : 0;
          }
          catch
          {
            return 0;
          }
        }
      }
    }

    /// <summary>
    /// Dequeues under the lock and returns null when the queue is empty, so callers must check for
    /// null.
    /// </summary>
    private ChargerAction GetNextChargerAction()
    {
      lock (m_chargerActionsQueueSyncObj)
      {
        try
        {
          return ((m_chargerActions != null) && (m_chargerActions.Count > 0))
            ? m_chargerActions.Dequeue() : null;
        }
        catch
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Returns the head without removing it; the action timer uses this to decide before dequeuing.
    /// </summary>
    private ChargerAction PeekNextChargerAction()
    {
      lock (m_chargerActionsQueueSyncObj)
      {
        try
        {
          return ((m_chargerActions != null) && (m_chargerActions.Count > 0))
            ? m_chargerActions.Peek() : null;
        }
        catch
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Drops every pending step; steps already running on the controller are not affected.
    /// </summary>
    private void ClearChargerActionQueue()
    {
      lock (m_chargerActionsQueueSyncObj)
      {
        try
        {
          if (m_chargerActions != null)
          {
            m_chargerActions.Clear();
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Example: with two samplers on different instruments, an ID matching sampler 1's instrument
    /// gives slot 1 and any other ID gives slot 0.
    /// </summary>
    private int GetBpfIndexFromInstrumentID(InstrumentID id)
    {
      // Non-configured sampler never matches the InstrumentID index [0]
      // If configured, but InstrumentID being equal the sampler description, index assigned is [1] 
      if ((m_mainDev.SamplerDevice(1) != null) && ((int)m_mainDev.SamplerDevice(1).Instrument == (int)id)
          && (m_mainDev.SamplerDevice(1).Instrument != m_mainDev.SamplerDevice(0).Instrument))
        return 1;
      else
        return 0;
    }

    // collection of data to transmit side information
    private class TrayCollisionThreatParam
    {
      /// <summary>
      /// Carries the rack index and prepared abort message of a CheckTrayCollisionThreat step from
      /// the queueing thread to the action timer.
      /// </summary>
      internal string ErrorMessage { get; private set; }

      internal int RackIdx { get; private set; }

      internal TrayCollisionThreatParam(int rackIdx, string errorMessage)
      {
        RackIdx = rackIdx;
        ErrorMessage = errorMessage;
      }
    }
    #endregion
  }
}
