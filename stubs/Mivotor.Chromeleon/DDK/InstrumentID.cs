// Stand-in for the host kit's InstrumentID: the number of an instrument of the host's installation.
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>An instrument's number; the parts only cast integers to it and hand it on.</summary>
    public enum InstrumentID
    {
    }
}
