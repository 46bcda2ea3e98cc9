// Stand-in for the host kit's kind of method an editor page edits (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum EditMode
    {
        /// <summary>An instrument method, edited in the wizard or the device views; the host's editor starts in it.</summary>
        INSTRUMENT_METHOD,
        /// <summary>The instrument part of a quantitation (processing) method.</summary>
        QUANTITATION_METHOD,
    }
}
