// Stand-in for the host kit's RetentionTime: a time in a program, kept in hundredths of a second.
namespace Mivotor.Chromeleon.Symbols
{
    public class RetentionTime
    {
        public RetentionTime(int hundredthSeconds)
        {
            HundredthSeconds = hundredthSeconds;
        }

        public int HundredthSeconds { get; private set; }
        public double Minutes { get { return HundredthSeconds / 6000.0; } }
    }
}
