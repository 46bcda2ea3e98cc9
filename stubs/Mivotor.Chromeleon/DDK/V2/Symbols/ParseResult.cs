// Stand-in for the host kit's result of checking a text as a value (V2 symbols).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public class ParseResult
    {
        public ParseResult(bool success, string errorMessage)
        {
            Success = success;
            ErrorMessage = errorMessage;
        }

        public bool Success { get; private set; }
        /// <summary>Why the text is no value; null on success.</summary>
        public string ErrorMessage { get; private set; }
    }
}
