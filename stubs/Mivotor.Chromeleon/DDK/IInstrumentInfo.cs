// Stand-in for the host kit's IInstrumentInfo: the host's instruments, handed to a configuration plug-in.
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>What the host tells a configuration plug-in about its instruments (no member is called yet).</summary>
    public interface IInstrumentInfo
    {
    }
}
