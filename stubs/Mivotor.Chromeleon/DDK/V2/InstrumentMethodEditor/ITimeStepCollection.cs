// Stand-in for the host kit's time steps of a stage (V2), kept in time order.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface ITimeStepCollection : IList<ITimeStep>
    {
        /// <summary>The time step at that method time, put in time order when new.</summary>
        ITimeStep GetOrCreateTimeStep(MethodTime time);
    }
}
