// Stand-in for the host kit's questions about an edited method (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IMethodQueries
    {
        /// <summary>True when the method acquires the channel (it holds the channel's AcqOn step).</summary>
        bool IsChannelActivated(IChannelDescription channel);
        /// <summary>True when the run's time program holds a step of the symbol.</summary>
        bool HasTimedSteps(ISymbol symbol);
        /// <summary>True when a stage before the run holds a step of the symbol.</summary>
        bool HasInitialSteps(ISymbol symbol);
        /// <summary>The property's value from start to stop, or null when it is not set or changes in between.</summary>
        double? GetConstantValue(INumericProperty property, Symbols.MethodTime start, Symbols.MethodTime stop);
    }
}
