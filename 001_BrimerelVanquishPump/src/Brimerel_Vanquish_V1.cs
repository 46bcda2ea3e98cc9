using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump {
    /// <summary>
    /// Every member has an explicit number. A raw value with no member, such as 7, casts to this
    /// type without error, but ToString returns the digits instead of a name.
    /// </summary>
    internal enum LEDBarStatus {
        PowerOff = 0,
        NotConnected = 1,
        Connected = 2,
        Equilibrating = 3,
        Equilibrated = 4,
        Sample_Sequence = 5,
        Acquisition = 6,
        /// <summary>
        /// Error is 8 and no member uses 7. Keep the numbers explicit when adding members so that
        /// existing values do not shift.
        /// </summary>
        Error = 8,
        /// <summary>The LED bar is switched off by the driver (device disconnected).</summary>
        Disabled = 9
    }

    /// <summary>
    /// Processes leak sensor status
    /// </summary>
    public enum LeakStatus {
        /// <summary>
        /// No leak detected.
        /// </summary>
        NoLeak,
        /// <summary>
        /// Leak detected. Device should go to not prepared state.
        /// </summary>
        Leak
    }

    /// <summary>
    /// Processes leak sensor mode
    /// </summary>
    public enum LeakSensorMode {
        /// <summary>
        /// Leak sensor checking is disabled.
        /// </summary>
        Disabled,
        /// <summary>
        /// Leak sensor checking is enabled. 
        /// </summary>
        Enabled
    }

    /// <summary>
    /// Only Closed is numbered; the rest follow by position, from Open as 1 to ForceOpen as 5.
    /// Inserting a member in the middle shifts every later value. An unset field of this type reads
    /// as Closed.
    /// </summary>
    public enum PurgeValveStateEN { Closed = 0, Open, Closing, Opening, ForceClose, ForceOpen };

    /// <summary>
    /// Closed is 0, so an unset PumpDoorStatus reads as Closed, not as unknown.
    /// </summary>
    internal enum PumpDoorStatus { Closed, Open };
    /// <summary>
    /// Right is 0, so an unset PumpLocation reads as Right. No member means "not yet determined".
    /// </summary>
    internal enum PumpLocation { Right, Left, Top, Bottom };

    // MEP
    internal enum MEPBlockLocation { Unknown, Left, Right };

    /// <summary>
    /// The different piston states.
    /// </summary>
    public enum PistonStatus {
        /// <summary>
        /// The pump unit is operational.
        /// </summary>
        Operational = 0,
        /// <summary>
        /// Undocking is done automatically normally. Special treatment required after failed attempts or to avoid pressure loss during maintenance.
        /// </summary>
        PrepareUndocking = 1,
        /// <summary>
        /// Undocked piston heads are used for diagnostic purposes.
        /// </summary>
        Undocked = 2,
        /// <summary>
        /// The piston needs to be docked. This does not affect pressure buildup or gradient performance.
        /// </summary>
        PrepareDocking = 3,
        /// <summary>
        /// The piston needs to be lubricated. This does not affect pressure buildup or gradient performance.
        /// </summary>
        Lubricating = 4,
        /// <summary>
        /// Undocking did not work as expected. Special treatment required after failed attempts or to avoid pressure loss during maintenance.
        /// </summary>
        ErrorUndock = 5,
        /// <summary>
        /// Error occurred while docking.
        /// </summary>
        ErrorDock = 6,
        /// <summary>
        /// Error occurred while lubricating.
        /// </summary>
        ErrorLubricating = 7,
        /// <summary>
        /// The piston needs to be lubricated automatically as it was stopped for more than 20 h and now cannot be lubricated while being docked. This does not affect pressure buildup or gradient performance.
        /// </summary>
        AutoLubricating = 8,
        /// <summary>
        /// Piston status is unknown.
        /// </summary>
        Unknown = 255
    }

    /// <summary>
    /// The pump model variants.
    /// </summary>
    public enum PumpModelVariantEnums {

        /// <summary>Unknown</summary>
        Unknown = 0,

        /// <summary>Isocratic</summary>
        Isocratic,

        /// <summary>LPG</summary>
        LPG,

        /// <summary>HPG</summary>
        HPG,

        /// <summary>DGP</summary>
        DGP,
        /// <summary>The standard variant of a flow unit</summary>
        Default
    }

    /// <summary>
    /// The pump head types.
    /// </summary>
    public enum PumpHeadTypeEnums {
        /// <summary>Unknown</summary>
        Unknown = 0,

        /// <summary>Not Installed</summary>
        Unused,

        /// <summary> SemiPrep</summary>
        SemiPrep,

        /// <summary> Analytical</summary>
        Analytical,

        /// <summary> Micro</summary>
        Micro,

        /// <summary> Analytical Bio</summary>
        AnalyticalBio,

        /// <summary> Micro Bio</summary>
        MicroBio,

        /// <summary> Micro Titan</summary>
        MicroTitan,

        /// <summary> Micro S2</summary>
        MicroS2,

        /// <summary> NCS</summary>
        NCS,
        /// <summary> H10 (Horizon)</summary>
        H10,
        /// <summary> Standard head</summary>
        Default

    }

    /// <summary>
    /// The maximum ramp speeds.
    /// </summary>
    public enum MaxRampSpeedEnums {
        /// <summary>Infinite</summary>
        Infinite = 0
    }


    /// <summary>
    /// Indicate the rear seal wash is installed and power on or not.
    /// </summary>
    public enum RearSealWashPumpEnum {
        /// <summary>
        /// rear seal wash pump is installed and is idle (power on).
        /// </summary>
        Idle = 0,
        /// <summary>
        /// rear seal wash pump is installed and is in progress (power on).
        /// </summary>
        Active
    }

    /// <summary>
    /// Indicating the rear seal wash tank status - empty or has solvent.
    /// </summary>
    public enum RearSealWashStatusEnum {
        /// <summary>
        /// rear seal wash container is empty.
        /// </summary>
        Dry = 0,
        /// <summary>
        /// rear seal wash container has solvent.
        /// </summary>
        Operational
    }

    /// <summary>
    /// This will be used to reset the proportioning valves during a reverse curve ramp down event.
    /// </summary>
    public delegate void ResetProportioningValves();

    /// <summary>
    /// Information needed for preflight pressure setting events.
    /// </summary>
    /// <param name="args">(IN)Indication of whether the pressure was set or not.</param>
    public delegate void PressurePreflightSet(SetPropertyEventArgs args);

    /// <summary>
    /// Yes/no values.
    /// </summary>
    public enum YesNoEnums { No = 0, Yes = 1 };

    /// <summary>
    /// Show the pressure unit status.
    /// </summary>
    public enum PressureUnitEnum {
        /// <summary>
        /// bar: indicating that the pressure unit is bars/bar.
        /// </summary>
        bar = 0,

        /// <summary>
        /// MPa: indicating that the pressure unit is Pascal.
        /// </summary>
        MPa,

        /// <summary>
        /// psi: indicating that the pressure unit is psi.
        /// </summary>
        psi,

        /// <summary>The same units under the names the leak test uses.</summary>
        UNIT_PRESSURE_BAR = bar,
        UNIT_PRESSURE_MPA = MPa,
        UNIT_PRESSURE_PSI = psi
    }
}

