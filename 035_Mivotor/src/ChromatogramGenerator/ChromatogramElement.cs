/*
 * Models a synthetic signal as timed segments: each element maps a time offset within its own
 * Duration to a y-value, and sets bValid to false once the offset passes the end. The base class
 * supplies the elapsed fraction and the range check. Subclasses override GetValue to draw a
 * raised-cosine peak, a Lorentzian line, a polynomial, a linear ramp or a constant level. A Peak
 * can carry rider peaks that are added on top of its own value. Drift adds an offset that grows
 * linearly with time, and Noise adds a uniform random value in [-Range, Range).
 */
using System;
using System.Collections.Generic;

namespace Mivotor.ChromatogramGenerator
{
    internal class ChromatogramElement
    {

        TimeSpan m_Duration = new TimeSpan(0, 0, 10, 0); //  by default 10 minutes

        public TimeSpan Duration
        {
            get { return m_Duration; }
            set { m_Duration = value; }
        }

        bool m_bIsWaterDip = false;

        public bool IsWaterDip
        {
            get { return m_bIsWaterDip; }
            set { m_bIsWaterDip = value; }
        }

        public ChromatogramElement(TimeSpan Duration)
        {
            m_Duration = Duration;
            IsWaterDip = false;
        }

        public ChromatogramElement(TimeSpan Duration, bool bIsWaterDip)
        {
            m_Duration = Duration;
            IsWaterDip = bIsWaterDip;
        }

        /// <summary>
        /// Fraction of the element already elapsed; for example 2.5 s into a 5 s element gives 0.5.
        /// </summary>
        public virtual double GetRelativeTime(TimeSpan CurrentTime)
        {
            return CurrentTime.TotalMilliseconds / Duration.TotalMilliseconds;
        }

