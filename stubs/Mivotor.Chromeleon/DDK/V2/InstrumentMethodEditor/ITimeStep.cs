// Stand-in for the host kit's time step (V2): the steps of a method stage at one time.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ITimeStep
    {
        ISymbolStepCollection SymbolSteps { get; }
        MethodTime Time { get; }
        IStage Stage { get; }
        /// <summary>Takes the time step and its steps out of the stage.</summary>
        void Remove();
    }
}
