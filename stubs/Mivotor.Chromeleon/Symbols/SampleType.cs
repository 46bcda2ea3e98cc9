// Stand-in for the host kit's SampleType: what a sample of a sequence is.
namespace Mivotor.Chromeleon.Symbols
{
    public enum SampleType
    {
        Unknown,
        Standard,
        Blank,
        Validate,
        Matrix,
        Spiked
    }
}
