// Stand-in for the host kit's match level of a source and a target module (V2 method transfer): the host takes the best.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public enum ModuleMatchLevel
    {
        NoMatch,
        HighMatch,
        HighestMatch,
        /// <summary>A module of the same series in the same place.</summary>
        SeriesPerfectMatch,
        /// <summary>The same module.</summary>
        Full,
    }
}