namespace Brimerel.Vanquish.Pump.Helper_Classes {
    /// <summary>
    /// The argument is the single solvent whose availability changed, not the full set of solvents.
    /// </summary>
    internal interface ISolventInformationConsumer {
        void SolventAvailabilityChanged(SolventInformation solvent);
    }
}

namespace Brimerel.Vanquish.Pump.Modules {

    /// <summary>
    /// The numbering jumps from 1 to 254. A member added after Running without a number would take
    /// 2, and one added after Aborted would take 256.
    /// </summary>
    internal enum LeakTest_Status {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    /// <summary>
    /// Processes the result of leak test.
    /// </summary>
    internal enum LeakTestResult {
        /// <summary>
        /// Unknown is 0, so a result that was never assigned reads as Unknown. Only Unknown and
        /// Running line up by number with LeakTest_Status, where 0 is NotRunning. Success through
        /// Aborted (2 to 5) have no member of the same number there, so casting one enum to the
        /// other does not carry meaning.
        /// </summary>
        Unknown,
        Running,
        Success,
        SuccessWithLimitation,
        Failure,
        Aborted
    }
}
namespace Brimerel.Vanquish.Pump {
    
    
    
    /// <summary>
    /// Processes the modes for the flow handler. They can be directly set by the device or low level pump module or by a client.
    /// </summary>
    public enum FlowModeEnums {
        /// <summary>StopFlowHold.</summary>
        StopFlowHold = 0, 
        /// <summary>StopFlow.</summary>
        StopFlow = 1, 
        /// <summary>Hold.</summary>
        Hold = 2, 
        /// <summary>Running.</summary>
        Running = 3, 
        /// <summary>PurgeHold.</summary>
        PurgeHold = 4, 
        /// <summary>Purge.</summary>
        Purge = 5, 
        /// <summary>Park.</summary>
        Park = 6,
    }

