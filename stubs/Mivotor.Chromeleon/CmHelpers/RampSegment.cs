// Stand-in for the host kit's CmHelpers.RampSegment: a value that goes linearly from StartValue to EndValue, from StartTime over Duration.
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public class RampSegment
    {
        /// <summary>A constant value from time 0.</summary>
        public RampSegment(double value)
            : this(value, 0.0, null, new RetentionTime(0))
        {
        }

        /// <summary>A ramp that starts at startValue at startTime and goes on to EndValue (= startValue until set) in duration minutes.</summary>
        public RampSegment(double startValue, double duration, IDoubleProperty property, RetentionTime startTime)
        {
            StartValue = startValue;
            EndValue = startValue;
            Duration = duration;
            Property = property;
            StartTime = startTime ?? new RetentionTime(0);
        }

        /// <summary>A ramp from startValue to endValue in duration minutes (with the pump's gradient curve) from startTime.</summary>
        public RampSegment(double startValue, double endValue, double duration, int curve, IDoubleProperty property, RetentionTime startTime)
            : this(startValue, duration, property, startTime)
        {
            EndValue = endValue;
            Curve = curve;
        }

        /// <summary>The gradient curve of the ramp (5: linear).</summary>
        public int Curve { get; set; } = 5;

        /// <summary>The property's current value, constant from startTime.</summary>
        public RampSegment(IDoubleProperty property, RetentionTime startTime)
            : this(property != null && property.Value.HasValue ? property.Value.Value : 0.0, 0.0, property, startTime)
        {
        }

        /// <summary>A value set by the host: a plain value (constant), or a ramp.</summary>
        public RampSegment(SetPropertyEventArgs args)
        {
            Property = args.Property as IDoubleProperty;
            StartTime = args.RetentionTime ?? new RetentionTime(0);
            SetDoubleRampEventArgs ramp = args as SetDoubleRampEventArgs;
            SetDoublePropertyEventArgs value = args as SetDoublePropertyEventArgs;
            if (ramp != null)
            {
                StartValue = ramp.StartValue ?? 0.0;
                EndValue = ramp.EndValue ?? StartValue;
                Duration = ramp.Duration == null ? 0.0 : ramp.Duration.Minutes;
            }
            else
            {
                StartValue = value != null && value.NewValue.HasValue ? value.NewValue.Value : 0.0;
                EndValue = StartValue;
            }
        }

        /// <summary>A copy; withEnd false makes it constant at the start value.</summary>
        public RampSegment(RampSegment other, bool withEnd)
        {
            StartValue = other.StartValue;
            EndValue = withEnd ? other.EndValue : other.StartValue;
            Duration = withEnd ? other.Duration : 0.0;
            Property = other.Property;
            StartTime = other.StartTime;
        }

        public double StartValue { get; set; }
        public double EndValue { get; set; }
        /// <summary>Minutes.</summary>
        public double Duration { get; set; }
        public RetentionTime StartTime { get; set; }
        public IDoubleProperty Property { get; private set; }
        public bool IsConstant { get { return Duration <= 0.0 || StartValue == EndValue; } }

        public double EndTimeMinutes { get { return StartTime.Minutes + Duration; } }

        public bool IsActiveRampAt(RetentionTime time)
        {
            return time != null && time.Minutes >= StartTime.Minutes && time.Minutes < EndTimeMinutes;
        }

        public double ValueAt(RetentionTime time)
        {
            if (IsConstant || time == null || time.Minutes <= StartTime.Minutes)
                return time != null && time.Minutes >= EndTimeMinutes ? EndValue : StartValue;
            if (time.Minutes >= EndTimeMinutes)
                return EndValue;
            return StartValue + (EndValue - StartValue) * (time.Minutes - StartTime.Minutes) / Duration;
        }
    }
}
