// Stand-in for the host kit's IInstrumentInfo: the host's instruments, handed to a configuration plug-in.
namespace Mivotor.Chromeleon.DDK
{
    /// <summary>What the host tells a configuration plug-in about its instruments.</summary>
    public interface IInstrumentInfo
    {
        /// <summary>The name of the instrument <paramref name="instrument"/> (one bit); empty where the host has none.</summary>
        string GetInstrumentName(InstrumentID instrument);
    }
}
