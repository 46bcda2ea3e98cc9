using System;

namespace Brimerel.Vanquish.Autosampler.Modules
{
  /// <summary>
  /// List of Injection Wash Mode enums
  /// </summary>
  public enum InjectWashModeEN
  {
    /// <summary>
    /// Needle wash before aspirate and after dispense switched off.
    /// </summary>
    NoWash,

    /// <summary>
    /// Needle wash before aspirate switched on.
    /// </summary>
    BeforeDraw,

    /// <summary>
    /// Needle wash after dispense switched on.
    /// </summary>
    AfterDraw,

    /// <summary>
    /// Needle wash before aspirate and after dispense switched on.
    /// </summary>
    Both,
  }

  /// <summary>
  /// List of Injection Wash Up modes.
  /// </summary>
  public enum InjectWashUpMode
  {
    /// <summary>
    /// Moving needle above Wash port by constant fast speed at end of injection wash
    /// </summary>
    Normal,

    /// <summary>
    /// Moving needle above Wash port by constant high speed at end of injection wash
    /// </summary>
    Fast,

    /// <summary>
    /// Moving needle above Wash port by speed specified for inject wash up
    /// </summary>
    ControlledByInjectWashUpSpeed
  }

  /// <summary>
  /// Integer Enumerator describing the valve position.
  /// </summary>
  public enum SamplerValvePositions
  {
    /// <summary>
    /// Indicates the postion cannot be determined right now.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// The Valve is in Bypass position, 
    /// i.e. there is an active connection between ports 6 and 1 of the valve.
    /// </summary>
    Bypass,

    /// <summary>
    /// The Valve is in Inject position, 
    /// i.e. there is an active connection between ports 6 and 2 of the valve.
    /// </summary>
    Inject,

    /// <summary>
    /// The Valve is between the two defined positions. Valid connection may not be available.
    /// </summary>
    Moving,
    Load = Bypass,
  }

  /// <summary>
  /// Integer Enumerator describing the sampler status.
  /// Every status has a trailing/leading hex digit 'always' zero. Therefore they can jointly represent
  /// multi-level descriptions: e.g. in combination with a further status like error flag.
  /// </summary>
  public enum SamplerStatus
  {
    /// <summary>
    /// Sampler is disconnected.
    /// </summary>
    Disconnected = -1,

    /// <summary>
    /// The Sampler has not undergone an initialization sequence yet.
    /// </summary>
    NotInitialized = 0x00,

    /// <summary>
    /// Initialization in progress.
    /// </summary>
    Initializing = 0x01,

    /// <summary>
    /// The Sampler in an defined error state.
    /// </summary>
    Error = 0x02,

    /// <summary>
    /// Hardware is performing a major coordinate-transformer movement.
    /// </summary>
    MovingTable = 0x03,

    /// <summary>
    /// Device has completed all commands in the command queue and is ready for more commands.
    /// </summary>
    Idle = 0x10,

    /// <summary>
    /// A concurrent command seqeunce executes preparatory work: e.g. arrange mixing
    /// </summary>
    Preparing = 0x20,

    /// <summary>
    /// Needle is moving to vial to draw/aspirate sample.
    /// </summary>
    MoveToVial = 0x33,

    /// <summary>
    /// Needle is drawing sample.
    /// </summary>
    Aspirate = 0x43,

    /// <summary>
    /// Needle is moving above injection port.
    /// </summary>
    MoveToPort = 0x50,

    /// <summary>
    /// Needle is ready to be inserted in injection port.
    /// </summary>
    Inject = 0x60,

    /// <summary>
    /// Needle is washing/purging.
    /// </summary>
    Wash = 0x70,

    /// <summary>
    /// Needle is cleaning inside of injection port.
    /// </summary>
    Clean = 0x80,

    /// <summary>
    /// Maintenance mode.
    /// </summary>
    InService = 0x90,

    /// <summary>
    /// Needle is purging.
    /// </summary>
    Purge = 0xA0,

