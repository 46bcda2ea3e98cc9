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
        Spiked,
        /// <summary>An injection from a vial (of a batch of this host).</summary>
        InjectVial,
        /// <summary>A blank run: the program runs without an injection.</summary>
        BlankRun
    }
}
