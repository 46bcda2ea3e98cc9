// Stand-in for the host kit's stages of an edited method (V2).
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IMethodStages : IEnumerable<IStage>
    {
        /// <summary>The stage, or null when the method lacks it and create is false.</summary>
        IStage GetStage(SeparationMethodStage stage, bool create);
        /// <summary>The stage, or null when the method lacks it.</summary>
        IStage GetStage(SeparationMethodStage stage);
        /// <summary>The stage's first time step; with create, the stage and its step are made when missing.</summary>
        ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool create);
        /// <summary>The time steps of every stage, stage by stage.</summary>
        IEnumerable<ITimeStep> GetAllTimeSteps();
    }
}
