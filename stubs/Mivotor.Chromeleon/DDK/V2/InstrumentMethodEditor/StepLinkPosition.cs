// Stand-in for the host kit's place of a linked step in its stage (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum StepLinkPosition
    {
        /// <summary>Before the stage's other steps.</summary>
        Before,
        After,
    }
}
