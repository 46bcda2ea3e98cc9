// Stand-in for the host kit's RetentionTime: a time in a program, in 1/100 s.
namespace Mivotor.Chromeleon.Symbols
{
    public class RetentionTime
    {
        /// <summary>Time 0.</summary>
        public RetentionTime()
        {
        }

        public RetentionTime(int hundredthSeconds)
        {
            HundredthSeconds = hundredthSeconds;
        }

        /// <summary>A time in minutes.</summary>
        public RetentionTime(double minutes)
        {
            HundredthSeconds = (int)System.Math.Round(minutes * 6000);
        }

        public int HundredthSeconds { get; private set; }
        /// <summary>The "Initial" time of a program (before its first step).</summary>
        public bool Initial { get; set; }
        public double Minutes { get { return HundredthSeconds / 6000.0; } }
    }
}
