using System;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{

  /// <summary>
  /// No explicit values, so Disconnected is 0 and is what a default-initialized field holds.
  /// Inserting a member shifts the value of every member after it.
  /// </summary>
  internal enum ChargerStatusEN
  {
    Disconnected,
    Idle,
    Busy,
    DoorOpen,
    InventoryScan,
    Unpowered,
    Error,
    PendingInventory,
    NotConnected,
    Emergency,
  }

  /// <summary>
  /// Available Task IDs to perform in the Charger control
  /// </summary>
  [System.Flags]
  internal enum ChargerWaitFlags
  {
    /// <summary>
    /// Each wait condition owns one bit so several can be requested together, e.g. WaitSafePosition
    /// | WaitDoorClosed = 3. NoWait is zero, so HasFlag(NoWait) is true for every value; test it
    /// with equality instead.
    /// </summary>
    NoWait                          = 0,
    WaitSafePosition                = 1,
    WaitDoorClosed                  = 2,
    WaitForVanquishSamplerIdle      = 4,
    WaitForVanquishSamplerMove      = 8,
    WaitChargerIdle                 = 16,
    /// <summary>
    /// The next free bit is 64. A new flag needs an unused power of two, or it will alias a
    /// combination of existing flags.
    /// </summary>
    WaitForMoveTaskFinished         = 32
  }

  /// <summary>
  /// Sequential codes written in hex, not bit masks. MoveTo (0x0003) is its own action and not Home
  /// | Park, so these values must not be OR-ed together.
  /// </summary>
  internal enum ChargerActionAtoms
  {
    /// <summary>
    /// None is zero, so a default-initialized action field means no action.
    /// </summary>
    None                           = 0x0000,
    Home                           = 0x0001,
    Park                           = 0x0002,
    MoveTo                         = 0x0003,
    TransferTray                   = 0x0004,
    MoveSafe                       = 0x0005,
    Power                          = 0x0006,
    CheckError                     = 0x0007,
    PrepareVanquishSamplerForTray  = 0x0008,
    ReadBarcode                    = 0x0009,
    SendTransferInfo               = 0x000A,
    SignalizeTransferCompleted     = 0x000B,
    TransferBackCompleted          = 0x000C,

    /// <summary>
    /// C# lets enum members share a value without a compiler error, so a new atom must take an
    /// unused code such as 0x000F.
    /// </summary>
    CheckShelfCollisionThreat      = 0x000D,
    CheckTrayCollisionThreat       = 0x000E
  }

  /// <summary>
  /// Description for the Vanquish sampler Door positions.
  /// </summary>
  public enum ChargerDoorStatus
  {
    /// <summary>
    /// The door is not initialized
    /// </summary>
    Unknown,
    /// <summary>
    /// Door in open position.
    /// </summary>
    Open,
    /// <summary>
    /// Door in closed position.
    /// </summary>
    Closed,
    NotSupported,
  }


  /// <summary>
  /// Error codes reported by the lightweight controller.
  /// </summary>
  public enum ChargerModuleErrorCodes
  {
    /*  low-level */

    /// <summary>
    /// This indicates no error, and is never sent to the controller, 
    /// but is reported as the completion code by a  before it sends the command 
    /// </summary>
    Success            = 0x1770 /*6000*/,

    /// <summary>
    /// A low level transport I/O operation failed. 
    /// This         code itself will not normally be returned by the LW controller. 
    /// </summary>
    TransportIO = 0x1771, /*6001*/

    /// <summary>
    /// <see cref="TransportIO"/>
    /// </summary>
    TransportTxIO = 0x1772, /*6002*/

    /// <summary>
    /// <see cref="TransportIO"/>
    /// </summary>
    TransportRxIO = (0x1770 + 3) /*6003*/ ,

    /// <summary>
    /// transport operation timed out 
    /// </summary>
    TimedOut = 0x1774 /*6004*/,

    /// <summary>
    /// packet had an invalid checksum 
    /// </summary>
    Checksum = 0x1775 /*6005*/,

    /// <summary>
    /// received  command sequence was invalid (we've likely gotten out of 
    /// sync with  controller and will need to reopen connection) 
    /// </summary>
    Sequence = 0x1776 /*6006*/,

    /// <summary>
    /// controller doesn't know  command 
    /// </summary>
    UnknownCommand = (0x1770 + 0x10) /*6016*/ ,

    /// <summary>
    /// an incomplete command packet was sent (command should be at least 3 
    /// bytes) 
    /// </summary>
    ShortCommandPacket = (0x1770 + 0x10 +1) /*6017*/ ,

    /// <summary>
    /// an incomplete result packet was received (packet should be at least 5 
    /// bytes) 
    /// </summary>
    ShortResultPacket = (0x1770 + 0x10 + 2)/*6018*/ ,

    /*  command-specific */

    /// <summary>
    /// command is not implemented on this controller 
    /// </summary>
    Unimplemented = (0x1770 + 32) /*6032*/ ,

    /// <summary>
    /// passed an invalid parameter 
    /// </summary>
    InvalidArg = (0x1770 + 32 + 1) /*6033*/ ,


    /// <summary>
    /// data for specified key doesn't exist 
    /// </summary>
    NoKey = (0x1770 + 32 + 2) /*6034*/ ,

    /// <summary>
    /// there is no hubport found 
    /// </summary>
    NoHub = (0x1770 + 32 + 3) /*6035*/ ,

    /// <summary>
    /// hub is in error state 
    /// </summary>
    HubError = (0x1770 + 32 + 4) /*6036*/ ,

    /// <summary>
    /// operation cannot be performed in  current mode of operation 
    /// </summary>
    IncorrectMode = (0x1770 + 32 + 5) /*6037*/ ,

    /// <summary>
    /// no room available in the command queue for this command 
    /// </summary>
    QueueFull = (0x1770 + 32 + 6) /*6038*/ ,

    /// <summary>
    /// the system has been halted (e.g. motion aborted); command is illegal 
    /// in this state 
    /// </summary>
    Halted = (0x1770 + 32 + 7) /*6039*/ ,

    /// <summary>
    /// internal error pertaining to hub power supply 
    /// </summary>
    NoDriveVoltage = (0x1770 + 32 + 8) /*6040*/ ,

    /// <summary>
    /// the LW controller can't communicate with an attached module 
    /// </summary>
    ModuleCommError = (0x1770 + 32 + 9) /*6041*/ ,

    /// <summary>
    /// the LW controller's communication with an attached module has become 
    /// inconsistent in some way 
    /// </summary>
    ModuleProtocolError = (0x1770 + 32 + 10) /*6042*/ ,

    /// <summary>
    /// a motion error occurred (motor didn't reach its desired final state) 
    /// </summary>
    MotionError = (0x1770 + 32 + 11) /*6043*/ ,

    /// <summary>
    /// error detected in a hardware component 
    /// </summary>
    MotorHardwareError = (0x1770 + 32 + 12) /*6044*/ ,

    /// <summary>
    /// indicates 4th axis is not ready 
    /// </summary>
    NotReady = (0x1770 + 32 + 13) /*6045*/ ,

    /// <summary>
    /// tray/object is missing from gripper 
    /// </summary>
    MissingObjectInGripper = (0x1770 + 32 + 14) /*6046*/ ,

    /// <summary>
    /// unexpected tray/object is in gripper 
    /// </summary>
    UnexpectedObjectInGripper = (0x1770 + 32 + 15) /*6047*/ ,

    /// <summary>
    /// BCR is not ready (may be a mode problem) 
    /// </summary>
    BCRNotReady = (0x1770 + 32 + 16) /*6048*/ ,

    /// <summary>
    /// in error state (can be cleared) 
    /// </summary>
    InErrorState = (0x1770 + 32 + 17) /*6049*/ ,

    /// <summary>
    /// an assortment of problems encountered while homing - I/O error, 
    /// unexpected state of some sensor detector, bad command feedback, ... 
    /// </summary>
    HomingError = (0x1770 + 32 + 18) /*6050*/ ,

    /// <summary>
    /// module is not calibrated 
    /// </summary>
    NotCalibrated = (0x1770 + 32 + 19) /*6051*/ ,

    /// <summary>
    /// index detector indicates that the axis is not at an expected index 
    /// position.  This may be transient (power recycle remidies), or 
    /// indicate a more permenant problem. 
    /// </summary>
    IndexAtWrongPosition = (0x1770 + 32 + 20) /*6052*/ ,

    /// <summary>
    /// system is locked out from executing user commands - typically a 
    /// service mode lockout after Diagnostic() 
    /// </summary>
    MaintenanceLockout = (0x1770 + 32 + 21) /*6053*/ ,

    /// <summary>
    /// location "DB" is out of reserved room 
    /// </summary>
    LocDBFull = (0x1770 + 64) /*6064*/,

    /// <summary>
    /// there is no location with the specified name 
    /// </summary>
    LocationNotFound = (0x1770 + 64 + 1) /*6065*/ ,

    /// <summary>
    /// the specified location name already exists (or), if passed as the new 
    /// name of a LocationRename operation, then the new/target name is a 
    /// duplicate of existing name 
    /// </summary>
    LocationExists = (0x1770 + 64 + 2) /*6066*/ ,

    /// <summary>
    /// the DB inventory commands are not enabled on the device 
    /// </summary>
    InventoryManagementNotEnabled = (0x1770 + 64 + 3) /*6067*/,

    /// <summary>
    /// InventoryNext called too early 
    /// </summary>
    InventoryNotDone = (0x1770 + 64 + 4) /*6068*/ ,

    /// <summary>
    /// inventory failed because LW password changed during InventoryTrigger 
    /// </summary>
    InventoryHasChanged = (0x1770 + 64 + 5) /*6069*/ ,

    /// <summary>
    /// device has no eeprom or unable to detect eeprom 
    /// </summary>
    NoEEPROM = (0x1770 + 112) /*6112*/ ,

    /// <summary>
    /// config data has not been stored, factory default values will be used  
    /// </summary>
    NoConfigData = (0x1770 + 112 + 1) /*6113*/ ,

    /// <summary>
    /// eeprom appears to be full 
    /// </summary>
    EEPROMEndOfMedia = (0x1770 + 112 + 2) /*6114*/ ,


    /*  fatal */
    /// <summary>
    /// used only in status responses 
    /// </summary>
    ResetByWatchdog = (0x1770 + 112 + 3 + 10) /*6125*/ ,

    /// <summary>
    /// failure requiring device reset - see subsequent status  responses for  
    /// cause 
    /// </summary>
    Fatal = (0x1770 + 112 + 3 + 11) /*6126*/ ,

    /// <summary>
    /// raised during software development 
    /// </summary>
    Frinked = (0x1770 + 112 + 3 + 12) /*6127*/,       
  }

  /// <summary>
  /// Description for the temp. ok or error states
  /// </summary>
  public enum ChargerTempErrors
  {
    /// <summary>
    /// Temp ok.
    /// </summary>
    Ok,
    /// <summary>
    /// Temp module is shutting down
    /// </summary>
    Shutdown,
    /// <summary>
    /// Voltage error
    /// </summary>
    VoltageError,
    /// <summary>
    /// Cabinet under temp error.
    /// </summary>
    CabinetUnderTemp,
    /// <summary>
    /// Cabinet over temp error
    /// </summary>
    CabinetOverTemp,
    /// <summary>
    /// Heatsink under temp error
    /// </summary>
    HeatsinkUnderTemp,
    /// <summary>
    /// Heatsink over temp error
    /// </summary>
    HeatsinkOverTemp,
    /// <summary>
    /// Ambient under temp error
    /// </summary>
    AmbientUnderTemp,
    /// <summary>
    /// Ambient over temp error
    /// </summary>
    AmbientOverTemp,
    /// <summary>
    /// Excessive gradient
    /// </summary>
    ExcessiveGradient,
    /// <summary>
    /// Sensor failure
    /// </summary>
    SensorFailure,
    /// <summary>
    /// Internal error
    /// </summary>
    InternalError
  }

  /// <summary>
  /// Description for the Temp. module status states (after Start).
  /// </summary>
  public enum ChargerTempStatus
  {
    /// <summary>
    /// No response yet.
    /// </summary>
    Unknown,
    /// <summary>
    /// Cooling.
    /// </summary>
    Cooling,
    /// <summary>
    /// Heating
    /// </summary>
    Heating,
    /// <summary>
    /// At setpoint.
    /// </summary>
    AtSetpoint,
    /// <summary>
    /// Error
    /// </summary>
    Error
  }

  /// <summary>
  /// Connection and error states of the charger control.
  /// </summary>
  public enum ChargerControlErrors
  {
    /// <summary>
    /// Not Connected
    /// </summary>
    Disconnected = 0,
    /// <summary>
    /// Connected
    /// </summary>
    Connected = 1,
    /// <summary>
    /// IO Error
    /// </summary>
    IOError = 2,
    /// <summary>
    /// LWControllerError
    /// </summary>
    LWControllerError = 3,
    /// <summary>
    /// Unknown Error is generally fatal and should not happen
    /// </summary>
    UnknownError = 4,
  }

}//Brimerel.Vanquish.Autosampler.ChargerControl
