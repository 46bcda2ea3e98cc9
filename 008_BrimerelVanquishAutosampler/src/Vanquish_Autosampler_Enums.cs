namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>The sampler's own enumerations the code uses: status groups, rack form factors, valve configurations,
    /// user-defined-program types and modes, injection, sync and run-mode states.</summary>
    public enum SamplerStatusGroup
    {
        /// <summary>Every bit of the status: the state in the low byte and the combined states above it.</summary>
        Combinded = 0x0300FF,
        /// <summary>The state byte, where Undocked is one state.</summary>
        IsUndocked = 0xFF,
    }

    public enum RackformFactory
    {
        NoFormfactor = 0,
    }

    public enum VAS_ValveHookGrooveConfig
    {
        CORE = 0,
        HV = 1,
    }

    public enum UDPInjectTypes
    {
        Normal = 0,
        Custom = 1,
    }

    public enum UDPModes
    {
        Single = 0,
    }

    public enum EInjectionState
    {
        InjectionEnded = 0,
    }

    /// <summary>The module's Valve command: the valve positions' values.</summary>
    public enum SetModuleValve_Mode
    {
        Inject = (int)Modules.SamplerValvePositions.Inject,
    }

    /// <summary>SyncWithPump's value when the injection is synced with the pump's stroke.</summary>
    public enum ESyncState
    {
        SyncPump = (int)Modules.OnOffType.On,
    }

    public enum ERunModeStates
    {
        RunBeforeValve = 0,
    }

    public enum BuzzerVolumeSteps
    {
        Standard = 0,
        Loud = 1,
        Mute = 2,
    }
}