    /// <summary>
    /// Any Tray connection to cartouche is removed.
    /// </summary>
    Undocked = 0xB0,

    /// <summary>
    /// The Sampler has temporarily suspended its activities as it is waiting for external activities to complete.
    /// </summary>
    CollectWait = 0xC0,

    /// <summary>
    /// The Sampler is performing the delivery of a requested sample tray by the charger.
    /// </summary>
    CollectDeliver = 0xD0,

    /// <summary>
    /// The Sampler has parked a delivered sample tray by the charger.
    /// </summary>
    CollectHome = 0xE0,

    /// <summary>
    /// The Sampler is performing a sampler specific workflow.
    /// </summary>
    UserDefinedProgram = 0xF0,

    /// <summary>
    /// The Sampler is performing diagnostic actions.
    /// </summary>
    Diagnostic = 0xFF,

    /// <summary>
    /// The Sampler is performing a tray barcode scanner check.
    /// </summary>
    BarcodeScan = 0x010000,

    /// <summary>
    /// The Sampler is aligning its charger tray to the supplied one.
    /// </summary>
    ChargerAlign = 0x020000,

    /// <summary>
    /// The Sampler has hold an idle tray after UDP execution when there was busy tray
    /// at the external charger.
    /// </summary>
    WaitingCarouselFree = 0x030000,
    IsUndocked = Undocked,
  }

  /// <summary>
  /// Enum describing valve short-cuts
  /// </summary>
  public enum ValveDesigns
  {
    /// <summary>
    /// Standard is 0, so an unset valve design reads as Standard.
    /// </summary>
    Standard = 0,

    /// <summary>
    /// Valve design Hook-C
    /// </summary>
    HookC = 1,

    /// <summary>
    /// Valve design Hook-N
    /// </summary>
    HookN = 2,

    /// <summary>
    /// Valve design Hook-HF
    /// </summary>
    HookHF = 3,
    Mudra14 = 4,
    /// <summary>The last design (for range checks).</summary>
    Last = Mudra14,
  }

  /// <summary>
  /// Presets for the tray shake amplitude.
  /// </summary>
  public enum TrayShakeAmplitudes
  {
    /// <summary>
    /// Only a default is named. A C# enum accepts any int, so other amplitudes can be passed by
    /// cast, e.g. (TrayShakeAmplitudes)50.
    /// </summary>
    Default = 30,
  }

  /// <summary>
  /// Presets for the tray shake cycles.
  /// </summary>
  public enum TrayShakeCycles
  {
    /// <summary>
    /// Zero cycles means no shaking. Default is 30 here as in TrayShakeAmplitudes, but the two
    /// enums are separate types.
    /// </summary>
    Off = 0,
    Default = 30,
  }

  /// <summary>
  /// Available inject response links
  /// </summary>
  public enum EInjectResponseLink
  {
    /// <summary>
    /// Relays are numbered from zero, so the value is the relay number minus one: Relay1 = 0,
    /// Relay2 = 1. Deactivated and Unknown follow at 2 and 3.
    /// </summary>
    Relay1 = 0,

    Relay2 = 1,

    Deactivated = 2,

    Unknown = 3
  }

  /// <summary>
  /// Indicates which autosampler could logically be present
  /// from the Chromeleon point of view and is checked for presence before starting different operations.
  /// </summary>
  public enum EInjectionUnitLocation
  {
    /// <summary>
    /// Represents the right SamplerUnit.
    /// </summary>
    Right = 0,

    /// <summary>
    /// Represents the left SamplerUnit of a dual-channel autosampler.
    /// </summary>
    Left  = 1,
    Internal = Right,
    External = Left,
  }


  /// <summary>
  /// Vanquish cabin regulation modes
  /// </summary>
  internal enum CabinRegulationMode
  {
    /// <summary>
    /// RightSink 0 and LeftSink 1 follow the same order as EInjectionUnitLocation, where Right is 0
    /// and Left is 1.
    /// </summary>
    RightSink = 0,

