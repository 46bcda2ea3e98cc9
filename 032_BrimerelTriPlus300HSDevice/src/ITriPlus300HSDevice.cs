#region UsingDirectives
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries.StateMachine;
using Brimerel.TriPlus300HS.Configuration;
#endregion

namespace Brimerel.TriPlus300HS.Device
{
    #region Status enum
    /// <summary>
    /// Represents the instrument status.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// READY : not in sequence.
        /// </summary>
        Ready = 0,
        /// <summary>
        /// WAITING : taking control during a sequence.
        /// </summary>
        Waiting = 1,
        /// <summary>
        /// RUNNING : in sequence.
        /// </summary>
        Running = 2,
        /// <summary>
        /// PAUSE : pause after current sample.
        /// </summary>
        Pause = 3,
        /// <summary>
        /// ABORT : abort analysis.
        /// </summary>
        Abort = 4,
        /// <summary>
        /// DEMO MODE
        /// </summary>
        DemoMode = 5,
        /// <summary>
        /// EQUILIBRATION : Equilibration step.
        /// </summary>
        Equilibration = 6,
        /// <summary>
        /// PRESSURIZATION : Pressurization step.
        /// </summary>
        Pressurization = 7,
        /// <summary>
        /// LOOP FILL : Loop fill step.
        /// </summary>
        LoopTime = 8,
        /// <summary>
        /// INJECTION : Injection step.
        /// </summary>
        Injection = 9,
        /// <summary>
        /// PURGE : Purge step.
        /// </summary>
        Purge = 10,
        /// <summary>
        /// Has no explicit value, so it follows Purge = 10 and becomes 11. Any member inserted
        /// before it changes that number.
        /// </summary>
        NotConnected
    }
    #endregion
    #region AnalysisStatus enum
    /// <summary>
    /// No member has an explicit value, so they run in order from Idle = 0 to GcNotReadyIgnored =
    /// 11. Inserting or reordering a member renumbers every member after it. Most failure states
    /// are followed by an "Ignored" twin, such as LeakCheckFailed = 7 and LeakCheckFailedIgnored =
    /// 8.
    /// </summary>
    public enum AnalysisStatus
    {
        /// <summary>
        /// Idle
        /// </summary>
        Idle,
        /// <summary>
        /// Running
        /// </summary>
        Running,
        /// <summary>
        /// VialMissing
        /// </summary>
        VialMissing,
        /// <summary>
        /// VialWrongVialSize
        /// </summary>
        VialWrongVialSize,
        /// <summary>
        /// VialWrongVialSizeIgnored
        /// </summary>
        VialWrongVialSizeIgnored,
        /// <summary>
        /// BarcodeReadError
        /// </summary>
        BarcodeReadError,
        /// <summary>
        /// BarcodeReadErrorIgnored
        /// </summary>
        BarcodeReadErrorIgnored,
        /// <summary>
        /// LeakCheckFailed
        /// </summary>
        LeakCheckFailed,
        /// <summary>
        /// LeakCheckFailedIgnored
        /// </summary>
        LeakCheckFailedIgnored, // Leak check failed, vial skipped
        /// <summary>
        /// Starting
        /// </summary>
        Starting,
        /// <summary>
        /// GcNotReadyVialSkipped
        /// </summary>
        GcNotReadyVialSkipped, // GC NOT Ready, vial skipped
        /// <summary>
        /// GcNotReadyIgnored
        /// </summary>
        GcNotReadyIgnored, // GC NOT Ready, vial ignored        
        /// <summary>
        /// Completed
        /// </summary>
        Completed,
    };
    #endregion

    #region CarouselSlotStep enum
    /// <summary>
    /// Step of the vial in a carousel slot.
    /// </summary>
    public enum CarouselSlotStep
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// VialEquilibration
        /// </summary>
        VialEquilibration = 1,
        /// <summary>
        /// VialPressurizationStep
        /// </summary>
        VialPressurizationStep = 2,
        /// <summary>
        /// VialPressEquilibrationStep
        /// </summary>
        VialPressEquilibrationStep = 3,
        /// <summary>
        /// LoopFillStep
        /// </summary>
        LoopFillStep = 4,
        /// <summary>
        /// LoopEquilibrationStep
        /// </summary>
        LoopEquilibrationStep = 5,
        /// <summary>
        /// InjectionStep
        /// </summary>
        InjectionStep = 6,
        /// <summary>
        /// VialVentingStep
        /// </summary>
        VialVentingStep = 7,
        /// <summary>
        /// PurgeStep
        /// </summary>
        PurgeStep = 8,
        /// <summary>
        /// VialRemovingVialStep
        /// </summary>
        VialRemovingVialStep = 9,
        /// <summary>
        /// VialEndStep
        /// </summary>
        VialEndStep = 10,
    }
    #endregion

    #region ITriPlus300HSDevice interface
    /// <summary>
    /// Interface
    /// </summary>
    public interface ITriPlus300HSDevice : IDisposable
    {
        /// <summary> Initializes symbol table </summary>
        void InitializeSymbolTable(IDDK ddk);

        /// <summary> Connect the controller </summary>
        void Connect(string ipAddress);

        /// <summary> Disconnect the controller </summary>
        void Disconnect();

        /// <summary> Check whether controller is connected or not</summary>
        bool IsConnected();

        /// <summary> Gets instrument configuration parameters </summary>
        void GetConfiguration(ConfigurationParameters configuration);

        /// <summary> Sends new configuration parameters to the instrument </summary>
        void SendConfiguration(ConfigurationParameters configuration);

        /// <summary> Log Debug Message </summary>
        void LogDebugMessage(string line, params object[] args);
        
        /// <summary> Log configuration message </summary>
        void LogConfigurationMessage(AuditLevel level, string message);
    }
    #endregion
}
