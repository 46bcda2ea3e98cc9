// Stand-in for the host kit's time step (V2): the steps of a method stage at one time.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ITimeStep
    {
        IList<ISymbolStep> SymbolSteps { get; }
    }
}