    LeftSink = 1,

    Air = 2,

    Average = 3,
  }


  /// <summary>
  /// Description for the sample preparation status.
  /// </summary>
  public enum SamplePreparationStatus
  {
    /// <summary>
    /// Idle is 0 and the progress states take 1 to 4 implicitly (Initiated 1, Running 2,
    /// WaitingForInjectTime 3, WaitingForInjectResponse 4). The error states sit at 254 and 255,
    /// which leaves room for new progress states in between.
    /// </summary>
    Idle = 0,

    SamplePrepInitiated,

    SamplePrepRunning,

    WaitingForInjectTime,

    WaitingForInjectResponse,

    /// <summary>
    /// Both error states are at the top of the byte range, so a value of 254 or more marks an
    /// error.
    /// </summary>
    MissingVialErrorOccurred = 254,

    SamplePrepErrorOccurred = 255,
    /// <summary>The sampling has ended and the injection waits for its valve switch (the synced inject's state).</summary>
    SamplePrepFinished = WaitingForInjectResponse,
    /// <summary>No preparation has run the injection's program.</summary>
    Pending = Idle,
  }

  /// <summary>
  /// Available inject optimization settings.
  /// </summary>
  public enum InjectOptimizationModes
  {
    /// <summary>
    /// Optimization off.
    /// </summary>
    Off = 0,

    /// <summary>
    /// Optimize speed by firmware.
    /// </summary>
    Firmware = 1,

    /// <summary>
    /// Optimize speed by software.
    /// </summary>
    Software = 2
  }


  /// <summary>
  /// Vanquish Rack Types
  /// </summary>
  internal enum VanquishRackTypes
  { 
    /// <summary>
    /// Empty (-1) means no rack at the position. Unknown is 0 and so is the default, which means an
    /// unset field reads as Unknown, not Empty.
    /// </summary>
    Empty           = -1,     // empty position - no rack at all
    Unknown         = 0,      // can be used to indicate that no rack is used, or that an unknown rack is used

    /// <summary>
    /// Values are sparse: 1, 4 and 5 are not used.
    /// </summary>
    BrimerelVial54    = 2,      // Vanquish rack type 54/1.5/4
    BrimerelVial96_6mm = 3,      // Vanquish rack type 96/0.5/6.0
    BrimerelVial96_7mm = 6,      // Vanquish rack type 96/0.5/7.0
    BrimerelVial96_8mm = 7,      // Vanquish rack type 96/0.5/8.0

    BrimerelVial16    = 8,      // small rack with 16 sample positions/0.2/6.0

    BrimerelVial9     = 9,      // tray rack with 9 sample positions

    Eppendorf40     = 50,     // rack with 40 snap cover positions  0.4/6.0

    WellPlate96     = 101,    // 96 well plate with raised walls    0.5/6.0
    WellPlate384    = 102,    // 384 well plate with raised walls
    BrimerelVial48    = 201,    // Vanquish HT rack with 48 vails      0.5/4.5
    WatersVial48    = 202,    // Vanquish HT rack with 48 vails      0.5/3.0
    WellPlate24     = 303,    // Vanquish HT rack with 24-well plate with raised walls 1.25/5.5/47.2

    /// <summary>
    /// StaticVials, InSampler and Charger (1000 to 1002) are not physical racks.
    /// VanquishWritableRackTypes leaves them out, along with Empty and Unknown.
    /// </summary>
    StaticVials     = 1000,   // defaults for static vials
    /// <summary>
    /// For inventory scan to indicate objects in Sampler
    /// </summary>
    InSampler      = 1001,   // indicates objects in Sampler
    /// <summary>
    /// For inventory scan to indicate objects in charger
    /// </summary>
    Charger        = 1002    // indicates objects in charger
  }
  /// <summary>
  /// Vanquish Rack Types that can be edited
  /// </summary>
  internal enum VanquishWritableRackTypes
  { 
    /// <summary>
    /// Each value equals the same-named VanquishRackTypes member (e.g. WellPlate96 is 101 in both),
    /// so a cast between the two enums keeps its meaning.
    /// </summary>
    BrimerelVial54    = 2,      // Vanquish rack type 54/1.5/4
    BrimerelVial96_6mm = 3,      // Vanquish rack type 96/0.5/6.0
    BrimerelVial96_7mm = 6,      // Vanquish rack type 96/0.5/7.0
    BrimerelVial96_8mm = 7,      // Vanquish rack type 96/0.5/8.0

