// Stand-in for the host kit's steps of a time step (V2).
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ISymbolStepCollection : IList<ISymbolStep>
    {
        /// <summary>Puts the new step just before the other one.</summary>
        void Insert(ISymbolStep newStep, ISymbolStep before);
    }
}
