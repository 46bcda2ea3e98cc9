/*
 * Defines one string constant, VwdAutoZero, holding a step identifier.
 */
namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    internal static class StepIdentifier
    {
        public const string VwdAutoZero = "VWDAutoZero";
    }
}
