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
            Start = start;
            End = end;
            Duration = duration;
        }

        public RetentionTime Retention { get; private set; }
        public DoubleProperty Property { get; private set; }
        public double Start { get; private set; }
        public double End { get; private set; }
        public RetentionTime Duration { get; private set; }
        public IPropertyValue StartValue { get { return Property.ToPropertyValue(Start); } }
        public IPropertyValue EndValue { get { return Property.ToPropertyValue(End); } }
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
