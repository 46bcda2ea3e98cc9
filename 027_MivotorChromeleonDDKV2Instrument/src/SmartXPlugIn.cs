/*
 * Declares the contract between SmartX and the plug-ins that build startup, shutdown and standby
 * methods. From an ISmartXPlugIn a plug-in reaches the umbrella objects, their task collections,
 * the devices and the base method. Tasks are added with a device category, and startup tasks also
 * take a StartupScope. Steps are written through IEditSmartXMethod, either into a stage or into a
 * given time step. Only enums, delegates and interfaces appear here, with no behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>
    /// Constraint shapes over one value, a pair of values, or any sequence of values; each reduces
    /// its input to a bool.
    /// </summary>
    public delegate bool ConstantValueConstraint(Double val);
    public delegate bool ValueConstraint(Double val1, Double val2);
    public delegate bool MultiConstraint(System.Collections.Generic.IEnumerable<Double> values);

    /// <summary>
    /// The current state of this node.
    /// </summary>
    public enum ValueState
    {
        /// <summary>
        /// Something went wrong, there was no value fetched
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Value is the GUI default value
        /// </summary>
        Default = 1,

        /// <summary>
        /// Value is from base method
        /// </summary>
        BaseMethod = 2,

        /// <summary>
        /// Value is from online data
        /// </summary>
        Online = 3,

        /// <summary>
        /// Value is manually set
        /// </summary>
        User = 4
    }

    /// <summary>
    /// Values are implicit and follow declaration order, from Begin = 0 through End = 29. Inserting
    /// or moving a member renumbers every stage after it.
    /// </summary>
    public enum SmartStartupStage
    {
        Begin,

        WakeUp,

        PrePurge,

        PurgePump,

        InitFlowRamp,

        SetTemperature,

        Purge,

        PrepareFlowRamp,

        FlowRamp,

        PurgeInjectValve,

        LampOn,

        FlushSystem,

        CalibrateDetector,

        DeviceInitialization,

        PurgeDetector,

        InitDetector,

        LampCheck,

        DeviceReady,

        CleanUpBeforeZero,

        Autozero,

        TimeZero,

        PrepareAcquisition,

        PrepareAcquisitionWait,

        Inject,

        StartAcquisition,

        LampWarmupWait,

        StartEquilibration,

        SystemWait,

        StopAcquisition,

        End
    }

    /// <summary>
    /// Implicit values run from InitialSettings = 0 to End = 7, so reordering members renumbers
    /// them.
    /// </summary>
    public enum SmartShutdownStage
    {
        InitialSettings,

        TimeStart,
        
        Purge,

        FlowGradient,

        WaitFinish,

        FinalFlow,

        EndSequence,

        End
    }

    /// <summary>
    /// Keys for system-wide tasks, used by ISystemTaskCollection.Find; implicit values 0 to 2.
    /// </summary>
    public enum SystemTaskId
    {
        WakeupWait,
        SystemWait,
        ManualPurge
    }

    public enum PumpManualPurgeSubTask
    {
        Prepare,
        RampUpFlow,
        ChangeSolvents,
        RampDownFlow,
        Finish
    }

    /// <summary>
    /// Read-only view of the base method: its stages, symbol table, all time and symbol steps, and
    /// last property values. Numeric lookups return a nullable double, and string properties return
    /// a string.
    /// </summary>
    public interface IBaseMethod
    {
        IStageCollection Stages { get; }
        ISymbolTable SymbolTable { get; }
        IEnumerable<ITimeStep> GetAllTimeSteps();
        IEnumerable<ISymbolStep> GetAllSymbolSteps();
        double? GetLastValidPropertyValue(INumericProperty property);
        double? GetLastInitialPropertyStepValue(INumericProperty property);
        string GetLastInitialPropertyStepValue(IStringProperty property);
    }

    /// <summary>
    /// Bit flags: StartupAlways is SystemStart + SystemRecondition = 2 + 4 = 6, equal to their
    /// bitwise OR since the bits do not overlap, and it leaves WakeUp (1) out.
    /// </summary>
    [Flags]
    public enum StartupScope
    {
        None = 0,
        WakeUp = 1,
        SystemStart = 2,
        SystemRecondition = 4,
        StartupAlways = SystemStart + SystemRecondition
    }

    /// <summary>
    /// StartupScope is nullable, so a task can carry no scope at all, which differs from
    /// StartupScope.None (0).
    /// </summary>
    public interface ISmartStartupTask
    {
        ISmartXTask SmartXTask { get; set; }

        StartupScope? StartupScope { get; set; }
    }

    /// <summary>
    /// Object handed to IInitSmartXPlugIn.Initialize; it exposes the startup, shutdown and standby
    /// umbrellas, all devices and the base method.
    /// </summary>
    public interface ISmartXPlugIn : IPlugInBase
    {
        ISmartStartup SmartStartup { get; }

        ISmartShutdown SmartShutdown { get; }

        ISmartStandby SmartStandby { get; }

        IList<IDevice> GetAllDevices();

        IBaseMethod BaseMethod { get; }

        event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;

        event EventHandler OnEndInitialize;
    }

    public enum SmartXMethodType
    {
        Startup,
        Recondition,
        Shutdown,
        Standby,
        WakeUp
    }

    /// <summary>
    /// The settings interface for SmartX, containing the plug-in and the settings
    /// </summary>
    public interface ISmartX
    {
        ISmartXPlugIn PlugIn { get; }
        ISmartXSettings Settings { get; }
    }

    /// <summary>
    /// A task has two callbacks, one to define stages and one to create steps, each with its own
    /// argument type; CanCreateSteps is read-only.
    /// </summary>
    public interface ISmartXTask
    {
        void OnDefineStages(SmartXDefineStageArgs args);
        void OnCreateSteps(SmartXCreateStepsArgs args);
        bool CanCreateSteps { get; }
    }

    public interface ISmartXTaskCollection : IEnumerable<ISmartXTask>
    {
        void Add(ISmartXTask task, DeviceCategory category);
    }

    public interface IStartupTaskCollection : ISmartXTaskCollection
    {
        /// <summary>
        /// Adds a StartupScope on top of the category; the two-argument Add inherited from
        /// ISmartXTaskCollection stays available.
        /// </summary>
        void Add(ISmartXTask task, DeviceCategory category, StartupScope scope);
    }

    /// <summary>
    /// Umbrella Startup Reconditioning Standby and (probably never) Shutdown methods
    /// </summary>
    public interface ISmartShutdown : ISmartX
    {
        ISmartXTaskCollection Tasks { get; }
    }

    /// <summary>
    /// Umbrella Startup Reconditioning Standby and (probably never) Shutdown methods
    /// </summary>
    public interface ISmartStandby : ISmartX
    {
        ISmartXTaskCollection Tasks { get; }
    }

    /// <summary>
    /// Umbrella Startup Reconditioning Standby and (probably never) Shutdown methods
    /// </summary>
    public interface ISmartStartup : ISmartX
    {
        /// <summary>
        /// Only startup uses IStartupTaskCollection; shutdown and standby tasks go into a plain
        /// collection and are added without a StartupScope.
        /// </summary>
        IStartupTaskCollection Tasks { get; }
    }

    public interface IValueConstraintChecker
    {
        IEnumerable<ISmartXValueNode> GetNodes();
        void SetExternallyControlled();
        bool CheckConstraints();
    }

    /// <summary>
    /// Checkers form a doubly linked chain; Next and Previous are set independently, so linking two
    /// checkers takes an assignment on each side.
    /// </summary>
    public interface ICascadableConstraintChecker
    {
        void Check();

        ICascadableConstraintChecker NextConstraintChecker { get; set; }
        
        ICascadableConstraintChecker PreviousConstraintChecker { get; set; }
    }

    public interface ICommonWaitTask
    {
        /// <summary>
        /// A compare clause can come from a property alone, a property with a string constant, or a
        /// complete clause string.
        /// </summary>
        void AddCompareClause(IProperty property);
        void AddCompareClause(IProperty property, string compareConstant);
        void AddCompareClause(string compareClause);
    }

    public interface ICommonPumpManualPurgeTask
    {
        event EventHandler<PumpManualPurgeCreateStepsArgs> OnSubTaskCreateSteps;
        event EventHandler<PumpManualPurgeCanCreateStepsArgs> OnSubTaskCanCreateSteps;
        event EventHandler<PumpManualPurgeGetPumpPropertiesArgs> OnSubTaskGetPumpProperties;
    }

    /// <summary>
    /// GetGradientFinalFlow returns a nullable flow for the given flow symbol; the final condition
    /// can be copied into another time step, or the whole gradient written into a stage.
    /// </summary>
    public interface ICustomGradientData
    {
        bool HasValidGradientSteps();
        MethodTime GradientDuration { get; }
        double? GetGradientFinalFlow(ISymbol flowSymbol);

        void DuplicateGradientFinalCondition(IEditSmartXMethod method, ITimeStep toTimeStep);
        void CreateSteps(IEditSmartXMethod method, IStage stage);
    }

    // Systemwide tasks that are always created at the end of the method.
    public interface ISystemTaskCollection : IEnumerable<KeyValuePair<SystemTaskId, object>>
    {
        /// <summary>
        /// Returns the task typed as object, so the caller must cast it to the expected type.
        /// </summary>
        object Find(SystemTaskId id);
    }

    public interface ISmartXDefineStageContext
    {
        void RegisterStage(string stageName, MethodTime stageDuration);
        void RegisterStage(string stageName, MethodTime stageDuration, object task);
        ISystemTaskCollection SystemTasks { get; }
        void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime);
    }

    public interface ISmartXStageCollection
    {
        IStage GetStage(string stageName, bool createIfNotFound);
        IStage GetStage(string stageName);
        bool RemoveStage(string stageName);
    }

    public interface IEditSmartXMethod
    {
        ISmartXStageCollection Stages { get; }

        ISymbolStep CreateStep(ISymbol symbol);

        /// <summary>
        /// The if and else branches are passed as symbol steps built beforehand, such as those from
        /// CreateStep, with the condition as a string expression.
        /// </summary>
        void AddIfBlock(ITimeStep timeStep, string conditionExpression,
            IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps);
        
        void AddWhileBlock(ITimeStep timeStep, string conditionExpression,
            IEnumerable<ISymbolStep> steps);

        IStage GetStartupStage(SmartStartupStage stage);
        IStage GetShutdownStage(SmartShutdownStage stage);

        /// <summary>
        /// Numeric property steps go into a stage, optionally at an offset, or into a time step;
        /// string property steps go into a time step or a stage at an offset.
        /// </summary>
        IPropertyStep AddPropertyStep(IStage stage, INumericProperty property, Double value);
        IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, INumericProperty property, Double value);
        IPropertyStep AddPropertyStep(ITimeStep timeStep, INumericProperty property, Double value);
        IPropertyStep AddPropertyStep(ITimeStep timeStep, IStringProperty property, String value);
        IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, IStringProperty property, String value);

        /// <summary>
        /// Command steps go into a stage at an offset or a time step, optionally with an
        /// expression; AddSystemCommandStep names its command by string.
        /// </summary>
        ICommandStep AddCommandStep(IStage stage, MethodTime offset, ICommand command);
        ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command);
        ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command, string expression);
        ICommandStep AddSystemCommandStep(ITimeStep timeStep, String commandName, String expression);

        void AddComment(ITimeStep timeStep, String comment);
        
        ISymbolTable SymbolTable { get; }       
    }
}
