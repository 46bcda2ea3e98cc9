/*
 * Provides the status monitor for the demo device, where nothing is read from real hardware. The
 * constructor gives each Monitor property its own demo wrapper object, so readers get a value
 * object rather than null. The properties are typed as library interfaces with private setters, so
 * demo code changes a status by casting it back to the wrapper type the constructor created and
 * calling SetValue on it. The two reset methods use that cast pattern to clear the
 * sample-processing phase flags together, with or without the purge flag.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
  #region Using Directives

  #endregion Using Directives

  /// <summary>
  /// Monitor ==> Only for dmeo device
  /// </summary>
  internal class DemoMonitor : Monitor
  {
    #region Constructors

    /// <summary>
    /// Creates a separate wrapper for each status property. Later casts such as "IsPurging as
    /// BooleanStatusWrapper" work only because these exact wrapper types are assigned here.
    /// Changing a property to another implementing type would make those casts yield null.
    /// </summary>
    internal DemoMonitor()
    {
      // The first ten flags cover run phases and run states. The reset methods below clear most of
      // them.
      IsEquilibration = new BooleanStatusWrapper();
      IsPressurization = new BooleanStatusWrapper();
      IsLoopFill = new BooleanStatusWrapper();
      IsInjection = new BooleanStatusWrapper();
      IsPurging = new BooleanStatusWrapper();
      IsPaused = new BooleanStatusWrapper();
      IsAborting = new BooleanStatusWrapper();
      IsRunning = new BooleanStatusWrapper();
      IsReady = new BooleanStatusWrapper();
      IsRemoteStartingOut = new BooleanStatusWrapper();

      // DoubleStatusWrapper keeps its value in a plain double field, so each of these numeric
      // statuses reads 0, with text "0", until demo code calls SetValue on it.
      AbortType = new DoubleStatusWrapper();
      ActualActionElapsedTime = new DoubleStatusWrapper();
      ActualAuxFlow = new DoubleStatusWrapper();
      ActualBackwardPress = new DoubleStatusWrapper();
      ActualCarrierPress = new DoubleStatusWrapper();
      ActualCarrierFlow = new DoubleStatusWrapper();
      ActualLoopPressure = new DoubleStatusWrapper();
      ActualForwardPress = new DoubleStatusWrapper();
      ActualManifoldTemperature = new DoubleStatusWrapper();
      ActualOvenTemperature = new DoubleStatusWrapper();
      ActualTransferLineTemperature = new DoubleStatusWrapper();
      // Unlike the other properties, the carousel status is a whole nested monitor object of the
      // demo type, not a single value wrapper.
      CarouselMonitor = new DemoCarouselMonitor();
      CurrentBarcodeStr = new StringStatusWrapper();
      CurrentMHIRepetition = new DoubleStatusWrapper();
      CurrentRepetition = new DoubleStatusWrapper();
      CurrentSequenceRow = new DoubleStatusWrapper();
      CurrentVial = new DoubleStatusWrapper();
      CycleTime = new DoubleStatusWrapper();
      IsVialVenting = new BooleanStatusWrapper();
      LastMissingVial = new DoubleStatusWrapper();
      // Setpoint statuses use DoubleIsReadyStatusWrapper, which pairs each setpoint with its own
      // ready flag exposed as IsReady.
      SetManifoldTemperature = new DoubleIsReadyStatusWrapper();
      SetOvenTemperature = new DoubleIsReadyStatusWrapper();
      SetTransferLineTemperature = new DoubleIsReadyStatusWrapper();
      TotalCycleTime = new DoubleStatusWrapper();
      TotalEquilibrationTime = new DoubleStatusWrapper();
      TotalInjectionTime = new DoubleStatusWrapper();
      TotalLoopEquilibrationTime = new DoubleStatusWrapper();
      TotalLoopFill = new DoubleStatusWrapper();
      TotalPressEquilibrationTime = new DoubleStatusWrapper();
      TotalPressurization = new DoubleStatusWrapper();
      TotalPurgeTime = new DoubleStatusWrapper();
      TotalVialVentingTime = new DoubleStatusWrapper();
      DeviceStatusStr = new StringStatusWrapper();

      // The constructor creates these finer phase flags here, but
      // ResetSampleProcessingFlagsExceptForPurging clears them together with the basic phase
      // flags.
      IsStarting = new BooleanStatusWrapper();
      IsPreparing = new BooleanStatusWrapper();
      IsPressEquilibration = new BooleanStatusWrapper();
      IsLoopEquilibration = new BooleanStatusWrapper();
      InsertionLifterMonitor = new DoubleStatusWrapper();
      IsAutoRunning = new BooleanStatusWrapper();
      IsChangedVialRepetition = new BooleanStatusWrapper();
      // This is the only status the constructor writes a value to. It is set to true right after
      // creation, so the demo reports that the driver controls it from the start.
      IsControlledByDriver = new BooleanStatusWrapper();
      (IsControlledByDriver as BooleanStatusWrapper).SetValue(true);
      IsSkippedVial = new DoubleStatusWrapper();
      IsWaitingForGCReady = new BooleanStatusWrapper();
      PauseOptions = new ChoiceParameterWrapper(PauseOptions);
      ProgressiveVialNumberInSequence = new DoubleStatusWrapper();
      SetAuxFlow = new DoubleStatusWrapper();
      SetCarrierFlow = new DoubleIsReadyStatusWrapper();
      SetCarrierPressure = new DoubleIsReadyStatusWrapper();
      SetLoopPressure = new DoubleIsReadyStatusWrapper();
      TotalMHIRepetition = new DoubleStatusWrapper();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Consumers see only the read-only library interface. The private setter lets this class alone
    /// swap the object. Values change through the wrapper's SetValue, not through the property.
    /// </summary>
    public BooleanStatus IsEquilibration { get; private set; }

    public BooleanStatus IsPressurization { get; private set; }

    public BooleanStatus IsLoopFill { get; private set; }

    public BooleanStatus IsInjection { get; private set; }

    public BooleanStatus IsPurging { get; private set; }

    public BooleanStatus IsPaused { get; private set; }

    public BooleanStatus IsAborting { get; private set; }

    public BooleanStatus IsRunning { get; private set; }

    public BooleanStatus IsReady { get; private set; }

    public BooleanStatus IsRemoteStartingOut { get; private set; }

    public DoubleStatus AbortType { get; private set; }

    public DoubleStatus ActualActionElapsedTime { get; private set; }

    public DoubleStatus ActualAuxFlow { get; private set; }

    public DoubleStatus ActualBackwardPress { get; private set; }

    public DoubleStatus ActualCarrierPress { get; private set; }

    public DoubleStatus ActualCarrierFlow { get; private set; }

    public DoubleStatus ActualLoopPressure { get; private set; }

    public DoubleStatus ActualForwardPress { get; private set; }

    public DoubleStatus ActualManifoldTemperature { get; private set; }

    public DoubleStatus ActualOvenTemperature { get; private set; }

    public DoubleStatus ActualTransferLineTemperature { get; private set; }

    /// <summary>
    /// Typed as the library's CarouselMonitor, although the constructor stores a
    /// DemoCarouselMonitor.
    /// </summary>
    public CarouselMonitor CarouselMonitor { get; private set; }

    public StringStatus CurrentBarcodeStr { get; private set; }

    public DoubleStatus CurrentMHIRepetition { get; private set; }

    public DoubleStatus CurrentRepetition { get; private set; }

    public DoubleStatus CurrentSequenceRow { get; private set; }

    public DoubleStatus CurrentVial { get; private set; }

    public DoubleStatus CycleTime { get; private set; }

    public StringStatus DeviceStatusStr { get; private set; }

    public DoubleStatus InsertionLifterMonitor { get; private set; }

    public BooleanStatus IsAutoRunning { get; private set; }

    public BooleanStatus IsChangedVialRepetition { get; private set; }

    public BooleanStatus IsControlledByDriver { get; private set; }

    public BooleanStatus IsLoopEquilibration { get; private set; }

    public BooleanStatus IsPreparing { get; private set; }

    public BooleanStatus IsPressEquilibration { get; private set; }

    public DoubleStatus IsSkippedVial { get; private set; }

    public BooleanStatus IsStarting { get; private set; }

    public BooleanStatus IsVialVenting { get; private set; }

    public BooleanStatus IsWaitingForGCReady { get; private set; }

    public DoubleStatus LastMissingVial { get; private set; }

    /// <summary>
    /// PauseOptions is a choice parameter rather than a status, which makes it the one
    /// settable-type member in this monitor.
    /// </summary>
    public ChoiceParameter PauseOptions { get; private set; }

    public DoubleStatus ProgressiveVialNumberInSequence { get; private set; }

    public DoubleStatus SetAuxFlow { get; private set; }

    /// <summary>
    /// These setpoint statuses expose the DoubleIsReadyStatus interface. Their ready flag is
    /// reached through each object's IsReady.
    /// </summary>
    public DoubleIsReadyStatus SetCarrierFlow { get; private set; }

    public DoubleIsReadyStatus SetCarrierPressure { get; private set; }

    public DoubleIsReadyStatus SetLoopPressure { get; private set; }

    public DoubleIsReadyStatus SetManifoldTemperature { get; private set; }

    public DoubleIsReadyStatus SetOvenTemperature { get; private set; }

    public DoubleIsReadyStatus SetTransferLineTemperature { get; private set; }

    public DoubleStatus TotalCycleTime { get; private set; }

    public DoubleStatus TotalEquilibrationTime { get; private set; }

    public DoubleStatus TotalInjectionTime { get; private set; }

    public DoubleStatus TotalLoopEquilibrationTime { get; private set; }

    public DoubleStatus TotalLoopFill { get; private set; }

    public DoubleStatus TotalMHIRepetition { get; private set; }

    public DoubleStatus TotalPressEquilibrationTime { get; private set; }

    public DoubleStatus TotalPressurization { get; private set; }

    public DoubleStatus TotalPurgeTime { get; private set; }

    public DoubleStatus TotalVialVentingTime { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Clears all thirteen phase flags. It delegates the first twelve to the narrower reset and
    /// then clears IsPurging last.
    /// </summary>
    internal void ResetSampleProcessingFlags()
    {
      // Calling the shared method keeps the two reset variants in step. A flag added there is
      // cleared here too.
      ResetSampleProcessingFlagsExceptForPurging();

      (IsPurging as BooleanStatusWrapper).SetValue(false);
    }

    /// <summary>
    /// Sets twelve phase and state flags to false and leaves IsPurging as it is, so a purge can
    /// keep reporting as active after sampling stops. IsRemoteStartingOut, IsAutoRunning,
    /// IsVialVenting, IsWaitingForGCReady, IsChangedVialRepetition and IsControlledByDriver are not
    /// touched by either reset.
    /// </summary>
    internal void ResetSampleProcessingFlagsExceptForPurging()
    {
      (IsEquilibration as BooleanStatusWrapper).SetValue(false);
      (IsPressurization as BooleanStatusWrapper).SetValue(false);
      (IsLoopFill as BooleanStatusWrapper).SetValue(false);
      (IsInjection as BooleanStatusWrapper).SetValue(false);
      (IsPaused as BooleanStatusWrapper).SetValue(false);
      (IsAborting as BooleanStatusWrapper).SetValue(false);
      (IsRunning as BooleanStatusWrapper).SetValue(false);
      (IsReady as BooleanStatusWrapper).SetValue(false);

      (IsStarting as BooleanStatusWrapper).SetValue(false);
      (IsPreparing as BooleanStatusWrapper).SetValue(false);
      (IsPressEquilibration as BooleanStatusWrapper).SetValue(false);
      (IsLoopEquilibration as BooleanStatusWrapper).SetValue(false);
    }

    #endregion Methods
  }
}
