// Stand-in for the host program's ramp line of a program (behind IRampStep) and its broadcast line (behind IBroadcastStep).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class RampStep : IRampStep
    {
        public RampStep(RetentionTime retention, DoubleProperty property, double start, double end, RetentionTime duration)
        {
            Retention = retention;
            Property = property;
            StartValue = new DoubleValue(start, property);
            EndValue = new DoubleValue(end, property);
            Duration = duration;
            Args = new SetDoubleRampEventArgs(start, end, duration);
        }

        public RetentionTime Retention { get; private set; }
        public DoubleProperty Property { get; private set; }
        public IDoublePropertyValue StartValue { get; private set; }
        public IDoublePropertyValue EndValue { get; private set; }
        public RetentionTime Duration { get; private set; }
        public SetDoubleRampEventArgs Args { get; private set; }
    }

    public class BroadcastStep : IBroadcastStep
    {
        public BroadcastStep(RetentionTime retention, Broadcast broadcast)
        {
            Retention = retention;
            Broadcast = broadcast;
        }

        public RetentionTime Retention { get; private set; }
        public Broadcast Broadcast { get; private set; }
    }
}
