// Stand-in for the host kit's validation state of a symbol value (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public struct ValidationState
    {
        public ValidationState(bool failed)
        {
            Failed = failed;
        }

        public bool Failed { get; private set; }
        public bool Success { get { return !Failed; } }
    }
}
