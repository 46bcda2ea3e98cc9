/*
 * Exception type for SmartX errors. It has the standard constructors plus one that formats a
 * message from a single argument.
 */
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class SmartXException : Exception
    {
        #region Constructors

        public SmartXException()
        {
        }

        public SmartXException(string message) : base(message)
        {
        }

        public SmartXException(string message, Exception innerException) : base(message, innerException)
        { 
        }

        /// <summary>
        /// Formats through string.Format before chaining. A format that refers to an index above 0
        /// therefore throws FormatException, and a null format throws ArgumentNullException.
        /// </summary>
        public SmartXException(string format, object arg0, Exception innerException) : this(string.Format(format, arg0), innerException)
        {
        }
        #endregion
    }
}
