// Stand-in for the host kit's time in a method (V2): seconds from the start of the run, compared by value.
using System;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public struct MethodTime : IEquatable<MethodTime>
    {
        private MethodTime(double seconds)
        {
            Seconds = seconds;
        }

        public double Seconds { get; }
        public double Minutes { get { return Seconds / 60; } }

        public static MethodTime FromSeconds(double seconds)
        {
            return new MethodTime(seconds);
        }

        public bool Equals(MethodTime other)
        {
            return Seconds == other.Seconds;
        }

        public override bool Equals(object obj)
        {
            return obj is MethodTime && Equals((MethodTime)obj);
        }

        public override int GetHashCode()
        {
            return Seconds.GetHashCode();
        }

        public static bool operator ==(MethodTime a, MethodTime b) { return a.Equals(b); }
        public static bool operator !=(MethodTime a, MethodTime b) { return !a.Equals(b); }
        public static bool operator <(MethodTime a, MethodTime b) { return a.Seconds < b.Seconds; }
        public static bool operator >(MethodTime a, MethodTime b) { return a.Seconds > b.Seconds; }

        public override string ToString()
        {
            return Minutes.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " min";
        }
    }
}