        /// <summary>
        /// Only times strictly past Duration are rejected, so CurrentTime equal to Duration still
        /// counts as valid, and negative times are not checked. The return value equals bValid, so
        /// overrides use it as a guard.
        /// </summary>
        public virtual bool Validate(TimeSpan CurrentTime, ref bool bValid)
        {
            if (CurrentTime > Duration)
            {
                bValid = false;
            }
            else
            {
                bValid = true;
            }
            return bValid;
        }
        /// <summary>
        /// The base shape is 0 and valid at any time.
        /// </summary>
        public virtual double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            bValid = true;
            return 0;
        }

    }

    internal class Peak : ChromatogramElement
    {

        protected double m_Offset;
        protected double m_Height = 10;
        /// <summary>
        /// Set to -1 for an inverted peak, which then dips below m_Offset by m_Height instead of
        /// rising above it.
        /// </summary>
        protected double m_InvertionFactor = 1;

        public Peak(TimeSpan Duration, double Offset, double Height)
            : base(Duration)
        {
            m_Offset = Offset;
            m_Height = Height;
        }

        public Peak(TimeSpan Duration, double Offset, double Height, bool bInverted, bool bIsWaterDip)
            : base(Duration, bIsWaterDip)
        {
            m_Offset = Offset;
            m_Height = Height;

            m_InvertionFactor = bInverted ? -1 : 1;
        }

        TimeSpan m_RiderPosition = new TimeSpan();

        /// <summary>
        /// Sets the Position for a Rider peak, relative to this peak.
        /// The position should be in the range [this.Duration/2,this.Duration - this.Duration/2]
        /// or the peak will not be added.
        /// </summary>
        public TimeSpan RiderPosition
        {
            get { return m_RiderPosition; }
            set { m_RiderPosition = value; }
        }

        protected List<Peak> m_RiderList = new List<Peak>();

        /// <summary>
        /// Adds up every rider whose window [RiderPosition - Duration/2, RiderPosition +
        /// Duration/2] contains CurrentTime, evaluating each at the time since its window opened. A
        /// 1 s rider at 2 s covers 1500..2500 ms, so at 2000 ms it is evaluated at 500 ms, which is
        /// its top.
        /// </summary>
        protected double RiderSum(TimeSpan CurrentTime)
        {
            double sum = 0;

            foreach (Peak rider in m_RiderList)
            {
                // is the rider in the CurrentTime region?
                if (CurrentTime.TotalMilliseconds >= rider.RiderPosition.TotalMilliseconds - rider.Duration.TotalMilliseconds / 2 &&
                    CurrentTime.TotalMilliseconds <= rider.RiderPosition.TotalMilliseconds + rider.Duration.TotalMilliseconds / 2)
                {
                    double ridertime = rider.RiderPosition.TotalMilliseconds - rider.Duration.TotalMilliseconds / 2;
                    // The window start is truncated to whole milliseconds before the subtraction.
                    TimeSpan relativetime = new TimeSpan(0, 0, 0, 0, (int)ridertime);
                    // The rider's own validity flag is discarded; only its value matters.
                    bool tmp = false;
                    double val = rider.GetValue(CurrentTime - relativetime, ref tmp);
                    sum += val;
                }
            }
            return sum;
        }

        /// <summary>
        /// Raised cosine: at relative time 0 and 1 the value equals m_Offset, and at 0.5 it equals
        /// m_Offset + m_Height * m_InvertionFactor. With offset 4, height 20 and inverted, the
        /// middle gives -16, before riders are added.
        /// </summary>
        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }
            else
            {
            /* evaluates to the y value associated with the current x-value */
                return ((1 - Math.Cos(GetRelativeTime(CurrentTime) * 2 * Math.PI)) / 2) * m_InvertionFactor * m_Height + (m_Offset) + RiderSum(CurrentTime);
            }
        }

        /// <summary>
        /// Returns false without adding anything when the rider window would start before 0 or end
        /// after this peak's Duration. For a 10 s host, a 2 s rider at 6 s spans 5000..7000 ms and
        /// is accepted.
        /// </summary>
        public bool CreateRider(TimeSpan Duration, TimeSpan Position, double Height, bool bInverted)
        {
            if (Position.TotalMilliseconds < (Duration.TotalMilliseconds / 2)
                || (Position.TotalMilliseconds + (Duration.TotalMilliseconds / 2)) > this.Duration.TotalMilliseconds)
            {
                return false;
            }
            // Offset 0, so the rider adds only its own shape to the host value. It is never a
            // water dip.
            Peak rider = new Peak(Duration, 0, Height, bInverted, false);
            rider.RiderPosition = Position;
            m_RiderList.Add(rider);
            return true;
        }

        /// <summary>
        /// Same bounds check as CreateRider, but the rider has a Lorentzian shape with its own
        /// Gamma.
        /// </summary>
        public bool CreateLorentzRider(TimeSpan Duration, TimeSpan Position, double Height, double Gamma, bool bInverted)
        {
            if (Position.TotalMilliseconds < (Duration.TotalMilliseconds / 2)
              || (Position.TotalMilliseconds + (Duration.TotalMilliseconds / 2)) > this.Duration.TotalMilliseconds)
            {
                return false;
            }
            Lorentz rider = new Lorentz(Duration, 0, Height, Gamma, bInverted, false);
            rider.RiderPosition = Position;
            m_RiderList.Add(rider);
            return true;
         }
    }

    /// <summary>
    /// Lorentzian line centred at half the Duration. Gamma is its full width at half maximum, in
    /// milliseconds.
    /// </summary>
    internal class Lorentz : Peak
    {
        double m_Gamma;
        double m_x0;

        public Lorentz(TimeSpan Duration, double Offset, double Height, double Gamma, bool bInverted, bool bIsWaterDip)
            : base(Duration, Offset, Height, bInverted, bIsWaterDip)
        {
            m_Gamma = Gamma;
            // Taken from the constructor argument, so a later change to Duration does not move the
            // centre.
            m_x0 = Duration.TotalMilliseconds / 2;
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }
            else
            {
            double nom = CurrentTime.TotalMilliseconds - m_x0;
            double den = (m_Gamma / 2);
            double arg = nom / den;
            
            // With Gamma 2000 on a 10 s element, 4000 ms gives arg -1 and ret 0.5. At 0 ms arg is
            // -5 and ret is 1/26, so the line does not fall fully back to m_Offset at the
            // element's edges.
            double ret = (1 / (1 + arg * arg));

            return ret * m_InvertionFactor * m_Height + (m_Offset)+ RiderSum(CurrentTime);
            }
        } 

    }

    /// <summary>
    /// Evaluates a[0] + a[1]x + a[2]x^2 + ..., with x in milliseconds since the element started.
    /// </summary>
    internal class Polynomial : ChromatogramElement
    {
        Array m_Coeffs;

        public Polynomial(TimeSpan Duration, Array Coeffs)
            : this(Duration, Coeffs, false)
        {
        }

        public Polynomial(TimeSpan Duration, Array Coeffs, bool bIsWaterDip)
            : base(Duration, bIsWaterDip)
        {
            m_Coeffs = Coeffs; //a[0] + a[1]x+ a[2]x^2+...
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }
            // A null or empty coefficient array yields 0 and marks the sample invalid.
            if ((m_Coeffs == null) || (m_Coeffs.GetLength(0) == 0))
            {
                bValid = false;
                return 0;
            }

            // Elements are unboxed as double, so the array must hold double values.
            double yVal = (double)m_Coeffs.GetValue(0);
            double xVal = CurrentTime.TotalMilliseconds;
            double xVal_raised = 1;

            // The power is built up by repeated multiplication. For coefficients {1, 2, 3} at x =
            // 2: 1 + 2*2 + 3*4 = 17.
            for (int i = 1; i < m_Coeffs.GetLength(0); i++)
            {
                xVal_raised *= xVal;
                yVal += (double)m_Coeffs.GetValue(i) * xVal_raised;
            }
            return yVal;
        }

    }

    /// <summary>
    /// Linear change from m_From to m_To over Duration; for example, 0 to 4 over 5 s gives 2 at 2.5
    /// s.
    /// </summary>
    internal class Ramp : ChromatogramElement
    {

        double m_From = 10;
        double m_To = 20;
        public Ramp(TimeSpan Duration, double From, double To)
            : base(Duration)
        {
            m_From = From;
            m_To = To;
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }
            return m_From + (GetRelativeTime(CurrentTime)) * (m_To - m_From);
        }

    }

    /// <summary>
    /// Holds m_Offset for the whole Duration.
    /// </summary>
    internal class ConstantValue : ChromatogramElement
    {

        double m_Offset;
        public ConstantValue(TimeSpan Duration, double Offset)
            : base(Duration)
        {
            m_Offset = Offset;
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }
            return m_Offset;
        }

    }

    /// <summary>
    /// Offset that reaches m_Value after m_Time and keeps rising in proportion afterwards. With
    /// Value 1 and Time 1 minute, 30 s gives 0.5 and 2 minutes gives 2.
    /// </summary>
    internal class Drift
    {

        double m_Value;
        TimeSpan m_Time;

        public Drift(double Value, TimeSpan Time)
        {
            m_Value = Value;
            m_Time = Time;
        }

        public double GetValue(TimeSpan CurrentTime)
        {
            if (m_Value == 0)
            {
                return 0;
            }
            // A zero time base returns 0 rather than dividing by zero.
            if (m_Time.TotalMilliseconds == 0)
            {
                return 0;
            }
            return CurrentTime.TotalMilliseconds / m_Time.TotalMilliseconds * m_Value;
        }
    }

    internal class Noise
    {
        double m_Range = 0;
        public double Range
        {
            get { return m_Range; }
            set { m_Range = value; }
        }

        System.Random m_Random = new System.Random((int)DateTime.Now.Ticks);

        public Noise()
        {
            Range = 0;
        }

        public Noise(double range)
        {
            Range = range;
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so the result lies in [-Range, Range).
        /// </summary>
        public double GetNoise()
        {
            return ((m_Random.NextDouble() - 0.5) * Range * 2);
        }

    }
}
