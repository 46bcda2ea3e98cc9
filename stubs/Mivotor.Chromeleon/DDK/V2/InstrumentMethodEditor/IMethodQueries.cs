// Stand-in for the host kit's questions about an edited method (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IMethodQueries
    {
        /// <summary>True when the method acquires the channel (it holds the channel's AcqOn step).</summary>
        bool IsChannelActivated(IChannelDescription channel);
        /// <summary>True when the method sets the symbol before the run (its settings).</summary>
        bool HasInitialSteps(ISymbol symbol);
        /// <summary>True when the method holds the symbol in its timed program.</summary>
        bool HasTimedSteps(ISymbol symbol);
    }
}
