// Stand-in for the host kit's SetRampEventArgs (a ramp of a property in a program), SetDoubleRampEventArgs and the handler.
namespace Mivotor.Chromeleon.Symbols
{
    public class SetRampEventArgs : SetPropertyEventArgs
    {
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
        public RetentionTime Duration { get; private set; }
    }

    public delegate void SetRampEventHandler(SetRampEventArgs args);
}
