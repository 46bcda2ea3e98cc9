// Stand-in for the host kit's result of reading a value's text (V2 symbols).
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
        /// <summary>Why the text is no value; empty on success.</summary>
        public string ErrorMessage { get; private set; }
    }
}
