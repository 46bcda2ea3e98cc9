namespace Brimerel.TriPlus300HS.Configuration
{
    // The method settings of the sampler, numbered as the method symbols name them.

    public enum LoopFillModeType
    {
        Standard,
        Pressure,
        Custom
    }

    public enum InjectionModeType
    {
        Standard,
        MHE,
        MHI
    }

    /// <summary>How a vial is repeatedly sampled: once per vial, or by multiple headspace extraction or injection.</summary>
    public enum RepetitionType
    {
        HS,
        MHE,
        MHI
    }

    public enum PressurizationModeType
    {
        Pressure,
        Flow,
        Standard,
        Volume
    }

    /// <summary>The auxiliary gas mode of the loop (Cycle.Pressures.AuxiliaryMode).</summary>
    public enum LoopAuxiliaryModes
    {
        Time,
        ConstFlow,
        VolumeConstFlow
    }

    /// <summary>How the manifold and transfer line temperatures are set: by the method's own values, or following the instrument's controller.</summary>
    public enum MachinePartTemperatureControl
    {
        ByFlowListParameters,
        FollowInstrumentTemperatureController
    }

    /// <summary>What the carrier control of the method follows: nothing, the carrier flow or the column outlet.</summary>
    public enum CarrierCtrlType
    {
        None,
        Carrier
    }

    public enum FlowModeType
    {
        Carrier,
        ColumnOutlet
    }

    public enum BarcodeReadingType
    {
        None,
        Mount_and_read
    }

    public enum LoopSizeType
    {
        Loop1ml,
        Loop3ml
    }
}
