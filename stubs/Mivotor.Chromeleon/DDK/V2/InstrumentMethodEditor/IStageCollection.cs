// Stand-in for the host kit's stages of a method (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStageCollection
    {
        /// <summary>The stage, or null when the method has none of that kind.</summary>
        IStage GetStage(SeparationMethodStage stage);
    }
}
