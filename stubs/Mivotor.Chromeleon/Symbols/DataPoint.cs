// Stand-in for the host kit's DataPoint: one raw sample of a channel (time in time steps, value in signal-factor units).
namespace Mivotor.Chromeleon.Symbols
{
    public struct DataPoint
    {
        public DataPoint(int time, int value)
        {
            Time = time;
            Value = value;
        }

        public int Time { get; private set; }
        public int Value { get; private set; }
    }
}