    /// <summary>
    /// The static mixer types.
    /// </summary>
    public enum MixingChamberTypes {
        /// <summary>Unknown</summary>
        Unknown = -1,
        /// <summary>None</summary>
        None = 0,
        /// <summary>75 µl</summary>
        VPUMP_75ul = 1,
        /// <summary>150 µl</summary>
        VPUMP_150ul = 2,
        /// <summary>350 µl</summary>
        VPUMP_350ul = 3,
        /// <summary>750 µl</summary>
        VPUMP_750ul = 4,
        /// <summary>1500 µl</summary>
        VPUMP_1500ul = 5,
        /// <summary>Inline filter 10 µl</summary>
        VPUMP_InlineFilter_10ul = 6,
    }

    internal interface IEluentConsumptionModule {
        void ResetForBatchPreflightBegin();
    }

    internal interface IVanquishPump_FlowHandlerModule : IVanquish_Module {
        // ###### Interface part ##############
        int FlowIndex { get; }

        /// <summary>
        /// The internal name for this pump flow unit, for example 'FH0'.
        /// </summary>
        string FlowUnitInternalName { get; }
        Pump4000_ModulePressure PressureModule { get; }

        /// <summary>
        /// Returns the value of the static mixer used.
        /// </summary>
        MixingChamberTypes StaticMixer { get; }

        /// <summary>
        /// Returns a reference to the real flow handler inside the quarternary pump.
        /// </summary>
        IFlowHandler FlowHandler { get; }

        /// <summary>
        /// Returns the eluent consumption handler.
        /// </summary>
        IEluentConsumptionCalculation MyEluentConsumptionHandler { get; }

        EFlowHandlerType FlowHandlerType { get; }

        /// <summary>Returns the sequence is running or not.</summary>
        bool SequenceRunning { get; }

        // The solvent module will connect some flow module with the DDK parts (like 'PreflightVerificationChangedHandler').
        // For this we need a handle to the DDK instrument.
        InstrumentID Instrument { get; }
        IEnumerable<Helper_Classes.ISolventInformationConsumer> SolventInformationConsumers { get; }

        /// <summary>Returns the diagnostics ddk device or null if not available.</summary>
        IDevice DiagnosticsDDKDevice { get; }

        /// <summary>Provides access to the locking support module.</summary>
        Brimerel.Vanquish.Utils.Modules.VanquishModule_LockingSupport LockingSupport { get; }


        // ###### Communication channel #######
        void OnSetExternalFlow(RetentionTime ret, double newValue);
        void OnSetExternalFlowAndComposition(RetentionTime ret, double newFlowVal, double[] newComp);
        void OnSetMaximumFlowRampUp(double newVal);
        void OnSetMaximumFlowRampDown(double newVal);

        string GetCurrentEluentName(int eluentIdx);
    }

    /// <summary>
    /// Processes the operating modes of the solvent proportioning valves.
    /// </summary>
    internal enum PIDModes { Block, Sinus };











    /// <summary>
    /// A pump module having the access to all blocks.
    /// </summary>
    internal interface IVanquishPump_DriverInfo : IDriverInfo {
        VanquishPump_MainDevice Main { get; }

        /// <summary>
        /// PumpModelVariantEnums.Unknown is 0, so the default value stands for a model that has not
        /// been determined.
        /// </summary>
        PumpModelVariantEnums PumpType { get; }
        IPortProvidingDriver PortProvidingDriverInterface { get; }
        IPortUsingDriver PortUsingDriverInterface { get; }
        VanquishPump_ConfigurationParser Cfg { get; }

        /// <summary>How many flow and/or pressure units this pump has.</summary>
        int NumberOfFlowUnits { get; }

        /// <summary>FH0, FH1, ...</summary>
        string BlockAppendix(int blkIdx);

        PropertyObserver PropertyObserverInstance { get; }

        void DumpException(string source, Exception ex);
        void DumpWithSource(string source, string format, params object[] args);
    }
}
