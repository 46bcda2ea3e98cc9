// Stand-in for the host kit's symbol step (V2): one property setting or command in a time step of a method.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ISymbolStep : IStep
    {
        ISymbol Symbol { get; }
        /// <summary>Takes the step out of its time step.</summary>
        void Remove();
        /// <summary>True once the step was taken out of its time step.</summary>
        bool Removed { get; }
        /// <summary>The time step holding the step, or null.</summary>
        ITimeStep TimeStep { get; }
    }
}
