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

    /// <summary>How the oven, manifold and transfer line temperatures are set, as their Control symbol (Off 0, On 1): following the instrument's controller, or by the method's own values.</summary>
    public enum MachinePartTemperatureControl
    {
        FollowInstrumentTemperatureController,
        ByFlowListParameters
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
