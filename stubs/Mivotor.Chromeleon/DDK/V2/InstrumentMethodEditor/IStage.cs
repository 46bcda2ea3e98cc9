// Stand-in for the host kit's method stage (V2): its time steps in time order.
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStage
    {
        string Name { get; }
        /// <summary>Where the stage starts in the method.</summary>
        MethodTime Time { get; set; }
        /// <summary>How long the stage lasts: to its last time step.</summary>
        MethodTime Duration { get; }
        ITimeStepCollection TimeSteps { get; }
    }
}
