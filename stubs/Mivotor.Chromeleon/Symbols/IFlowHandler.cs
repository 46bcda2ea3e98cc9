// Stand-in for the host kit's flow handler of a pump device: total flow (nominal and actual), the solvent components
// (%A..%F, ramps allowed) and their solvent names (equates).
namespace Mivotor.Chromeleon.Symbols
{
    public enum FlowHandlerType
    {
        Isocratic = 0,
        LowPressureGradient = 1,
        HighPressureGradient = 2,
    }

    public interface IFlowHandler
    {
        IDoubleProperty FlowNominalProperty { get; }
        IDoubleProperty FlowValueProperty { get; }
        IDoubleProperty[] ComponentProperties { get; }
        IStringProperty[] EquateProperties { get; }
    }
}
