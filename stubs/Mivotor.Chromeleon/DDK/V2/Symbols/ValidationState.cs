// Stand-in for the host kit's validation state of a symbol value (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public struct ValidationState
    {
        public ValidationState(bool failed, string errorMessage = null)
        {
            Failed = failed;
            ErrorMessage = errorMessage;
        }

        /// <summary>Why the value failed, or null.</summary>
        public string ErrorMessage { get; private set; }

        public bool Failed { get; private set; }
        public bool Success { get { return !Failed; } }
    }
}
