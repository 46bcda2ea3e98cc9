// Stand-in for the host kit's command step (V2 method): a command in a time step, with its parameters.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommandStep : ISymbolStep
    {
        IList<ICommandParameter> Parameters { get; }
    }
}
