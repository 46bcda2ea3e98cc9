// Stand-in for the host kit's method time (V2): minutes from the start of a method or stage; Initial is the time step before 0, default is no valid time.
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public struct MethodTime : IEquatable<MethodTime>, IComparable<MethodTime>
    {
        private const int KindInvalid = 0, KindInitial = 1, KindTime = 2;

        public static readonly MethodTime Zero = new MethodTime(0, KindTime);
        public static readonly MethodTime Initial = new MethodTime(0, KindInitial);
        /// <summary>Earlier and later than any time of a method.</summary>
        public static readonly MethodTime Minimum = new MethodTime(double.MinValue, KindTime);
        public static readonly MethodTime Maximum = new MethodTime(double.MaxValue, KindTime);

        private readonly double m_Minutes;
        private readonly int m_Kind;

        private MethodTime(double minutes, int kind)
        {
            m_Minutes = minutes;
            m_Kind = kind;
        }

        public static MethodTime FromMinutes(double minutes)
        {
            return new MethodTime(minutes, KindTime);
        }

        public static MethodTime FromSeconds(double seconds)
        {
            return new MethodTime(seconds / 60.0, KindTime);
        }

        /// <summary>The time in minutes; Initial counts as 0.</summary>
        public double Minutes { get { return m_Minutes; } }
        /// <summary>The time in milliseconds.</summary>
        public long Ticks { get { return (long)Math.Round(m_Minutes * 60000); } }
        public double Seconds { get { return m_Minutes * 60; } }
        public bool Valid { get { return m_Kind != KindInvalid; } }
        public bool IsInitial { get { return m_Kind == KindInitial; } }

        /// <summary>A sum or difference with an invalid time is invalid; one with Initial counts it as 0.</summary>
        public static MethodTime operator +(MethodTime a, MethodTime b)
        {
            return a.Valid && b.Valid ? FromMinutes(a.m_Minutes + b.m_Minutes) : default(MethodTime);
        }

        public static MethodTime operator -(MethodTime a, MethodTime b)
        {
            return a.Valid && b.Valid ? FromMinutes(a.m_Minutes - b.m_Minutes) : default(MethodTime);
        }

        public static bool operator ==(MethodTime a, MethodTime b) { return a.Equals(b); }
        public static bool operator !=(MethodTime a, MethodTime b) { return !a.Equals(b); }
        public static bool operator <(MethodTime a, MethodTime b) { return a.CompareTo(b) < 0; }
        public static bool operator >(MethodTime a, MethodTime b) { return a.CompareTo(b) > 0; }
        public static bool operator <=(MethodTime a, MethodTime b) { return a.CompareTo(b) <= 0; }
        public static bool operator >=(MethodTime a, MethodTime b) { return a.CompareTo(b) >= 0; }

        public bool Equals(MethodTime other)
        {
            return m_Kind == other.m_Kind && m_Minutes == other.m_Minutes;
        }

        /// <summary>Invalid before Initial before every time.</summary>
        public int CompareTo(MethodTime other)
        {
            return m_Kind != other.m_Kind ? m_Kind.CompareTo(other.m_Kind) : m_Minutes.CompareTo(other.m_Minutes);
        }

        public override bool Equals(object obj)
        {
            return obj is MethodTime && Equals((MethodTime)obj);
        }

        public override int GetHashCode()
        {
            return m_Minutes.GetHashCode() ^ m_Kind;
        }

        public override string ToString()
        {
            return !Valid ? "(invalid)" : IsInitial ? "Initial" : m_Minutes.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
