// Stand-in for the host kit's IChannel: a signal channel (a device of its own) that takes the driver's data points.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IChannel : IDevice
    {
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
        /// <summary>Equidistant values (one per time step); index: the first value's offset in the time steps after the last data.</summary>
        void UpdateData(int index, int[] values);
        void NoMoreData();
        /// <summary>The host integrates the channel's peaks (a chromatogram) or not (a monitor signal).</summary>
        bool NeedsIntegration { get; set; }
        /// <summary>The host's report calculations on the signal: the pump's pressure ripple, the channel's linearity.</summary>
        void CreatePumpRippleCalculator(double thresholdPressure, double eluentB, double x, double y, int decimalPlaces);
        void CreatePressureChannelLinearityCalculator(double eluentB, double pressureDeviation, int reverseDigits, double maxFlowLimit, double flow, int decimalPlaces, double noiseMultiplier, int maxIterations);
    }
}
