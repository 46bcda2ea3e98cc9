// Stand-in for the host kit's time range of a method (V2): where its run starts and ends.
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public sealed class MethodTimeRange
    {
        public MethodTimeRange(MethodTime from, MethodTime to)
        {
            From = from;
            To = to;
        }

        public MethodTime From { get; private set; }
        public MethodTime To { get; private set; }
    }
}
