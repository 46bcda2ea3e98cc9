// Stand-in for the host kit's command step (V2): a command with its parameters in a time step.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommandStep : ISymbolStep
    {
        /// <summary>One per parameter of the command, in order.</summary>
        IList<IParameterStep> Parameters { get; }
    }
}
