// Stand-in for the host kit's ramps: a property that changes linearly from a start to an end value over a duration
// (a "Flow = 1.0 to 2.0 in 5 min" step).
namespace Mivotor.Chromeleon.Symbols
{
    public delegate void SetRampEventHandler(SetRampEventArgs args);

    public class SetRampEventArgs : SetPropertyEventArgs
    {
        public RetentionTime Duration { get; set; }
    }

    public class SetDoubleRampEventArgs : SetRampEventArgs
    {
        public SetDoubleRampEventArgs(double? startValue, double? endValue, RetentionTime duration)
        {
            StartValue = startValue;
            EndValue = endValue;
            Duration = duration;
        }

        public double? StartValue { get; private set; }
        public double? EndValue { get; private set; }
    }
}