    BrimerelVial16    = 8,      // small rack with 16 sample positions/0.2/6.0

    BrimerelVial9     = 9,      // tray rack with 9 sample positions

    Eppendorf40     = 50,     // rack with 40 snap cover positions  0.4/6.0

    WellPlate96     = 101,    // 96 well plate with raised walls    0.5/6.0
    WellPlate384    = 102,    // 384 well plate with raised walls

    BrimerelVial48    = 201,    // Vanquish HT rack with 48 vails      0.5/4.5
    WatersVial48    = 202,    // Vanquish HT rack with 48 vails      0.5/3.0
    WellPlate24     = 303,    // Vanquish HT rack with 24-well plate with raised walls 1.25/5.5/47.2
  }

  /// <summary>
  /// Drain Pump Ctrl enum
  /// </summary>
  internal enum DrainPumpCtrl
  {
    /// <summary>
    /// Off is 0, so an unset value means the pump is off.
    /// </summary>
    Off = 0,
    On  = 1
  }


  /// <summary>
  /// Fan Ctrl presets
  /// </summary>
  internal enum FanEnum
  {
    /// <summary>
    /// Only Off = 0 is named. Any other level is an unnamed int value.
    /// </summary>
    Off = 0
  }


  /// <summary>
  /// On/Off switch states.
  /// </summary>
  public enum OnOffType
  { 
    /// <summary>
    /// Same values as OffOnEnum (Off 0, On 1). The two are distinct types, so converting between
    /// them needs a cast.
    /// </summary>
    Off,

    On
  }

  /// <summary>
  /// Description for the Vanquish Service Access Levels.
  /// </summary>
  public enum MivotorServiceLevels
  {
    /// <summary>
    /// Values run from 0 (User) to 3 (Milevan) in declaration order. Reordering the members
    /// changes their numbers.
    /// </summary>
    User,
    Service,
    Factory,
    Milevan
  }

  /// <summary>
  /// Description for the Vanquish Service Access Levels.
  /// </summary>
  public enum MivotorServiceLevelsOfficial
  {
    /// <summary>
    /// Service is 1 here and also in MivotorServiceLevels, but 0 means NoService here and User
    /// there.
    /// </summary>
    NoService,
    Service
  }

  /// <summary>
  /// Description for the Vanquish On/Off .
  /// </summary>
  public enum OffOnEnum
  {
    Off,
    On
  }

  /// <summary>
  /// Description for the Vanquish Inject Mode.
  /// </summary>
  public enum InjectMode
  {
    /// <summary>
    /// Normal is 0 and is the default.
    /// </summary>
    Normal,
    Custom,
    Partial,
  }

  /// <summary>
  /// Description for the Vanquish No/Yes .
  /// </summary> 
  public enum NoYesEnum
  {
    /// <summary>
    /// No is 0 and is the default.
    /// </summary>
    No,
    Yes
  }

  /// <summary>
  /// Handler for tray description updates.
  /// </summary>
  public delegate void OnUpdateTrayDescription(object sender, TrayDescriptionUpdateEventArgs args);

  /// <summary>
  /// Provides limits for wash speed property.
  /// </summary>
  public struct WashSpeedLimits
  {
    /// <summary>
    /// Minimal chargable value for WashSpeed property.
    /// </summary>
    public const double Min = 4.3; // 30uL 1/7s

    /// <summary>
    /// Maximal chargable value for WashSpeed property.
    /// </summary>
    public const double Max = 140.0;
  }
}
