#region UsingDirectives
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Configuration;
using SequenceManagerToolsSubSequence = Brimerel.TriPlus300HS.Device.SequenceManagerTools.Subsequence;
#endregion

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    #region DriverConstants class
    /// <summary>
    /// Const value
    /// </summary>
    public static class DriverConstants
    {
        /// <summary>
        /// MaxOvenPosition
        /// </summary>
        public const int MaxOvenPosition = 18;
        /// <summary>
        /// Checked value is 1.
        /// </summary>
        public const int Checked = 1;
        /// <summary>
        /// Unchecked value is 0.
        /// </summary>
        public const int Unchecked = 0;

        /// <summary>
        /// LoopFillModeStandard
        /// </summary>
        public const int LoopFillModeStandard = 0;
        /// <summary>
        /// LoopFillModePressure
        /// </summary>
        public const int LoopFillModePressure = 1;
        /// <summary>
        /// LoopFillModeCustom
        /// </summary>
        public const int LoopFillModeCustom = 2;

        /// <summary>
        /// InjectionModeStandard
        /// </summary>
        public const int InjectionModeStandard = 0;
        /// <summary>
        /// InjectionModeMHE
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MHE")]
        public const int InjectionModeMHE = 1;
        /// <summary>
        /// InjectionModeMHI
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MHI")]
        public const int InjectionModeMHI = 2;

        /// <summary>
        /// PunctureModeSingle
        /// </summary>
        public const int PunctureModeSingle = 0;
        /// <summary>
        /// PunctureModeMulti
        /// </summary>
        public const int PunctureModeMulti = 1;

        /// <summary>
        /// PressureModePressure
        /// </summary>
        public const int PressureModePressure = 0;
        /// <summary>
        /// PressureModeFlow
        /// </summary>
        public const int PressureModeFlow = 1;
        /// <summary>
        /// PressureModeStandard
        /// </summary>
        public const int PressureModeStandard = 2;
        /// <summary>
        /// PressureModeVolume
        /// </summary>
        public const int PressureModeVolume = 3;
    }
    #endregion

    #region BarcodeError enum
    /// <summary>
    /// BarcodeReadErrorAction
    /// </summary>
    public enum BarcodeErrorActionFromDriver
    {
        /// <summary>
        /// Skip ...
        /// </summary>
        Skip = 0,
        /// <summary>
        /// ... or ignore the Barcode read error
        /// </summary>
        Ignore,
        /// <summary>
        /// Abort analysis by barcode read
        /// </summary>
        Abort,
        /// <summary>
        /// Alert
        /// </summary>
        alert,
    }
    #endregion

    #region VialSize enum
    /// <summary>
    /// Vial size from driver enum
    /// </summary>
    public enum VialSizeFromDriver
    {
        /// <summary>
        /// 10mL
        /// </summary>
        ML10 = 0,
        /// <summary>
        /// 20mL
        /// </summary>
        ML20,
        /// <summary>
        /// 22mL
        /// </summary>
        ML22H,
        /// <summary>
        /// 22mL
        /// </summary>
        ML22
    }

    /// <summary>
    /// The order differs from VialSizeFromDriver: ML10 and ML20 are swapped, and so are ML22 and
    /// ML22H. A plain integer cast between the two enums therefore picks the wrong size. For
    /// example, driver ML10 (0) cast to this enum gives ML20. Convert by member name.
    /// </summary>
    public enum VialSizeFromProtocol
    {
        /// <summary>
        /// Here ML20 is 0, but VialSizeFromDriver.ML20 is 1.
        /// </summary>
        ML20 = 0,
        ML10,
        ML22,
        ML22H,
    }
    #endregion

    #region GCNotReadyAction enum
    /// <summary>
    /// GCNotReadyAction
    /// </summary>
    public enum GCNotReadyActionFromDriver
    {
        /// <summary>
        /// Abort
        /// </summary>
        Abort = 0,
        /// <summary>
        /// Ignore
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Wait
        /// </summary>
        Wait = 2,
        /// <summary>
        /// Skip
        /// </summary>
        Skip = 3,
    };
    #endregion

    #region ShakingSpeed enum
    /// <summary>
    /// Driver codes run 0 to 3 in order of speed.
    /// </summary>
    public enum ShakingFromDriver
    {
        No = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    /// <summary>
    /// Protocol codes are not in speed order: Low = 50, High = 51, Medium = 52, No = 60. No offset
    /// maps the driver enum onto this one. For example, driver Medium (2) must become 52, not 50 +
    /// 2. Convert by member name.
    /// </summary>
    public enum ShakingFromProtocol
    {
        /// <summary>
        /// No sits at 60, outside the 50–52 block used for the speeds.
        /// </summary>
        No = 60,
        Low = 50,
        Medium = 52,
        High = 51,
    }
    #endregion

    #region ActionFromProtocol enum
    /// <summary>
    /// Only Ignore = 1 has the same value here as in both driver action enums. Abort is 3 here, 2
    /// in BarcodeErrorActionFromDriver and 0 in GCNotReadyActionFromDriver. Skip is 0 here and in
    /// the barcode enum, but 3 in the GC enum. Map actions by name, never by number.
    /// </summary>
    public enum ActionFromProtocol
    {
        Skip = 0,
        Ignore = 1,
        Pause = 2,
        Abort = 3,
        Wait = 4,
    }
    #endregion

    #region AbortType enum
    /// <summary>
    /// None = 0 means no abort reason is set. Every other reason has a fixed explicit value, so
    /// reordering members does not renumber them.
    /// </summary>
    public enum AbortTypes
    {
        None = 0,
        FromDll = 1,
        FromUser = 2,
        VialNoReleased = 3,
        StopTestMotor = 4,
        /// <summary>
        /// AbortCarrierTooLow
        /// </summary>
        CarrierTooLow = 5,
        /// <summary>
        /// AbortFlowNotReady
        /// </summary>
        FlowNotReady = 6,
        /// <summary>
        /// AbortWrongVialSize
        /// </summary>
        WrongVialSize = 7,
        /// <summary>
        /// AbortPressurizationFailed
        /// </summary>
        PressurizationFailed = 8,
        /// <summary>
        /// AbortMissingVial
        /// </summary>
        MissingVial = 9,
        /// <summary>
        /// AbortBarcodeReadError
        /// </summary>
        BarcodeReadError = 10,
        /// <summary>
        /// AbortRemoteNotReady
        /// </summary>
        RemoteNotReady = 11,
        /// <summary>
        /// Loop fill longer than max
        /// </summary>
        LoopFillTooLong = 12,
    }
    #endregion

    #region DirectControlCommand enum
    /// <summary>
    /// No member has an explicit value, so they run 0 to 5 in order. Inserting a member shifts
    /// every command after it.
    /// </summary>
    public enum DirectControlCommand
    {
        SetOvenTemperature,
        SetManifoldTemperature,
        SetTransferLineTemperature,
        SetOvenTemperatureController,
        SetManifoldTemperatureController,
        SetTransferLineTemperatureController,
    };
    #endregion

    #region ITriPlus300HS interface
    /// <summary>
    /// Interface
    /// </summary>
    internal interface ITriPlus300HS : IDisposable
    {
        /// <summary> Initializes the Lib using the IP Address and Identifier </summary>
        void Initialize(String mIpAddress);

        /// <summary>Performs Direct Control action </summary>
        void DoDirectControl(DirectControlCommand directControlCommand, object value);
        /// <summary>Gets configuration parameters </summary>
        void GetConfigurationParameters(ConfigurationParameters configuration);
        /// <summary>Sends configuration parameters </summary>
        void SendConfigurationParameters(ConfigurationParameters configuration);

        /// <summary>Gets TriPlus300HS status parameters </summary>
        void GetStatusParameters(TriPlus300HSStatusParameters statusParameters);
        /// <summary>Gets analysis status parameters </summary>
        void GetAnalysisStatusParameters(TriPlus300HSStatusParameters statusParameters);

        /// <summary>Send Method to Instrument </summary>
        void SendMethodToInstrument(Brimerel.TriPlus300HS.Device.SymbolsHandler.ITriPlus300HSAllProperties allProperties, System.Collections.Generic.IList<SetPropertyEventArgs> list);

        /// <summary>Performs Start Analysis action </summary>
        void StartAnalysis(SequenceManagerToolsSubSequence subsequence);
        /// <summary>Perform Abort Analysis action </summary>
        void AbortAnalysis();
        /// <summary>Perform stop sequence after current sample </summary>
        void StopSequenceAfterCurrentSample();
        /// <summary>Check the subsequence is finished or not</summary>
        bool IsSubsequenceFinished();

        /// <summary>Read Barcode </summary>
        String ReadBarCode();

        event EventHandler PurgeFinished;
        event EventHandler InjectionDone;
        event EventHandler<AlarmChangedEventArgs> AlarmChanged;
    }
    #endregion
}
