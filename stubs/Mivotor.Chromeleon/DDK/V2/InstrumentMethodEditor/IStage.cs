// Stand-in for the host kit's method stage (V2): its time steps in time order.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStage
    {
        IList<ITimeStep> TimeSteps { get; }
        /// <summary>Where the stage ends.</summary>
        Symbols.MethodTime Time { get; set; }
    }
}
