// Stand-in for the host kit's IChannel: a signal channel (a device of its own) that takes the driver's data points.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IChannel : IDevice
    {
        void SetOwner(IDevice owner);
        string PhysicalQuantity { get; set; }
        IDoubleProperty SignalFactorProperty { get; }
        IIntProperty TimeStepFactorProperty { get; }
        IIntProperty TimeStepDivisorProperty { get; }
        IIntProperty AcquisitionStateProperty { get; }
        IIntProperty AverageProperty { get; }
        IDoubleProperty StepProperty { get; }
        IDoubleProperty MaxAutoStepProperty { get; }
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }
        event DataFinishedEventHandler OnDataFinished;
        bool ExcludeFromSymbolTable { get; set; }
        void UpdateData(DataPoint[] data);
        void NoMoreData();
    }
}
