// Stand-in for the host kit's instrument system of the editor (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ISystemComponent
    {
        IDataAcquisitionComponent DataAcquisition { get; }
        IPumpSubsystem PumpSubsystem { get; }
        IInjectorSubsystem InjectorSubsystem { get; }
    }
}
